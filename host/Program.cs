// The host example: starts the game on the LevelSelection scene and reads commands from standard input, one a line,
// until quit, the end of input or the game quitting. GAME_HOST_MAP="appconfig.example=127.0.0.1:8080" (comma
// separated pairs) points a web host the game calls at a local server.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Host.Settings.PlayerPrefsPath = Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.txt");
        string map = Environment.GetEnvironmentVariable("GAME_HOST_MAP") ?? "";
        foreach (string pair in map.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] p = pair.Split('=', 2);
            if (p.Length == 2)
            {
                Host.Settings.HostMap[p[0].Trim()] = p[1].Trim();
            }
        }

        Host.SceneLoaded += name => Console.WriteLine("Scene loaded: " + name);
        HostSetup.RegisterAll();
        Host.LoadScene(MenuScene.Name);

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null && Commands.Execute(line))
        {
        }
        if (!Host.QuitRequested)
        {
            Host.Quit();
        }
    }
}
