/*
 * Protobuf records for alliance currency movements. AllianceMemberTransactionModel is one entry in
 * AllianceData.TransactionLog, holding the account, a CurrencyTypes value, the amount and the
 * time. AllianceMemberTransactionTotal sums gems and gold per account and transaction type and
 * carries a rank.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceMemberTransactionModel 
    {
        #region Properties

        [ProtoMember(1)]
        public int AccountId { get; set; }

        [ProtoMember(2)]
        public CurrencyTypes Currency { get; set; }

        [ProtoMember(3)]
        public int Amount { get; set; }

        [ProtoMember(5)]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// This is a plain int, while AllianceMemberTransactionTotal uses the
        /// AllianceTransactionTypes enum for the same concept.
        /// </summary>
        [ProtoMember(6)]
        public int TransactionType { get; set; }

        #endregion

    }

    [ProtoContract]
    public class AllianceMemberTransactionTotal
    {
        #region Properties

        [ProtoMember(1)]
        public int AccountId { get; set; }

        [ProtoMember(3)]
        public AllianceTransactionTypes TransactionType { get; set; }

        [ProtoMember(4)]
        public int Gems { get; set; }

        [ProtoMember(5)]
        public int Gold { get; set; }

        [ProtoMember(6)]
        public int Rank { get; set; }

        #endregion

    }
}
