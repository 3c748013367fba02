/*
 * Counts a number shown by a LocalizedText on the same object toward a target, one step per frame.
 * A coroutine closes the gap with proportional steps when the gap is large, then moves one unit
 * per frame, then snaps to the target. The animating flag keeps a single loop running and lets
 * OnEnable resume it after the object is deactivated. SetValue jumps to the target at once.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LocalizedText))]
public class AnimatedText : MonoBehaviour
{
    public bool FloorToInt = true;

    LocalizedText _cachedLabel;
    public LocalizedText Label
    {
        get
        {
            if (_cachedLabel == null)
            {
                _cachedLabel = gameObject.GetComponent<LocalizedText>();
            }
            return _cachedLabel;
        }
    }

    float CurrentValue;
    float TargetValue;
    bool animating = false;

    /// <summary>
    /// A running loop picks up the new target. If the object is inactive and nothing is animating,
    /// the target is only stored.
    /// </summary>
    public void AnimateValue(int targetValue)
    {
        TargetValue = targetValue;
        if (!animating && gameObject.activeInHierarchy)
        {
            StartCoroutine(AnimateValueLoop());
        }
    }

    void OnEnable()
    {
        // Deactivation ends the loop's coroutine but leaves the flag set; the loop resumes here.
        if (animating)
        {
            StartCoroutine(AnimateValueLoop());
        }
    }

    public void SetValue(int targetValue)
    {
        // A running loop sees the current value equal the target and ends.
        CurrentValue = targetValue;
        TargetValue = targetValue;
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (Label == null)
            return;

        // Key 0 formats the bare number; otherwise the number is fed into the label's localized
        // string.
        if (Label.localizationKey == 0)
        {
            Label.SetText(@"{0}", 0, FloorToInt ? Mathf.FloorToInt(CurrentValue) : CurrentValue);
        }
        else
        {
            Label.SetText(Label.localizationKey, 0, FloorToInt ? Mathf.FloorToInt(CurrentValue) : CurrentValue);
        }
    }

    IEnumerator AnimateValueLoop()
    {
        animating = true;
        while (animating && CurrentValue != TargetValue)
        {
            float amt = TargetValue - CurrentValue;
            float abs = Mathf.Abs(amt);
            // Example from 0 to 100: the first frame adds 3.33, steps shrink while the gap is
            // above 30, then it moves 1 per frame until the gap is 3 or less, and then it snaps.
            // The speed depends on the frame rate.
            if (abs > 30)
            {
                CurrentValue += amt * .0333f;
            }
            else if (abs > 3)
            {
                CurrentValue += amt < 0 ? -1 : 1;
            }
            else
            {
                CurrentValue = TargetValue;
            }

            UpdateLabel();
            yield return null;
        }

        animating = false;
    }
}
