/*
 * Builds a battle in the tester console's sandbox menu, starts it, forfeits, and goes on through
 * the results back to the main menu and its campaign map. It then checks four screen dumps taken
 * along the way and the sandbox settings stored on the server's only account. Every step runs as
 * one command script in a single Play, so the team edits, battle settings, zone and environment
 * choice all happen in the listed order before StartBattleButton is pressed.
 */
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
        /// third of Banditwood, a starting AP of 5 under an AP limit typed as 0 (held at 1) and a
        /// round limit of 7. The battle plays the two against the other player's knight with 1 AP;
        /// a forfeit ends it on the sandbox results, and the server keeps the settings. Continue
        /// returns to the main menu (its registration reminder tapped through), whose campaign opens.
        /// </summary>
        [Fact]
        public void Sandbox_TesterPlaysTheTeamItBuilt_ToTheSandboxResults()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // Set before the first Play, so the account made on that start carries the Tester
                // flag that the console's sandbox command needs.
                run.Server.Handlers.NewAccountSettings.Flags = AccountFlags.Tester;
                // The dumps come in order: screens[0] on the settings before the start, screens[1]
                // in the battle, screens[2] on the sandbox results, and screens[3] on the campaign
                // map. Paths suffixed #2 address the second of same-named clones.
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
                    "type SandboxMenu/BattleSettings/StartingAP 5", "type SandboxMenu/BattleSettings/APLimit 0", "type SandboxMenu/BattleSettings/RoundLimit 7",
                    "choose SandboxMenu/BattleSettings/ZoneList Banditwood", "wait 10",
                    "choose SandboxMenu/BattleSettings/EnvironmentList Banditwood - 3", "wait 10", "screens",
                    "click SandboxMenu/BattleSettings/StartBattleButton", "wait 900 BattleHUD/Content/EndTurnButton", "wait 30", "screens",
                    "click BattleHUD/Content/PlayerButtonsContainer/ForfeitButton", "wait 300 ModalForfeitMatch/Content/ForfeitButton", "wait 30",
                    "click ModalForfeitMatch/Content/ForfeitButton", "wait 1500 BattleResults_Sandbox/Main_Panel/ContinueButton", "screens",
                    "click BattleResults_Sandbox/Main_Panel/ContinueButton", "wait 300 ModalCharacterDialogue/Modal", "wait 60",
                    "click ModalCharacterDialogue/Modal", "wait 30", "click ModalCharacterDialogue/Modal", "wait 30", "click ModalCharacterDialogue/Modal",
                    "wait 300 ModalRegisterAccount/Content/SkipButton", "wait 60", "click ModalRegisterAccount/Content/SkipButton",
                    "wait 60 ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 60", "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 300 ModalCharacterDialogue/Modal", "wait 60",
                    "click ModalCharacterDialogue/Modal", "wait 30", "click ModalCharacterDialogue/Modal", "wait 30", "click ModalCharacterDialogue/Modal", "wait 60",
                    "click BattleMenu/DragPanel/CampaignButton", "wait 200 BattleMapMenu/Content/MapContainer", "screens",
                }).ToArray());

                Assert.Contains("BattleSettings/EnvironmentList/Label  [Text] \"Banditwood - 3\"", screens[0]);
                // The AP limit field reads 1 even though 0 was typed.
                Assert.Contains("BattleSettings/APLimit  [InputField] \"1\"", screens[0]);
                Assert.Contains("BattleHUD/Content/APContainer/APPoints  [Text] \"1\"", screens[1]);
                // A second character row in the first team shows the added fighter was taken
                // before the battle began.
                Assert.Contains("TeamTemplate(Clone)/Team/TeamCharacterTemplate(Clone)#2", screens[0]);
                Assert.Contains("PlayerTeamGrid/PlayerCharacterTemplate(Clone)#2", screens[1]);
                // The opponent grid has no second entry, so the other player fields one character.
                Assert.DoesNotContain("OpponentTeamGrid/OpponentCharacterTemplate(Clone)#2", screens[1]);
                // Results hold a #2 character row but no #3, so exactly two characters are listed.
                Assert.Contains("BattleResults_Sandbox/Main_Panel/Characters/CharacterTemplate(Clone)#2", screens[2]);
                Assert.DoesNotContain("BattleResults_Sandbox/Main_Panel/Characters/CharacterTemplate(Clone)#3", screens[2]);
                // The campaign map's mission nodes are shown, with neither the results nor the
                // battle HUD left open.
                Assert.Contains("BattleMapMenu/Content/MapContainer/MapTemplate(Clone)/Nodes/MissionNodeTemplate(Clone)", screens[3]);
                Assert.DoesNotContain("BattleResults_Sandbox", screens[3]);
                Assert.DoesNotContain("BattleHUD", screens[3]);
                // Reads the sandbox settings the server kept on the only account.
                BattleDataModel saved = run.Server.Handlers.Accounts.All.Single().Data.account.SandboxData;
                Assert.Equal("e5_3", saved.PrefabName);
                // The stored AP limit is 1, matching the field rather than the typed 0.
                Assert.Equal(new[] { 5, 1, 7 }, new[] { saved.StartingAP, saved.APLimit, saved.RoundLimit });
                // At least one player's team must hold character IDs 1 then 2. SequenceEqual
                // checks order, so a team saved as 2, 1 fails.
                Assert.Contains(saved.Players.Values, p => p.Team.Characters.Select(c => c.CharacterID).SequenceEqual(new[] { 1, 2 }));
            }
        }
    }
}
