// Plain stand-in for the game engine: a script's messages and the settable frame-rate settings.
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour
    {
        // Calls the script's method, private or not, as the engine calls Awake or Update.
        public void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static bool isFocused { get; set; } = true;
    }

    public static class QualitySettings
    {
        // 1: VSync on, as the engine starts.
        public static int vSyncCount { get; set; } = 1;
    }
}
