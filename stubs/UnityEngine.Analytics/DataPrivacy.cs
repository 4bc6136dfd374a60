// Stand-in for Unity Analytics' UnityEngine.Analytics.DataPrivacy (no analytics service here).
using System;

namespace UnityEngine.Analytics
{
    public static class DataPrivacy
    {
        private const string PrivacyUrl = "https://dataprivacy.example/privacy";

        // No data is collected here, so the player is never opted out.
        public static void FetchOptOutStatus(Action<bool> optOutAction)
        {
            optOutAction(false);
        }

        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null)
        {
            success(PrivacyUrl);
        }
    }
}
