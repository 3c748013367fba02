using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GameServer;
using TorlaNex.MightAndMayhem.Client.Data;
using Xunit;

namespace Norvelia.Tests
{
    public class AllianceMembersTests
    {
        /// <summary>
        /// A later start on the same device signs in by itself; the main menu then shows the next
        /// first-visit dialogue, tapped through.
        /// </summary>
        private static readonly string[] SignIn =
        {
            "wait 1500 ModalCharacterDialogue/Modal",
            "wait 60",
            "click ModalCharacterDialogue/Modal",
            "wait 60",
            "click ModalCharacterDialogue/Modal",
            "wait 60",
        };

        /// <summary>
        /// Opens the alliance and taps through its three-line first-visit dialogue.
        /// </summary>
        private static readonly string[] OpenAlliance =
        {
            "click BattleMenu/DragPanel/AllianceButton",
            "wait 600 ModalCharacterDialogue/Modal",
            "wait 60",
            "click ModalCharacterDialogue/Modal",
            "wait 40",
            "click ModalCharacterDialogue/Modal",
            "wait 40",
            "click ModalCharacterDialogue/Modal",
            "wait 60",
        };

        /// <summary>
        /// The first account is registered (chat asks for it) and leads an alliance of its own;
        /// registering and founding are other tests' jobs.
        /// </summary>
        private static AllianceData LeadAlliance(StandInAccount leader)
        {
            AllianceData alliance = AllianceTests.Alliance("Iron Wolves", leader.AccountID, leader.DisplayName);
            leader.Data.account.AllianceGuid = alliance.AllianceGuid;
            leader.IsRegistered = true;
            leader.Email = "lead@example.com";
            return alliance;
        }

        /// <summary>
        /// Both accounts play at once, as two members online: the second account asks to join
        /// with a message; the leader, its alliance chat open, sees the request come in, accepts
        /// it and writes the announcement. The new member's client opens the alliance as the
        /// acceptance arrives and shows the leader's announcement.
        /// </summary>
        [Fact]
        public async Task JoinRequest_AcceptedByTheLeader_NewMemberSeesTheAnnouncement()
        {
            using (PlayerRun leader = new PlayerRun())
            using (PlayerRun member = new PlayerRun(leader.Server))
            {
                leader.Server.Handlers.NewAccountSettings.PlayerLevel = 20;
                Task<List<string>> leading = Task.Run(() =>
                {
                    leader.Play(PlayerRun.ToMainMenu);
                    leader.Server.Handlers.Alliances.Add(LeadAlliance(leader.Server.Handlers.Accounts.ById(1)));
                    return leader.Play(SignIn.Concat(OpenAlliance).Concat(new[]
                    {
                        "click AllianceMenu/TopBarContainer/ChatButton",
                        "wait 100",
                        "click ChatMenu/TabsGrid/InactiveTabTemplate(Clone)",
                        "wait 4000 ChatMenu/Index/IndexGrid/PendingAllyTemplate(Clone)",
                        "click ChatMenu/Index/IndexGrid/PendingAllyTemplate(Clone)",
                        "wait 60",
                        "screens",
                        "click ModalConfirmAllianceMembershipRequest/Content/AcceptButton",
                        "wait 100",
                        "screens",
                        "click ChatMenu/CloseButton",
                        "wait 60",
                        "click AllianceMenu/Content/Panel_Base_Home/Announcement/EditAnnouncementButton",
                        "wait 60",
                        "type ModalEditAllianceAnnouncement/Content/BodyInput Raid tonight at eight",
                        "click ModalEditAllianceAnnouncement/Content/SubmitButton",
                        "wait 100",
                    }).ToArray());
                });
                // The member's device starts once the leader's has its account, so the leader's is the first.
                for (int i = 0; i < 600 && !leader.Server.Handlers.Accounts.All.Any(); i++)
                    Thread.Sleep(100);
                string joined = member.Play(AllianceTests.ToAllianceSelection("member@example.com").Concat(new[]
                {
                    "click AllianceSelectionMenu/Content/Panel_Base_Join/AllianceGrid/AllianceTemplate(Clone)",
                    "wait 30",
                    "click ModalContextMenu/Container/Top/ButtonTemplate(Clone)",
                    "wait 60",
                    "type ModalRequestAllianceMembership/Content/MessageInput Let me in",
                    "click ModalRequestAllianceMembership/Content/SubmitButton",
                    "wait 60",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 4000 AllianceMenu/Content/Header/AllianceName",
                    "wait 100",
                    "click ModalCharacterDialogue/Modal",
                    "wait 40",
                    "click ModalCharacterDialogue/Modal",
                    "wait 40",
                    "click ModalCharacterDialogue/Modal",
                    "wait 600",
                    "screens",
                }).ToArray())[0];
                List<string> accepted = await leading;

                Assert.Contains("ModalConfirmAllianceMembershipRequest/Content/Message  [Text] \"Let me in\"", accepted[0]);
                Assert.Contains("ChatMenu/Index/IndexGrid/AllyTemplate(Clone)#2/Info  [Text] \"Member\"", accepted[1]);
                Assert.DoesNotContain("PendingAllyTemplate(Clone)", accepted[1]);
                Assert.Contains("AllianceMenu/Content/Header/AllianceName  [Text] \"Iron Wolves\"", joined);
                Assert.Contains("AllianceMenu/Content/Header/AllianceMembers  [Text] \"2\"", joined);
                Assert.Contains("AllianceMenu/Content/Panel_Base_Home/Announcement/AnnouncementMessage  [Text] \"Raid tonight at eight\"", joined);
            }
        }
    }
}
