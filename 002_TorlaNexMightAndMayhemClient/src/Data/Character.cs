using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Models;

using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// The merc struture contains base data about a Merc.
    /// </summary>
    [ProtoContract]
    public class Character
    {
        /// <summary>
        /// The ID of this Merc.
        /// </summary>
        [ProtoMember(1)]
        public int CharacterID { get; set; }

        /// <summary>
        /// Whether this merc is elite merc or regular.
        /// </summary>
        [ProtoMember(3)]
        public bool IsElite { get; set; }
        
        /// <summary>
        /// Whether this merc is an NPC.
        /// </summary>
        [ProtoMember(4)]
        public bool IsNPC { get; set; }

        /// <summary>
        /// Keyed by evolution number; the getters below return null or 0 when a key is absent.
        /// </summary>
        [ProtoMember(5)]
        public Dictionary<int, Evolution> Evolutions { get; set; }
        
        /// <summary>
        /// Ensures the getters never hit a null dictionary, unless deserialization replaces it.
        /// </summary>
        public Character()
        {
            Evolutions = new Dictionary<int, Evolution>();
        }

        public Evolution GetEvolution(int evolution)
        {
            if (!Evolutions.ContainsKey(evolution)) return null;
            return Evolutions[evolution];
        }

        public Ability[] GetAbilities(int evolution)
        {
            if (!Evolutions.ContainsKey(evolution)) return null;
            // May return null if the stored evolution holds no abilities.
            return Evolutions[evolution].Abilities;
        }

        public int GetName(int evolution)
        {
            if (!Evolutions.ContainsKey(evolution)) return 0;
            return Evolutions[evolution].NameId;
        }

        public int GetFlavor(int evolution)
        {
            if (!Evolutions.ContainsKey(evolution)) return 0;
            return Evolutions[evolution].FlavorId;
        }

        [ProtoMember(6)]
        public CharacterTypes CharacterType { get; set; }

        [ProtoMember(7)]
        public int AssetId { get; set; }
        
        [ProtoMember(11)]
        public int LinkedEliteID { get; set; }

        [ProtoMember(12)]
        public int LinkedFighterId { get; set; }

        [ProtoMember(14)]
        public int StartingLevel { get; set; }

        [ProtoMember(15)]
        public int EventId { get; set; }

		[ProtoMember( 16 )]
		public CharacterRaces CharacterRace { get; set; }

		/// <summary>
		/// For example, 100 means normal size.
		/// </summary>
		[ProtoMember(17)]
		public int Size { get; set; } //As a percentage! ex. 100

		#region Stat Calculations

		/// <summary>
		/// Jumps at level 5: level 4 gives 65 and level 5 gives 120.
		/// </summary>
		public static int CalculateBasePower(int level)
		{
			if(level < 5)
			{
				return level*5 + 45;
			}
			else
			{
				return level*5 + 95;
			}
		}
		
		/// <summary>
		/// Jumps at level 5: level 4 gives 650 and level 5 gives 1260.
		/// </summary>
		public static int CalculateBaseHealth(int level)
		{
			if(level < 5)
			{
				return level*50+450;
			}
			else
			{
				return level*65+935;
			}
		}

		/// <summary>
		/// The base power of the level raised by the stat multiplier (a fraction: 0.25 adds a
		/// quarter). The game data gives evolutions and items no stats of their own: an evolution's
		/// gain reaches the stats through the multiplier (CharacterData.EvolutionBonus), and items
		/// bring abilities.
		/// </summary>
		public int GetPower(int level, int evolution = 1, float statMultiplier = 0f, List<ItemData> items = null)
		{
			return (int)(CalculateBasePower(level) * (1f + statMultiplier));
		}

		/// <summary>
		/// The base health of the level raised by the stat multiplier, as GetPower.
		/// </summary>
		public int GetHealth(int level, int evolution = 1, float statMultiplier = 0f, List<ItemData> items = null)
		{
			return (int)(CalculateBaseHealth(level) * (1f + statMultiplier));
		}

		#endregion

		/// <summary>
		/// May be null, since no constructor initializes it.
		/// </summary>
		[ProtoMember(18)]
		public Dictionary<int, CharacterSkin> Skins { get; set; }

        [ProtoMember(19)]
        public bool IsAvailableInDraft { get; set; }

        [ProtoMember(20)]
        public bool IsAvailableInCrates { get; set; }

        [ProtoMember(21)]
        public int Rarity { get; set; }

        #region Evolution

        /// <summary>
        /// Only regular characters at evolution 1 or 2 can evolve, and must reach the level that
        /// GetNextEvolutionLevel reports.
        /// </summary>
        public bool CanEvolve(int evolution, int level) 
		{
			if(IsElite) 
				return false;
			else
				if(evolution == 1) 
			{
				return level >= 25;
			}
			else if(evolution == 2) 
			{
				return level >= 50;
			} 
			else
				return false;
		}

		/// <summary>
		/// Elites never evolve, so they always count as at maximum.
		/// </summary>
		public bool AtMaxEvolution(int evolution)
		{
			if(IsElite)
				return true;
			else
				return evolution == 3;
		}

		/// <summary>
		/// The evolution after the given one, or null at the maximum (always for elites).
		/// </summary>
		public Evolution GetNextEvolution(int evolution)
		{
			if(AtMaxEvolution(evolution))
				return null;
			return GetEvolution(evolution + 1);
		}

		public int GetNextEvolutionLevel(int evolution)
		{
			if(IsElite)
				return 0;
			else if(evolution == 1) {
				return 25;
			} else if(evolution == 2) {
				return 50;
			} else
				return 0;
		}

		/// <summary>
		/// Regular characters get one item slot per evolution; elites always get 3.
		/// </summary>
		public int GetItemSlots(int evolution)
		{
			if(IsElite)
				return 3;
			else
				return evolution;
		}

		/// <summary>
		/// Grows with the square of the evolution: 1 costs 5000 and 2 costs 20000.
		/// </summary>
		public int GetEvolutionCost(int evolution)
		{
			if(IsElite)
				return 0;
			else 
				return 5000*evolution*evolution;
		}

        #endregion

        #region helper functions

        /// <summary>
        /// Returns a text id, not a string; any rarity other than 2 or 3 gets the first id.
        /// </summary>
        public int GetRarityDisplayString()
        {
            switch(Rarity)
            {
                case 2: return 5184;
                case 3: return 5185;
                default: return 5183;
            }
        }

        /// <summary>
        /// For example, level 10 at rarity 3 gives 3000. Rarity 0 gives 0.
        /// </summary>
        public int GetDestroyValue(int level)
        {
            return level*100*Rarity;
        }

        #endregion
    }
}
