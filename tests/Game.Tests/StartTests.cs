// Issue 2: the start reaches the title screen; localisation; the remote child-protection settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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
        Assert.Equal("birth", ChildProtectionSettings.getChildProtectionSettings(ChildProtectionSettings.CP_REMOTE_VERSION));
        Assert.True(IAPController.Instance.IsInitialized());
    }

    [Fact]
    public void LocalisationUsesTheLanguageThenEnglishThenTheKey()
    {
        string original = Host.Settings.ResourcesPath;
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-res-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(dir, "Localization"));
        try
        {
            File.Copy(Path.Combine(original, "Localization", "English.txt"), Path.Combine(dir, "Localization", "English.txt"));
            File.WriteAllText(Path.Combine(dir, "Localization", "German.txt"),
                "string: \"app.title\"\ntranslation: \"Formen-Puzzle\"\nstring: \"iap.button.unlock\"\ntranslation: \"\"\n");
            Host.Settings.ResourcesPath = dir;

            Assert.True(TextLocalization.LoadLanguage("German"));
            Assert.Equal("Formen-Puzzle", TextLocalization.GetText("app.title"));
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
        using (var server = new ConfigServer("childprotection-config_YOUR_APP_ID.json", "childprotection-config.json"))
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
        using (var server = new ConfigServer("childprotection-config.json"))
        {
            StartSetup();
            Assert.Equal("yes", PlayerPrefs.GetString("CP_REMOTEothers"));
            Assert.Equal("birth", PlayerPrefs.GetString("CP_REMOTEparental_gate_version"));
            Assert.Equal("no", PlayerPrefs.GetString("CP_REMOTErate_app_enabled"));
            Assert.Contains(server.Requests, path => path.EndsWith("childprotection-config_YOUR_APP_ID.json"));
        }
    }

    [Fact]
    public void NoServerGivesTheDefaults()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Host.Settings.HostMap["appconfig.example"] = "127.0.0.1:" + port;

        StartSetup();
        Assert.Equal("yes", PlayerPrefs.GetString("CP_REMOTEia"));
        Assert.Equal("birth", PlayerPrefs.GetString("CP_REMOTEparental_gate_version"));
        Assert.Equal("no", PlayerPrefs.GetString("CP_REMOTErate_app_enabled"));
    }

    private static void StartSetup()
    {
        new GameObject("AppSetup").AddComponent<WK_AppSetup>();
        Host.Run(0.5f);
    }

    // Serves the named files of stubs/appconfig/childprotection on a loopback port that the host mapping points at.
    private sealed class ConfigServer : IDisposable
    {
        public readonly List<string> Requests = new List<string>();
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> served;

        public ConfigServer(params string[] files)
        {
            served = new HashSet<string>(files);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Host.Settings.HostMap["appconfig.example"] = "127.0.0.1:" + port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            string root = Path.Combine(AppContext.BaseDirectory, "appconfig", "childprotection");
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                string name = Path.GetFileName(context.Request.Url.AbsolutePath);
                lock (Requests) { Requests.Add(context.Request.Url.AbsolutePath); }
                byte[] body = served.Contains(name) ? File.ReadAllBytes(Path.Combine(root, name)) : Encoding.UTF8.GetBytes("not found");
                context.Response.StatusCode = served.Contains(name) ? 200 : 404;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            Host.Settings.HostMap.Clear();
            listener.Close();
        }
    }
}
