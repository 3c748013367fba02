/*
 * Fills a single message label from either a SystemMessage, using its localized text, or a
 * GameMessage, using its message text; both overloads ignore null.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Social.Models;

public class ChatMenu_SystemMessage : MonoBehaviour {
    public LocalizedText Message;

    public void Set(SystemMessage message) {
        if (message == null) {
            return;
        }

        Message.SetText(message.LocalizedMessage, message.LanguageId);
    }

    public void Set(GameMessage message) {
        if (message == null) {
            return;
        }

        Message.SetText(message.Message, message.MessageLanguageId);
    }
}
