/*
 * Describes one status effect in battle: its type, the Guids of where it came from and whom it
 * targets, stacks, potency, visual overrides and display flags, all serialized with protobuf-net.
 * BattleCharacterModel scans lists of these by Type and NameId and copies them through Duplicate.
 */
namespace TorlaNex.MightAndMayhem.Client.Models.BattleSystem
{
    using System;
    using ProtoBuf;

    [ProtoContract]
    public class BattleStatusEffectModel
    {
        [ProtoMember(1)]
        public Guid Id { get; set; }

        [ProtoMember(2)]
        public EffectTypes Type { get; set; }

        [ProtoMember(3)]
        public Guid Source { get; set; }

        [ProtoMember(4)]
        public Guid Target { get; set; }

        [ProtoMember(5)]
        public int SourceAbility { get; set; }

        [ProtoMember(6)]
        public int Stacks { get; set; }

        [ProtoMember(8)]
        public float Potency { get; set; }

        [ProtoMember(10)]
        public bool HasActivated { get; set; }

        [ProtoMember(11)]
        public int SourceAccount { get; set; }

        [ProtoMember(13)]
        public string FXOverride { get; set; }

        [ProtoMember(14)]
        public string IconOverride { get; set; }

        [ProtoMember(15)]
        public bool IsDispellable { get; set; }

        [ProtoMember(16)]
        public bool IsNegative { get; set; }

        [ProtoMember(17)]
        public bool IsVisible { get; set; }

        [ProtoMember(18)]
        public int NameId { get; set; }

        /// <summary>
        /// Copies every serialized property, Id included, so the copy is a separate object with the
        /// same identity. The override strings are shared references, but strings are immutable, so
        /// setting one on the copy assigns a new string and leaves the original unchanged.
        /// </summary>
        public BattleStatusEffectModel Duplicate()
        {
            BattleStatusEffectModel dup = new BattleStatusEffectModel();

            dup.Id = this.Id;
            dup.Type = this.Type;
            dup.Source = this.Source;
            dup.Target = this.Target;
            dup.SourceAbility = this.SourceAbility;
            dup.Stacks = this.Stacks;
            dup.Potency = this.Potency;
            dup.HasActivated = this.HasActivated;
            dup.SourceAccount = this.SourceAccount;
            dup.NameId = this.NameId;
            dup.FXOverride = this.FXOverride;
            dup.IconOverride = this.IconOverride;
            dup.IsDispellable = this.IsDispellable;
            dup.IsNegative = this.IsNegative;
            dup.IsVisible = this.IsVisible;

            return dup;
        }
    }
}
