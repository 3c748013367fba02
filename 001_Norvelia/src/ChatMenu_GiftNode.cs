/*
 * Represents a collectable gift chest in the chat menu. When pressed, it offers a collect entry to
 * registered accounts only, so unregistered accounts get an empty menu. Collecting redeems the
 * chest by GiftId and, in the completion callback, tells the active ChatMenu that the gift was
 * collected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class ChatMenu_GiftNode : MonoBehaviour {
    public long GiftId;
    public LocalizedText Name;
    public Image Highlight;
    public RectTransform Anchor;

    public void OnPress() {
        var menuOptions = new List<iContextMenuData>();

        if (AuthManager.IsRegistered) {
            menuOptions.Add(new iContextMenuData(Localization.GetString(7), CollectGiftTapped, iContextMenuData.Types.Positive));
        }

        ModalContextMenu.Show(Anchor.position, null, menuOptions.ToArray(), OnContextMenuDismissed);
    }

    private void OnContextMenuDismissed() {

    }

    private void CollectGiftTapped(object obj) {
        Account.RedeemGiftChest(GiftId, delegate {
            ChatMenu.ActiveInstance.OnGiftCollected();
        });
    }

}
