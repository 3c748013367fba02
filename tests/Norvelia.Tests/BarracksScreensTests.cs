/*
 * Two end-to-end tests drive the game client through scripted command lists against the in-process
 * server, then check screen dumps and the server's stored account. Each test first changes
 * `NewAccountSettings` so the account the run creates starts with the gold, orbs, characters or
 * crates the scenario needs. The commands go to `run.Play` as one array: `PlayerRun.ToMainMenu`
 * first, then the clicks and waits for this scenario. Each "screens" command adds one dump to the
 * list `Play` returns, so `screens[n]` is the (n+1)th dump in command order. A wait that names a
 * path waits for that element, and a bare number only pauses.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using TorlaNex.MightAndMayhem.Client.Data;
using Xunit;

namespace Norvelia.Tests
{
    public class BarracksScreensTests
    {
        /// <summary>
        /// Grid cards are addressed in clone order: the bare path is the first card and "#2" the
        /// second. The assertions show the first card is the Knight, since selecting it shows
        /// "Knight Captain".
        /// </summary>
        const string Knight = "click BarracksMenu/CharacterScrollPanel/CharacterGrid/CharacterTemplate(Clone)";
        const string Archer = "click BarracksMenu/CharacterScrollPanel/CharacterGrid/CharacterTemplate(Clone)#2";
        /// <summary>
        /// The alert's first button confirms, and OtherBattleTests uses "#2" on the same grid to
        /// decline.
        /// </summary>
        const string AlertYes = "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)";
        const string DialogueTap = "click ModalCharacterDialogue/Modal";
        const string Home = "click MenuBarTopMain/Container/Buttons/BackButton";

        /// <summary>
        /// The account holds a fighter crate: the barracks' first crate dialogue, then from the
        /// main menu's second visit the Priestess's prompt leads into the barracks, and the main
        /// menu does not show it again. A level 25 Knight evolves for 5000 gold into a Knight
        /// Captain whose health and power the server raises by a quarter; the crate panel's View
        /// all lists the player's ten fighters (no enemies); a premium crate (300 orbs) brings a
        /// Paladin, who is dismissed for 200 orbs.
        /// </summary>
        [Fact]
        public void EvolveAndDismiss_ChangeTheFighterAndTheRoster()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // These settings are read when the run creates the account, so they must be set
                // before `Play` is called.
                NewAccountSettings settings = run.Server.Handlers.NewAccountSettings;
                // Exactly the evolution's price, so the gold shown afterwards is asserted as "0".
                settings.Gold = 5000;
                // Enough for one premium crate; dismissing the Paladin refunds 200, so 300 - 300 +
                // 200 leaves the 200 asserted on screen and in the account.
                settings.Orbs = 300;
                // Character ids 1, 2 and 3, the order the roster assertion checks after the
                // Paladin has come and gone.
                settings.StartingCharacters = new List<CharacterData> { new CharacterData(1, 25, 1), new CharacterData(2, 1, 1), new CharacterData(3, 1, 1) };
                settings.StandardCharacterCrates = 1;
                var commands = PlayerRun.ToMainMenu.Concat(new[]
                {
                    "click MenuBarBottomMain/Container/LeftAnchorBar/BarracksButton", "wait 200 ModalCharacterDialogue/Modal", "wait 60",
                    DialogueTap, "wait 30", DialogueTap, "wait 60",
                    Home, "wait 300 ModalCharacterDialogue/Modal", "wait 60", "screens",
                    DialogueTap, "wait 30", DialogueTap, "wait 100 ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox", "wait 30",
                    "click ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox", "wait 200",
                    "click BarracksMenu/SelectionPanel/EvolveButton", "wait 60",
                    "click ModalCharacterEvolution/Content/UpgradeButton", "wait 300",
                    Archer, "wait 30", Knight, "wait 30", "screens",
                    "click BarracksMenu/Anchor_CrateButtons/PremiumCratesButton", "wait 30",
                    "click BarracksMenu/CratePanel/ViewAllButton", "wait 60", "screens",
                    "click ModalCharacterEncyclopedia/Content/CloseButton", "wait 60",
                    "click BarracksMenu/CratePanel/OpenCrateButton", "wait 500 BarracksMenu/SelectionPanel/DestroyCharacterButton", "wait 30",
                    "click BarracksMenu/SelectionPanel/DestroyCharacterButton", "wait 60",
                    "click ModalDestroyCharacter/Content/DestroyButton", "wait 30", AlertYes, "wait 120", "screens",
                    Home, "wait 300", "screens",
                });
                // The five "screens" commands give five dumps: the main menu's prompt, the evolved
                // Knight, the View all list, the roster after the dismissal, and the main menu
                // again.
                List<string> screens = run.Play(commands.ToArray());

                // This dump follows the return Home, so the prompt is checked on the main menu's
                // second visit rather than in the barracks.
                Assert.Contains("ModalCharacterDialogue/Anchor/Textbox/Dialogue  [Text] \"You hold a fighter crate, commander!\"", screens[0]);
                // The dump is taken after selecting the Archer and then the Knight, so the panel
                // shows the Knight again with his new stats.
                Assert.Contains("SelectionPanel/Name  [Text] \"Knight Captain\"", screens[1]);
                // A quarter raise traced backwards: 3200 is 2560 × 1.25 and 275 is 220 × 1.25.
                Assert.Contains("StatsContainer/Health  [Text] \"3200\"", screens[1]);
                Assert.Contains("StatsContainer/Power  [Text] \"275\"", screens[1]);
                Assert.Contains("Gold/GoldText  [Text] \"0\"", screens[1]);
                const string AllFighters = "ModalCharacterEncyclopedia/Content/Grid/Template(Clone)/Grid/Template(Clone)";
                // Entry "#10" present and "#11" absent pins the list at exactly ten entries.
                Assert.Contains(AllFighters + "#10", screens[2]);
                Assert.DoesNotContain(AllFighters + "#11", screens[2]);
                Assert.Contains("Orbs/OrbsText  [Text] \"200\"", screens[3]);
                // The roster is back to three cards after the Paladin joined as a fourth and was
                // dismissed.
                Assert.Contains("CharacterGrid/CharacterTemplate(Clone)#3", screens[3]);
                Assert.DoesNotContain("CharacterGrid/CharacterTemplate(Clone)#4", screens[3]);
                // The shared server holds only the one account this run created, so `Single` finds
                // it and fails if the run made another.
                AccountData account = run.Server.Handlers.Accounts.All.Single().Data.account;
                Assert.Equal(200, account.Orbs);
                Assert.Equal(new[] { 1, 2, 3 }, account.CHaracters.Select(c => c.CharacterId));
                // The first character is the evolved Knight, and the stored value after one
                // evolution is 2.
                Assert.Equal(2, account.CHaracters[0].Evolution);
                // The prompt led into the barracks once, and the main menu does not show it again.
                Assert.DoesNotContain("You hold a fighter crate", screens[4]);
                Assert.Contains(ContextualTutorials.BarracksVisited, account.ContextualTutorials);
            }
        }
    }

    public class WorkshopScreensTests
    {
        const string AlertYes = "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)";
        const string DialogueTap = "click ModalCharacterDialogue/Modal";

        /// <summary>
        /// The first visit's Iron Sword and a crate's Oak Shield are recycled together for 200 gold;
        /// the next crate's item shows in the emptied grid. Worn by the Knight, it is upgraded to
        /// level 2 for 50 gold.
        /// </summary>
        [Fact]
        public void MassRecycleAndUpgradeItem_ChangeItemsAndGold()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // Two standard item crates: one is opened before the mass recycle and the second
                // after it.
                NewAccountSettings settings = run.Server.Handlers.NewAccountSettings;
                settings.StandardItemCrates = 2;
                settings.Orbs = 0;
                var commands = PlayerRun.ToMainMenu.Concat(new[]
                {
                    "click MenuBarBottomMain/Container/LeftAnchorBar/WorkshopButton", "wait 200",
                    DialogueTap, "wait 30", DialogueTap, "wait 300", DialogueTap, "wait 30", DialogueTap, "wait 30",
                    "click WorkshopMenu/Anchor_CrateButtons/StandardCratesButton", "wait 60",
                    "click WorkshopMenu/CratePanel/OpenButton", "wait 200",
                    "click WorkshopMenu/MassRecycleButton", "wait 60",
                    "click ModalMassRecycle/Content/Grid/Template(Clone)", "click ModalMassRecycle/Content/Grid/Template(Clone)#2",
                    "click ModalMassRecycle/Content/RecycleButton", "wait 30", AlertYes, "wait 120", "screens",
                    "click WorkshopMenu/CratePanel/OpenButton", "wait 200", "screens",
                    "click WorkshopMenu/BarracksButton", "wait 300 ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox", "wait 60",
                    "click ModalTutorialOverlay/HitboxTemplate(Clone)/Container/Hitbox", "wait 60",
                    "click ModalEquipCharacter/Content/EquipButton", "wait 30", AlertYes, "wait 60",
                    "click BarracksMenu/SelectionPanel/EquipmentGrid/EquipmentTemplate(Clone)", "wait 30",
                    "click BarracksMenu/SelectionPanel/EquipmentGrid/EquipmentTemplate(Clone)", "wait 60",
                    "click ModalEquipCharacter/Content/UpgradeButton", "wait 60",
                    "click ModalUpgradeItem/Content/UpgradeButton", "wait 180", "screens",
                });
                // Three dumps: after the mass recycle, after the second crate, and in the upgrade
                // modal.
                List<string> screens = run.Play(commands.ToArray());

                // Both items were recycled, so the grid holds no item card at all.
                Assert.DoesNotContain("ItemsGrid/ItemTemplate(Clone)", screens[0]);
                // The sword and the shield together sold for 200, on top of a starting 1000
                // (BarracksTests shows 1000 - 50 = 950).
                Assert.Contains("Gold/GoldText  [Text] \"1200\"", screens[0]);
                Assert.Contains("ItemsGrid/ItemTemplate(Clone)  [Button]", screens[1]);
                Assert.Contains("WorkshopMenu/SelectionPanel/Name  [Text] \"Iron Sword\"", screens[1]);
                Assert.Contains("ModalUpgradeItem/Content/Level  [Text] \"Level 2\"", screens[2]);
                // 1200 less the 50-gold upgrade gives 1150.
                Assert.Contains("Gold/GoldText  [Text] \"1150\"", screens[2]);
                AccountData account = run.Server.Handlers.Accounts.All.Single().Data.account;
                Assert.Equal(1150, account.Gold);
                // The only item left was put on the Knight, so none remain unequipped.
                Assert.Empty(account.ITems);
                Assert.Equal(1, account.CHaracters[0].EQuippedItems[0].ItemLevel);
            }
        }
    }
}
