// Part of the engine stand-in (stubs/UnityEngine): Graphic and the drawn UI elements (Image, RawImage, Text) — they keep what is set on them; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public virtual Material material { get; set; }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>Sizes the element to its content; the base has none, so nothing changes.</summary>
        public virtual void SetNativeSize()
        {
        }

        /// <summary>Fades the drawn alpha; nothing is drawn, so nothing changes (color keeps its value).</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        /// <summary>Sizes the rectangle to the sprite's own size.</summary>
        public override void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }

        /// <summary>Sizes the rectangle to the texture's own size.</summary>
        public override void SetNativeSize()
        {
            if (texture != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
            }
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        /// <summary>The width the text needs, taking each character as half the font size wide.</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in (text ?? "").Split('\n'))
                {
                    if (line.Length > longest)
                    {
                        longest = line.Length;
                    }
                }
                return longest * fontSize * 0.5f;
            }
        }

        /// <summary>The height the text needs: one font size per line.</summary>
        public float preferredHeight
        {
            get { return string.IsNullOrEmpty(text) ? 0f : (text.Split('\n').Length) * fontSize; }
        }
    }
}
