// Stands in for UnityEngine.Application, Screen, SystemInfo and Debug, with their enums.
namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Settable and English from the start here; Unity's is read-only and reports the device's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        // The loop performs the load at the end of the current frame.
        public static void LoadLevel(string name) { EngineHost.RequestLoad(name); }
        /// <summary>
        /// Only logs the address; Unity's OpenURL opens it.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.Log("OpenURL " + url); }
        /// <summary>
        /// Only logs; Unity's Quit shuts the running player down.
        /// </summary>
        public static void Quit() { EngineHost.Log("Quit"); }

        internal static void Reset()
        {
            loadedLevelName = "";
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            systemLanguage = SystemLanguage.English;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { English }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        internal static void Reset() { width = 1280; height = 720; sleepTimeout = SleepTimeout.SystemSetting; }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get; set; } = 2048;
        public static string deviceModel { get; set; } = "Stand-in device";
        public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
        public static string graphicsDeviceVendor { get; set; } = "Stand-in vendor";
        public static int graphicsShaderLevel { get; set; } = 30;
        public static bool supportsGyroscope { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Log(message == null ? "Null" : message.ToString()); }
    }
}
