/*
 * Protobuf contract for the live state of an alliance raid encounter. It holds the horde counter
 * and level, the start time, the active and horde character lists, per-member contributions,
 * reconnect and revive counts keyed by int, named custom timers, and flags for whether the
 * encounter has started, completed and had its rewards allocated.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceRaidEncounterData
    {
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public int HordeCounter { get; set; }

        [ProtoMember(3)]
        public DateTime StartTime { get; set; }

        [ProtoMember(4)]
        public List<BattleCharacterModel> ActiveCharacters { get; set; }

        [ProtoMember(5)]
        public bool HasCompleted { get; set; }

        [ProtoMember(6)]
		public Dictionary<int, float> MemberContributions { get; set; }
        
        [ProtoMember(7)]
        public bool HasStarted { get; set; }

        [ProtoMember(8)]
        public Dictionary<string, DateTime> CustomTimers { get; set; }

        [ProtoMember(9)]
        public int MaxActiveCharacters { get; set; }

        [ProtoMember(10)]
		public int HordeLevel { get; set; }

		[ProtoMember(11)]
		public List<BattleCharacterModel> HordeCharacterData { get; set; }

        [ProtoMember(12)]
        public bool RewardsAllocated { get; set; }

        [ProtoMember(14)]
        public int Difficulty { get; set; }

        [ProtoMember(15)]
        public Dictionary<int, int> Reconnects { get; set; }

        [ProtoMember(16)]
        public Dictionary<int, int> MemberRevives { get; set; }

        /// <summary>
        /// Sets the three flags to false, which is already the bool default. All lists and
        /// dictionaries stay null until assigned or deserialized.
        /// </summary>
        public AllianceRaidEncounterData()
        {
            HasCompleted = false;
            HasStarted = false;
            RewardsAllocated = false;
        }
    }
}
