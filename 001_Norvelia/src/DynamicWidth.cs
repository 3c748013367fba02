/*
 * Each frame, in the editor too, sets this RectTransform's width along its current anchors to a
 * share of the parent canvas's width minus offset. The RectTransform, the nearest parent
 * CanvasScaler and that scaler's RectTransform are fetched lazily and fetched again while they are
 * null.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DynamicWidth : MonoBehaviour {
    public float screenRatio = 0.5f;
    public float offset;

    private RectTransform _cachedTransform;
    private CanvasScaler _cachedCanvas;
    private RectTransform _cachedCanvasRect;

    private RectTransform cachedTransform {
        get {
            if (_cachedTransform == null) {
                _cachedTransform = GetComponent<RectTransform>();
            }

            return _cachedTransform;
        }
    }

    private CanvasScaler cachedCanvas {
        get {
            if (_cachedCanvas == null) {
                _cachedCanvas = GetComponentInParent<CanvasScaler>();
            }

            return _cachedCanvas;
        }
    }

    private RectTransform cachedCanvasRect {
        get {
            if (_cachedCanvasRect == null) {
                _cachedCanvasRect = cachedCanvas.GetComponent<RectTransform>();
            }

            return _cachedCanvasRect;
        }
    }

    private float screenWidth {
        // The canvas width is read from sizeDelta.x of the scaler's RectTransform.
        get { return cachedCanvasRect.sizeDelta.x; }
    }

    void Update() {
        if (cachedTransform == null) {
            return;
        }

        // For example, a canvas width of 1080, screenRatio 0.5 and offset 20 give a width of 520.
        cachedTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, screenWidth * screenRatio - offset);
    }
}
