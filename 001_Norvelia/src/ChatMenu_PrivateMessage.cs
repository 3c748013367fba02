/*
 * Renders one private message. The sender's name is trimmed at the first '#' and is color-tagged
 * when it is the local account's own name.
 */
using System;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Social.Models;

public class ChatMenu_PrivateMessage : MonoBehaviour {
    public LocalizedText User;
    public LocalizedText Message;
    public LocalizedText Timestamp;

    public void Set(GameMessage message) {
        if (message == null) {
            return;
        }

        if (message.SourceId == Account.AccountID) {
            User.SetText("<color=#ccffccff>{0}</color>:", message.SourceNameLanguageId, message.SourceName.Split('#')[0]);
        } else {
            User.SetText("{0}:", message.SourceNameLanguageId, message.SourceName.Split('#')[0]);
        }

        // The message text and its converted timestamp fill the format's two placeholders, with
        // the date inside a color tag after the text.
        Message.SetText("{0} <color=#ffffff66>({1})</color>", message.MessageLanguageId, message.Message, DataUtils.AutoConvertTimeToDate(message.Timestamp));
    }
}
