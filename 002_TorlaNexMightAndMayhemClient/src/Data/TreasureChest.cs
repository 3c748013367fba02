using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// A chest and what it holds: currencies, crates, a battle boost id and an item id.
    /// </summary>
    [ProtoContract]
    public class TreasureChest
    {
        public TreasureChest()
        {
        }

        public TreasureChest(int id, ChestTypes chestType)
        {
            this.ID = id;
            this.ChestType = chestType;
        }

        [ProtoMember(1)]
        public int ID { get; set; }

        [ProtoMember(2)]
        public ChestTypes ChestType { get; set; }

        /// <summary>
        /// Localization id of the chest's name.
        /// </summary>
        [ProtoMember(3)]
        public int NameId { get; set; }

        [ProtoMember(4)]
        public int Gold { get; set; }

        [ProtoMember(5)]
        public int Gems { get; set; }

        [ProtoMember(6)]
        public int Orbs { get; set; }

        [ProtoMember(7)]
        public int Tokens { get; set; }

        /// <summary>
        /// Id of a battle boost in the chest, 0 for none.
        /// </summary>
        [ProtoMember(8)]
        public int BattleBoost { get; set; }

        /// <summary>
        /// Id of an item in the chest, 0 for none.
        /// </summary>
        [ProtoMember(9)]
        public int Item { get; set; }

        [ProtoMember(10)]
        public int CharacterCrates { get; set; }

        [ProtoMember(11)]
        public int PremiumCharacterCrates { get; set; }

        [ProtoMember(12)]
        public int EliteCharacterCrates { get; set; }

        [ProtoMember(13)]
        public int ItemCrates { get; set; }

        [ProtoMember(14)]
        public int PremiumItemCrates { get; set; }

        public int GetDisplayNameId()
        {
            return this.NameId;
        }
    }
}
