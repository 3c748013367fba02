/*
 * Declares one protobuf member for each of a long list of network, authentication, social, battle,
 * alliance, encounter and account types, so a serializer built for this single class covers all of
 * them at once. Every property is an unset auto-property and is null or default on a fresh
 * instance; protobuf-net skips null members when writing. Peers match on the tags, which run 1 to
 * 66 with 32 absent, and the short property names play no part on the wire.
 */
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Network.Models;
using TorlaNex.Social.Models;
using ProtoBuf;
using System.Collections.Generic;

namespace TorlaNex.MightAndMayhem.Client
{
    [ProtoContract]
    public class SerializationDummy
    {
        /// <summary>
        /// Renaming these single-letter or letter-number properties leaves the wire format
        /// unchanged, but changing a tag number or a member's type does change it.
        /// </summary>
        [ProtoMember(1)]
        public NetworkMessage m { get; set; }

        [ProtoMember(2)]
        public NetworkMessageTypes mt { get; set; }

        /// <summary>
        /// Tags 3 to 9 cover the user authentication request, its error response, device login and
        /// registration, the device type, user registration and session validation.
        /// </summary>
        [ProtoMember(3)]
        public AuthenticateUserRequestModel a1 { get; set; }

        [ProtoMember(4)]
        public AuthErrorResponseModel a2 { get; set; }

        [ProtoMember(5)]
        public DeviceLoginRequestModel d1 { get; set; }

        [ProtoMember(6)]
        public DeviceRegistrationRequestModel d2 { get; set; }

        [ProtoMember(7)]
        public SelrolinDeviceTypes kt { get; set; }

        [ProtoMember(8)]
        public RegisterUserRequestModel r1 { get; set; }

        [ProtoMember(9)]
        public ValidateSessionRequestModel v { get; set; }

        [ProtoMember(10)]
        public GameMessage m2 { get; set; }

        [ProtoMember(11)]
        public ClientErrorLogModel c { get; set; }

        /// <summary>
        /// Tags 12 to 18 carry the social-token bind and unbind requests, the friend list post, and
        /// the friendship request, response and list types.
        /// </summary>
        [ProtoMember(12)]
        public BindSocialTokenRequest b { get; set; }

        [ProtoMember(13)]
        public UnbindSocialTokenRequest u { get; set; }

        [ProtoMember(14)]
        public PostSocialFriendListRequest p { get; set; }

        [ProtoMember(15)]
        public FriendshipManagementRequest f1 { get; set; }

        [ProtoMember(16)]
        public FriendshipManagementResponse f2 { get; set; }

        [ProtoMember(17)]
        public AccountFriendshipList a3 { get; set; }

        [ProtoMember(18)]
        public AccountFriendship a4 { get; set; }

        /// <summary>
        /// From here on each name's number equals its tag, from a19 at 19 through a66 at 66; the
        /// earlier a1 to a4 sit at tags 3, 4, 17 and 18.
        /// </summary>
        [ProtoMember(19)]
        public BattleCharacterModel a19 { get; set; }

        [ProtoMember(20)]
        public BattleStatusEffectModel a20 { get; set; }

        [ProtoMember(21)]
        public BattleTeamModel a21 { get; set; }

        [ProtoMember(22)]
        public BattleAccountModel a22 { get; set; }

        [ProtoMember(23)]
        public BattleDataModel a23 { get; set; }

        [ProtoMember(24)]
        public StartBattleRequestModel a24 { get; set; }

        [ProtoMember(25)]
        public DuelRequestModel a25 { get; set; }

        [ProtoMember(26)]
        public BattleEvent a26 { get; set; }

        [ProtoMember(27)]
        public BattleState a27 { get; set; }

        [ProtoMember(28)]
        public BattleResultsModel a28 { get; set; }

        [ProtoMember(29)]
        public BattleResultsAccountModel a29 { get; set; }

        [ProtoMember(30)]
        public BattleOption a30 { get; set; }

        /// <summary>
        /// The name is fully qualified because the usings import Models.BattleSystem but not the
        /// Models namespace that holds CompletedMission.
        /// </summary>
        [ProtoMember(31)]
        public TorlaNex.MightAndMayhem.Client.Models.CompletedMission a31 { get; set; }

        /// <summary>
        /// Tag 32 has no member here, and any tag a new member takes must match on both ends.
        /// </summary>
        [ProtoMember(33)]
        public AllianceData a33 { get; set; }

        [ProtoMember(34)]
        public AllianceListData a34 { get; set; }

        [ProtoMember(35)]
        public AllianceLog a35 { get; set; }

        [ProtoMember(36)]
        public NewAllianceModel a36 { get; set; }

        [ProtoMember(37)]
        public AllianceMemberData a37 { get; set; }

        [ProtoMember(38)]
        public AllianceMemberTransactionModel a38 { get; set; }

        [ProtoMember(39)]
        public AllianceMemberTransactionTotal a39 { get; set; }

        [ProtoMember(40)]
        public AlliancePendingMemberData a40 { get; set; }

        [ProtoMember(41)]
        public AllianceMembershipRequestModel a41 { get; set; }

        [ProtoMember(42)]
        public AllianceMembershipAcceptanceModel a42 { get; set; }

        [ProtoMember(43)]
        public AllianceAchievement a43 { get; set; }

        [ProtoMember(44)]
        public AllianceAchievementData a44 { get; set; }

        [ProtoMember(45)]
        public AllianceBoost a45 { get; set; }

        [ProtoMember(46)]
        public AllianceBoostData a46 { get; set; }

        [ProtoMember(47)]
        public AllianceFlagIcon a47 { get; set; }

        [ProtoMember(48)]
        public AllianceFlagData a48 { get; set; }

        [ProtoMember(49)]
        public AllianceRaid a49 { get; set; }

        [ProtoMember(50)]
        public AllianceRaidData a50 { get; set; }

        [ProtoMember(51)]
        public AllianceRaidEncounter a51 { get; set; }

        [ProtoMember(52)]
        public AllianceLootTableData a52 { get; set; }

        [ProtoMember(53)]
        public AllianceRaidEncounterData a53 { get; set; }

        [ProtoMember(54)]
        public HordeEncounterResultsModel a54 { get; set; }

        [ProtoMember(55)]
        public BossEncounterResultsModel a55 { get; set; }

        [ProtoMember(56)]
        public BossEncounterCharacterModel a56 { get; set; }

        [ProtoMember(57)]
        public SoloEncounterResultsModel a57 { get; set; }

        [ProtoMember(58)]
        public AllianceRewardDataModel a58 { get; set; }

        /// <summary>
        /// A Dictionary&lt;int, string&gt; is written as repeated key/value entries, which
        /// protobuf-net handles without a separate contract type.
        /// </summary>
        [ProtoMember(59)]
        public Dictionary<int, string> a59 { get; set; }

        [ProtoMember(60)]
        public SetDisplayNameRequestModel a60 { get; set; }

        /// <summary>
        /// Tags 61 to 66 close the list with the character, item and account data, plus the system
        /// message, verified purchase order and system notice types.
        /// </summary>
        [ProtoMember(61)]
        public CharacterData a61 { get; set; }

        [ProtoMember(62)]
        public ItemData a62 { get; set; }

        [ProtoMember(63)]
        public AccountData a63 { get; set; }

        [ProtoMember(64)]
        public SystemMessage a64 { get; set; }

        [ProtoMember(65)]
        public VerifiedPurchaseOrder a65 { get; set; }

        [ProtoMember(66)]
        public SystemNotice a66 { get; set; }
    }
}
