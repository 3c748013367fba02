// Part of the engine stand-in (stubs/UnityEngine): Font, StaticBatchingUtility and GUI — kept values only; nothing is drawn or combined.
namespace UnityEngine
{
    public class Font : Object
    {
    }

    public static class StaticBatchingUtility
    {
        /// <summary>Meshes are not combined here.</summary>
        public static void Combine(GameObject staticBatchRoot)
        {
        }

        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }

    /// <summary>The immediate-mode GUI: it keeps its colour; nothing is drawn.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }
}
