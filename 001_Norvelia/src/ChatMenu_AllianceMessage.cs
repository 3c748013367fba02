/*
 * Fills an alliance chat row with the sender, message and timestamp. A null message leaves the row
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client.Data;

public class ChatMenu_AllianceMessage : MonoBehaviour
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

		// The local account's own messages get the name wrapped in a rich-text color tag.
		if (message.SourceId == Account.AccountID)
		{
			User.SetText("<color=#ccffccff>{0}</color>:", message.SourceNameLanguageId, message.SourceName);
		}
		else
		{
			User.SetText("{0}:", message.SourceNameLanguageId, message.SourceName);
		}
		Timestamp.SetText(DataUtils.AutoConvertTimeToDate(message.Timestamp));
        Message.SetText(message.Message, message.MessageLanguageId);
    }
}
