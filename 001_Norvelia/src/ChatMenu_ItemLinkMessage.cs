/*
 * Renders a chat line that links to an item, with text before and after the link, and shows the
 * item's tooltip when the line is pressed.
 */
using System;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class ChatMenu_ItemLinkMessage : MonoBehaviour {
    public LocalizedText Timestamp;
    public LocalizedText User;
    public LocalizedText PreMessage;
    public LocalizedText LinkMessage;
    public LocalizedText PostMessage;
    private int itemId;

    public void Set(ChatMessage message) {
        if (message == null) {
            return;
        }

        // The item id is taken from the message's SourceId field.
        itemId = message.SourceId;

        User.SetText(message.SourceName, message.SourceNameLanguageId);

        // The localized template is split on '@'. The first part goes before the link and the
        // second after it; for a@b@c the pre-text is a, the post-text is b, and c is dropped.
        var messages = Localization.GetString(message.MessageLanguageId).Split('@');

        Timestamp.SetText(DataUtils.AutoConvertTimeToDate(message.Timestamp), 0);

        if (messages.Length > 0) {
            PreMessage.SetText(messages[0], 0);
        }
        if (messages.Length > 1) {
            PostMessage.SetText(messages[1], 0);
        }

        // If the id is not in GameMetadata.Items, the link label keeps its previous text.
        if (GameMetadata.Items.ContainsKey(itemId)) {
            var rewardItem = GameMetadata.Items[itemId];
            LinkMessage.SetText("{0} {1} ", 0, LogCharacters.GetQualityIcon(rewardItem.Quality), Localization.GetString(rewardItem.NameId));
        }
    }

    public void OnPress() {
        // Multiplying the matrix by a Vector3 converts the vector to a Vector4 with w 0. The (50,
        // -15) offset is therefore only rotated and scaled into world space, not translated.
        var tooltipOffset = (Vector3)(LinkMessage.cachedTransform.localToWorldMatrix * new Vector3(50f, -15f));
        Tooltip.ShowItemTooltip(itemId, LinkMessage.cachedTransform.position + tooltipOffset);
        SoundManager.ExecuteSoundEvent("OnMenuToggled");
    }
}
