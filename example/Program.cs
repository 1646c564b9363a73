// The start: builds the scene, starts the game server stand-in, and reads the player's commands.
using System;
using System.Linq;
using UnityEngine;

public static class Program {
    public static void Main(string[] args) {
        // the same port at each start, when it is free, so that saved picture and team URLs still answer
        Host host = Host.Start(args.Contains("--check-version"), null, 47474);
        Console.WriteLine("Hoops is running (server stand-in at " + host.Server.Url + "). Type commands, one a line; 'quit' ends.");
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null) {
            host.Run(line);
        }
        host.Server.Dispose();
    }
}
