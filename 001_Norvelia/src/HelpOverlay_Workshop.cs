/*
 * Shows a help overlay for the workshop, using the same Show and Hide pattern as the battle help.
 * Awake decides once which hint panels are visible, and they are not updated afterwards.
 */
using UnityEngine;

public class HelpOverlay_Workshop : UI_Menu
{
    public GameObject CratePanel;
    public GameObject SelectedPanel;

    private static HelpOverlay_Workshop ActiveInstance;

    public static void Show()
    {
        if (ActiveInstance != null)
            Destroy(ActiveInstance.gameObject);

        UI_Menu.Display("HelpOverlay_Workshop", false);
    }
    public static void Hide()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // A workshop panel counts as open when its local x is exactly 0. Each hint shows only
        // while that panel is at that position, and both hints stay hidden if there is no workshop
        // menu.
        SelectedPanel.SetActive(WorkshopMenu.ActiveInstance != null && WorkshopMenu.ActiveInstance.SelectionPanel.transform.localPosition.x == 0);
        CratePanel.SetActive(WorkshopMenu.ActiveInstance != null && WorkshopMenu.ActiveInstance.CratePanel.transform.localPosition.x == 0);
    }

    public void OnCloseTapped()
    {
        Close();
    }
}
