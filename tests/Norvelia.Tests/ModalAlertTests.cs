using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Norvelia.Tests
{
    /// <summary>
    /// Tests that run the engine stand-in in the test process share its one scene and frame loop:
    /// they run one at a time and beside nothing else. The player tests each run their own player
    /// process against their own server, side by side.
    /// </summary>
    [CollectionDefinition("Engine in process", DisableParallelization = true)]
    public class EngineInProcess
    {
    }

    [Collection("Engine in process")]
    public class ModalAlertTests
    {
        [Fact]
        public void SecondButton_ClosesTheAlert_AndRunsOnlyItsHandler()
        {
            string pressed = null;
            ModalAlert.ShowAlert("Title", "Body", new Dictionary<string, Action>
            {
                { "First", () => pressed = "First" },
                { "Second", () => pressed = "Second" },
            });
            EnginePlayer.RunFrames(60);

            GameObject alert = EnginePlayer.FindActive("ModalAlert");
            Assert.NotNull(alert);
            Assert.Same(alert, ModalAlert.ActiveInstance.gameObject);
            Assert.Equal("Body", EnginePlayer.FindActive("ModalAlert/Content/Body").GetComponent<Text>().text);

            Button second = null;
            foreach (Button button in alert.GetComponentsInChildren<Button>())
            {
                Text label = button.GetComponentInChildren<Text>();
                if (label != null && label.text == "Second")
                {
                    second = button;
                }
            }
            second.onClick.Invoke();
            EnginePlayer.RunFrames(2);

            Assert.Equal("Second", pressed);
            Assert.True(ModalAlert.ActiveInstance == null);
            Assert.Null(EnginePlayer.FindActive("ModalAlert"));
        }
    }
}
