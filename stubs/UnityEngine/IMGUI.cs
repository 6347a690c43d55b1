// A stand-in for the engine's immediate-mode GUI, not the engine: nothing is drawn; each control is
// recorded during an OnGUI pass that Host runs, and a button reports the press Host asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<(string text, Rect position)> drawn = new List<(string, Rect)>();
        internal static string pressedButton;

        public static void Label(Rect position, string text)
        {
            drawn.Add((text, position));
        }

        public static bool Button(Rect position, string text)
        {
            drawn.Add((text, position));
            return text == pressedButton;
        }
    }
}
