using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using Xunit;

namespace Norvelia.Tests
{
    public class SandboxTests
    {
        /// <summary>
        /// A tester builds a battle in the console's sandbox: the first player (the one the tester
        /// plays) gets an archer beside its knight, both players a simple AI, the battlefield the
        /// ruined castle. The battle plays the two against the other player's knight; a forfeit
        /// ends it on the sandbox results, and the server keeps the settings.
        /// </summary>
        [Fact]
        public void Sandbox_TesterPlaysTheTeamItBuilt_ToTheSandboxResults()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Server.Handlers.NewAccountSettings.Flags = AccountFlags.Tester;
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(new[]
                {
                    "key BackQuote", "wait 10",
                    "type ModalCommandConsole/Content/CommandLine sandbox", "key Return", "wait 100 SandboxMenu/BattleSettings/StartBattleButton",
                    "click SandboxMenu/BattleSettings/TeamGrid/TeamTemplate(Clone)/EditButton", "wait 30",
                    "click SandboxMenu/AccountSettings/TeamCharacterGrid/AddTeamCharacterButton", "wait 30",
                    "click SandboxMenu/SelectFighterPanel/CharacterGrid/CharacterTemplate(Clone)#2", "wait 30",
                    "click SandboxMenu/SelectFighterPanel/SelectButton", "wait 30",
                    "choose SandboxMenu/AccountSettings/PlayerAIType Simple", "wait 10",
                    "click SandboxMenu/AccountSettings/ReturnButton", "wait 30",
                    "click SandboxMenu/BattleSettings/TeamGrid/TeamTemplate(Clone)#2/EditButton", "wait 30",
                    "choose SandboxMenu/AccountSettings/PlayerAIType Simple", "wait 10",
                    "click SandboxMenu/AccountSettings/ReturnButton", "wait 30",
                    "choose SandboxMenu/BattleSettings/ZoneList Tutorial", "wait 10", "screens",
                    "click SandboxMenu/BattleSettings/StartBattleButton", "wait 900 BattleHUD/Content/EndTurnButton", "wait 30", "screens",
                    "click BattleHUD/Content/PlayerButtonsContainer/ForfeitButton", "wait 300 ModalForfeitMatch/Content/ForfeitButton", "wait 30",
                    "click ModalForfeitMatch/Content/ForfeitButton", "wait 1500 BattleResults_Sandbox/Main_Panel/ContinueButton", "screens",
                }).ToArray());

                Assert.Contains("BattleSettings/EnvironmentList/Label  [Text] \"Tutorial - Ruined Castle\"", screens[0]);
                Assert.Contains("TeamTemplate(Clone)/Team/TeamCharacterTemplate(Clone)#2", screens[0]);
                Assert.Contains("PlayerTeamGrid/PlayerCharacterTemplate(Clone)#2", screens[1]);
                Assert.DoesNotContain("OpponentTeamGrid/OpponentCharacterTemplate(Clone)#2", screens[1]);
                Assert.Contains("BattleResults_Sandbox/Main_Panel/Characters/CharacterTemplate(Clone)#2", screens[2]);
                Assert.DoesNotContain("BattleResults_Sandbox/Main_Panel/Characters/CharacterTemplate(Clone)#3", screens[2]);
                BattleDataModel saved = run.Server.Handlers.Accounts.All.Single().Data.account.SandboxData;
                Assert.Equal("e26_1", saved.PrefabName);
                Assert.Contains(saved.Players.Values, p => p.Team.Characters.Select(c => c.CharacterID).SequenceEqual(new[] { 1, 2 }));
            }
        }
    }
}
