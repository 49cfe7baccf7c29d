// Stand-in for Unity's UnityEngine.Input, Touch and Screen: the touches and keys that StandIn feeds for the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position;
        public Vector2 rawPosition;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static List<Touch> touchList = new List<Touch>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount
        {
            get { return touchList.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 640;
        public static int height { get; private set; } = 960;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once and ignores fullscreen, whereas Unity applies a resolution
            // change at the end of the frame.
            Screen.width = width;
            Screen.height = height;
        }
    }
}
