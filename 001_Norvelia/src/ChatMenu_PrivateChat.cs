/*
 * Holds only inspector-assigned references to a private chat entry's labels and highlight image,
 * with no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class ChatMenu_PrivateChat : MonoBehaviour {
    public LocalizedText Name;
    public LocalizedText Info;
    public LocalizedText Counter;
    public Image Highlight;
}
