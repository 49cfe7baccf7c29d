// Stand-in for Unity's UnityEngine.Application, Debug and AudioListener.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // A fixed folder under local application data, created on each read, unlike
                // Unity's per-product path.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ZalbeTix");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }

        // There is no scene view to draw into here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }
}
