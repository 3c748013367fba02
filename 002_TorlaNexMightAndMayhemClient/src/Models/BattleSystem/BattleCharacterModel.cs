/*
 * Holds one combatant's battle state, serialized with protobuf-net, and works out its effective
 * stats. Base Power and Health combine with PowerMod and HealthMod into values clamped at zero,
 * which feed the health ratio, danger, vitality and death checks. Duplicate builds a separate copy
 * with new item and effect lists, and the lookup helpers search those lists by item Guid or effect
 * type.
 */
namespace TorlaNex.MightAndMayhem.Client.Models.BattleSystem
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using TorlaNex.MightAndMayhem.Client.Data;
	using ProtoBuf;

	[ProtoContract]
	public class BattleCharacterModel
	{
		#region Methods

		/// <summary>
		/// Both lists start empty so a new instance can be appended to and scanned without null
		/// checks.
		/// </summary>
		public BattleCharacterModel()
		{
			this.EquippedITems = new List<ItemData>();
			this.StatusEffects = new List<BattleStatusEffectModel>();
		}

		/// <summary>
		/// Copies scalar state field by field, and needsNewId gives the copy a fresh
		/// BattleCharacterGuid instead of sharing this one. Items and effects go into new lists, so
		/// adding to or removing from the copy's lists leaves this instance's lists alone.
		/// </summary>
		public BattleCharacterModel Duplicate(bool needsNewId = false)
		{
			var dup = new BattleCharacterModel();

			dup.CharacterID = this.CharacterID;
			dup.Power = this.Power;
			dup.Health = this.Health;
			dup.Level = this.Level;
			dup.Evolution = this.Evolution;
			dup.BattleCharacterGuid = needsNewId ? Guid.NewGuid() : this.BattleCharacterGuid;
			dup.ActiveSkinPackage = this.ActiveSkinPackage;
			dup.Defeated = this.Defeated;
			dup.HealthMod = this.HealthMod;
			dup.PowerMod = this.PowerMod;
			dup.IsActive = this.IsActive;
			dup.DefeatedThisRound = this.DefeatedThisRound;
			dup.DamageTakenThisRound = this.DamageTakenThisRound;
			dup.DamageTakenThisBattle = this.DamageTakenThisBattle;
			dup.DefeatedThisBattle = this.DefeatedThisBattle;
			dup.DamageDealtThisRound = this.DamageDealtThisRound;
			dup.DamageDealtThisBattle = this.DamageDealtThisBattle;
			dup.HealingReceivedThisRound = this.HealingReceivedThisRound;
			dup.HealingReceivedThisBattle = this.HealingReceivedThisBattle;
			dup.IsPersisted = this.IsPersisted;
			
			dup.EquippedITems = new List<ItemData>();
			if (this.EquippedITems != null)
			{
				foreach (var si in this.EquippedITems)
				{
					// Null entries and items whose ItemGuid is Guid.Empty are dropped, so the
					// copy's list can be shorter than the source's.
					if (si == null || si.ItemGuid == Guid.Empty)
						continue;
					
					dup.EquippedITems.Add(new ItemData(si));
				}
			}

			dup.StatusEffects = new List<BattleStatusEffectModel>();
			if (this.StatusEffects != null)
			{
				// Each effect is copied through its own Duplicate, which keeps the effect's Id.
				foreach (var se in this.StatusEffects)
					dup.StatusEffects.Add(se.Duplicate());
			}
			
			return dup;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Protobuf field numbers identify each value on the wire, so changing an existing number
		/// breaks reading data written with the old one.
		/// </summary>
		[ProtoMember(1)]
		public int CharacterID { get; set; }

		[ProtoMember(2)]
		public int Power { get; set; }

		[ProtoMember(3)]
		public int Health { get; set; }

		[ProtoMember(4)]
		public int Level { get; set; }

		[ProtoMember(5)]
		public int Evolution { get; set; }

		[ProtoMember(6)]
		public Guid BattleCharacterGuid { get; set; }

		[ProtoMember(7)]
		public List<int> _equippedItems_deprecated { get; set; }

		[ProtoMember(8)]
		public int ActiveSkinPackage { get; set; }

		[ProtoMember(9)]
		public bool Defeated { get; set; }

		[ProtoMember(10)]
		public int HealthMod { get; set; }

		[ProtoMember(11)]
		public int PowerMod { get; set; }

		[ProtoMember(13)]
		public bool IsActive { get; set; }

		[ProtoMember(14)]
		public List<BattleStatusEffectModel> StatusEffects { get; set; }

		[ProtoMember(15)]
		public bool DefeatedThisRound { get; set; }

		[ProtoMember(16)]
		public int DamageTakenThisRound { get; set; }

		[ProtoMember(17)]
		public int DamageTakenThisBattle { get; set; }

		[ProtoMember(18)]
		public bool DefeatedThisBattle { get; set; }

		[ProtoMember(19)]
		public int DamageDealtThisRound { get; set; }

		[ProtoMember(20)]
		public int DamageDealtThisBattle { get; set; }

		[ProtoMember(21)]
		public int HealingReceivedThisRound { get; set; }

		[ProtoMember(22)]
		public int HealingReceivedThisBattle { get; set; }

		[ProtoMember(23)]
		public bool IsPersisted { get; set; }

		[ProtoMember(24)]
		public int OriginalCharacterID { get; set; }

		[ProtoMember(25)]
		public List<ItemData> EquippedITems { get; set; }

		[ProtoMember(26)]
		public float BaseStatMultiplier { get; set; }

		#endregion

		#region Extended Properties
		
		/// <summary>
		/// Clamped at zero: Health 100 with HealthMod -130 gives 0, not -30.
		/// </summary>
		[ProtoIgnore]
		public int CurrentHealth
		{
			get
			{
				return Math.Max(0, this.Health + this.HealthMod);
			}
		}

		[ProtoIgnore]
		public float CurrentHealthRatio
		{
			get
			{
				// Float division: CurrentHealth 40 of Health 100 gives 0.4. A positive HealthMod
				// can push it above 1, and Health 0 yields NaN or infinity rather than an
				// exception.
				return (float)this.CurrentHealth / this.Health;
			}
		}

		[ProtoIgnore]
		public int CurrentPower
		{
			get
			{
				return Math.Max(0, this.Power + this.PowerMod);
			}
		}

		[ProtoIgnore]
		public int DangerScore
		{
			get
			{
				// Level 0 returns 0 before the integer division. A living character with Power 50,
				// PowerMod 10 and Level 5 scores 60 / 5 = 12, while at zero current health base
				// Power is used instead, giving 50 / 5 = 10.
				if (this.Level == 0) return 0;
				return (this.CurrentHealth == 0) ? (this.Power / this.Level) : (this.CurrentPower / this.Level);
			}
		}

		[ProtoIgnore]
		public int VitalityScore
		{
		    get
			{
			    // Zero current health returns 0 before dividing. Otherwise Health 100 over
			    // CurrentHealth 40 is 2.5, which Convert.ToInt32 rounds to even, giving 2.
			    if (this.CurrentHealth == 0)
			        return 0;
			    return Convert.ToInt32((float) this.Health / this.CurrentHealth);
			}
		}

	    [ProtoIgnore]
	    public Guid ProvokeSource
	    {
	        get
	        {
	            // Returns the Source of the first Provoke effect in list order, or Guid.Empty when
	            // there is none.
	            foreach (var s in this.StatusEffects)
	            {
	                if (s.Type == EffectTypes.Provoke)
	                    return s.Source;
	            }

	            return Guid.Empty;
	        }
	    }
		
		public bool HasItemEquipped(Guid itemGuid)
		{
			if (itemGuid == Guid.Empty) return false;
			if (this.EquippedITems == null) return false;
			
			foreach (var si in this.EquippedITems)
				if (si != null && si.ItemGuid == itemGuid) return true;

			return false;
		}

		/// <summary>
		/// Unlike HasItemEquipped, this does not reject an empty Guid, so Guid.Empty matches the
		/// first non-null item whose ItemGuid is empty.
		/// </summary>
		public ItemData GetEquippedItemByGuid(Guid itemGuid)
		{
			if (this.EquippedITems == null) return null;
			
			foreach (var si in this.EquippedITems)
				if (si != null && si.ItemGuid == itemGuid) return si;
			
			return null;
		}
		
		[ProtoIgnore]
		public bool IsDead
		{
			get
			{
				// CurrentHealth is clamped at zero, so this is true exactly when it equals zero.
				return this.CurrentHealth <= 0;
			}
		}

        public bool HasStatusEffect(EffectTypes type, int nameId = 0)
        {
            foreach (var s in this.StatusEffects)
            {
                if (s.Type == type)
                {
                    // A nameId of zero or less matches any effect of the type, while a positive
                    // one also requires an equal NameId.
                    if(nameId > 0 && s.NameId != nameId) 
                    {
                        continue;
                    }

                    return true;
                }
            }

			return false;
        }

        public int NumStatusEffect(EffectTypes type)
        {
            var result = 0;

            foreach (var s in this.StatusEffects)
            {
                if (s.Type == type)
                {
                    result++;
                }
            }

            return result;
        }

		#endregion
	}
}
