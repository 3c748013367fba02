/*
 * Holds one character as a protobuf record and derives its training, revive, loot and boost
 * figures from Level and CompletionTime. Training state is read off CompletionTime:
 * DataUtils.MaxValue means neither training nor deployable, a future time means training, and a
 * past time means ready. The static cost formulas take a level so any level can be priced, and the
 * instance properties feed them the current Level. The copy constructor builds fresh lists and
 * copies each equipped ItemData.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

using Math = System.Math;
using TorlaNex.MightAndMayhem.Client.Models;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
	public class CharacterData
	{
        /// <summary>
        /// Evolutions that icons are drawn at: Elite for an elite (its only evolution), Base for a
        /// regular character as the drafts field it (its last evolution), Spirit for an empty slot.
        /// </summary>
        public static class EvolutionLevel
        {
            public const int Elite = 1;
            public const int Spirit = 2;
            public const int Base = 3;
        }

        [ProtoMember(1)]
		public int CharacterId { get; set; }
        [ProtoMember(2)]
        public string CustomName { get; set; }
        [ProtoMember(3)]
        public int Evolution { get; set; }
        [ProtoMember(4)]
        public int Boost { get; set; }
        [ProtoMember(5)]
        public int DefeatTime { get; set; }
        [ProtoMember(6)]
        public int DeploymentCount { get; set; }
        [ProtoMember(7)]
        public string Tint { get; set; }
        [ProtoMember(9)]
        public DateTime CompletionTime { get; set; }
        [ProtoMember(11)]
        public bool IsBotCharacter { get; set; }
        [ProtoMember(12)]
        public int DefeatCount { get; set; }
        [ProtoMember(13)]
        public int TrainedCount { get; set; }
        [ProtoMember(14)]
        public int LoadOrder { get; set; }
        [ProtoMember(16)]
        public List<int> _equippedItems_Deprecated { get; set; }
        [ProtoMember(17)]
        public List<int> OwnedSkinPackages { get; set; }
        [ProtoMember(18)]
        public int ActiveSkinPackage { get; set; }
        [ProtoMember(19)]
        public DateTime LastModified { get; set; }
        [ProtoMember(20)]
        public DateTime DateAdded { get; set; }
        [ProtoMember(21)]
        public int Level { get; set; }
        [ProtoMember(22)]
        public Guid CharacterGuid { get; set; }
        [ProtoMember(23)]
        public List<ItemData> EQuippedItems { get; set; }
        [ProtoMember(25)]
        public int EvolutionBonus { get; set; }

        public void Kill()
        {
        }
        public void Deploy()
        {
            DeploymentCount++;
        }

        /// <summary>
        /// Lowers DefeatCount by one and sets CompletionTime to the current server time, so
        /// TrainingTimeRemaining reads 0 from then on.
        /// </summary>
        public void Revive()
        {
            DefeatCount -= 1;
            CompletionTime = ServerTime.Now;
        }

        [ProtoIgnore]
        public float BaseStatMultiplier
        {
            // Turns the bonus into a fraction: an EvolutionBonus of 25 gives 0.25f.
            get { return EvolutionBonus * .01f; }
        }

        [ProtoIgnore]
        public int FinishTrainingCost
        {
            get
            {
                // Levels up to 5 finish for free. Otherwise a character at DataUtils.MaxValue is
                // charged for the full training time of its level, and one in training for the
                // seconds still left, clamped at zero. For example, level 8 at MaxValue is priced
                // on GetTrainingTimeCost(8) = 50 seconds.
                if (Level <= 5) return 0;
				
				return CompletionTime == DataUtils.MaxValue ? 
					DataUtils.ConvertTimeToGems(TrainingTimeCost) : 
					DataUtils.ConvertTimeToGems(Math.Max(0, (int)(CompletionTime - ServerTime.Now).TotalSeconds));
            }
        }

        [ProtoIgnore]
        public int TrainingTimeRemaining
        {
            // Seconds until CompletionTime, never negative, so a time already past reads 0.
            get { return Math.Max(0, (int)(CompletionTime - ServerTime.Now).TotalSeconds); }
        }

        [ProtoIgnore]
        public int TrainingTimeCost
        {
            get { return GetTrainingTimeCost(Level); }
        }

        [ProtoIgnore]
        public int TrainingCurrencyCost
        {
            get { return GetTrainingCurrencyCost(Level); }
        }

        [ProtoIgnore]
        public int BoostToNextLevel
        {
            // Goes negative once Boost exceeds the requirement; at level 1 with no boost it is 5 +
            // 15 = 20.
            get { return GetBoostRequirementForLevel(Level) - Boost; }
        }

        [ProtoIgnore]
        public bool IsDeployable
        {
            get
            {
				// IsDeployable and IsTraining exclude each other, and both are false when
				// CompletionTime is DataUtils.MaxValue.
				return CompletionTime != DataUtils.MaxValue && TrainingTimeRemaining <= 0;
            }
        }

        [ProtoIgnore]
        public bool IsTraining
        {
            get { 
				return CompletionTime != DataUtils.MaxValue && TrainingTimeRemaining > 0;
			}
        }

        public bool HasItemEquipped(Guid itemGuid)
        {
            // Guid.Empty never counts as equipped; a null list and null entries are skipped.
            if (itemGuid == Guid.Empty) return false;

            if (EQuippedItems == null)
                return false;
            foreach (var item in EQuippedItems)
            {
                if (item != null && item.ItemGuid == itemGuid)
                    return true;
            }
            return false;
        }

        public ItemData GetEquippedItemByGuid(Guid itemGuid)
        {
            // Unlike HasItemEquipped, this does not reject Guid.Empty, so it returns the first
            // entry whose guid is empty, or null when nothing matches.
            if (EQuippedItems == null)
                return null;
            foreach (var item in EQuippedItems)
            {
                if (item != null && item.ItemGuid == itemGuid)
                    return item;
            }
            return null;
        }

        public static int GetLootValue(int level)
        {
            // Five per level, capped at 2500 from level 500 up; level 10 gives 50.
            return Math.Min(level * 5, 2500);
        }

        public static int GetTrainingCurrencyCost(int level)
        {
            // Five per level plus five more for each level past 10, 20, 30, 40 and 50, capped at
            // 2500. Level 25 gives 125 + 75 + 25 = 225.
            if (level <= 5) return 0;
            return Math.Min((level * 5)
                + (Math.Max(0, level - 10) * 5)
                + (Math.Max(0, level - 20) * 5)
                + (Math.Max(0, level - 30) * 5)
                + (Math.Max(0, level - 40) * 5)
                + (Math.Max(0, level - 50) * 5)
                , 2500);
        }

        public static int GetTrainingTimeCost(int level)
        {
            // Gives 20 seconds up to level 5, then 10 more per level, so level 8 gives 30 + 20 =
            // 50.
            return Math.Max(0, level - 5) * 10 + 20;
        }

        public static int GetReviveCost(int level)
        {
            // Free up to level 5 and 1 for levels 6 to 10. Above that it is the gem price of the
            // level's training time, for example 90 seconds at level 12.
            if (level <= 5) return 0;

            if (level <= 10) return 1;

            return DataUtils.ConvertTimeToGems(GetTrainingTimeCost(level));
        }

        public static int GetBoostRequirementForLevel(int level)
        {
            // Each band past 10, 20, and so on up to 90 adds a steeper per-level rate on top of 5
            // per level, plus a flat 15. Level 12 gives 60 + 40 + 15 = 115, and level 25 gives 125
            // + 300 + 750 + 15 = 1190.
            return (level * 5)
                + (Math.Max(0, level - 10) * 20)
                + (Math.Max(0, level - 20) * 150)
                + (Math.Max(0, level - 30) * 300)
                + (Math.Max(0, level - 40) * 500)
                + (Math.Max(0, level - 50) * 800)
                + (Math.Max(0, level - 60) * 1200)
                + (Math.Max(0, level - 70) * 1700)
                + (Math.Max(0, level - 80) * 2300)
                + (Math.Max(0, level - 90) * 3000)
                + 15;
        }

        /// <summary>
        /// Left empty for protobuf-net, which builds instances through it and then fills the
        /// members.
        /// </summary>
        public CharacterData()
        {

        }
        public CharacterData(int characterId, int level, int evolution)
        {
            // The character starts owning and wearing skin package 1, with no items, under a new
            // guid; CompletionTime keeps its default value.
            Boost = 0;
            ActiveSkinPackage = 1;
            DateAdded = ServerTime.Now;
            LastModified = ServerTime.Now;
            OwnedSkinPackages = new List<int>() { 1 };
            EQuippedItems = new List<ItemData>();

            CharacterId = characterId;
            CharacterGuid = Guid.NewGuid();
            Level = level;
            Evolution = evolution;
        }

        public CharacterData(CharacterData clone)
        {
            CharacterId = clone.CharacterId;
            CustomName = clone.CustomName;
            Evolution = clone.Evolution;
            Boost = clone.Boost;
            DefeatTime = clone.DefeatTime;
            DeploymentCount = clone.DeploymentCount;
            Tint = clone.Tint;
            CompletionTime = new DateTime(clone.CompletionTime.Ticks);
            IsBotCharacter = clone.IsBotCharacter;
            DefeatCount = clone.DefeatCount;
            TrainedCount = clone.TrainedCount;
            LoadOrder = clone.LoadOrder;
            ActiveSkinPackage = clone.ActiveSkinPackage;
            LastModified = new DateTime(clone.LastModified.Ticks);
            DateAdded = new DateTime(clone.DateAdded.Ticks);
            Level = clone.Level;
            CharacterGuid = clone.CharacterGuid;
            EvolutionBonus = clone.EvolutionBonus;

            EQuippedItems = new List<ItemData>();
            if (clone.EQuippedItems != null)
            {
                foreach (var item in clone.EQuippedItems)
                {
                    // Null slots stay null so item positions line up with the source; other
                    // entries are copied through ItemData's copy constructor.
                    if (item == null)
                        EQuippedItems.Add(null);
                    else
                        EQuippedItems.Add(new ItemData(item));
                }
            }
            OwnedSkinPackages = new List<int>();
            if (clone.OwnedSkinPackages != null)
            {
                foreach (var skinId in clone.OwnedSkinPackages)
                    OwnedSkinPackages.Add(skinId);
            }
        }
    }
}
