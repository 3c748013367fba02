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
        /// Registers the device's account from the settings menu with an e-mail and password.
        /// </summary>
        private static string[] Register(string email, string password)
        {
            return new[]
            {
                "click MenuBarTopMain/Container/Buttons/BackButton",
                "wait 100",
                "click SettingsMenu/Content/Account_Unregistered/RegisterButton",
                "wait 100",
                "click ModalRegisterAccount/Content/SelectRegistrationOption/EmailButton",
                "type ModalRegisterAccount/Content/WithEmail/EmailInput " + email,
                "type ModalRegisterAccount/Content/WithEmail/EmailConfirmInput " + email,
                "type ModalRegisterAccount/Content/WithEmail/PasswordInput " + password,
                "type ModalRegisterAccount/Content/WithEmail/PasswordConfirmInput " + password,
                "click ModalRegisterAccount/Content/WithEmail/SubmitButton",
                "wait 300",
                "click ModalUnlockedCharacters/Modal",
                "wait 100",
                "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                "wait 100",
                "click ModalEnterReferAFriendCode/Content/Main/SkipButton",
                "wait 150",
            };
        }

        private static string[] SignIn(string email, string password)
        {
            return new[]
            {
                "wait 300",
                "click LoginMenu/Panel_Startup/LoginNowButton",
                "type LoginMenu/Panel_Login/EmailInput " + email,
                "type LoginMenu/Panel_Login/PasswordInput " + password,
                "click LoginMenu/Panel_Login/LoginButton",
                "wait 400",
            };
        }

        [Fact]
        public void NewUser_ChoosesName_Registers_AndSignsInOnAnotherDevice()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Server.Handlers.NewAccountSettings.TutorialProgress = 0;
                // The intro tutorial: two dialogues, the chest, the unlocked character, the
                // name request, then the closing dialogue.
                string[] tutorial =
                {
                    "click ModalCharacterDialogue/Modal",
                    "wait 120",
                    "click ModalCharacterDialogue/Modal",
                    "wait 200",
                    "click ModalChest/Modal",
                    "wait 700",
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
                };
                List<string> first = run.Play(PlayerRun.ToMainMenu.Concat(tutorial).Concat(Register("aldric@example.com", "secret123")).Concat(new[] { "screens" }).ToArray());
                Assert.Contains("Account_Registered/RegisteredEmail  [Text] \"aldric@example.com\"", first[0]);

                // Another device: a new data folder.
                Directory.Delete(run.DataFolder, true);
                List<string> second = run.Play(SignIn("aldric@example.com", "secret123").Concat(new[] { "screens", "click MenuBarTopMain/Container/Stats", "wait 100", "screens" }).ToArray());

                // The currencies the server holds for the account.
                NewAccountSettings start = GameData.Load(AppContext.BaseDirectory).NewAccount;
                Assert.Contains("Gold/GoldText  [Text] \"" + start.Gold + "\"", second[0]);
                Assert.Contains("Gems/GemsText  [Text] \"" + start.Gems + "\"", second[0]);
                Assert.Contains("ModalCastleInfo/Content/PlayerName  [Text] \"Aldric\"", second[1]);
            }
        }

        [Fact]
        public void SignIn_EmptyEmailIsRefusedByTheClient_WrongPasswordShowsTheServersRefusal()
        {
            using (PlayerRun run = new PlayerRun())
            {
                run.Play(PlayerRun.ToMainMenu.Concat(Register("brenna@example.com", "secret123")).ToArray());

                // The other device's guest account has no tutorial progress, so it starts at the login menu.
                run.Server.Handlers.NewAccountSettings.TutorialProgress = 0;
                Directory.Delete(run.DataFolder, true);
                List<string> screens = run.Play(
                    "wait 300",
                    "click LoginMenu/Panel_Startup/LoginNowButton",
                    "type LoginMenu/Panel_Login/PasswordInput secret123",
                    "click LoginMenu/Panel_Login/LoginButton",
                    "wait 60",
                    "screens",
                    "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                    "wait 60",
                    "type LoginMenu/Panel_Login/EmailInput brenna@example.com",
                    "type LoginMenu/Panel_Login/PasswordInput wrongpass1",
                    "click LoginMenu/Panel_Login/LoginButton",
                    "wait 200",
                    "screens");

                Assert.Contains("ModalAlert/Content/Body  [Text] \"Please enter your e-mail address.\"", screens[0]);
                Assert.Contains("ModalAlert/Content/Body  [Text] \"The e-mail address or password is wrong.\"", screens[1]);
                Assert.Contains("LoginMenu/Panel_Login/LoginButton", screens[1]);
                Assert.DoesNotContain("MenuBarBottomMain", screens[1]);
            }
        }
    }
}
