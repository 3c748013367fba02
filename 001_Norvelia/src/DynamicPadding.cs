/*
 * Each frame, in the editor too, sets one side of the LayoutGroup's padding to the summed
 * preferred size of the listed Text components plus offset, and sets the other three sides to
 * zero. Top and Bottom sum heights; Left and Right sum widths.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DynamicPadding : MonoBehaviour {
    public enum PaddingTypes { Left, Right, Top, Bottom }

    public PaddingTypes type;
    public Text[] sources;
    public int offset;

    private LayoutGroup _layoutGroup;
    /// <summary>
    /// The LayoutGroup is fetched lazily from the same GameObject and fetched again while it is
    /// null, so that GameObject needs a LayoutGroup.
    /// </summary>
    private LayoutGroup layoutGroup {
        get {
            if (_layoutGroup == null) {
                _layoutGroup = gameObject.GetComponent<LayoutGroup>();
            }

            return _layoutGroup;

        }
    }

    void Update() {
        if (sources == null) {
            return;
        }

        switch (type) {
        case PaddingTypes.Bottom:
            // Null entries count as 0, and the float sum is truncated before offset is added.
            // Heights 20.6 and 10.7 sum to 31.3, which becomes 31, and with offset 5 the bottom
            // padding is 36.
            layoutGroup.padding = new RectOffset(0, 0, 0, (int)sources.Sum(i => i == null ? 0f : i.preferredHeight) + offset);
            break;
        case PaddingTypes.Top:
            layoutGroup.padding = new RectOffset(0, 0, (int)sources.Sum(i => i == null ? 0f : i.preferredHeight) + offset, 0);
            break;
        case PaddingTypes.Right:
            layoutGroup.padding = new RectOffset(0, (int)sources.Sum(i => i == null ? 0f : i.preferredWidth) + offset, 0, 0);
            break;
        case PaddingTypes.Left:
            layoutGroup.padding = new RectOffset((int)sources.Sum(i => i == null ? 0f : i.preferredWidth) + offset, 0, 0, 0);
            break;
        }
    }
}
