using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// Node representation of an item for item selection.
/// Used in the ItemSelect menu subpage.
/// </summary>
public class ItemSelectionNode : MonoBehaviour
{
	// member set in editor
	public LocalizedText ItemLevel;
	public RawImage Icon;
	public Image Border;
	public Image LevelBG;
	public GameObject Equipped;

	/// <summary>
	/// Set the specified itemData.
	/// </summary>
	/// <param name="itemData">Item data.</param>
	public void Set(ItemData itemData, bool equipped = false)
	{
		// Each Set clears the selection, so reused nodes start unselected.
		SetSelected (false);

		// The level background shows only for levels above 0. The level text is still set either
		// way.
		LevelBG.gameObject.SetActive (itemData.ItemLevel > 0);
		ItemLevel.SetText (itemData.GetIconDisplayItemLevel ());

		// update the icon
		DisplayUtils.SetItemIcon(itemData.ItemId, Icon);

		// update equippable
		Equipped.SetActive (equipped);
	}

	/// <summary>
	/// Sets whether the node is selected.
	/// </summary>
	/// <param name="isSelected">If set to <c>true</c> is selected.</param>
	public void SetSelected(bool isSelected)
	{
		// Selection is shown only through the border's active state.
		Border.gameObject.SetActive (isSelected);
	}
}
