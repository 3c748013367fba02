/*
 * Full-screen menu shown for a locked account; its only action quits the application.
 */
using UnityEngine;

using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

using UnityEngine.UI;

public class LockedAccountMenu : UI_Menu
{
    /// <summary>
    /// Set in Awake so Show and Hide can tell whether the menu is open.
    /// </summary>
    public static LockedAccountMenu ActiveInstance;

    public static void Show()
    {
        if (ActiveInstance != null) return;

        Display("LockedAccountMenu", true);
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
    }

    public void OnExitTapped()
    {
        Application.Quit();
    }

}
