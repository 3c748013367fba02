/*
 * Three barracks and workshop scenarios run against a fresh account and check both the screens and
 * the stored account. They cover boosting a level with orbs, upgrading and then recycling the
 * first workshop item, and equipping that item on one character. `FirstWorkshopVisit` is the
 * shared prefix that gives the account its Iron Sword before the later steps use it. `AccountOf`
 * and `ItemCount` read the server's copy of the account after the run.
 */
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using Xunit;

namespace Norvelia.Tests
{
    public class BarracksTests
    {
        const string Barracks = "click MenuBarBottomMain/Container/LeftAnchorBar/BarracksButton";
        const string Boost = "click BarracksMenu/SelectionPanel/BoostButtonContainer/BoostButton";
        const string SecondCharacter = "click BarracksMenu/CharacterScrollPanel/CharacterGrid/CharacterTemplate(Clone)#2";
        const string DialogueTap = "click ModalCharacterDialogue/Modal";

        /// <summary>
        /// The workshop's first visit: its tutorial dialogue, after which the account is given its
        /// first item (an Iron Sword), then the second dialogue.
        /// </summary>
        static readonly string[] FirstWorkshopVisit =
        {
            "click MenuBarBottomMain/Container/LeftAnchorBar/WorkshopButton", "wait 200",
            DialogueTap, "wait 30", DialogueTap, "wait 300",
            DialogueTap, "wait 30", DialogueTap, "wait 30",
        };

        /// <summary>
        /// The run's server holds a single account, so `Single` returns it and throws if there were
        /// more.
        /// </summary>
        static AccountData AccountOf(PlayerRun run)
        {
            return run.Server.Handlers.Accounts.All.Single().Data.account;
        }

        [Fact]
        public void Boost_SpendsOrbsAndRaisesTheLevel()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // A tap boosts one orb; the new account's 50 orbs, 20 of them for level 2.
                var commands = PlayerRun.ToMainMenu.Concat(new[] { Barracks, "wait 200" })
                    .Concat(Enumerable.Repeat(new[] { Boost, "wait 15" }, 22).SelectMany(c => c))
                    .Concat(new[] { "wait 100", "screens", SecondCharacter, "wait 100" });
                // The dump is taken before the second character is selected, so it shows the
                // client's count; the account is checked after that selection.
                List<string> screens = run.Play(commands.ToArray());

                Assert.Contains("SelectionPanel/StatsContainer/Level  [Text] \"Level 2\"", screens[0]);
                Assert.Contains("Orbs/OrbsText  [Text] \"30\"", screens[0]);
                // The boost is sent when another character is selected.
                AccountData account = AccountOf(run);
                Assert.Equal(30, account.Orbs);
                Assert.Equal(2, account.CHaracters[0].Level);
            }
        }

        [Fact]
        public void WorkshopUpgradeAndRecycle_ChangeLevelAndGold()
        {
            using (PlayerRun run = new PlayerRun())
            {
                var commands = PlayerRun.ToMainMenu.Concat(FirstWorkshopVisit).Concat(new[]
                {
                    "click WorkshopMenu/SelectionPanel/UpgradeButton", "wait 300", "screens",
                    "click WorkshopMenu/SelectionPanel/RecycleButton", "wait 60",
                    "click ModalRecycleItem/Content/RecycleButton", "wait 200", "screens",
                });
                List<string> screens = run.Play(commands.ToArray());

                // Level 1 to 2 costs 50 gold; at level 2 the sword sells for 200.
                Assert.Contains("WorkshopMenu/SelectionPanel/Quality  [Text] \"Level 2\"", screens[0]);
                // 1000 starting gold less the 50 for level 2.
                Assert.Contains("Gold/GoldText  [Text] \"950\"", screens[0]);
                // 950 plus the sword's 200 at level 2.
                Assert.Contains("Gold/GoldText  [Text] \"1150\"", screens[1]);
                AccountData account = AccountOf(run);
                Assert.Equal(1150, account.Gold);
                Assert.Empty(account.ITems);
            }
        }

        [Fact]
        public void EquippedItem_IsNoLongerOfferedToAnotherCharacter()
        {
            using (PlayerRun run = new PlayerRun())
            {
                var commands = PlayerRun.ToMainMenu.Concat(FirstWorkshopVisit).Concat(new[]
                {
                    "click WorkshopMenu/BarracksButton", "wait 200",
                    "click BarracksMenu/SelectionPanel/EquipmentGrid/EmptySlotTemplate(Clone)", "wait 60",
                    "click ModalEquipCharacter/Content/EquipButton", "wait 60",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 100", "screens",
                    SecondCharacter, "wait 100",
                    "click BarracksMenu/SelectionPanel/EquipmentGrid/EmptySlotTemplate(Clone)", "wait 60", "screens",
                });
                List<string> screens = run.Play(commands.ToArray());

                // After confirming the equip, the first character's slot shows an item card in
                // place of the empty slot.
                Assert.Contains("BarracksMenu/SelectionPanel/EquipmentGrid/EquipmentTemplate(Clone)", screens[0]);
                // The second character's empty slot offers nothing, because the only item is
                // already worn.
                Assert.Contains("ModalEquipCharacter/Content/NoItemsOwned", screens[1]);
                AccountData account = AccountOf(run);
                Assert.Empty(account.ITems);
                Assert.Equal(1, ItemCount(account.CHaracters[0]));
                Assert.Equal(0, ItemCount(account.CHaracters[1]));
            }
        }

        /// <summary>
        /// Counts filled slots; a slot may be null or hold `ItemId` 0, and both count as empty.
        /// </summary>
        static int ItemCount(CharacterData character)
        {
            return character.EQuippedItems.Count(i => i != null && i.ItemId != 0);
        }
    }
}
