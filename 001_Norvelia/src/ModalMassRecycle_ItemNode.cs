/*
 * Item cell for the recycle list. Set shows the item's icon and level, shows the level background
 * only for levels above zero, and starts the cell unselected; SetSelected turns the border and the
 * selection mark on or off together.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalMassRecycle_ItemNode : MonoBehaviour
{
    public LocalizedText ItemLevel;
    public RawImage Icon;
    public Image Border;
    public Image LevelBG;
    public GameObject Selected;

    public void Set(ItemData itemData)
    {
        this.SetSelected(false);
        this.LevelBG.gameObject.SetActive(itemData.ItemLevel > 0);
        this.ItemLevel.SetText(itemData.GetIconDisplayItemLevel());
        DisplayUtils.SetItemIcon(itemData.ItemId,
                                 this.Icon,
                                 false,
                                 false);

        this.Border.gameObject.SetActive(false);
        this.Selected.SetActive(false);
    }

    public void SetSelected(bool isSelected)
    {
        this.Border.gameObject.SetActive(isSelected);
        this.Selected.SetActive(isSelected);
    }
}
