using UnityEngine.UI;
using UnityEngine;
using TorlaNex.AppUtilities;

/// <summary>
/// Maintenance notice. Its only action quits the application.
/// </summary>
public class ModalSystemMaintenance : UI_Menu
{
    public static ModalSystemMaintenance ActiveInstance;
    private bool isReady = true;

    #region Interface
    // Call this method to open the modal.
    public static void Show()
    {
        // Don't show more than one alert at a time.
        if (ActiveInstance != null)
        {
            return;
        }

        // Show alert.
        UI_Menu.Display("ModalSystemMaintenance", true);
    }

    // Call this method to close the modal if it is open.
    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }
    #endregion

    #region Behaviours
    // Menu is being displayed. Run introduction routine.
    protected override void Awake()
    {
        base.Awake();
        // Setting ActiveInstance makes Show refuse to open a second copy.
        ActiveInstance = this;
        isReady = true;
    }
    #endregion

    #region Callbacks
    public void OnExitTapped()
    {
        if (isReady == false)
        {
            return;
        }

        // In the Unity editor Application.Quit is ignored, so this tap does nothing there.
        Application.Quit();
    }
    #endregion
}
