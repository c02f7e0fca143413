// Stand-in for Unity's Input, Time, Event, GUI, GUIUtility, Cursor, Application and JsonUtility.
// Input holds what the host feeds in through Player; key names are Unity's ("left ctrl", "up").
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
        internal static float scroll;

        public static Vector3 mousePosition { get; internal set; }
        public static string inputString { get; internal set; } = "";
        public static bool anyKey => held.Count > 0 || buttons.Any(b => b);

        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKeyDown(string name) => down.Contains(name);
        public static bool GetKeyUp(string name) => up.Contains(name);
        public static bool GetButton(string buttonName) => held.Contains(buttonName.ToLowerInvariant());
        public static bool GetMouseButtonDown(int button) => buttonsDown[button];
        public static bool GetMouseButtonUp(int button) => buttonsUp[button];
        /// <summary>
        /// Any axis other than the scroll wheel gives 0 here, unlike Unity, which reads the
        /// configured axes.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;

        internal static void Set(string name, bool pressed)
        {
            if (pressed ? held.Add(name) : held.Remove(name))
                (pressed ? down : up).Add(name);
        }

        internal static void SetButton(int button, bool pressed)
        {
            if (buttons[button] != pressed)
                (pressed ? buttonsDown : buttonsUp)[button] = true;
            buttons[button] = pressed;
        }

        // The edges of one frame end with it; everything held is let go on a reset.
        internal static void Clear(bool all)
        {
            down.Clear();
            up.Clear();
            System.Array.Clear(buttonsDown);
            System.Array.Clear(buttonsUp);
            inputString = "";
            scroll = 0;
            if (!all)
                return;
            held.Clear();
            System.Array.Clear(buttons);
            mousePosition = Vector3.zero;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Every frame lasts Player.frameTime here, unlike Unity, where deltaTime is the real time
        /// the last frame took.
        /// </summary>
        public static float deltaTime => Player.frameTime;
    }

    public class Event
    {
        public bool control, command, shift;
        public static Event current => new Event
        {
            control = Input.GetKey("left ctrl") || Input.GetKey("right ctrl"),
            command = Input.GetKey("left cmd") || Input.GetKey("right cmd"),
            shift = Input.GetKey("left shift") || Input.GetKey("right shift"),
        };
    }

    public static class GUI
    {
        public static string TextArea(Rect position, string text)
        {
            // Only records the text and gives it back unchanged, unlike Unity, where the area is
            // drawn and typing into it changes the returned string.
            Player.guiTexts.Add(text);
            return text;
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        public static void Quit() => Player.quit = true;
    }

    public static class JsonUtility
    {
        // Public fields, as Unity writes them.
        public static string ToJson(object obj) =>
            JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true });
    }
}
