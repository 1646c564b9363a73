/*
 * xUnit tests that drive the game with scripted steps passed to Play, then check the text that
 * Screen returns and the requests that Received matches. Each test first arranges its state (a
 * login, saved prefs, the server's subscription flag or a reseeded server), so setup must come
 * before the steps that depend on it.
 */
using System;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests : GameTest {
    [Fact]
    public void OnlyAFallingBallInAPlayingGameScores_AndAMissLowersTheAccuracyAndEndsTheStreak() {
        // The Counter is hit right after the swipe, while the ball is still rising, so the score
        // stays 0.
        Play("press HoopsGameManager.OnFreeStyleModePressed", "wait 1", "swipe", "hit Counter");
        Assert.Contains("Score: SCORE | 0", Screen(0));
        // Waiting a second lets the first ball fall before it hits, so it counts; a second make
        // then gives a streak of 2.
        Play("wait 1", "hit Counter", "wait 0.5", "swipe", "wait 1", "hit Counter");
        Assert.Contains("Streak: STREAK | 2", Screen(0.5f));
        // Three shots with two makes give 2 / 3 = 66.67% accuracy, and the miss resets the streak.
        Play("swipe", "wait 1", "hit Ground");
        string miss = Screen(0);
        Assert.Contains("Accuracy: ACCURACY | 66.67%", miss);
        Assert.Contains("Streak: STREAK | 0", miss);
        // Once StopGame is pressed, a falling ball that hits the Counter no longer adds to the
        // score of 2.
        Play("wait 0.5", "swipe", "press HoopsGameManager.StopGame", "wait 1", "hit Counter");
        Assert.Contains("Score: SCORE | 2", Screen(0));
    }

    [Fact]
    public void DailyFreeThrowSetsAreKeptForTheDayAndResetOnANewDay() {
        Login();
        // The saved sets must survive Restart on the same day and show as 2.
        Persistence.SaveDailyFreeThrowsInfo(3, 2, "");
        Restart();
        Play("wait 6.5", "press HoopsGameManager.OnDailyFreeThrowsModePressed");
        Assert.Contains("ResponseText: You have 2 Daily Free Throw sets.", Screen());
        // Moving the reset date back one day makes the next start reset the count to 5.
        PlayerPrefs.SetString("DFTResetDate", DateTime.Now.AddDays(-1).ToShortDateString());
        Restart();
        Play("wait 6.5", "press HoopsGameManager.OnDailyFreeThrowsModePressed");
        Assert.Contains("ResponseText: You have 5 Daily Free Throw sets.", Screen());
    }

    [Fact]
    public void AnARTargetIsValidated_AHoopCountsItsMultiplier_AndAnUnknownTargetScansAgain() {
        Login();
        Game.Server.SetSubscribed("alice", true);
        // The prompt opens only after alice is marked subscribed on the server, and an unknown
        // poster is rejected.
        Play("press HoopsGameManager.OpenQRARPrompt", "wait 1", "press HoopsGameManager.LoadARGame", "wait 4.5", "target old_poster");
        Assert.Contains("ResponseText: INVALID CODE.", Screen());
        // Dismissing the response resumes scanning; this hoop counts 3 per basket, and that score
        // is sent with the image name.
        Play("press PromptManager.OnResponseButtonPressed", "wait 4.5", "target swish_poster", "wait 1", "swipe", "wait 1", "hit Counter");
        Assert.Contains("Score: SCORE | 3", Screen(0));
        Assert.Contains("ARQRResultText: Score: 3 | Total Score: 123", Screen(32));
        Assert.True(Received("image_name=swish_poster&score=3"));
    }

    [Fact]
    public void OnlyTheLatestSubscriptionCheckOpensQRAR_NotTheSeedNorAnEarlierAccount() {
        string seed = Path.GetTempFileName();
        // A temporary copy of the seed marks alice as subscribed, and the server is restarted from
        // it before the file is deleted.
        File.WriteAllText(seed, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))
            .Replace("\"username\": \"alice\",", "\"username\": \"alice\", \"subscribed\": true,"));
        Game.Server.Dispose();
        Game = Host.Start(false, HoopsServer.Start(seed));
        File.Delete(seed);
        Play("wait 4");
        Login();
        Play("press HoopsGameManager.OpenQRARPrompt");
        // The seed flag alone does not open QR/AR; only a live subscription check does.
        Assert.Contains("[open] SubscriptionPrompt", Screen());
        Game.Server.SetSubscribed("alice", true);
        Play("press PromptManager.HideAll", "press HoopsGameManager.OpenQRARPrompt");
        Assert.Contains("[open] ARorQRPrompt", Screen());
        // The subscription URL is pointed at a missing endpoint so that carol's later check fails
        // instead of reusing alice's earlier success.
        typeof(SubscriptionManager).GetField("_url", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(SubscriptionManager.Instance, Game.Server.Url + "/missing.php?");
        Play("press PromptManager.HideAll", "press AccountManager.OpenMasterDetailPage", "wait 1", "press HoopsGameManager.OnLogoutPressed",
            "wait 1", "press PromptManager.OnResponseButtonPressed", "wait 1", "press PromptManager.OpenMainAndLogin", "wait 1",
            "type LoginManager._usernameField carol", "type LoginManager._passwordField swish789", "press LoginManager.LoginAccount", "wait 3",
            "press HoopsGameManager.OpenQRARPrompt");
        Assert.Contains("[open] SubscriptionPrompt", Screen());
    }

    [Fact]
    public void ADeniedCameraPermissionGivesTheNotPermittedMessage() {
        Login();
        Game.Server.SetSubscribed("alice", true);
        Play("deny", "press HoopsGameManager.OpenQRARPrompt", "wait 1", "press HoopsGameManager.LoadQRGame");
        Assert.Contains("ResponseText: CAMERA feature is not permitted.", Screen());
        // After the denial, a QR step finds no open camera.
        Assert.Contains("the QR camera is not open", Play("qr HOOPS-QR-2X"));
    }

    [Fact]
    public void AnInvalidTokenAtTheScoreSubmissionForcesALogout() {
        Login();
        Play("press HoopsGameManager.OnTimeAttackModePressed", "wait 1", "type HoopsGameManager._timerInputField 15",
            "press HoopsGameManager.OnPlayButtonPressed", "wait 1", "swipe");
        // Logging in elsewhere invalidates the token, and Screen(18) waits past the 15-second
        // timer so the score is submitted with it.
        LoginElsewhere();
        Assert.Contains("ResponseText: Your account was logged in on another device.", Screen(18));
    }

    [Fact]
    public void TheProfileSendsTheChosenCountryCodeAndShowsItBack() {
        Login();
        Play("press AccountManager.OpenMasterDetailPage", "wait 1", "press AccountManager.OpenFullProfile", "wait 1", "press AccountManager.EditProfile",
            "pick AccountManager._countryDropdown 8", "press AccountManager.SaveProfile", "wait 1");
        Assert.True(Received("&country=US"));
        Play("press AccountManager.CloseFullProfile", "press AccountManager.OpenMasterDetailPage", "wait 1", "press AccountManager.OpenFullProfile");
        Assert.Contains("CountryLabel: US - United States", Screen());
    }
}
