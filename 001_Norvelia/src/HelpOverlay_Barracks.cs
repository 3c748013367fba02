using UnityEngine;

/*!
    \brief Class that controls the "?" help menu in Barracks
    This follows the pattern established when creating different help overlay class files
*/
public class HelpOverlay_Barracks : UI_Menu
{
    /// <summary>
    /// The local reference to the singleton instance of this class
    /// </summary>
    private static HelpOverlay_Barracks ActiveInstance;

    public GameObject CratePanel;
    public GameObject SelectedPanel;
    public GameObject SelectedPanel_Evolve;

    #region Public Methods

    /// <summary>
    /// Shows the Help Overlay
    /// </summary>
    public static void Show()
    {
        // A second Show replaces the existing overlay instead of ignoring the request.
        if (ActiveInstance != null)
        {
            Destroy(ActiveInstance.gameObject);
        }

        Display("HelpOverlay_Barracks", isTransitionalMenu: false);
    }

    /// <summary>
    /// Hides the Help Overlay
    /// </summary>
    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    #endregion

    /// <summary>
    /// Before the first frame update
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // Each help panel is shown only when the barracks menu exists and the matching part is on
        // screen; a panel counts as open when its local x is exactly 0.
        SelectedPanel.SetActive(BarracksMenu.ActiveInstance != null && BarracksMenu.ActiveInstance.SelectionPanel.transform.localPosition.x == 0);
        SelectedPanel_Evolve.SetActive(BarracksMenu.ActiveInstance != null && BarracksMenu.ActiveInstance.EvolveButton.activeInHierarchy);
        CratePanel.SetActive(BarracksMenu.ActiveInstance != null && BarracksMenu.ActiveInstance.CratePanel.transform.localPosition.x == 0);
    }

    #region Event Handlers

    /// <summary>
    /// Called when the close button is pressed
    /// </summary>
    public void OnCloseTapped()
    {
        Close();
    }
    #endregion
}
