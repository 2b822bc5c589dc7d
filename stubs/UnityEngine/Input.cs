// Stand-in for the Unity engine: input the host sets for the next frame (touches, keys) and the screen size.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>The keys the scripts ask for (Escape is Android's back key) and what the host presses.</summary>
    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
        internal GameObject overUI;
    }

    /// <summary>
    /// The touch screen and keys. The host sets touches and key presses before a frame; the scripts
    /// read them during it; at the end of the frame Engine.Frame calls EndFrame: ended touches go,
    /// the others stay down as Stationary, and key presses are forgotten.
    /// </summary>
    public static partial class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>
        /// Host: the finger's state for the next frame. A new finger is added, a known one moves to the
        /// position. overUI is the UI object under the finger, or null; on Began the event system selects
        /// the selectable there, or nothing, and presses it; Moved drags what was pressed; Ended releases
        /// it (a click when over the same button).
        /// </summary>
        public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position, GameObject overUI = null)
        {
            int i = touches.FindIndex(t => t.fingerId == fingerId);
            var touch = new Touch { fingerId = fingerId, position = position, phase = phase, overUI = overUI };
            if (i >= 0) touches[i] = touch; else touches.Add(touch);
            if (EventSystem.current == null) return;
            if (phase == TouchPhase.Began) EventSystem.current.PointerDown(fingerId, overUI);
            else if (phase == TouchPhase.Moved) EventSystem.current.PointerMove(fingerId, position);
            else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) EventSystem.current.PointerUp(fingerId, overUI);
        }

        /// <summary>Host: the key goes down in the next frame (GetKeyDown answers true during it).</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static GameObject ObjectUnder(int fingerId)
        {
            int i = touches.FindIndex(t => t.fingerId == fingerId);
            return i >= 0 ? touches[i].overUI : null;
        }

        internal static void EndFrame()
        {
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++)
            {
                var t = touches[i];
                t.phase = TouchPhase.Stationary;
                touches[i] = t;
            }
            keysDown.Clear();
        }

        internal static void ResetAll()
        {
            touches.Clear();
            keysDown.Clear();
        }
    }

    /// <summary>The screen in pixels.</summary>
    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }
}
