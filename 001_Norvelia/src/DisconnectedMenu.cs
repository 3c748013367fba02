/*
 * Shown when the connection is lost. Awake hides the wait screen and unloads any battle. Reconnect
 * resets networking and closes the menu, while the close button quits the application.
 */
using UnityEngine;

public class DisconnectedMenu : UI_Menu
{
	public static DisconnectedMenu ActiveInstance;
	
	private bool isReady = true;
	
	public static void Show()
	{
		if (ActiveInstance != null) return;
		Display("DisconnectedMenu", true);
	}
	
	public static void Hide()
	{
		if (ActiveInstance == null) return;
		ActiveInstance.Close();
	}

    protected override void Awake()
    {
        base.Awake();
		ActiveInstance = this;
		
		ModalWaitScreen.Hide();
		ActiveInstance = this;
		isReady = true;
		
		BattleManager.Unload();
    }
	
	private void Reconnect()
	{
		// Clearing isReady blocks a second tap from resetting networking again before the menu has
		// closed.
		isReady = false;
		SoundManager.ExecuteSoundEvent("ModalMenuClick");
		Game.ResetNetworking();
		Close();
	}
	
	private void ResetReady()
	{
		isReady = true;
	}
	
	public void OnReconnectTapped()
	{
		if (!isReady) return;
		Reconnect();
	}
	
	public void OnCloseTapped()
	{
		if (!isReady) return;
		Application.Quit();
	}
}
