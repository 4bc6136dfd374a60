/*
 * Fetches a child-protection configuration over the web and stores each flag in PlayerPrefs, where
 * other code reads it with getChildProtectionSettings. Init is a coroutine. It requests the
 * app-specific file and falls back to the shared file on an error. If a response arrives, it
 * parses the JSON and writes every known key. If both requests fail, SetDefaultValues writes fixed
 * values instead. Reads and writes share one key prefix, so a value written by Init is found by
 * the getter under the same short name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;

public static class ChildProtectionSettings {
    private static string APP_CONFIG_BASE_LINK = "https://appconfig.example";
        /// <summary>
        /// Both links are built once, when the class is first used, with the parameters from
        /// WK_Helper appended; later changes to those parameters do not reach these strings.
        /// </summary>
        public static string CHILP_PROTECTION_REMOTE_CONTROLLER_LINK = APP_CONFIG_BASE_LINK + "/childprotection/childprotection-config_YOUR_APP_ID.json" + WK_Helper.Instance.GetRemoteWebcallParameters();
        public static string CHILP_PROTECTION_REMOTE_CONTROLLER_LINK_DEFAULT = APP_CONFIG_BASE_LINK + "/childprotection/childprotection-config.json" + WK_Helper.Instance.GetRemoteWebcallParameters();

    // REMOTE KEYS
    private static string CP_REMOTE = "CP_REMOTE";
    /// <summary>
    /// These short names serve both as JSON field names in the remote file and as PlayerPrefs key
    /// suffixes.
    /// </summary>
    public static string CP_REMOTE_OTHERS = "others";
    public static string CP_REMOTE_MORE_APPS_LAYERS_ITEMS = "ma";
    public static string CP_REMOTE_TWITTER = "tw";
    public static string CP_REMOTE_FACEBOOK = "fb";
    public static string CP_REMOTE_EMAIL = "em";
    public static string CP_REMOTE_PROMO_BUTTON = "promo";
    public static string CP_REMOTE_REVIEW = "rev";
    public static string CP_REMOTE_IAP = "ia";
    public static string CP_REMOTE_FOR_PARENTS = "pc";
    public static string CP_REMOTE_VERSION = "parental_gate_version";
    public static string RATE_APP_REMOTE_ENABLED = "rate_app_enabled";

    /// <summary>
    /// Tries the app-specific file first, then the shared default file, both read the same way,
    /// then hard-coded defaults.
    /// </summary>
    public static IEnumerator Init() {
        WWW response = new WWW(CHILP_PROTECTION_REMOTE_CONTROLLER_LINK);
        yield return response;
        // Only an error on the first request triggers the second, and the result of whichever
        // request ran last decides between parsing and defaults.
        if (WK_Helper.Instance.ReceivedResponseError(response)) {
            response = new WWW(CHILP_PROTECTION_REMOTE_CONTROLLER_LINK_DEFAULT);
            yield return response;
        }
        if (!WK_Helper.Instance.ReceivedResponseError(response)) {
            JSONNode jsonData = JSON.Parse(response.text);
            setChildProtectionSettings(CP_REMOTE_OTHERS, jsonData[CP_REMOTE_OTHERS].Value);
            setChildProtectionSettings(CP_REMOTE_MORE_APPS_LAYERS_ITEMS, jsonData[CP_REMOTE_MORE_APPS_LAYERS_ITEMS].Value);
            setChildProtectionSettings(CP_REMOTE_TWITTER, jsonData[CP_REMOTE_TWITTER].Value);
            setChildProtectionSettings(CP_REMOTE_FACEBOOK, jsonData[CP_REMOTE_FACEBOOK].Value);
            setChildProtectionSettings(CP_REMOTE_EMAIL, jsonData[CP_REMOTE_EMAIL].Value);
            setChildProtectionSettings(CP_REMOTE_PROMO_BUTTON, jsonData[CP_REMOTE_PROMO_BUTTON].Value);
            setChildProtectionSettings(CP_REMOTE_REVIEW, jsonData[CP_REMOTE_REVIEW].Value);
            setChildProtectionSettings(CP_REMOTE_IAP, jsonData[CP_REMOTE_IAP].Value);
            setChildProtectionSettings(CP_REMOTE_FOR_PARENTS, jsonData[CP_REMOTE_FOR_PARENTS].Value);
            setChildProtectionSettings(CP_REMOTE_VERSION, jsonData[CP_REMOTE_VERSION].Value);
            setChildProtectionSettings(RATE_APP_REMOTE_ENABLED, jsonData[RATE_APP_REMOTE_ENABLED].Value);
        } else {
            SetDefaultValues();
        }
    }

    /// <summary>
    /// Every feature flag gets cpValue, which is "yes" unless a caller passes another value, while
    /// the gate version becomes "birth" and rate-app becomes "no".
    /// </summary>
    private static void SetDefaultValues(string cpValue = "yes") {
        setChildProtectionSettings(CP_REMOTE_OTHERS, cpValue);
        setChildProtectionSettings(CP_REMOTE_MORE_APPS_LAYERS_ITEMS, cpValue);
        setChildProtectionSettings(CP_REMOTE_TWITTER, cpValue);
        setChildProtectionSettings(CP_REMOTE_FACEBOOK, cpValue);
        setChildProtectionSettings(CP_REMOTE_EMAIL, cpValue);
        setChildProtectionSettings(CP_REMOTE_PROMO_BUTTON, cpValue);
        setChildProtectionSettings(CP_REMOTE_REVIEW, cpValue);
        setChildProtectionSettings(CP_REMOTE_IAP, cpValue);
        setChildProtectionSettings(CP_REMOTE_FOR_PARENTS, cpValue);
        setChildProtectionSettings(CP_REMOTE_VERSION, "birth");
        setChildProtectionSettings(RATE_APP_REMOTE_ENABLED, "no");
    }

    public static void setChildProtectionSettings(string _key, string _value) {
        // The stored key is the prefix joined to the short key, so "fb" is kept as "CP_REMOTEfb".
        PlayerPrefs.SetString(CP_REMOTE + _key, _value);
    }

    public static string getChildProtectionSettings(string _key) {
        return PlayerPrefs.GetString(CP_REMOTE + _key);
    }

}
