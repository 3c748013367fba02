using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using Xunit;

namespace Norvelia.Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// The first-start tutorial after the terms: the intro movie, the tutorial battle (its
        /// overlays ask for taps on the characters, the King Dragon's dialogue, the AI's rounds
        /// between), the outro movie, then the battle menu's intro up to the first mission.
        /// </summary>
        private static readonly string[] Tutorial = new[]
        {
            "wait 1200 ModalNewEnemy/Content/ContinueButton",
            "wait 60",
            "click ModalNewEnemy/Content/ContinueButton",
            "wait 900 ModalTutorialOverlay/Modal",
            "wait 60",
            // Round 1: the Knight strikes the Hellkite tapped.
            "point Characters/c4130e1s1(Clone)",
            "click ModalTutorialOverlay/Modal",
            "wait 30",
            "wait 1200 ModalTutorialOverlay/Modal",
            "wait 60",
            // Round 3: the Sorcerer, her spells, her second spell on the other Hellkite.
            "point Characters/c50e1s1(Clone)",
            "click ModalTutorialOverlay/Modal",
            "wait 60",
            "click ModalTutorialOverlay/Modal",
            "wait 60",
            "click ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox",
            "wait 60",
            "point Characters/c4130e1s1(Clone)#2",
            "click ModalTutorialOverlay/Modal",
            // The King Dragon comes in and speaks.
            "wait 30",
            "wait 1500 ModalCharacterDialogue/Modal",
            "wait 60",
            "click ModalCharacterDialogue/Modal",
            "wait 120",
            "click ModalCharacterDialogue/Modal",
            "wait 120",
            // Round 5: the Knight strikes the dragon, then the Sorcerer's second spell.
            "wait 900 ModalTutorialOverlay/Modal",
            "wait 60",
            "point Characters/c4150e1s1(Clone)",
            "click ModalTutorialOverlay/Modal",
            "wait 200",
            "click Characters/c50e1s1(Clone)",
            "wait 15",
            "click BattleHUD/Content/AbilityContainer/AbilityGrid/AbilityTemplate(Clone)#2",
            "wait 15",
            "click Characters/c4150e1s1(Clone)",
            // The outro, then the battle menu's intro and its battle button.
        }.Concat(BattleMenuIntro("screens")).Concat(new[]
        {
            "click ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox",
            "wait 900 BattleHUD/Content/OpponentName",
            "screens",
        }).ToArray();

        /// <summary>
        /// The battle menu's intro (the tutorial's step 4): two dialogues, the chest, the Bandit
        /// unlocked (the given commands run once its opening has played), the name Aldric and the
        /// closing dialogue.
        /// </summary>
        internal static string[] BattleMenuIntro(params string[] atTheBandit)
        {
            return new[]
            {
                "wait 1500 ModalCharacterDialogue/Modal",
                "wait 60",
                "click ModalCharacterDialogue/Modal",
                "wait 120",
                "click ModalCharacterDialogue/Modal",
                "wait 200",
                "click ModalChest/Modal",
                "wait 900 ModalUnlockedCharacters/Modal",
                "wait 240",
            }.Concat(atTheBandit).Concat(new[]
            {
                "click ModalUnlockedCharacters/Modal",
                "wait 200",
                "click ModalCharacterDialogue/Modal",
                "wait 30",
                "click ModalCharacterDialogue/Modal",
                "wait 120",
                "type ModalSetDisplayName/Content/NameInput Aldric",
                "click ModalSetDisplayName/Content/SubmitButton",
                "wait 150",
                "click ModalCharacterDialogue/Modal",
                "wait 30",
                "click ModalCharacterDialogue/Modal",
                "wait 120",
            }).ToArray();
        }

        [Fact]
        public void NewAccount_PlaysTheTutorialIntoTheFirstMission_AndStartsPastItNextTime()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // Stock data: the tutorial from the start, and the welcome reward, which waits until
                // the battle menu's intro is over.
                run.Server.Handlers.NewAccountSettings.TutorialProgress = 0;
                run.Server.Handlers.NewAccountSettings.WelcomeReward = GameData.Load(AppContext.BaseDirectory).NewAccount.WelcomeReward;
                // A new account is offered the login screen; the quest starts there.
                List<string> first = run.Play(new[]
                {
                    "wait 1200 LoginMenu/Panel_Startup/StartQuestButton",
                    "wait 60",
                    "click LoginMenu/Panel_Startup/StartQuestButton",
                }.Concat(PlayerRun.Terms()).Concat(Tutorial).ToArray());

                Assert.Contains("ModalUnlockedCharacters/CharacterName  [Text] \"Bandit\"", first[0]);
                Assert.Contains("BattleHUD/Content/OpponentName  [Text] \"The Road In\"", first[1]);
                Assert.DoesNotContain("ModalClaimAccountReward", first[1]);
                AccountData account = run.Server.Handlers.Accounts.All.Single().Data.account;
                Assert.Equal(5, account.TutorialProgress);
                Assert.Contains(account.CHaracters, c => c.CharacterId == 27);
                Assert.Contains(ContextualTutorials.Yulia_Dragon_Mod_Tutorial, account.ContextualTutorials);
                Assert.Equal("Aldric", account.DisplayName);

                // The next start on the device, a day later and with the mission left behind (a
                // start resumes a battle it was quit in): the main menu, offering the day's reward and
                // the welcome reward, with the intro chest's 500 gold and 100 gems kept.
                account.LastDailyReward = DateTime.UtcNow.AddDays(-1);
                account.LastBattleState = null;
                List<string> second = run.Play("wait 900 DailyRewardModal/Content/RerollButton", "screens");

                Assert.Contains("DailyRewardModal/Content/RerollButton", second[0]);
                Assert.DoesNotContain("ModalCharacterDialogue", second[0]);
                Assert.Contains("ModalClaimAccountReward/Content/ClaimButton", second[0]);
                Assert.Contains("Gold/GoldText  [Text] \"1500\"", second[0]);
                Assert.Contains("Gems/GemsText  [Text] \"150\"", second[0]);
            }
        }
    }
}
