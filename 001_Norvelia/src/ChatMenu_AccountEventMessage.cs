/*
 * Fills a chat row for an account event with the sender name, message text and formatted
 * timestamp, passing each text's language id. A null message leaves the row unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client.Data;

public class ChatMenu_AccountEventMessage : MonoBehaviour
{
    public LocalizedText User;
    public LocalizedText Message;
    public LocalizedText Timestamp;

    public void Set(ChatMessage message)
    {
        if (message == null)
        {
            return;
        }

        User.SetText(message.SourceName, message.SourceNameLanguageId);
        Message.SetText(message.Message, message.MessageLanguageId);
        Timestamp.SetText(DataUtils.AutoConvertTimeToDate(message.Timestamp));
    }
}
