// Part of the engine stand-in (stubs/UnityEngine): EventSystem, the pointer event data and the UI base behaviour.
namespace UnityEngine.EventSystems
{
    /// <summary>The base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>Routes input to the UI; here the player's commands call the handlers directly.</summary>
    public class EventSystem : UIBehaviour
    {
        /// <summary>The event system in use: the last one enabled.</summary>
        public static EventSystem current { get; set; }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public EventSystem eventSystem { get; private set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem)
            : base(eventSystem)
        {
        }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
    }
}
