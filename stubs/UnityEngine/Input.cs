// Stands in for UnityEngine.Input, Touch, TouchPhase, Gyroscope and KeyCode: input the host sets between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

        public static Vector3 acceleration { get; set; }
        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        /// <summary>
        /// Hands back the very array last given to SetTouches, where Unity's Input.touches
        /// allocates a fresh array on each read.
        /// </summary>
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>
        /// An axis that was never set gives 0 here, where Unity throws an ArgumentException for an
        /// axis not set up in its input manager.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0f; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

        // Host side: touches stay as set until set again; key and button edges last for the next frame.
        public static void SetTouches(params Touch[] t) { touches = t; }
        public static void PressKey(KeyCode key) { down.Add(key); }
        public static void ReleaseKey(KeyCode key) { up.Add(key); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetMouseButton(int button, bool pressed)
        {
            if (mouse[button] != pressed) (pressed ? mouseDown : mouseUp)[button] = true;
            mouse[button] = pressed;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
        }
        internal static void Reset()
        {
            EndFrame();
            axes.Clear();
            for (int i = 0; i < 3; i++) mouse[i] = false;
            acceleration = mousePosition = Vector3.zero;
            gyro = new Gyroscope();
            touches = new Touch[0];
        }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27, Space = 32, B = 98, G = 103, LeftControl = 306 }
}
