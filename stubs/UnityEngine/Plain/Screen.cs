// Stand-in for Unity's UnityEngine.Screen, SleepTimeout and QualitySettings (plain: settable values).
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Settable here; Unity's width and height are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
