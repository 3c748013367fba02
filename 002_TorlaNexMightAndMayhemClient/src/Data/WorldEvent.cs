using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// A timed world event: where it shows on the map, its art and the characters of its team.
    /// </summary>
    [ProtoContract]
    public class WorldEvent
    {
        public WorldEvent()
        {
            this.EventTeamCharacters = new List<int>();
        }

        [ProtoMember(1)]
        public int EventID { get; set; }

        [ProtoMember(2)]
        public int TitleId { get; set; }

        [ProtoMember(3)]
        public int DescriptionId { get; set; }

        [ProtoMember(4)]
        public int EventBannerId { get; set; }

        [ProtoMember(5)]
        public int EventBackgroundId { get; set; }

        [ProtoMember(6)]
        public float EventLocationX { get; set; }

        [ProtoMember(7)]
        public float EventLocationY { get; set; }

        /// <summary>
        /// Character ids of the event's team.
        /// </summary>
        [ProtoMember(8)]
        public List<int> EventTeamCharacters { get; set; }

        /// <summary>
        /// Enemy level of a wave: the wave number plus the campaign difficulty's level offset
        /// (0 for difficulty 1, 35 for 2, 95 for 3 and above).
        /// </summary>
        public static int GetCharacterLevelForDifficulty(int wave, int difficulty)
        {
            return Math.Max(1, wave) + GetDifficultyLevelOffset(difficulty);
        }

        /// <summary>
        /// The rewards (WorldEventReward values) of waves 1 to wave, one per wave: Gold, Orbs and
        /// Gems in turn, and a chest for the last wave whose size grows with the difficulty
        /// (SmallChest, Chest, LargeChest, BossChest from difficulty 4).
        /// </summary>
        public static List<int> GetWaveRewardsForDifficulty(int wave, int difficulty)
        {
            List<int> rewards = new List<int>();
            for (int i = 1; i < wave; i++)
            {
                switch (i % 3)
                {
                    case 1:
                        rewards.Add((int)WorldEventReward.Gold);
                        break;
                    case 2:
                        rewards.Add((int)WorldEventReward.Orbs);
                        break;
                    default:
                        rewards.Add((int)WorldEventReward.Gems);
                        break;
                }
            }

            if (wave > 0)
            {
                if (difficulty <= 1)
                {
                    rewards.Add((int)WorldEventReward.SmallChest);
                }
                else if (difficulty == 2)
                {
                    rewards.Add((int)WorldEventReward.Chest);
                }
                else if (difficulty == 3)
                {
                    rewards.Add((int)WorldEventReward.LargeChest);
                }
                else
                {
                    rewards.Add((int)WorldEventReward.BossChest);
                }
            }

            return rewards;
        }

        private static int GetDifficultyLevelOffset(int difficulty)
        {
            if (difficulty <= 1)
            {
                return 0;
            }

            return difficulty == 2 ? 35 : 95;
        }
    }
}
