using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using Xunit;

namespace Norvelia.Tests
{
    public class AllianceTests
    {
        /// <summary>
        /// Alliances open at player level 20 (Account.AlliancesAccessible); reaching it by play takes
        /// far too many battles, so the account starts at that level, with the gems the test needs.
        /// </summary>
        private static PlayerRun AllianceRun(int gems)
        {
            PlayerRun run = new PlayerRun();
            run.Server.Handlers.NewAccountSettings.PlayerLevel = 20;
            run.Server.Handlers.NewAccountSettings.Gems = gems;
            return run;
        }

        /// <summary>
        /// From the main menu: a guest is asked to register first (AllianceSelectionMenu.Show), so
        /// the player registers by e-mail, skips the friend code and taps through the first-time
        /// guide, whose frozen time holds the alliance list request back.
        /// </summary>
        internal static string[] ToAllianceSelection(string email)
        {
            return PlayerRun.ToMainMenu.Concat(new[]
            {
                "click BattleMenu/DragPanel/AllianceButton",
                "wait 100",
                "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                "wait 100",
            }).Concat(PlayerRun.RegisterByEmail(email)).Concat(Enumerable.Repeat(new[] { "click ModalCharacterDialogue/Modal", "wait 40" }, 5).SelectMany(c => c)).Concat(new[]
            {
                "wait 150",
            }).ToArray();
        }

        private static string[] NameAndFound(string name)
        {
            return new[]
            {
                "type TextInputDialogue/Content/TextInput " + name,
                "click TextInputDialogue/Content/ButtonGrid/ButtonTemplate(Clone)",
                "wait 100",
                "click AllianceSelectionMenu/Content/Panel_Base_Design/SubmitButton",
                "wait 150",
            };
        }

        private static readonly string[] StartCreating =
        {
            "click AllianceSelectionMenu/Content/Tabs/CreateButton",
            "wait 30",
            "click AllianceSelectionMenu/Content/Panel_Base_Create/CreateAllianceButton",
            "wait 100",
        };

        /// <summary>A new alliance of one member, who leads it.</summary>
        internal static AllianceData Alliance(string name, int leaderId, string leaderName)
        {
            AllianceData alliance = new AllianceData
            {
                AllianceGuid = Guid.NewGuid(),
                AllianceId = 1,
                Name = name,
                AnnouncementMessage = string.Empty,
                Level = 1,
                FlagData = new AllianceFlagData { PrimaryId = 1, SecondaryId = 3, TertiaryId = 5 },
            };
            alliance.Init();
            alliance.Members.Add(leaderId, new AllianceMemberData { AccountId = leaderId, Name = leaderName, Rank = AllianceRanks.Leader });
            return alliance;
        }

        /// <summary>
        /// Founding costs AllianceData.CreationCost gems; the founder leads the new alliance and the
        /// alliance menu shows it. Restarted after the server has lost the alliance, the game stops
        /// waiting for its data and reaches the main menu.
        /// </summary>
        [Fact]
        public void CreateAlliance_FounderLeadsItInTheAllianceMenu()
        {
            using (PlayerRun run = AllianceRun(AllianceData.CreationCost))
            {
                List<string> screens = run.Play(ToAllianceSelection("lead@example.com").Concat(new[]
                {
                    "screens",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 30",
                }).Concat(StartCreating).Concat(NameAndFound("Iron Wolves")).Concat(new[]
                {
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 200",
                    "screens",
                }).ToArray());

                Assert.Contains("ModalAlert/Content/Title  [Text] \"No alliances\"", screens[0]);
                Assert.Contains("AllianceMenu/Content/Header/AllianceName  [Text] \"Iron Wolves\"", screens[1]);
                Assert.Contains("AllianceMenu/Content/Header/AllianceMembers  [Text] \"1\"", screens[1]);
                Assert.Contains("AllianceMenu/Content/Panel_Base_Home/Announcement/EditAnnouncementButton  [Button]", screens[1]);

                var account = run.Server.Handlers.Accounts.All.Single().Data.account;
                AllianceData alliance = run.Server.Handlers.Alliances.Single();
                Assert.Equal(0, account.Gems);
                Assert.Equal(alliance.AllianceGuid, account.AllianceGuid);
                Assert.Equal(AllianceRanks.Leader, alliance.Members[account.AccountID].Rank);

                run.Server.Handlers.Alliances.Clear();
                List<string> restart = run.Play("wait 1500 BattleMenu/DragPanel/CampaignButton", "screens");
                Assert.Contains("BattleMenu/DragPanel/CampaignButton", restart[0]);
            }
        }

        /// <summary>
        /// Another account's alliance holds the name: the client's "name taken" alert leads back to
        /// naming, and the gems the client took on submitting come back, so a second name founds
        /// the alliance.
        /// </summary>
        [Fact]
        public void CreateAlliance_NameTakenAsksForAnotherName()
        {
            using (PlayerRun run = AllianceRun(AllianceData.CreationCost))
            {
                run.Server.Handlers.Alliances.Add(Alliance("Iron Wolves", 99, "Founder"));
                List<string> screens = run.Play(ToAllianceSelection("lead@example.com").Concat(StartCreating).Concat(NameAndFound("Iron Wolves")).Concat(new[]
                {
                    "screens",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 100",
                }).Concat(NameAndFound("Iron Bears")).Concat(new[]
                {
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 200",
                    "screens",
                }).ToArray());

                Assert.Contains("ModalAlert/Content/Title  [Text] \"Name taken\"", screens[0]);
                Assert.Contains("AllianceMenu/Content/Header/AllianceName  [Text] \"Iron Bears\"", screens[1]);
                Assert.Equal(0, run.Server.Handlers.Accounts.All.Single().Data.account.Gems);
            }
        }

        /// <summary>
        /// A new account's gems fall short of the creation cost: the client offers gems instead of
        /// asking for a name, and nothing reaches the server.
        /// </summary>
        [Fact]
        public void CreateAlliance_WithoutEnoughGemsOffersGems()
        {
            using (PlayerRun run = AllianceRun(AllianceData.CreationCost - 1))
            {
                List<string> screens = run.Play(ToAllianceSelection("lead@example.com").Concat(new[]
                {
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 30",
                }).Concat(StartCreating).Concat(new[] { "screens" }).ToArray());

                Assert.Contains("ModalGemOffer", screens[0]);
                Assert.DoesNotContain("TextInputDialogue", screens[0]);
                Assert.Empty(run.Server.Handlers.Alliances);
            }
        }
    }
}
