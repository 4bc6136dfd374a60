/*
 * Reads device state through Unity's Application, SystemInfo and Screen. That state includes the
 * language as a name and as a code, a query string for remote calls, the Android API level, a
 * culture for a currency, screen aspect checks and reachability. Nothing is cached, so each call
 * reads current values.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Device, language and web call helpers.
/// </summary>
public class WK_Helper : WonderSingletonLazy<WK_Helper>
{
    /// <summary>
    /// Space-separated Name:code pairs keyed by SystemLanguage enum names, where three Chinese
    /// entries share zh; languages missing here get en.
    /// </summary>
    private const string LanguageCodes =
        "Afrikaans:af Arabic:ar Basque:eu Belarusian:be Bulgarian:bg Catalan:ca Chinese:zh ChineseSimplified:zh " +
        "ChineseTraditional:zh Czech:cs Danish:da Dutch:nl English:en Estonian:et Faroese:fo Finnish:fi French:fr " +
        "German:de Greek:el Hebrew:he Hungarian:hu Icelandic:is Indonesian:id Italian:it Japanese:ja Korean:ko " +
        "Latvian:lv Lithuanian:lt Norwegian:no Polish:pl Portuguese:pt Romanian:ro Russian:ru SerboCroatian:sh " +
        "Slovak:sk Slovenian:sl Spanish:es Swedish:sv Thai:th Turkish:tr Ukrainian:uk Vietnamese:vi";

    /// <summary>
    /// The language as the localisation files are named ("English", "German", "Chinese-Simplified").
    /// </summary>
    public string GetLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                return "Chinese-Simplified";
            case SystemLanguage.ChineseTraditional:
                return "Chinese-Traditional";
            case SystemLanguage.Unknown:
                return "English";
            default:
                // Other languages use the enum name as it stands, such as English or German.
                return Application.systemLanguage.ToString();
        }
    }

    public string GetLanguageCode()
    {
        // The colon is appended so that Chinese matches only "Chinese:zh" and not
        // "ChineseSimplified:zh".
        string entry = LanguageCodes.Split(' ').FirstOrDefault(e => e.StartsWith(Application.systemLanguage + ":"));
        // For example, in "German:de" the colon is at index 6, so the substring from 7 gives "de".
        return entry != null ? entry.Substring(entry.IndexOf(':') + 1) : "en";
    }

    /// <summary>
    /// The query string that remote URLs start their parameters with.
    /// </summary>
    public string GetRemoteWebcallParameters()
    {
        string platform = Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : Application.platform == RuntimePlatform.Android ? "android" : "other";
        // The app identifier is escaped because it goes into a URL, while the language code and
        // platform word come from fixed lists.
        return "?app=" + Uri.EscapeDataString(Application.identifier) + "&lang=" + GetLanguageCode() + "&platform=" + platform;
    }

    public bool ReceivedResponseError(WWW response)
    {
        // An empty body counts as an error even when the error text is empty.
        return !string.IsNullOrEmpty(response.error) || string.IsNullOrEmpty(response.text);
    }

    /// <summary>
    /// The Android API level; other platforms have no such limit and get int.MaxValue.
    /// </summary>
    public int GetAndroidAPILevel()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return int.MaxValue;
        }
        // SystemInfo.operatingSystem reads like "Android OS 9 / API-28 (...)".
        string os = SystemInfo.operatingSystem;
        // In "Android OS 9 / API-28 (...)", start points at "API-", and skipping 4 characters
        // leaves the digits "28", giving 28; with no "API-" or no digits, the result is 0.
        int start = os.IndexOf("API-");
        int level = 0;
        if (start >= 0)
        {
            int.TryParse(new string(os.Substring(start + 4).TakeWhile(char.IsDigit).ToArray()), out level);
        }
        return level;
    }

    /// <summary>
    /// A culture that formats prices in the given currency, the current culture when it already does.
    /// </summary>
    public CultureInfo GetCultureInfoByCurrency(string isoCode)
    {
        CultureInfo current = CultureInfo.CurrentCulture;
        if (HasCurrency(current, isoCode))
        {
            return current;
        }
        // The first specific culture whose region uses the currency is returned, and the current
        // culture is returned when none does.
        CultureInfo match = CultureInfo.GetCultures(CultureTypes.SpecificCultures).FirstOrDefault(c => HasCurrency(c, isoCode));
        return match ?? current;
    }

    private static bool HasCurrency(CultureInfo culture, string isoCode)
    {
        try
        {
            // RegionInfo needs a specific culture name, so neutral and empty-named cultures are
            // skipped and an ArgumentException counts as no match.
            return !culture.IsNeutralCulture && culture.Name.Length > 0 && new RegionInfo(culture.Name).ISOCurrencySymbol == isoCode;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    public bool IsWidescreen()
    {
        // For example, 1920x1080 gives about 1.78 and passes, while 1024x768 gives about 1.33 and
        // does not.
        return Aspect() > 1.7f;
    }

    public bool IsiPhoneX()
    {
        // For example, 2340x1080 gives about 2.17, which passes on an iPhone player.
        return Application.platform == RuntimePlatform.IPhonePlayer && Aspect() > 2.1f;
    }

    public bool IsInternetConnectionAvailable()
    {
        // Any reachability other than NotReachable counts, which says nothing about whether a
        // server answers.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    private static float Aspect()
    {
        // Dividing the larger side by the smaller makes the result independent of orientation and
        // never below 1.
        return (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height);
    }
}
