// Stands in for UnityEngine.GUI (immediate-mode buttons, labels and text fields); the host clicks and types.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly List<string> clicks = new List<string>();
        static readonly Dictionary<int, string> typed = new Dictionary<int, string>();
        static int field;

        // Host side: the frame's next Button with this text returns true once; the n-th TextField of an OnGUI call returns text once.
        public static void Click(string buttonText) { clicks.Add(buttonText); }
        public static void Type(int field, string text) { typed[field] = text; }

        public static bool Button(Rect position, string text) { return clicks.Remove(text); }
        public static void Label(Rect position, string text) { }
        public static string TextField(Rect position, string text)
        {
            int n = field++;
            if (!typed.TryGetValue(n, out var t)) return text;
            typed.Remove(n);
            return t;
        }

        internal static void Begin() { field = 0; }
        // After the frame's OnGUI calls: a click on a button that was not drawn is gone.
        internal static void EndFrame() { clicks.Clear(); }
        internal static void Reset() { clicks.Clear(); typed.Clear(); field = 0; }
    }
}
