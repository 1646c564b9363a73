using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the game through the host program's own scene and commands, with its own
// PlayerPrefs folder and its own game server stand-in, and reads what the player would see.
public abstract class GameTest : IDisposable {
    static readonly TextWriter Console0 = Console.Out;
    readonly StringWriter _output = new StringWriter();
    readonly string _prefs = Path.Combine(Path.GetTempPath(), "hoops-test-" + Guid.NewGuid().ToString("N"));
    protected Host Game;

    protected GameTest() {
        PlayerPrefs.Folder = _prefs;
        Console.SetOut(_output);
        Game = Host.Start();
    }

    // runs the commands and returns what they printed
    protected string Play(params string[] commands) {
        int from = _output.GetStringBuilder().Length;
        foreach (string command in commands) Game.Run(command);
        return _output.ToString().Substring(from);
    }

    protected string Screen(float wait = 1f) => Play("wait " + wait, "show");

    protected void Login(string username = "alice", string password = "secret123") =>
        Play("press HoopsGameManager.OnDoneButtonPressed", "wait 2", "press PromptManager.OpenLoginPrompt true", "wait 1",
            "type LoginManager._usernameField " + username, "type LoginManager._passwordField " + password, "press LoginManager.LoginAccount", "wait 3");

    // the app starts again on the same device (same PlayerPrefs), against the same server
    protected void Restart(bool checkVersion = false) => Game = Host.Start(checkVersion, Game.Server);

    // the same account logs in on another device
    protected void LoginElsewhere(string username = "alice", string password = "secret123") {
        using var client = new HttpClient();
        client.PostAsync(Game.Server.Url + "/login.php?uname=" + username + "&uid=other",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["password"] = password })).Wait();
    }

    protected bool Received(string text) {
        lock (Game.Server.Received) return Game.Server.Received.Any(r => r.Contains(text));
    }

    public void Dispose() {
        Game.Server.Dispose();
        Console.SetOut(Console0);
        if (Directory.Exists(_prefs)) Directory.Delete(_prefs, true);
    }
}
