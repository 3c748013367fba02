using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Class WorkshopMenu_ItemNode.
/// </summary>
public class WorkshopMenu_ItemNode : MonoBehaviour
{
    public RawImage Icon;
    /// <summary>
    /// The border
    /// </summary>
    public GameObject Border;
    
    public LocalizedText ItemLevel;
    public Image ItemLevelBG;

    /// <summary>
    /// Sets the specified data.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="setSelected">if set to <c>true</c> [set selected].</param>
    public void Set(ItemData data, bool setSelected = false)
    {
        // Selection is set first and does not depend on the item data, so the border is correct
        // even when icon or level are not assigned.
        SetSelected(setSelected);

        if (Icon != null)
        {
            DisplayUtils.SetItemIcon(data.ItemId, Icon);
        }

        if (ItemLevel != null)
        {
            ItemLevel.SetText(data.GetIconDisplayItemLevel());

            // The level background is hidden by alpha, not deactivated, whenever the shown level
            // text is empty, so the layout keeps its space.
            if (ItemLevelBG != null)
                DisplayUtils.SetAlpha(ItemLevelBG, ItemLevel.text.text.Length > 0 ? 1f : 0f);
        }
    }

    /// <summary>
    /// Sets the selected.
    /// </summary>
    /// <param name="enabled">if set to <c>true</c> [enabled].</param>
    public void SetSelected(bool enabled)
    {
        // Border must be assigned; unlike the other fields it has no null check.
        Border.SetActive(enabled);
    }
}
