/*
 * Protobuf record of one finished mission, with StarsEarned holding a star count per difficulty.
 * Both methods treat difficulty as 1-based and pad the list with zeros up to that slot before
 * reading or writing it.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Models
{
    [ProtoContract]
    public class CompletedMission
    {
        [ProtoMember(1)]
        public int MissionID { get; set; }

        [ProtoMember(2)]
        public int CurrentDifficulty { get; set; }

        [ProtoMember(3)]
        public int DateCompleted { get; set; }

        [ProtoMember(4)]
        public List<int> StarsEarned { get; set; }

        public int GetStarsForDifficulty(int difficulty)
        {
            // Reading also grows the list: difficulty 3 on an empty list leaves [0,0,0] and
            // returns 0, while difficulty 0 or less throws on the negative index.
            var idx = difficulty - 1;
            if (StarsEarned == null) StarsEarned = new List<int>();
            while (StarsEarned.Count <= idx)
            {
                StarsEarned.Add(0);
            }
            return StarsEarned[idx];
        }

        public void SetStarsForDifficulty(int difficulty, int stars)
        {
            var idx = difficulty - 1;
            if (StarsEarned == null) StarsEarned = new List<int>();
            while (StarsEarned.Count <= idx) StarsEarned.Add(0);
            StarsEarned[idx] = stars;
        }
    }
}
