using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using GameServer;
using Xunit;

// A player test mostly waits on its player's frame loop in real time, so more of them run side by
// side than the machine has cores.
[assembly: CollectionBehavior(MaxParallelThreads = 6)]

namespace Norvelia.Tests
{
    /// <summary>
    /// Plays the game as a user would: the server stand-in runs in-process on a free loopback port,
    /// the player program (examples/Player) runs as its own process with the routing host mapped to
    /// that port, takes the typed commands and quits. Each `screens` command's listing is kept.
    /// </summary>
    public sealed class PlayerRun : IDisposable
    {
        /// <summary>
        /// A new device's first start, up to the main menu, for an account past the tutorial (which
        /// skips the login screen): agree to the terms and the privacy policy. Each modal takes its
        /// taps once its opening has played.
        /// </summary>
        public static readonly string[] ToMainMenu = Terms().Concat(new[]
        {
            "wait 1500 BattleMenu/DragPanel/CampaignButton",
            "wait 120",
        }).ToArray();

        /// <summary>
        /// The terms and the privacy policy, agreed to.
        /// </summary>
        public static string[] Terms()
        {
            return new[]
            {
                "wait 1500 ModalEUToS/Content/AgreeButton",
                "wait 60",
                "click ModalEUToS/Content/AgreeButton",
                "wait 300 ModalEUPrivacy/Content/AcceptButton",
                "wait 60",
                "click ModalEUPrivacy/Content/AcceptButton",
            };
        }

        /// <summary>The password that RegisterByEmail registers with.</summary>
        public const string Password = "secret123";

        /// <summary>
        /// Registration by e-mail from the registration modal's first page: the e-mail and
        /// Password, then the unlocked characters' modal once its opening has played, the
        /// registration's alert, and the friend code skipped.
        /// </summary>
        public static string[] RegisterByEmail(string email)
        {
            return new[]
            {
                "click ModalRegisterAccount/Content/SelectRegistrationOption/EmailButton",
                "wait 60",
                "type ModalRegisterAccount/Content/WithEmail/EmailInput " + email,
                "type ModalRegisterAccount/Content/WithEmail/EmailConfirmInput " + email,
                "type ModalRegisterAccount/Content/WithEmail/PasswordInput " + Password,
                "type ModalRegisterAccount/Content/WithEmail/PasswordConfirmInput " + Password,
                "click ModalRegisterAccount/Content/WithEmail/SubmitButton",
                "wait 900 ModalUnlockedCharacters/Modal",
                "wait 240",
                "click ModalUnlockedCharacters/Modal",
                "wait 100",
                "click ModalAlert/Content/ButtonGrid/ButtonTemplate(Clone)",
                "wait 100",
                "click ModalEnterReferAFriendCode/Content/Main/SkipButton",
                "wait 150",
            };
        }

        public StandInServer Server { get; private set; }
        public string DataFolder { get; private set; }
        private readonly bool _sharesServer;

        /// <summary>
        /// A new server whose new accounts start past the first-start tutorial (a test that plays
        /// the tutorial sets NewAccountSettings.TutorialProgress back to 0) and without the welcome
        /// reward (a test of it sets NewAccountSettings.WelcomeReward).
        /// </summary>
        public PlayerRun()
        {
            Server = new StandInServer();
            Server.Handlers.NewAccountSettings.TutorialProgress = 999;
            Server.Handlers.NewAccountSettings.WelcomeReward = null;
            Server.Start(0);
            DataFolder = Path.Combine(Path.GetTempPath(), "norvelia-test-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// A second device against another run's server (a second account); that run stops the server.
        /// </summary>
        public PlayerRun(StandInServer server)
        {
            Server = server;
            DataFolder = Path.Combine(Path.GetTempPath(), "norvelia-test-" + Guid.NewGuid().ToString("N"));
            _sharesServer = true;
        }

        /// <summary>
        /// Runs the player on the commands (a later run with the same data folder is the same device);
        /// returns the listings of its `screens` commands, in order.
        /// </summary>
        public List<string> Play(params string[] commands)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            start.Environment["UNITY_HOSTS"] = "server-info.example=127.0.0.1:" + Server.Port;
            start.Environment["UNITY_DATA"] = DataFolder;

            StringBuilder output = new StringBuilder();
            using (Process player = Process.Start(start))
            {
                player.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Append(e.Data).Append('\n'); };
                player.ErrorDataReceived += (s, e) => { };
                player.BeginOutputReadLine();
                player.BeginErrorReadLine();
                foreach (string command in commands)
                {
                    player.StandardInput.WriteLine(command);
                }
                player.StandardInput.WriteLine("quit");
                if (!player.WaitForExit(180000))
                {
                    player.Kill();
                }
                player.WaitForExit();
            }

            List<string> screens = new List<string>();
            StringBuilder current = null;
            foreach (string line in output.ToString().Split('\n'))
            {
                if (line == "== screens")
                {
                    current = new StringBuilder();
                }
                else if (current != null)
                {
                    if (line == "--")
                    {
                        screens.Add(current.ToString());
                        current = null;
                        continue;
                    }
                    current.Append(line).Append('\n');
                }
            }
            return screens;
        }

        public void Dispose()
        {
            if (!_sharesServer)
                Server.Stop();
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
        }
    }
}
