// Stand-in for Unity's UnityEngine.Time, Debug, Application, Screen and their enums (engine not available here).
using System;

namespace UnityEngine
{
    // Nothing scales time here, so scaled and unscaled time agree; FixedUpdate comes every 0.02 seconds and reads
    // that step as its deltaTime.
    public static class Time
    {
        private const float fixedDeltaTime = 0.02f;
        private static float fixedAccumulator;
        private static float frameDeltaTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return time; } }
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; private set; }

        internal static void ResetClock()
        {
            time = deltaTime = fixedAccumulator = 0f;
            frameCount = 0;
        }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            deltaTime = frameDeltaTime = step;
            time += step;
            fixedAccumulator += step;
        }

        internal static bool TakeFixedStep()
        {
            if (fixedAccumulator < fixedDeltaTime - 1e-5f)
            {
                deltaTime = frameDeltaTime;
                return false;
            }
            fixedAccumulator -= fixedDeltaTime;
            deltaTime = fixedDeltaTime;
            return true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Write(Text(message)); }
        public static void LogWarning(object message) { Host.Write("Warning: " + Text(message)); }
        public static void LogError(object message) { Host.Write("Error: " + Text(message)); }
        public static void LogException(Exception exception) { Host.Report(exception); }
        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public static SystemLanguage systemLanguage { get { return Host.Settings.Language; } }
        public static NetworkReachability internetReachability { get { return Host.Settings.Reachability; } }
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the machine; Unity reports the platform the
        /// player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string identifier { get { return Host.Settings.Identifier; } }

        /// <summary>
        /// Only writes the URL to the host's output here; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Host.Write("OpenURL: " + url); }
        public static void Quit() { Host.RequestQuit(); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get { return Host.Settings.ScreenWidth; } }
        public static int height { get { return Host.Settings.ScreenHeight; } }
        public static Resolution currentResolution
        {
            get
            {
                return Host.Settings.DesktopWidth > 0
                    ? new Resolution { width = Host.Settings.DesktopWidth, height = Host.Settings.DesktopHeight }
                    : new Resolution { width = width, height = height };
            }
        }
    }
}
