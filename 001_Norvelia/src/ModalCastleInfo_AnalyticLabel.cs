/*
 * Title-value row whose background turns on and off with each Set call across all instances
 * through the static _bgTracker, which gives striped rows in the order Set is called; the first
 * row after the flag is false gets no background.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;

public class ModalCastleInfo_AnalyticLabel : MonoBehaviour
{
    public LocalizedText Title;
    public LocalizedText Value;
    public Image Background;

    public static bool _bgTracker = false;

    public void Set(string title, string value)
    {
        this.Title.SetText(title);
        this.Value.SetText(value);
        this.Background.enabled = ModalCastleInfo_AnalyticLabel._bgTracker;
        ModalCastleInfo_AnalyticLabel._bgTracker = !ModalCastleInfo_AnalyticLabel._bgTracker;
    }
}
