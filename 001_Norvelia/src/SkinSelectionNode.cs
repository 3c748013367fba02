/*
 * Shows one skin choice: its icon, an equipped marker, and a selection border that Set always
 * starts hidden.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class SkinSelectionNode : MonoBehaviour
{
    public RawImage Icon;

    public Image Border;

    public GameObject Equipped;

    public void Set(CharacterSkin skin, bool equipped = false)
    {
        this.SetSelected(false);

        DisplayUtils.SetCharacterSkinIcon(skin, this.Icon);

        this.Equipped.SetActive(equipped);
    }

    /// <summary>
    /// Only the border's GameObject is toggled; the icon and the equipped marker are left as they
    /// are.
    /// </summary>
    public void SetSelected(bool isSelected)
    {
        this.Border.gameObject.SetActive(isSelected);
    }
}
