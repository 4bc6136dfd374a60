// Stand-in for Unity's UnityEngine.Time, Debug, Application, Screen and their enums (engine not available here).
using System;

namespace UnityEngine
{
    public static class Time
    {
        private static float fixedAccumulator;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedAccumulator = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
            fixedAccumulator += deltaTime;
        }

        internal static bool TakeFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedAccumulator < fixedDeltaTime - 1e-5f) return false;
            fixedAccumulator -= fixedDeltaTime;
            return true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Write(Text(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Host.Write("Warning: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Host.Write("Error: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Host.Report(exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }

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
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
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
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static SystemLanguage systemLanguage { get { return Host.Settings.Language; } }
        public static NetworkReachability internetReachability { get { return Host.Settings.Reachability; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return Host.Settings.Identifier; } }
        public static string persistentDataPath { get { return Host.Settings.PersistentDataPath; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) { Host.Write("OpenURL: " + url); }

        public static void Quit()
        {
            Host.RequestQuit();
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public static int width { get { return Host.Settings.ScreenWidth; } }
        public static int height { get { return Host.Settings.ScreenHeight; } }
        public static float dpi { get { return Host.Settings.Dpi; } }
        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }
    }
}
