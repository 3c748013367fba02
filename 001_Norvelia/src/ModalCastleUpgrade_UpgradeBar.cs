/*
 * Sizes a two-part upgrade bar: Base covers current and Upgrade covers gain, both as fractions of
 * the background width minus one edge on each side.
 */
using UnityEngine;

public class ModalCastleUpgrade_UpgradeBar : MonoBehaviour
{
    public RectTransform Background;
    public RectTransform Base;
    public RectTransform BaseEdge;
    public RectTransform Upgrade;
    public float EdgeWidth = 4f;

    public void Set(float current, float gain)
    {
        // With a 208-wide background and EdgeWidth 4, barWidth is 200; current 0.5 gives Base 100
        // and BaseEdge 104, and gain 0.25 gives Upgrade 50.
        float barWidth = Background.sizeDelta.x - (EdgeWidth * 2);
        if(Base != null)
            Base.sizeDelta = new Vector2(barWidth * current, Base.sizeDelta.y);

        if(BaseEdge != null)
            BaseEdge.sizeDelta = new Vector2(Base.sizeDelta.x + EdgeWidth, BaseEdge.sizeDelta.y);

        if(Upgrade != null)
            Upgrade.sizeDelta = new Vector2(barWidth * gain, Upgrade.sizeDelta.y);
    }
}
