/*
 * Achievement describes an achievement's ranks, rewards, icon and text ids. AchievementData holds
 * one account's Rank, Rewarded and Progress values for an AcheivementID, and AccountData keeps
 * these in its Achievements dictionary, keyed by int.
 */
using System;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Models;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
	public class Achievement
	{
        [ProtoMember(1)]        
        public int AchievementID {get; set;}        
        [ProtoMember(4)]
        public int[] Ranks { get; set; }
        [ProtoMember(5)]
        public int[] Rewards { get; set; }
        [ProtoMember(6)]
        public int IconID { get; set; }
        [ProtoMember(7)]
        public int IconAtlasID { get; set; }
        [ProtoMember(8)]
        public bool Enabled { get; set; }
        [ProtoMember(9)]
        public int NameId { get; set; }
        [ProtoMember(11)]
        public int[] Descriptions { get; set; }
    }

    [ProtoContract]
    public class AchievementData
    {
        [ProtoMember(1)]
        public int AcheivementID { get; set; }
        [ProtoMember(2)]
        public int Rank { get; set; }
        [ProtoMember(3)]
        public int Rewarded { get; set; }
        [ProtoMember(4)]
        public int Progress { get; set; }
    }
}
