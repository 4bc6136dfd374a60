// Issue 2: the start reaches the title screen; localisation; the remote child-protection settings.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartOpensTheTitleScreenInEnglish()
    {
        StartMenu();

        Assert.Equal("LevelSelection", SceneManager.GetActiveScene().name);
        Assert.True(Find("Title").activeInHierarchy);
        Assert.Equal("For parents", Find("ForParentsLabel").GetComponent<Text>().text);
        // No config server is set up here, and the version reads "birth", the same value the
        // no-server defaults give.
        Assert.Equal("birth", ChildProtectionSettings.getChildProtectionSettings(ChildProtectionSettings.CP_REMOTE_VERSION));
        Assert.True(IAPController.Instance.IsInitialized());
    }

    [Fact]
    public void LocalisationUsesTheLanguageThenEnglishThenTheKey()
    {
        // The resources path is pointed at a temporary copy and restored in finally, along with
        // deleting the folder, so other tests keep the shipped texts.
        string original = Host.Settings.ResourcesPath;
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-res-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(dir, "Localization"));
        try
        {
            File.Copy(Path.Combine(original, "Localization", "English.txt"), Path.Combine(dir, "Localization", "English.txt"));
            // German gets one real translation and one empty one; the asserts expect the empty one
            // to fall back to the key, not to English.
            File.WriteAllText(Path.Combine(dir, "Localization", "German.txt"),
                "string: \"app.title\"\ntranslation: \"Formen-Puzzle\"\nstring: \"iap.button.unlock\"\ntranslation: \"\"\n");
            Host.Settings.ResourcesPath = dir;

            Assert.True(TextLocalization.LoadLanguage("German"));
            Assert.Equal("Formen-Puzzle", TextLocalization.GetText("app.title"));
            // A key missing from German falls back to English, and a key known to neither language
            // comes back as itself.
            Assert.Equal("For parents", TextLocalization.GetText("screen.start.item.for_parents"));
            Assert.Equal("no.such.key", TextLocalization.GetText("no.such.key"));
            Assert.Equal("iap.button.unlock", TextLocalization.GetText("iap.button.unlock"));

            TextLocalization.LoadLanguage("English");
            Assert.Equal("Unlock all", TextLocalization.GetText("iap.button.unlock"));
        }
        finally
        {
            Host.Settings.ResourcesPath = original;
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ServedSettingsAreStoredUnderTheirKeys()
    {
        // Both the app and default files are served with their shipped contents; each value is
        // stored under its key prefixed with "CP_REMOTE".
        using (new ConfigServer(new Dictionary<string, string> { [ConfigServer.AppFile] = ConfigServer.Shipped(ConfigServer.AppFile), [ConfigServer.DefaultFile] = ConfigServer.Shipped(ConfigServer.DefaultFile) }))
        {
            StartSetup();
            Assert.Equal("multi", PlayerPrefs.GetString("CP_REMOTEparental_gate_version"));
            Assert.Equal("yes", PlayerPrefs.GetString("CP_REMOTErate_app_enabled"));
            Assert.Equal("yes", PlayerPrefs.GetString("CP_REMOTEpromo"));
        }
    }

    [Fact]
    public void TheDefaultFileIsUsedWhenTheAppFileIsMissing()
    {
        // Only the default file is served; the app file is still requested, and the stored values
        // come from the default.
        using (var server = new ConfigServer(new Dictionary<string, string> { [ConfigServer.DefaultFile] = ConfigServer.Shipped(ConfigServer.DefaultFile) }))
        {
            StartSetup();
            Assert.Equal("yes", PlayerPrefs.GetString("CP_REMOTEothers"));
            Assert.Equal("birth", PlayerPrefs.GetString("CP_REMOTEparental_gate_version"));
            Assert.Equal("no", PlayerPrefs.GetString("CP_REMOTErate_app_enabled"));
            Assert.Contains(server.Requests, path => path.EndsWith(ConfigServer.AppFile));
        }
    }

    [Fact]
    public void NoServerGivesTheDefaults()
    {
        // Maps the config host to a free local port with nothing listening, so the fetch fails and
        // the built-in defaults are stored.
        Host.Settings.HostMap["appconfig.example"] = "127.0.0.1:" + ConfigServer.FreePort();

        StartSetup();
        Assert.Equal("yes", PlayerPrefs.GetString("CP_REMOTEia"));
        Assert.Equal("birth", PlayerPrefs.GetString("CP_REMOTEparental_gate_version"));
        Assert.Equal("no", PlayerPrefs.GetString("CP_REMOTErate_app_enabled"));
    }

    private static void StartSetup()
    {
        // Adding the component to a new object starts the setup; the half-second run gives it time
        // to fetch and store the settings.
        new GameObject("AppSetup").AddComponent<WK_AppSetup>();
        Host.Run(0.5f);
    }
}
