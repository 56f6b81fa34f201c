// Stand-in for Unity's UnityEngine (Input): one finger / the mouse and keys, fed by the host between frames and seen by the game with Unity's per-frame phases.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Escape = 27,
        Mouse0 = 323
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Host requests, applied one per frame so a quick press and release still show Began then Ended.
        static readonly Queue<(bool down, Vector2 pos)> s_Pending = new Queue<(bool, Vector2)>();
        static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static bool s_Down, s_WasDown, s_HasTouch;
        static Vector2 s_Pos, s_Delta;
        static Touch s_Touch;

        // Host side: one finger down (or held, moved) at position, or lifted.
        public static void SetTouch(bool down, Vector2 position)
        {
            var last = s_Pending.Count > 0 ? s_Pending.ToArray()[s_Pending.Count - 1] : (s_Down, s_Pos);
            if (last.Item1 == down && last.Item2 == position) return;
            s_Pending.Enqueue((down, position));
        }
        // Host side: the key counts as pressed during the next frame only.
        public static void SetKeyDown(KeyCode key) => s_PendingKeys.Add(key);

        internal static void BeginFrame()
        {
            s_WasDown = s_Down;
            Vector2 prev = s_Pos;
            if (s_Pending.Count > 0) (s_Down, s_Pos) = s_Pending.Dequeue();
            s_Delta = s_Down && s_WasDown ? s_Pos - prev : Vector2.zero;
            s_HasTouch = s_Down || s_WasDown;
            if (s_HasTouch)
            {
                TouchPhase phase = !s_WasDown ? TouchPhase.Began : !s_Down ? TouchPhase.Ended : s_Delta != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
                s_Touch = new Touch { fingerId = 0, position = s_Pos, deltaPosition = s_Delta, phase = phase };
            }
            s_KeysDown = new HashSet<KeyCode>(s_PendingKeys);
            s_PendingKeys.Clear();
        }

        internal static void Reset()
        {
            s_Pending.Clear(); s_PendingKeys.Clear(); s_KeysDown.Clear();
            s_Down = s_WasDown = s_HasTouch = false;
            s_Pos = s_Delta = Vector2.zero;
        }

        public static int touchCount => s_HasTouch ? 1 : 0;
        public static Touch GetTouch(int index)
        {
            if (index != 0 || !s_HasTouch) throw new System.ArgumentException("Index out of bounds.");
            return s_Touch;
        }

        public static Vector3 mousePosition => new Vector3(s_Pos.x, s_Pos.y, 0f);
        public static bool GetMouseButton(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down && !s_WasDown;

        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key) || (key == KeyCode.Mouse0 && GetMouseButtonDown(0));
    }
}
