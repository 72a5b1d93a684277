using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game on the stand-in engine with a fresh save folder, and points ServerURL.BaseURL at a port
/// of this machine (a copy of Resources with that one line changed).
/// </summary>
public static class TestGame
{
    public static string NewDataPath()
    {
        string path = Path.Combine(Path.GetTempPath(), "cb-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Environment.SetEnvironmentVariable("CB_DATA_PATH", path);
        Environment.SetEnvironmentVariable("CB_OFFLINE", null);
        Environment.SetEnvironmentVariable("CB_LOCALE", null);
        return path;
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Resources as shipped, but with the server at the given port (nothing listens there unless a test starts it).</summary>
    public static void UseServerPort(int port)
    {
        string shipped = Path.Combine(AppContext.BaseDirectory, "Resources");
        // One copy a run and port: a copy left by an earlier build would hold that build's Resources.
        string copy = Path.Combine(Path.GetTempPath(), "cb-tests-resources-" + Environment.ProcessId + "-" + port);
        if (!Directory.Exists(copy))
        {
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string strings = Path.Combine(copy, "strings_en_US.txt");
            File.WriteAllText(strings, File.ReadAllText(strings).Replace("http://localhost:8765/", "http://localhost:" + port + "/"));
        }
        EngineLoop.ResourcesPath = copy;
    }

    /// <summary>Signs up from the main menu with the suggested name and digits, password secret1 and answer Rex.</summary>
    public const string SignUp = "tap LoginButton;tap Register;tap NameButton;tap Done;type Age 12;type Password secret1;type Password2 secret1;"
        + "tap NextButton;tap QuestionButton;drag Questions 0 190;tap Done;type Answer Rex;tap Agree;tap NextButton";

    /// <summary>The game server stand-in on the given port, with the strings of the Resources in use.</summary>
    public static GameServer StartServer(int port, string stateFile)
    {
        GameServer server = new GameServer(port, Path.Combine(EngineLoop.ResourcesPath, "strings_en_US.txt"), stateFile);
        server.Start();
        return server;
    }

    /// <summary>Runs the player's commands, split at ';', as typed; returns the last screen. A refused command fails the test.</summary>
    public static string Play(string commands)
    {
        string screen = null;
        foreach (string command in commands.Split(';'))
        {
            screen = Player.Run(command);
            Assert.False(screen.StartsWith("! "), command + " => " + screen);
        }
        return screen;
    }

    /// <summary>Boots from build index 0 as the player does and plays on to the main menu.</summary>
    public static string BootToMenu()
    {
        EngineLoop.Reset();
        Player.Start();
        Player.Run("wait 1");
        Assert.Equal("MainMenu_Page", Application.loadedLevelName);
        return Player.Show();
    }

    /// <summary>What the game prints to standard output (the stand-ins' movie player, browser...) while it runs.</summary>
    public static string Output(Action run)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>A new start of the data layer on the current save folder: AssetManager and DataManager.</summary>
    public static void StartDataManager()
    {
        EngineLoop.Reset();
        GameObject managers = new GameObject("GameManagers");
        managers.AddComponent<AssetManager>();
        managers.AddComponent<DataManager>();
        EngineLoop.RunUntilIdle();
        Assert.True(DataManager.GetIsReady());
    }
}
