using System;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

namespace Norvelia.Player
{
    /// <summary>
    /// What the engine's player does for the game: builds the first scene's object (ManagerInit with
    /// the values the scene gives it), runs the frame loop and passes on the user's input. The
    /// console program and the tests drive the game through this class.
    /// </summary>
    public class PlayerSession
    {
        /// <summary>
        /// The server the client asks the routing host for: the stand-in on this machine.
        /// </summary>
        public ServerTypes ConnectionType = ServerTypes.Local;

        /// <summary>
        /// The build's version; the server turns away a client whose version code is below its own.
        /// </summary>
        public float GameVersion = 1.0f;
        public int GameVersionCode = 1;

        public InAppBilling.BillingAPIs DefaultBillingAPI = InAppBilling.BillingAPIs.None;

        public GameObject Manager { get; private set; }

        public bool QuitRequested
        {
            get { return EnginePlayer.QuitRequested; }
        }

        /// <summary>
        /// Loads the first scene: one object holding ManagerInit, its inspector values set before
        /// it wakes. Its Start runs on the first frame.
        /// </summary>
        public void Start(bool realTime)
        {
            EnginePlayer.RealTimePacing = realTime;

            Manager = new GameObject("ManagerInit");
            Manager.SetActive(false);
            ManagerInit init = Manager.AddComponent<ManagerInit>();
            init.ConnectionType = ConnectionType;
            init._gameVersion = GameVersion;
            init._gameVersionCode = GameVersionCode;
            init.DefaultBillingAPI = DefaultBillingAPI;
            Manager.SetActive(true);
        }

        public void RunFrame()
        {
            EnginePlayer.RunFrame();
        }

        public string Wait(int frames)
        {
            EnginePlayer.RunFrames(frames);
            return "waited " + frames + " frames";
        }

        /// <summary>
        /// Runs frames until an active object is at the path; false if maxFrames ran out first.
        /// </summary>
        public bool WaitFor(string path, int maxFrames)
        {
            return EnginePlayer.RunUntil(() => EnginePlayer.FindActive(path) != null, maxFrames);
        }

        public string Click(string path)
        {
            return EnginePlayer.Click(path) ? "clicked " + path : "not clicked: " + path;
        }

        public string Point(string path)
        {
            return EnginePlayer.Point(path) ? "pointing at " + path : "not pointing: " + path;
        }

        public string Type(string path, string text)
        {
            return EnginePlayer.Type(path, text) ? "typed into " + path : "not typed: " + path;
        }

        public string Choose(string path, string option)
        {
            return EnginePlayer.Choose(path, option) ? "chose " + option + " at " + path : "not chosen: " + path;
        }

        /// <summary>
        /// Presses a key (a KeyCode name, e.g. BackQuote) for the next frame.
        /// </summary>
        public string Key(string name)
        {
            KeyCode key;
            if (!Enum.TryParse(name, out key))
            {
                return "no such key: " + name;
            }
            Input.PressKey(key);
            return "pressed " + name;
        }

        public string Screens()
        {
            return EnginePlayer.DescribeScreens();
        }

        public void Quit()
        {
            EnginePlayer.Shutdown();
        }
    }
}
