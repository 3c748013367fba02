/*
 * Screen that offers to reconnect or quit. On opening it hides the wait screen and unloads the
 * battle manager, and an instance-level isReady flag blocks further taps once a reconnect starts.
 */
using UnityEngine;

public class NonconsentMenu : UI_Menu
{
    // Instance
    public static NonconsentMenu ActiveInstance = null;

    private bool isReady = true;

    // Menu functions
    public static void Show()
    {
        // Prevent two duplicate instances
        if (ActiveInstance != null)
        {
            return;
        }

        Display("NonconsentMenu", true);
    }
    public static void Hide()
    {
        // Do not close a non-existing instance
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    // Lifetime
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        ModalWaitScreen.Hide();

        ActiveInstance = this;
        this.isReady = true;

        BattleManager.Unload();
    }

    // Function Helpers
    void Reconnect()
    {
        // Cleared first, so another Reconnect or Close tap is ignored while networking resets and
        // the menu closes.
        this.isReady = false;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Disconnect
        Game.ResetNetworking();

        // Close
        this.Close();
    }
    void ResetReady()
    {
        this.isReady = true;
    }
    

    // Callbacks
    public void OnReconnectTapped()
    {
        if (!this.isReady)
        {
            return;
        }

        this.Reconnect();
    }
    public void OnCloseTapped()
    {
        if (!this.isReady)
        {
            return;
        }

        Application.Quit();
    }
    
}
