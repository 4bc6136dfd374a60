// Stand-in for Unity's UnityEngine.SystemInfo (engine not available here): describes the machine
// the host runs on.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; }
        }
    }
}
