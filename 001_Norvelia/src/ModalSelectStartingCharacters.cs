/*
 * Shows a modal where one button press picks the starting character type, records it in a static
 * field, sends it on, and closes.
 */
using UnityEngine;

public class ModalSelectStartingCharacters : UI_Menu {
    public static ModalSelectStartingCharacters ActiveInstance;

    bool isReady;

    /// <summary>
    /// Static, so the last chosen type outlives the modal, starting as "Human".
    /// </summary>
    public static string TypeSelected = "Human";

    public static void Show() {
        if (ActiveInstance != null)
            return;

        Display("ModalSelectStartingCharacters", false);
    }

    protected override void Awake() {
        base.Awake();

        ActiveInstance = this;

        isReady = true;
    }

    public void OnButtonPressed(string type) {
        if (!isReady)
            return;

        // Cleared before closing so a second press cannot submit again.
        isReady = false;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        Analytics.LogEvent("Starting Characters", "Selected", type);

        TypeSelected = type;

        GameOperations.SetStartingCharacters(type);

        Close();
    }
}
