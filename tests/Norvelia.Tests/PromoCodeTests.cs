/*
 * Redeems one promo code three times through the client's settings menu: first as a fresh code,
 * then as the same code again, then as a code that stands for no promo. Each "screens" command
 * adds one dump to the list Play returns, so screens[0] to screens[2] follow that order.
 */
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client;
using Xunit;

namespace Norvelia.Tests
{
    public class PromoCodeTests
    {
        /// <summary>
        /// Builds the four commands that open the code dialogue, type the code and confirm it; the
        /// first click is on SettingsMenu, so the script must already be on that menu.
        /// </summary>
        static string[] EnterCode(string code)
        {
            return new[]
            {
                "click SettingsMenu/Content/EnterCodeButton",
                "wait 60",
                "type TextInputDialogue/Content/TextInput " + code,
                "click TextInputDialogue/Content/ButtonGrid/ButtonTemplate(Clone)",
            };
        }

        /// <summary>
        /// gamedata.json's promo 1001 holds 500 gold and 25 gems: its code pays them once; the
        /// same code again, and a code that stands for no promo, get the server's refusal.
        /// </summary>
        [Fact]
        public void PromoCode_PaysItsChestOnce_UsedAndMalformedCodesAreRefused()
        {
            using (PlayerRun run = new PlayerRun())
            {
                string code = PromoCodes.Encode(1001);
                List<string> screens = run.Play(PlayerRun.ToMainMenu
                    .Concat(new[] { "click MenuBarTopMain/Container/Buttons/BackButton", "wait 100" })
                    .Concat(EnterCode(code)).Concat(new[] { "wait 300 ModalChest/TapToOpen", "click ModalChest/Modal", "wait 400", "screens" })
                    .Concat(EnterCode(code)).Concat(new[] { "wait 120 ModalAlert/Content/Body", "wait 40", "screens", "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)", "wait 100" })
                    .Concat(EnterCode("HELLO")).Concat(new[] { "wait 120", "screens" }).ToArray());

                // 1500 gold and 75 gems after the chest mean the account held 1000 and 50 before
                // promo 1001 added its 500 and 25.
                Assert.Contains("Gold/GoldText  [Text] \"1500\"", screens[0]);
                Assert.Contains("Gems/GemsText  [Text] \"75\"", screens[0]);
                Assert.Contains("ModalAlert/Content/Body  [Text] \"This code was already used.\"", screens[1]);
                // Gold still reads 1500 beside the refusal, so the second use paid nothing.
                Assert.Contains("Gold/GoldText  [Text] \"1500\"", screens[1]);
                Assert.Contains("ModalAlert/Content/Body  [Text] \"This code is not valid.\"", screens[2]);
            }
        }
    }
}
