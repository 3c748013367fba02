/*
 * Checks registration and e-mail sign-in end to end against one server. A first run registers the
 * device's guest account. Deleting the client's data folder then makes the next Play start as a
 * new device, which uses the login menu. NewAccountSettings.TutorialProgress is set before each
 * run, so the account made on that start opens where the script expects: 0 leaves a new guest at
 * the login screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using Xunit;

namespace Norvelia.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Registers the device's account from the settings menu with an e-mail and PlayerRun.Password.
        /// </summary>
        private static string[] Register(string email)
        {
            // BackButton on the main menu's top bar leads to the settings menu, whose
            // unregistered-account panel holds the register button.
            return new[]
            {
                "click MenuBarTopMain/Container/Buttons/BackButton",
                "wait 100",
                "click SettingsMenu/Content/Account_Unregistered/RegisterButton",
                "wait 100",
            }.Concat(PlayerRun.RegisterByEmail(email)).ToArray();
        }

        private static string[] SignIn(string email, string password)
        {
            // Waits for the start panel's login button, signs in with the given address and
            // password, then waits on the main menu's gold text before one more wait.
            return new[]
            {
                "wait 1200 LoginMenu/Panel_Startup/LoginNowButton",
                "wait 60",
                "click LoginMenu/Panel_Startup/LoginNowButton",
                "type LoginMenu/Panel_Login/EmailInput " + email,
                "type LoginMenu/Panel_Login/PasswordInput " + password,
                "click LoginMenu/Panel_Login/LoginButton",
                "wait 1500 MenuBarBottomMain/Container/Currencies/Gold/GoldText",
                "wait 120",
            };
        }

        [Fact]
        public void NewUser_ChoosesName_Registers_AndSignsInOnAnotherDevice()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // The account starts at the tutorial's outro, which leads into the battle menu's intro.
                run.Server.Handlers.NewAccountSettings.TutorialProgress = 3;
                // first[0], the only dump, is taken on the settings menu after registration.
                List<string> first = run.Play(PlayerRun.ToMainMenu.Concat(TutorialTests.BattleMenuIntro()).Concat(Register("aldric@example.com")).Concat(new[] { "screens" }).ToArray());
                Assert.Contains("Account_Registered/RegisteredEmail  [Text] \"aldric@example.com\"", first[0]);

                // Another device: a new data folder, whose new guest account has not begun the tutorial
                // and so starts at the login screen.
                Directory.Delete(run.DataFolder, true);
                run.Server.Handlers.NewAccountSettings.TutorialProgress = 0;
                // second[0] is taken on the main menu after sign-in; second[1] is taken after the
                // castle stats panel is opened.
                List<string> second = run.Play(SignIn("aldric@example.com", PlayerRun.Password).Concat(new[] { "screens", "click MenuBarTopMain/Container/Stats", "wait 100", "screens" }).ToArray());

                // The currencies the server holds for the account: the new account's and the intro
                // chest's 500 gold and 100 gems.
                NewAccountSettings start = GameData.Load(AppContext.BaseDirectory).NewAccount;
                // Expected figures are read from the game data in the test output folder, so they
                // follow its new-account defaults rather than fixed numbers.
                Assert.Contains("Gold/GoldText  [Text] \"" + (start.Gold + 500) + "\"", second[0]);
                Assert.Contains("Gems/GemsText  [Text] \"" + (start.Gems + 100) + "\"", second[0]);
                // The first run's data folder was deleted, so the name shown here comes from the
                // account held on the server.
                Assert.Contains("ModalCastleInfo/Content/PlayerName  [Text] \"Aldric\"", second[1]);
            }
        }

        [Fact]
        public void SignIn_EmptyEmailIsRefusedByTheClient_WrongPasswordShowsTheServersRefusal()
        {
            using (PlayerRun run = new PlayerRun())
            {
                // Registers brenna so the address exists on the server before the login attempts.
                run.Play(PlayerRun.ToMainMenu.Concat(Register("brenna@example.com")).ToArray());

                Directory.Delete(run.DataFolder, true);
                run.Server.Handlers.NewAccountSettings.TutorialProgress = 0;
                // Only the password is typed first, so screens[0] holds the client's refusal of an
                // empty address. After the alert is dismissed, the address goes in with a wrong
                // password, and screens[1] holds the server's answer.
                List<string> screens = run.Play(
                    "wait 1200 LoginMenu/Panel_Startup/LoginNowButton",
                    "wait 60",
                    "click LoginMenu/Panel_Startup/LoginNowButton",
                    "type LoginMenu/Panel_Login/PasswordInput " + PlayerRun.Password,
                    "click LoginMenu/Panel_Login/LoginButton",
                    "wait 60",
                    "screens",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 60",
                    "type LoginMenu/Panel_Login/EmailInput brenna@example.com",
                    "type LoginMenu/Panel_Login/PasswordInput wrongpass1",
                    "click LoginMenu/Panel_Login/LoginButton",
                    "wait 600 ModalAlert/Content/Body",
                    "wait 30",
                    "screens");

                Assert.Contains("ModalAlert/Content/Body  [Text] \"Please enter your e-mail address.\"", screens[0]);
                Assert.Contains("ModalAlert/Content/Body  [Text] \"The e-mail address or password is wrong.\"", screens[1]);
                // Still on the login panel with no main menu bar: the failed sign-in left the
                // client where it was.
                Assert.Contains("LoginMenu/Panel_Login/LoginButton", screens[1]);
                Assert.DoesNotContain("MenuBarBottomMain", screens[1]);
            }
        }
    }
}
