/*
 * Defines the protobuf-serialized battle data for abilities, their effects and targeting methods.
 * An Ability keeps two effect collections. Effects holds effect IDs and is serialized. EffectList
 * holds the full AbilityEffect objects, is ignored by protobuf and is filled only through
 * AddEffects. GetEffectMultiplier reads only EffectList, so it finds no match until AddEffects has
 * run. AbilityEffect.NumTargets turns a targeting method into a fixed target count.
 */
using ProtoBuf;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// Structure for storing an Ability definition.
    /// </summary>
    [ProtoContract]
    public class Ability
    {
        /// <summary>
        /// Defaults AbilityType to Active and creates both effect lists, so AddEffects can append
        /// to them without a null check.
        /// </summary>
        public Ability()
        {
            this.AbilityType = AbilityTypes.Active;
            this.Effects = new List<int>();
            this.EffectList = new List<AbilityEffect>();
        }
        /// <summary>
        /// ID for lookup of this ability in the Abilities File.
        /// </summary>
        [ProtoMember(1)]
        public int ID { get; set; }
        /// <summary>
        /// This ability's purpose in battle.
        /// </summary>
        [ProtoMember(2)]
        public AbilityTypes AbilityType { get; set; }
        /// <summary>
        /// FOR REFERENCE ONLY! GIVES INFO ABOUT THE EFFECTS ASSOCIATED WITH THIS ABILTY. LOOK TO EFFECTLIST FOR EFFECTIVE VALUES
        /// </summary>
        [ProtoMember(3)]
        public List<int> Effects { get; set; }
        [ProtoMember(4)]
        public int APCost { get; set; }
        [ProtoMember(7)]
        public int IconID { get; set; }
        [ProtoMember(8)]
        public int IconAtlasID { get; set; }
        /// <summary>
        /// Version is left out of serialization, so it is not carried when an Ability is written or
        /// read through protobuf.
        /// </summary>
        [ProtoIgnore]
        public int Version;
        [ProtoMember(10)]
        public int NameId { get; set; }
        [ProtoMember(11)]
        public int DescriptionId { get; set; }
        /// <summary>
        /// denormalized for fast access.
        /// </summary>
        [ProtoIgnore]
        public List<AbilityEffect> EffectList;

        /// <summary>
        /// Each effect goes into both lists in the same order, which keeps Effects[i] equal to
        /// EffectList[i].EffectID. An effect passed twice is added twice.
        /// </summary>
        public void AddEffects(List<AbilityEffect> effects)
        {
            foreach (AbilityEffect effect in effects)
            {
                this.EffectList.Add(effect);
                this.Effects.Add(effect.EffectID);
            }
                
        }

        /// <summary>
        /// Returns the Multiplier of the first EffectList entry with a matching EffectID, widened
        /// from float to double. If nothing matches it returns 1.0, which leaves a value unchanged
        /// when multiplied. For example, with effect 4 at 1.5, GetEffectMultiplier(4) gives 1.5 and
        /// GetEffectMultiplier(9) gives 1.0.
        /// </summary>
        public double GetEffectMultiplier(int effect)
        {
            AbilityEffect toFind = null;
            foreach (AbilityEffect foo in this.EffectList)
            {
                if (foo.EffectID == effect)
                {
                    toFind = foo;
                    break;
                }
            }
            if (toFind != null)
            {
                return (double)toFind.Multiplier;
            }
                
            return 1.0;
        }
    }

    [ProtoContract]
    public class AbilityEffect
    {
        [ProtoMember(1)]
        public int EffectID { get; set; }
        [ProtoMember(2)]
        public EffectTypes EffectType { get; set; }
        [ProtoMember(3)]
        public float Multiplier { get; set; }
        [ProtoMember(4)]
        public float BaseValue { get; set; }
        [ProtoMember(5)]
        public float Chance { get; set; }
        [ProtoMember(6)]
        public StatTypes AffectedStat { get; set; }
        [ProtoMember(7)]
        public TargetingMethods TargetingMethod { get; set; }
        [ProtoMember(8)]
        public TargetingRestrictions TargetingRestriction { get; set; }

        /// <summary>
        /// AllCharacters gives 6, and AllEnemies or AllFriendlies give 3. SingleEnemy,
        /// SingleFriendly, Self and any unlisted method give 1.
        /// </summary>
        public int NumTargets()
        {
            int toReturn = 1;
            switch (this.TargetingMethod)
            {
                case TargetingMethods.AllCharacters:
                    toReturn = 6;
                    break;
                case TargetingMethods.AllEnemies:
                    toReturn = 3;
                    break;
                case TargetingMethods.AllFriendlies:
                    toReturn = 3;
                    break;
                case TargetingMethods.SingleEnemy:
                    toReturn = 1;
                    break;
                case TargetingMethods.SingleFriendly:
                    toReturn = 1;
                    break;
                case TargetingMethods.Self:
                    toReturn = 1;
                    break;
                default:
                    toReturn = 1;
                    break;
            }
            return toReturn;
        }
    }

    /// <summary>
    /// Pairs a TargetingMethods value with a display name, an icon string and its own multiplier.
    /// </summary>
    [ProtoContract]
    public class TargetingMethod
    {
        [ProtoMember(1)]
        public TargetingMethods MethodID { get; set; }
        [ProtoMember(2)]
        public string Name { get; set; }
        [ProtoMember(3)]
        public float Multiplier { get; set; }
        [ProtoMember(4)]
        public string Icon { get; set; }
    }
}
