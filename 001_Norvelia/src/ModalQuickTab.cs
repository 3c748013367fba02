/*
 * Slides a side tab panel in and out and routes its buttons to other menus. Show and Hide tween
 * the container's local x between 0 and 195 over 0.2 seconds and set animating; a 0.2-second alert
 * event then calls OnTweenCompleted to clear it, and until then Show, Hide and the tap handlers
 * return early. The showing flag records the target state as soon as a slide starts. Awake
 * registers the instance, picks the Quit or Home button by whether a main menu exists, and calls
 * Hide; a left or right mouse release while shown hides the panel.
 */
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

public class ModalQuickTab : UI_Menu
{
    #region Singelton
    /// <summary>
    /// True from the moment Show starts a slide until Hide starts one; Toggle, Update and OnSwipe
    /// read it to pick a direction.
    /// </summary>
    private bool showing = false;
    /// <summary>
    /// Set when a slide tween starts and cleared only by OnTweenCompleted, so input is ignored for
    /// those 0.2 seconds.
    /// </summary>
    private bool animating = false;
    #endregion

    #region Unity UI Objects
    public GameObject container;
    public GameObject QuitButton;
    public GameObject HomeButton;
    #endregion

    #region Constructor/Destructor

    /// <summary>
    /// Set in Awake to the most recent instance; Remove closes through it.
    /// </summary>
    public static ModalQuickTab ActiveInstance;

    public static void Create ()
    {
    }

    /// <summary>
    /// Returns false when no instance was registered, otherwise closes it and returns true.
    /// </summary>
    public static bool Remove ()
    {
        if (ActiveInstance == null)
        {
            return false;
        }

        ActiveInstance.Close();
        return true;
    }

    /// <summary>
    /// Toggles the visibility of the context menu.
    /// </summary>
    public void Toggle ()
    {
        if (!showing)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Shows the context menu.
    /// </summary>
    public void Show ()
    {
        if (animating)
        {
            return;
        }

        if (showing)
        {
            return;
        }

        // Hides the context menu before the tab moves, on both the show and the hide path.
        ModalContextMenu.Hide();

        // The flag flips before the tween, so a second Show in the same frame stops at the guard
        // above.
        showing = true;
        // Without a container nothing moves and animating stays false, so only the flag and the
        // sound change.
        if (container != null)
        {
            // x = 0 is the open position; Hide uses 195 as the closed one.
            LeanTween.moveLocal(container, new Vector3(0, 0, 0), 0.2f).setEase(LeanTweenType.easeOutQuad);

            // Use an alert event to unblock animation state.
            AlertManager.RegisterEvent(0.2f, OnTweenCompleted);
            animating = true;
        }

        SoundManager.ExecuteSoundEvent("ShowTab");
    }

    /// <summary>
    /// Hides the context menu.
    /// </summary>
    public void Hide ()
    {
        if (animating)
        {
            return;
        }

        if (!showing)
        {
            return;
        }

        ModalContextMenu.Hide();

        showing = false;
        if (container != null)
        {
            // Slides to x = 195, the closed position, easing in rather than out; no sound plays on
            // hide.
            LeanTween.moveLocal(container, new Vector3(195, 0, 0), 0.2f).setEase(LeanTweenType.easeInQuad);

            // Use an alert event to unblock animation state.
            AlertManager.RegisterEvent(0.2f, OnTweenCompleted);
            animating = true;
        }
    }
    #endregion

    #region Overrides

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // Quit is active only when a main menu instance exists and Home only when none does, so
        // exactly one of the two shows.
        QuitButton.SetActive(MainMenu.ActiveInstance != null);
        HomeButton.SetActive(MainMenu.ActiveInstance == null);

        // Runs while showing is still false, so this Hide stops at its guard and the container
        // keeps its scene position.
        Hide();
    }


    protected override void Update ()
    {
        base.Update();

        // With showing false a release does nothing.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            if (showing)
            {
                Hide();
            }
        }
    }
    #endregion
    
    #region Callbacks
    /// <summary>
    /// Called by AlertManager after the 0.2-second delay registered in Show or Hide; obj is not
    /// used.
    /// </summary>
    public void OnTweenCompleted (object obj)
    {
        animating = false;
    }
    #endregion

    #region Actions
    /// <summary>
    /// Show and Hide repeat this check; the early return only skips the Toggle call.
    /// </summary>
    public void OnTabTapped ()
    {
        if (animating)
        {
            return;
        }

        Toggle();
    }

    /// <summary>
    /// Each menu handler ignores taps while sliding, plays the toggle sound, then opens its menu;
    /// the tab keeps its current state.
    /// </summary>
    public void OnBattleTapped ()
    {
        if (animating)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("OnMenuToggled");

        BattleMenu.Show();
    }

    public void OnQuestsTapped()
    {
        if (animating)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("OnMenuToggled");

        AchievementsMenu.Show();
    }

    public void OnBarracksTapped ()
    {
        if (animating)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("OnMenuToggled");

        BarracksMenu.Show();
    }
    
    public void OnWorkshopTapped ()
    {
        if (animating)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("OnMenuToggled");

        WorkshopMenu.Show();
    }

    public void OnShopTapped ()
    {
        if (animating)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("OnMenuToggled");

        ShopMenu.Show();
    }
    
    public void OnSettingsTapped ()
    {
        if (animating)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("OnMenuToggled");

        SettingsMenu.Show();
    }

    public void OnHomeTapped ()
    {
        if (animating)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("OnMenuToggled");

        MainMenu.Show();
    }

    /// <summary>
    /// Quits without playing a sound, unlike the other handlers.
    /// </summary>
    public void OnQuitTapped ()
    {
        if (animating)
        {
            return;
        }

        DisplayUtils.QuitGame();
    }

    public void OnSwipe(SwipeGesture gesture)
    {
        // A left swipe opens the tab only when it starts within 100 pixels of the right edge; on a
        // 1080-wide screen the start x must be at least 980. A right swipe closes from anywhere.
        if (gesture.Direction == FingerGestures.SwipeDirection.Left && gesture.StartPosition.x >= Screen.width - 100)
        {
            Show();
        }
        else if (gesture.Direction == FingerGestures.SwipeDirection.Right)
        {
            Hide();
        }
    }
    #endregion
}
