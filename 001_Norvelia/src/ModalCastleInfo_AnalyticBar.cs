/*
 * Row that shows a title, a "current / max" label and a slider set to current divided by max,
 * clamped to 0–1. It has a float overload and an integer overload.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;

public class ModalCastleInfo_AnalyticBar : MonoBehaviour
{
    public LocalizedText Title;
    public LocalizedText Value;
    public Slider ProgressBar;

    public void Set(string title, float current, float max)
    {
        Title.SetText(title);
        Value.SetText(current.ToString() + " / " + max.ToString());
        ProgressBar.value = Mathf.Max(0, Mathf.Min(1f, current / max));
    }

    public void Set(string title, int current, int max)
    {
        Title.SetText(title);
        Value.SetText(current.ToString() + " / " + max.ToString());
        // Casting current before the division avoids integer division, so 3 of 4 gives 0.75
        // instead of 0.
        ProgressBar.value = Mathf.Max(0, Mathf.Min(1f, (float)current / max));
    }
}
