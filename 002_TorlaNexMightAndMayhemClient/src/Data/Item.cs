/*
 * Describes an item definition as a protobuf record and prices it by Quality from fixed tables.
 * Sell values, upgrade costs, upgrade chances and bonus chances all add Quality to the item level
 * and look the sum up in a private table, so higher quality starts further along each curve.
 * MaxItemLevel caps upgrades, and a quality outside 1 to 6 yields 0 from every lookup except
 * Rarity.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class Item
    {
        /// <summary>
        /// Top item level. Upgrade cost and chance are 0 from here on, quality 6 sells at index
        /// MaxItemLevel + 5, and the value is also the unequip cost for quality 1.
        /// </summary>
        public const int MaxItemLevel = 10;
        [ProtoMember(1)]
        public int ID { get; set; }
        [ProtoMember(3)]
        public int Quality { get; set; }
        [ProtoMember(4)]
        public int IconID { get; set; }
        [ProtoMember(5)]
        public int IconAtlasID { get; set; }
        [ProtoMember(6)]
        public CurrencyTypes PurchaseCurrencyTypeID { get; set; }
        [ProtoMember(7)]
        public int upgradeItem { get; set; }
        [ProtoMember(10)]
        public int AssetBundleId { get; set; }
        [ProtoMember(12)]
        public int AbilityId { get; set; }
        [ProtoMember(16)]
        public bool IsAvailableInChests { get; set; }
        [ProtoMember(17)]
        public bool IsAvailableInDraft { get; set; }
        [ProtoMember(18)]
        public int NameId { get; set; }
        [ProtoMember(19)]
        public int FlavorId { get; set; }
        [ProtoMember(20)]
        public int DescriptionId { get; set; }
        [ProtoMember(21)]
        public int SummaryId { get; set; }
        [ProtoMember(22)]
        public int KeywordId { get; set; }
        [ProtoMember(23)]
        public float BaseValueModifier { get; set; }
        [ProtoMember(24)]
        public float MultiplierModifier { get; set; }
        [ProtoMember(25)]
        public float ChanceModifier { get; set; }
        [ProtoMember(26)]
        public int EventId { get; set; }
        [ProtoMember(27)]
        public string Name { get; set; }

        [ProtoIgnore]
        public int BuyValue
        {
            get
            {
                // Fixed price per quality, from 100 at quality 1 to 5000 at quality 6; any other
                // value costs 0.
                switch (Quality)
                {
                    case 1:
                        return 100;

                    case 2:
                        return 400;

                    case 3:
                        return 800;

                    case 4:
                        return 1200;

                    case 5:
                        return 2500;
                    case 6:
                        return 5000;

                    default:
                        return 0;
                }
            }
        }

        public int GetSellValue(int level)
        {
            // Qualities 1 to 5 look up level + Quality + 1, one step past the upgrade cost index,
            // so quality 2 at level 3 sells at index 6 = 750. Quality 6 ignores the level and
            // sells at index 15 = 15000.
            switch (Quality)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    return GetAdjustedUpgradeValue(level + Quality + 1);
                case 6:
                    return GetAdjustedUpgradeValue(MaxItemLevel + 5);

                default:
                    return 0;
            }
        }

        public int GetUpgradeCost(int level)
        {
            // Levels at or past MaxItemLevel, and quality 6, cannot be upgraded and cost 0.
            // Quality 2 at level 3 costs index 5 = 500; quality 5 at level 9 costs index 14 =
            // 10000.
            if (level >= MaxItemLevel)
                return 0;
            switch (Quality)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    return GetAdjustedUpgradeValue(level + Quality);

                default:
                    return 0;
            }
        }

        private int GetAdjustedUpgradeValue(int val)
        {
            // Rising price table shared by selling and upgrading: 50 at index 1 up to 10000 at
            // index 14, a flat 15000 from 15 to 20, and 0 for zero, negative or larger indexes.
            // Quality 5 at level 15 sells at index 21 and so gets 0.
            switch (val)
            {
                case 1:
                    return 50;

                case 2:
                    return 100;

                case 3:
                    return 200;

                case 4:
                    return 300;

                case 5:
                    return 500;
                case 6:
                    return 750;

                case 7:
                    return 1000;

                case 8:
                    return 1500;

                case 9:
                    return 2000;

                case 10:
                    return 3000;

                case 11:
                    return 4000;

                case 12:
                    return 5000;
                case 13:
                    return 7500;

                case 14:
                    return 10000;

                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                    return 15000;

                default:
                    return 0;
            }
        }

        [ProtoIgnore]
        public int UnequipCost
        {
            get
            {
                // Quality 1 reuses MaxItemLevel, so it costs 10; qualities 2 to 6 are fixed from
                // 20 to 400.
                switch (Quality)
                {
                    case 1:
                        return Item.MaxItemLevel;

                    case 2:
                        return 20;

                    case 3:
                        return 50;

                    case 4:
                        return 100;

                    case 5:
                        return 250;
                    case 6:
                        return 400;

                    default:
                        return 0;
                }
            }
        }

        [ProtoIgnore]
        public int Rarity
        {
            get
            {
                // Returns a fixed id for each quality from 2 to 6; quality 1 and any other value
                // share the default id.
                switch(Quality)
                {
                    case 2:
                        return 2748;
                    case 3:
                        return 2749;
                    case 4:
                        return 2750;
                    case 5:
                        return 2751;
                    case 6:
                        return 2752;
                    default:
                        return 4977;
                }
            }
        }

        public int GetUpgradeChance(int level)
        {
            // Uses the same cutoff and index as GetUpgradeCost; quality 3 at level 4 looks up
            // index 7 and gets 40.
            if (level >= Item.MaxItemLevel)
                return 0;
            switch (Quality)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    return GetAdjustedUpgradeChance(level + Quality);

                default:
                    return 0;
            }
        }

        private int GetAdjustedUpgradeChance(int val)
        {
            // Falls from 100 at index 1 by ten per step to 20 at index 9, then more slowly to 2 at
            // index 15; anything else gives 0.
            switch (val)
            {
                case 1:
                    return 100;

                case 2:
                    return 90;

                case 3:
                    return 80;

                case 4:
                    return 70;

                case 5:
                    return 60;

                case 6:
                    return 50;

                case 7:
                    return 40;

                case 8:
                    return 30;

                case 9:
                    return 20;

                case 10:
                    return 15;
                case 11:
                    return 12;
                case 12:
                    return 10;
                case 13:
                    return 5;
                case 14:
                    return 3;
                case 15:
                    return 2;

                default:
                    return 0;
            }
        }

        public int GetUpgradeBonusChance(int level)
        {
            // Cuts off at level 9, one level below the upgrade chance cutoff at MaxItemLevel.
            // Quality 1 at level 0 gets index 1 = 50; quality 5 at level 8 gets index 13 = 2.
            if (level >= 9)
                return 0;
            switch (Quality)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    return GetAdjustedUpgradeBonusChance(level + Quality);

                default:
                    return 0;
            }
        }

        private int GetAdjustedUpgradeBonusChance(int val)
        {
            // Starts at 50 for index 1 and falls by five per step to 10 at index 9, then 7, 5, 3,
            // 2, 1, 1; anything else gives 0.
            switch (val)
            {
                case 1:
                    return 50;

                case 2:
                    return 45;

                case 3:
                    return 40;

                case 4:
                    return 35;

                case 5:
                    return 30;

                case 6:
                    return 25;

                case 7:
                    return 20;

                case 8:
                    return 15;

                case 9:
                    return 10;

                case 10:
                    return 7;
                case 11:
                    return 5;
                case 12:
                    return 3;
                case 13:
                    return 2;
                case 14:
                    return 1;
                case 15:
                    return 1;

                default:
                    return 0;
            }
        }
    }
}
