using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Norvelia.Tests
{
    public class ShopTests
    {
        private static readonly string[] ToTreasureShop = PlayerRun.ToMainMenu.Concat(new[]
        {
            "click MenuBarBottomMain/Container/Currencies/GemPurchaseButton",
            "wait 60",
        }).ToArray();

        /// <summary>
        /// A new account (1000 gold, 50 gems, level 1: gold cap 5000) buys the quarter pack: 1250
        /// gold for 12 gems.
        /// </summary>
        [Fact]
        public void BuyingGoldWithGems_SpendsGemsAndAddsGold()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> screens = run.Play(ToTreasureShop.Concat(new[]
                {
                    "click ShopMenu_Treasure/Grid/GoldTemplate(Clone)",
                    "wait 60",
                    "click ShopConfirmation_Gold/Content/PurchaseButton",
                    "wait 240",
                    "screens",
                }).ToArray());

                Assert.Contains("Gold/GoldText  [Text] \"2250\"", screens[0]);
                Assert.Contains("Gems/GemsText  [Text] \"38\"", screens[0]);
            }
        }

        /// <summary>
        /// After the quarter pack 38 gems are left and the full pack costs 50: the client refuses,
        /// says so and offers a gem pack; nothing is spent.
        /// </summary>
        [Fact]
        public void BuyingGoldWithoutEnoughGems_IsRefusedWithAGemOffer()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> screens = run.Play(ToTreasureShop.Concat(new[]
                {
                    "click ShopMenu_Treasure/Grid/GoldTemplate(Clone)",
                    "wait 60",
                    "click ShopConfirmation_Gold/Content/PurchaseButton",
                    "wait 180",
                    "click ShopMenu_Treasure/Grid/GoldTemplate(Clone)#2",
                    "wait 60",
                    "click ShopConfirmation_Gold/Content/PurchaseButton",
                    "wait 60",
                    "screens",
                }).ToArray());

                Assert.Contains("You do not have enough", screens[0]);
                Assert.Contains("ModalGemOffer/Content/Description  [Text] \"100 gems for ", screens[0]);
                Assert.Contains("Gold/GoldText  [Text] \"2250\"", screens[0]);
                Assert.Contains("Gems/GemsText  [Text] \"38\"", screens[0]);
            }
        }

        /// <summary>
        /// No store pays: the order comes back closed, the client shows its not-completed alert and
        /// no gems are added.
        /// </summary>
        [Fact]
        public void BuyingGemsForMoney_EndsUnpaid()
        {
            using (PlayerRun run = new PlayerRun())
            {
                List<string> screens = run.Play(ToTreasureShop.Concat(new[]
                {
                    "click ShopMenu_Treasure/Grid/GemTemplate(Clone)",
                    "wait 60",
                    "click ShopConfirmation_Gems/Content/PurchaseButton",
                    "wait 240",
                    "screens",
                }).ToArray());

                Assert.Contains("ModalAlert/Content/Title  [Text] \"Purchase closed\"", screens[0]);
                Assert.Contains("Gems/GemsText  [Text] \"50\"", screens[0]);
                Assert.DoesNotContain("ShopConfirmation_Gems", screens[0]);
            }
        }

        /// <summary>
        /// The workshop's first visit gives the first chest item (Iron Sword); the new account's
        /// own item crate then opens to the next chest item, which the workshop shows. A premium
        /// crate (300 gems) opens to the third of its qualities' (3 to 6) items, the Dragon Charm.
        /// </summary>
        [Fact]
        public void OpeningAnItemCrate_ShowsTheItemItHeld()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Server.Handlers.NewAccountSettings.Gems = 350;
                List<string> screens = run.Play(PlayerRun.ToMainMenu.Concat(new[]
                {
                    "click MenuBarBottomMain/Container/LeftAnchorBar/WorkshopButton",
                    "wait 120",
                    "click ModalCharacterDialogue/Modal",
                    "wait 30",
                    "click ModalCharacterDialogue/Modal",
                    "wait 150",
                    "click ModalCharacterDialogue/Modal",
                    "wait 30",
                    "click ModalCharacterDialogue/Modal",
                    "wait 60",
                    "click WorkshopMenu/Anchor_CrateButtons/StandardCratesButton",
                    "wait 60",
                    "click WorkshopMenu/CratePanel/OpenButton",
                    "wait 200",
                    "screens",
                    "click WorkshopMenu/Anchor_CrateButtons/PremiumCratesButton",
                    "wait 60",
                    "click WorkshopMenu/CratePanel/OpenButton",
                    "wait 200",
                    "screens",
                }).ToArray());

                Assert.Contains("WorkshopMenu/SelectionPanel/Name  [Text] \"Oak Shield\"", screens[0]);
                Assert.Contains("Gems/GemsText  [Text] \"350\"", screens[0]);
                Assert.Contains("WorkshopMenu/SelectionPanel/Name  [Text] \"Dragon Charm\"", screens[1]);
                Assert.Contains("Gems/GemsText  [Text] \"50\"", screens[1]);
            }
        }
    }
}
