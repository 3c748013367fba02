/*
 * Protobuf contracts for alliance raids. AllianceRaid defines a raid: its encounters, banner, map
 * and starting position, and its per-difficulty settings in Difficulties. AllianceRaidDifficulty
 * holds one difficulty's level and gold cost. AllianceRaidData is an alliance's current run,
 * stored in AllianceData.ActiveRaid, and tracks stage, completed encounters, difficulty and
 * cooldown start. The AllianceRaid lookups return 0 for an unknown difficulty instead of throwing.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceRaid
    {
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(5)]
        public int CooldownTime { get; set; }

        [ProtoMember(7)]
        public List<int> Encounters { get; set; }

        [ProtoMember(8)]
        public int BannerId { get; set; }

        [ProtoMember(9)]
        public int BannerAtlasId { get; set; }

        [ProtoMember(10)]
        public int LevelRequirement { get; set; }

        [ProtoMember(11)]
        public int BackgroundId { get; set; }

        [ProtoMember(12)]
        public int RaidMapId { get; set; }

        [ProtoMember(13)]
        public int StartingLocaleX { get; set; }

        [ProtoMember(14)]
        public int StartingLocaleY { get; set; }

        [ProtoMember(17)]
        public int NameId { get; set; }

        [ProtoMember(18)]
        public int DescriptionId { get; set; }

        /// <summary>
        /// Keyed by difficulty number. Both lookups below read this dictionary and throw if it is
        /// null.
        /// </summary>
        [ProtoMember(19)]
        public Dictionary<int,AllianceRaidDifficulty> Difficulties { get; set; }

        #region Methods

        /// <summary>
        /// Returns the Level of the matching entry: if key 2 holds Level 30, this returns 30. A
        /// missing key returns 0.
        /// </summary>
        public int GetRaidLevel(int difficulty)
        {
            if (!Difficulties.ContainsKey(difficulty)) return 0;
            return Difficulties[difficulty].Level;
        }

        /// <summary>
        /// Uses the same lookup as GetRaidLevel but returns Cost, so a missing difficulty returns
        /// 0.
        /// </summary>
        public int GetGoldCost(int difficulty)
        {
            if (!Difficulties.ContainsKey(difficulty)) return 0;
            return Difficulties[difficulty].Cost;
        }

        #endregion

    }

    [ProtoContract]
    public class AllianceRaidDifficulty
    {
        [ProtoMember(1)]
        public int RaidId { get; set; }

        [ProtoMember(2)]
        public int Difficulty { get; set; }

        [ProtoMember(3)]
        public int Level { get; set; }

        [ProtoMember(4)]
        public int Cost { get; set; }
    }

    [ProtoContract]
    public class AllianceRaidData
    {
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public DateTime CooldownStartTime { get; set; }

        [ProtoMember(3)]
        public AllianceRaidEncounterData ActiveEncounter { get; set; }

        [ProtoMember(4)]
        public bool HasCompleted { get; set; }

        [ProtoMember(5)]
        public int CurrentStage { get; set; }

        [ProtoMember(7)]
        public List<int> CompletedEncounters { get; set; }
        
        [ProtoMember(8)]
        public int Difficulty { get; set; }

        #region Methods

        /// <summary>
        /// Difficulties 1, 2 and 3 map to their own name keys, and any other value, including 0,
        /// returns the shared key 2138.
        /// </summary>
        public static int GetNameForDifficulty( int difficulty )
        {
            switch (difficulty)
            {
                case 1: return 298;
                case 2: return 299;
                case 3: return 300;
                default: return 2138;
            }
        }

        #endregion

    }
}
