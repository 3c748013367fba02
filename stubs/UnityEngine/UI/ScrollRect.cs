// Part of the engine stand-in (stubs/UnityEngine): ScrollRect — keeps its content and scroll positions; nothing scrolls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;

        /// <summary>0 is the left edge, 1 the right.</summary>
        public float horizontalNormalizedPosition { get; set; }

        /// <summary>0 is the bottom, 1 the top.</summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
