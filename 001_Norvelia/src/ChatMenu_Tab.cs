/*
 * Holds only inspector-assigned references for a chat tab's title, counter and notification
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class ChatMenu_Tab : MonoBehaviour {
    public LocalizedText Title;
    public LocalizedText Counter;
    public GameObject Notification;
}
