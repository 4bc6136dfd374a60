// Shared set-up for the tests: a fresh engine stand-in, its own PlayerPrefs file, the host's scenes and prefabs
// registered as the program registers them, and the game's log collected.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    private readonly string prefsPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid() + ".txt");

    protected GameTest()
    {
        Host.Settings.PlayerPrefsPath = prefsPath;
        Host.Settings.HostMap.Clear();
        Host.Reset();
        Host.Log += Collect;
        HostSetup.RegisterAll();
    }

    private void Collect(string line)
    {
        Log.Add(line);
    }

    // Loads the menu and runs until the title screen has appeared.
    protected void StartMenu()
    {
        Host.LoadScene("LevelSelection");
        Host.Run(3f);
    }

    protected static void Type(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.True(Commands.Execute(command), command);
        }
    }

    protected bool Logged(string text)
    {
        return Log.Exists(line => line.Contains(text));
    }

    protected static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    public void Dispose()
    {
        Host.Log -= Collect;
        var exceptions = new List<Exception>(Host.Exceptions);
        Host.Reset();
        File.Delete(prefsPath);
        Assert.Empty(exceptions);
    }
}
