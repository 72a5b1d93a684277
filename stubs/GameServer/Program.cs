// Stand-in for the game server's host process: starts GameServer and runs until Ctrl+C.
using System;
using System.IO;
using System.Threading;

public static class Program
{
    // Settings: port (first argument or CB_SERVER_PORT, default 8765), CB_SERVER_STRINGS (the game's
    // strings file), CB_SERVER_STATE (a JSON file that keeps the state between runs), CB_SERVER_CODES.
    public static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CB_SERVER_PORT");
        string strings = Environment.GetEnvironmentVariable("CB_SERVER_STRINGS");
        if (string.IsNullOrEmpty(strings))
        {
            strings = Path.Combine(AppContext.BaseDirectory, "Resources", "strings_en_US.txt");
        }
        GameServer server = new GameServer(string.IsNullOrEmpty(port) ? 8765 : int.Parse(port), strings,
            Environment.GetEnvironmentVariable("CB_SERVER_STATE"), Environment.GetEnvironmentVariable("CB_SERVER_CODES"));
        ManualResetEvent done = new ManualResetEvent(false);
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            done.Set();
        };
        server.Start();
        done.WaitOne();
        server.Stop();
    }
}
