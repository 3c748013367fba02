// Part of the engine stand-in (stubs/UnityEngine): EnginePlayer, what the engine's player does for the game — runs the frame loop —
// and the commands a user (or a test) gives it: tap an object (mouse button, pointer down and up, click), move the pointer over an object in the world, type into a field, pick a drop-down option, list the screens with their texts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EnginePlayer
    {
        static readonly Stopwatch s_Pace = Stopwatch.StartNew();

        /// <summary>When true, RunFrame waits so frames go at Application.targetFrameRate (60 if unset) in real time.</summary>
        public static bool RealTimePacing { get; set; }

        /// <summary>True once the game called Application.Quit.</summary>
        public static bool QuitRequested
        {
            get { return Application.s_QuitRequested; }
        }

        public static void RunFrame()
        {
            if (RealTimePacing)
            {
                double frameSeconds = Application.targetFrameRate > 0 ? 1.0 / Application.targetFrameRate : EngineLoop.DefaultFrameSeconds;
                double wait = frameSeconds - s_Pace.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                s_Pace.Restart();
            }
            EngineLoop.RunFrame();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames until the condition holds (checked before each frame); false if maxFrames ran out first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                RunFrame();
            }
            return condition();
        }

        /// <summary>
        /// An active object by path "Root/Child/Child": the first name is looked for among the roots, then among all
        /// active objects; the rest walks down through active children.
        /// </summary>
        public static GameObject FindActive(string path)
        {
            return EngineLoop.FindByPath(path, true) ?? EngineLoop.FindByPath(path, false);
        }

        /// <summary>
        /// Taps the object at the path as a pointer would: the left mouse button goes down for the next frame, and
        /// pointer down, pointer up, then the click go to the object (each to the
        /// nearest object up the tree that takes it; an exception in a handler is logged, as the engine's event system
        /// does); false, with the reason on stderr, if nothing took any of them.
        /// </summary>
        public static bool Click(string path)
        {
            GameObject go = FindActive(path);
            if (go == null)
            {
                Console.Error.WriteLine("click: no active object at " + path);
                return false;
            }
            Input.PressMouseButton();
            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable != null && !selectable.IsInteractable())
            {
                Console.Error.WriteLine("click: " + path + " is not interactable");
                return false;
            }
            PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            bool down = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            bool up = Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            if (Send<IPointerClickHandler>(go, h => h.OnPointerClick(data)) || down || up)
            {
                return true;
            }
            Console.Error.WriteLine("click: nothing at " + path + " takes clicks");
            return false;
        }

        /// <summary>Gives the event to the handlers of the nearest object up the tree that has any; false if none has.</summary>
        static bool Send<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                T[] handlers = t.GetComponents<T>();
                if (handlers.Length == 0)
                {
                    continue;
                }
                foreach (T handler in handlers)
                {
                    Behaviour b = handler as Behaviour;
                    if (b == null || b.isActiveAndEnabled)
                    {
                        try
                        {
                            call(handler);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the pointer over the object at the path, as the main camera sees it: onto its collider's centre, or its
        /// position if it has none. A later tap that reads the pointer (Input.mousePosition) lands there. False, with the
        /// reason on stderr, without such an object or a main camera.
        /// </summary>
        public static bool Point(string path)
        {
            GameObject go = FindActive(path);
            Camera camera = Camera.main;
            if (go == null || camera == null)
            {
                Console.Error.WriteLine(go == null ? "point: no active object at " + path : "point: no main camera");
                return false;
            }
            Collider collider = go.GetComponentInChildren<Collider>();
            Input.MovePointer(camera.WorldToScreenPoint(collider != null ? collider.bounds.center : go.transform.position));
            return true;
        }

        /// <summary>Types text into the InputField at the path: sets it (firing onValueChanged) and ends the edit (firing onEndEdit).</summary>
        public static bool Type(string path, string text)
        {
            GameObject go = FindActive(path);
            InputField field = go == null ? null : go.GetComponent<InputField>();
            if (field == null)
            {
                Console.Error.WriteLine("type: no active input field at " + path);
                return false;
            }
            if (!field.IsInteractable())
            {
                Console.Error.WriteLine("type: " + path + " is not interactable");
                return false;
            }
            try
            {
                field.text = text;
                field.onEndEdit.Invoke(field.text);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        /// <summary>
        /// Picks the option shown as the text (surrounding spaces aside) in the Dropdown at the path, as a user picking it
        /// from the open list: sets the value (firing onValueChanged); false, with the reason on stderr, if there is none.
        /// </summary>
        public static bool Choose(string path, string option)
        {
            GameObject go = FindActive(path);
            Dropdown dropdown = go == null ? null : go.GetComponent<Dropdown>();
            int index = dropdown == null ? -1 : dropdown.options.FindIndex(o => o.text.Trim() == option.Trim());
            if (index < 0)
            {
                Console.Error.WriteLine("choose: no drop-down with the option " + option + " at " + path);
                return false;
            }
            if (!dropdown.IsInteractable())
            {
                Console.Error.WriteLine("choose: " + path + " is not interactable");
                return false;
            }
            try
            {
                dropdown.value = index;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        /// <summary>Every active root, and under it each active object holding a Text, InputField or Button, by path with its text.</summary>
        public static string DescribeScreens()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in EngineLoop.LiveRoots())
            {
                if (!root.activeInHierarchy)
                {
                    continue;
                }
                sb.Append(root.name).Append('\n');
                Describe(root.transform, root.name, sb);
            }
            return sb.ToString();
        }

        static void Describe(Transform t, string path, StringBuilder sb)
        {
            List<string> parts = new List<string>();
            Button button = t.GetComponent<Button>();
            if (button != null)
            {
                parts.Add(button.IsInteractable() ? "[Button]" : "[Button, not interactable]");
            }
            InputField input = t.GetComponent<InputField>();
            if (input != null)
            {
                parts.Add("[InputField] \"" + input.text + "\"");
            }
            Text text = t.GetComponent<Text>();
            if (text != null && text.isActiveAndEnabled)
            {
                parts.Add("[Text] \"" + (text.text ?? "").Replace("\n", "\\n") + "\"");
            }
            if (parts.Count > 0)
            {
                sb.Append("  ").Append(path).Append("  ").Append(string.Join(" ", parts)).Append('\n');
            }
            Dictionary<string, int> seen = new Dictionary<string, int>();
            foreach (Transform child in t.m_Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    int n;
                    seen[child.name] = n = (seen.TryGetValue(child.name, out n) ? n : 0) + 1;
                    Describe(child, path + "/" + child.name + (n > 1 ? "#" + n : ""), sb);
                }
            }
        }

        /// <summary>Ends the game as the engine does on quit: OnApplicationQuit to every script, every object destroyed, settings saved.</summary>
        public static void Shutdown()
        {
            EngineLoop.Broadcast("OnApplicationQuit", null);
            foreach (GameObject root in EngineLoop.LiveRoots())
            {
                EngineLoop.DestroyNow(root);
            }
            PlayerPrefs.Save();
        }
    }
}
