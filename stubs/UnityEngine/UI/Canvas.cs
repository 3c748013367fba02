// Part of the engine stand-in (stubs/UnityEngine): Canvas, CanvasGroup and RectTransformUtility.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>Canvas units to screen pixels.</summary>
        public float scaleFactor { get; set; } = 1f;

        /// <summary>Brings layouts up to date; nothing is laid out here.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public static class RectTransformUtility
    {
        /// <summary>A world point in screen pixels as the camera sees it; without a camera, its x and y.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            return cam.WorldToScreenPoint(worldPoint);
        }
    }
}
