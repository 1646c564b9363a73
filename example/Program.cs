// The start: builds the scene, starts the game server stand-in, and reads the player's commands.
using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;

public static class Program {
    public static void Main(string[] args) {
        // the same port at each start, when it is free, so that saved picture and team URLs still answer;
        // the server's state is kept beside the PlayerPrefs
        HoopsServer server = HoopsServer.Start(Environment.GetEnvironmentVariable("HOOPS_SEED"), 47474, Path.Combine(PlayerPrefs.Folder, "server.json"));
        Host host = Host.Start(args.Contains("--check-version"), server);
        Console.WriteLine("Hoops is running (server stand-in at " + host.Server.Url + "). Type commands, one a line; 'quit' ends.");
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null) {
            host.Run(line);
        }
        host.Server.Dispose();
    }
}
