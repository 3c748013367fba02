/*
 * Hub of the shop: Awake registers the instance, sets the top bar to Return and the bottom bar to
 * Wallet, and adds the quick tab. Each tap handler plays a click sound and opens one shop section,
 * the main menu or chat.
 */
using System;

public class ShopMenu : UI_Menu
{

#region Variables

    public static String MenuToReturnTo = "MainMenu";
    public static ShopMenu ActiveInstance = null;

#endregion Variables

#region Functions

    public static void Show()
    {
        // Show does nothing while an instance is registered, and Awake sets that instance, so
        // repeated calls cannot stack a second copy.
        if (ActiveInstance != null)
        {
            return;
        }

        Display("ShopMenu", true);
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        MenuBarTopMain.Set(MenuBarTopMain.State.Return);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Wallet);
        ModalQuickTab.Create();
    }

    public void OnTreasureTapped()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        ShopMenu_Treasure.Show();
    }

    public void OnBundlesTapped()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        ShopMenu_Bundles.Show();
    }

    public void OnBoostsTapped()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        ShopMenu_BattleBoosts.Show();
    }

    public void OnFlagsTapped()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        ShopMenu_BattleFlags.Show();
    }

    public void OnHomeTapped()
    {
        SoundManager.ExecuteSoundEvent("CloseClick");
        MainMenu.Show();
    }

    public void OnChatTapped()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        ChatMenu.Show();
    }

#endregion Functions

} // End of ShopMenu
