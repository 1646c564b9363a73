using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test for each job that a player runs from the start.
public class JobTests : GameTest {
    [Fact]
    public void FirstStartAsksTheLanguageThenLoginOrSkip_AndARestartLogsTheSavedAccountIn() {
        Assert.Contains("[open] LanguagePrompt", Screen());
        Assert.Contains("not a number: x", Play("wait x"));
        Assert.Contains("no field LoginManager", Play("type LoginManager"));
        Play("press HoopsGameManager.OnDoneButtonPressed");
        Assert.Contains("[open] LoginOrSkipPrompt", Screen(2));
        Login();
        Assert.DoesNotContain("secret123", File.ReadAllText(Path.Combine(PlayerPrefs.Folder, "playerprefs.json")));
        Restart();
        Assert.Contains("ResponseText: Login successful!", Screen(6.5f));
    }

    [Fact]
    public void LoginShowsTheProfileName_EmptyFieldsAskAgain_AndAWrongPasswordFails() {
        Play("press HoopsGameManager.OnDoneButtonPressed", "wait 2", "press PromptManager.OpenLoginPrompt true", "wait 1", "press LoginManager.LoginAccount");
        Assert.Contains("ResponseText: Please enter your username and password.", Screen());
        Play("press PromptManager.OnResponseButtonPressed");
        Assert.Contains("[open] LoginPrompt", Screen());
        Play("type LoginManager._usernameField alice", "type LoginManager._passwordField wrong", "press LoginManager.LoginAccount");
        Assert.Contains("ResponseText: Login failed. Wrong username or password.", Screen());
        Play("wait 2", "type LoginManager._usernameField alice", "type LoginManager._passwordField secret123", "press LoginManager.LoginAccount");
        Assert.Contains("ResponseText: Login successful!", Screen());
        Assert.True(Received("ip_address_public=127.0.0.1"));
        Assert.True(Received("/login.php?uname=alice&uid="));
        Play("wait 3", "press AccountManager.OpenMasterDetailPage");
        Assert.Contains("ProfileName: Alice R.", Screen());
    }

    [Fact]
    public void ANewerLoginElsewhereEndsInAForcedLogoutAtTheNextPress() {
        Login();
        LoginElsewhere();
        Play("press HoopsGameManager.OnFreeStyleModePressed");
        Assert.Contains("ResponseText: Your account was logged in on another device.", Screen());
        Play("press PromptManager.OnResponseButtonPressed");
        Assert.False(LoginManager.Instance.IsLoggedIn);
        Assert.Equal("", Persistence.UserToken);
    }

    [Fact]
    public void ForgotPasswordAnswersForAKnownAndAnUnknownEmail_AndAnEmptyFieldDoesNothing() {
        Play("press HoopsGameManager.OnDoneButtonPressed", "wait 2", "press PromptManager.OpenLoginPrompt true", "wait 1",
            "press PromptManager.OpenForgotPasswordPrompt true", "wait 1", "press LoginManager.ForgotPassword");
        Assert.False(Received("forgot_password"));
        Play("type LoginManager._emailInputField bob@example.com", "press LoginManager.ForgotPassword");
        Assert.Contains("ResponseText: We have sent a password reset link to your e-mail.", Screen());
        Play("press PromptManager.OnResponseButtonPressed", "wait 1", "press PromptManager.OpenMainAndLogin", "wait 1",
            "press PromptManager.OpenForgotPasswordPrompt true", "wait 1", "type LoginManager._emailInputField nobody@example.com", "press LoginManager.ForgotPassword");
        Assert.Contains("ResponseText: We could not find an account with that e-mail.", Screen());
    }

    [Fact]
    public void LogoutClearsTheProfileAndPutsTheLoginOnTheProfileButton() {
        Login();
        Play("press AccountManager.OpenMasterDetailPage", "wait 1", "press HoopsGameManager.OnLogoutPressed");
        Assert.Contains("ResponseText: Are you sure you want to log out?", Screen());
        Play("press PromptManager.OnResponseButtonPressed", "wait 1");
        Assert.False(Persistence.IsThereExistingAccount);
        Assert.Contains("no button", Play("press AccountManager.OpenMasterDetailPage"));
        Play("press PromptManager.OpenMainAndLogin");
        Assert.Contains("[open] LoginPrompt", Screen());
    }

    [Fact]
    public void FacebookLoginSignsANewAccountUpThenLogsItInWithItsPicture() {
        Play("press HoopsGameManager.OnDoneButtonPressed", "wait 2", "press PromptManager.OpenLoginPrompt true", "wait 1",
            "press FacebookLoginManager.LoginWithFacebook", "fb");
        string screen = Screen(2);
        Assert.True(Received("/signup.php?fname=Fiona&lname=Banks&uname=fb10001&email="));
        Assert.Contains("ResponseText: Login successful!", screen);
        Assert.Contains("[image] ProfileButton: fb_10001.png", screen);
        Play("wait 3", "press AccountManager.OpenMasterDetailPage", "wait 1", "press AccountManager.OpenFullProfile");
        Assert.Contains("CountryLabel: AU - Australia", Screen());
    }

    [Fact]
    public void TheProfileShowsItsFieldsAndMonthlyScores_KeepsAnEdit_AndAsksBeforeDroppingOne() {
        Login();
        Play("press AccountManager.OpenMasterDetailPage", "wait 1", "press AccountManager.OpenFullProfile");
        string profile = Screen();
        Assert.Contains("CityText: Makati", profile);
        Assert.Contains("CountryLabel: PH - Philippines", profile);
        Assert.Contains("Month2: November", profile);
        Assert.Contains("MonthScore2: 300", profile);
        Play("press AccountManager.EditProfile", "type AccountManager._city Quezon City & Cubao", "press AccountManager.SaveProfile", "wait 1",
            "press AccountManager.CloseFullProfile", "press AccountManager.OpenMasterDetailPage", "wait 1", "press AccountManager.OpenFullProfile");
        Assert.Contains("CityText: Quezon City & Cubao", Screen());
        Play("press AccountManager.EditProfile", "type AccountManager._city Pasig", "press AccountManager.CloseFullProfile");
        Assert.Contains("ResponseText: Do you want to save the changes you have made?", Screen());
    }

    [Fact]
    public void FreestyleCountsAHoop() {
        Play("press HoopsGameManager.OnFreeStyleModePressed", "wait 1", "swipe", "wait 1", "hit Counter");
        string screen = Screen();
        Assert.Contains("Score: SCORE | 1", screen);
        Assert.Contains("Throws: THROWS | 1", screen);
        Assert.Contains("Streak: STREAK | 1", screen);
        Assert.Contains("Accuracy: ACCURACY | 100.00%", screen);
    }

    [Fact]
    public void TimeAttackTakesAtLeast15Seconds_CountsDown_EndsAndSubmitsTheScore() {
        Login("bob", "hoops456");
        Play("press HoopsGameManager.OnTimeAttackModePressed", "wait 1", "press HoopsGameManager.OnPlayButtonPressed");
        Assert.Contains("[open] TimerSettingsPanel", Screen());
        Play("type HoopsGameManager._timerInputField 5", "press HoopsGameManager.OnPlayButtonPressed");
        Assert.Contains("Timer: TIME | 00:15", Screen());
        Play("swipe", "wait 5");
        Assert.Contains("Timer: TIME | 00:10", Screen(0));
        Input.touches = new[] { new Touch { position = new Vector2(10, 10), phase = TouchPhase.Moved } };
        Play("wait 2");
        Input.touches = new Touch[0];
        Assert.Contains("Timer: TIME | 00:08", Screen(0));
        string end = Screen(13);
        Assert.Contains("[open] GameEndPanel", end);
        Assert.True(Received("/submit_score.php?token=" + Persistence.UserToken + "&score=0&streak=0&time=15&attempt=1&game_type=1"));
    }

    [Fact]
    public void TimeAttackPROLasts24SecondsAndKeepsTheBestScoreAndAccuracy() {
        Play("wait 1", "press HoopsGameManager.OnTimeAttackPROModePressed");
        Assert.Contains("Timer: TIME | 00:24", Screen());
        Play("swipe", "wait 1", "hit Counter");
        string first = Screen(27);
        Assert.Contains("[open] GameEndPanel", first);
        Assert.Contains("YourScore: 1", first);
        Play("press HoopsGameManager.ResetGame", "wait 1", "press HoopsGameManager.OnTimeAttackPROModePressed", "wait 1", "swipe");
        string second = Screen(27);
        Assert.Contains("BestScore: 1", second);
        Assert.Contains("BestAccuracy: 100.00%", second);
        Assert.Contains("YourScore: 0", second);
    }

    [Fact]
    public void DailyFreeThrowsPlayFiveSetsThenSubmitTheTotalAndOfferTheSubscription() {
        Play("press HoopsGameManager.OnDailyFreeThrowsModePressed");
        Assert.Contains("[open] LoginPrompt", Screen());
        Play("press PromptManager.HideAll");
        Login();
        Play("press HoopsGameManager.OnDailyFreeThrowsModePressed");
        Assert.Contains("ResponseText: You have 5 Daily Free Throw sets.", Screen());
        Play("press PromptManager.OnResponseButtonPressed", "wait 1", "swipe", "wait 1", "hit Counter");
        Assert.Contains("ResponseText: Score: 1 | You have 4 Daily Free Throw sets!", Screen(26));
        for (int set = 2; set <= 5; set++) Play("press PromptManager.OnResponseButtonPressed", "wait 1", "swipe", "wait 27");
        Assert.Contains("ResponseText: Score: 1 | Total Score: 121", Screen());
        Assert.True(Received("/submit_ar_score.php?token=" + Persistence.UserToken + "&image_name=FREETHROW&score=1"));
        Play("press PromptManager.OnResponseButtonPressed");
        Assert.Contains("That's all your Daily Free Throws for today.", Screen(2));
        Play("press PromptManager.OnResponseButtonPressed");
        Assert.Contains("[open] SubscriptionPrompt", Screen());
        Play("press PromptManager.HideAll", "press HoopsGameManager.OnDailyFreeThrowsModePressed");
        Assert.Contains("ResponseText: You have used your Daily Free Throws for today.", Screen());
    }

    [Fact]
    public void ABonusNotificationStartsAGameWhoseHoopsCountTimesItsMultiplier() {
        Login();
        Play("notify 3 BONUS3X 10");
        Assert.Contains("[open] GameNotificationPrompt", Screen());
        Play("press HoopsGameManager.OnBonusGameStartButtonPressed", "wait 1", "swipe", "wait 1", "hit Counter");
        Assert.Contains("Score: SCORE | 3", Screen(0));
        Assert.Contains("ResponseText: Score: 3 | Total Score: 123", Screen(12));
        Assert.True(Received("image_name=BONUS3X&score=3"));
    }

    [Fact]
    public void QRGameNeedsALoginAndASubscription_ThenValidatesTheCodeAndShowsTheResult() {
        Play("wait 1", "press HoopsGameManager.OpenQRARPrompt");
        Assert.Contains("[open] LoginPrompt", Screen());
        Play("press PromptManager.HideAll");
        Login();
        Play("press HoopsGameManager.OpenQRARPrompt");
        Assert.Contains("[open] SubscriptionPrompt", Screen());
        Assert.Contains("no button for HoopsGameManager.LoadQRGame", Play("press HoopsGameManager.LoadQRGame"));
        Assert.Contains("the QR camera is not open", Play("qr HOOPS-QR-2X"));
        Game.Server.SetSubscribed("alice", true);
        Play("press PromptManager.HideAll", "press HoopsGameManager.OpenQRARPrompt", "wait 1", "press HoopsGameManager.LoadQRGame", "wait 1", "qr NOT-A-CODE");
        Assert.Contains("ResponseText: INVALID CODE.", Screen());
        Play("press PromptManager.OnResponseButtonPressed", "wait 1", "qr HOOPS-QR-2X");
        string game = Screen();
        Assert.Contains("TotalScore: TOTAL | 120", game);
        Assert.Contains("Timer: TIME | 00:30", game);
        Play("swipe", "wait 1", "hit Counter");
        Assert.Contains("ARQRResultText: Score: 2 | Total Score: 122", Screen(33));
        Assert.True(Received("qr_code=HOOPS-QR-2X&score=2"));
    }

    [Fact]
    public void TheLeaderboardListsTheRowsAndTheUsersRank_OrAsksToLogIn() {
        Play("wait 1", "press LeaderboardManager.DisplayLeaderboard");
        string board = Screen();
        Assert.Contains("UserMessage: Please log in to see your current ranking.", board);
        Assert.Contains("FullName: Bob S.", board);
        Assert.Contains("Prize: TBA", board);
        Play("press LeaderboardManager.HideLeaderboard", "wait 1");
        Assert.Equal(0, Engine.SceneObjects().Count(g => g.name == "LeaderboardRow"));
        Play("press LeaderboardManager.DisplayLeaderboard", "wait 0.2", "press LeaderboardManager.HideLeaderboard", "wait 1");
        Assert.Equal(0, Engine.SceneObjects().Count(g => g.name == "LeaderboardRow"));
        Login();
        Play("press AccountManager.OpenMasterDetailPage", "wait 1", "press AccountManager.OpenFullProfile", "wait 1", "press AccountManager.EditProfile",
            "type AccountManager._lastName", "press AccountManager.SaveProfile", "wait 1", "press AccountManager.CloseFullProfile", "wait 1",
            "press LeaderboardManager.DisplayLeaderboard");
        string ranked = Screen();
        Assert.Contains("UserMessage: Your current rank is 2 and your score is 120.", ranked);
        Assert.Contains("FullName: Alice" + Environment.NewLine, ranked);
    }

    [Fact]
    public void BannersShowRotateAfterTheTimeoutAndOpenTheirURL() {
        Assert.Contains("[image] Banner: banner1.png", Screen());
        string later = Screen(6);
        Assert.Contains("[image] Banner: banner2.png", later);
        Assert.DoesNotContain("banner1.png", later);
        Assert.Contains("[open url] https://www.hoops-league.example/tickets", Play("press SwishBannerAd#2"));
    }

    [Fact]
    public void PromotionsListTheirItemsWithImages_AndAnItemOpensItsDescription() {
        Play("wait 1", "press PromotionsManager.DisplayPromotions");
        Assert.Contains("[image] PromotionsItem: promo_double.png", Screen());
        Play("press PromotionsItem#1");
        Assert.Contains("ItemName: Summer League", Screen());
    }

    [Fact]
    public void AChosenTeamLookIsAppliedAndRestoredAtTheNextLogin_AndLogoutResetsIt() {
        Login();
        Play("press AccountManager.OpenMasterDetailPage", "wait 1", "press CustomizationManager.DisplayTeams");
        Assert.Contains("[image] Team: team_dav_icon.png", Screen());
        Play("press Team#2");
        Assert.Contains("[image] Ball: team_ceb_ball.png", Screen());
        Restart();
        Assert.Contains("[image] Ball: team_ceb_ball.png", Screen(6));
        Play("press AccountManager.OpenMasterDetailPage", "wait 1", "press HoopsGameManager.OnLogoutPressed", "wait 1",
            "press PromptManager.OnResponseButtonPressed");
        Assert.Contains("[image] Ball: ball_default", Screen());
    }

    [Fact]
    public void TheVersionCheckOffersAnUpdateToAnOlderApp_AndQuitDuringMaintenance() {
        Restart(checkVersion: true);
        Assert.Contains("VersionButtonText: Update Now", Screen());
        Assert.Contains("[open url] https://play.google.com/store/apps/details?id=com.example.hoopsgame", Play("press HoopsGameManager.GoToStore"));
        Game.Server.SetAppVersion("Maintenance", "Down for maintenance.");
        Restart(checkVersion: true);
        Assert.Contains("VersionMessage: Down for maintenance.", Screen());
        Play("press Application.Quit");
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void SoundMutesAndUnmutes_AndARestartKeepsIt() {
        Play("press HoopsGameManager.MuteOrUnMuteSound");
        Assert.Contains("[image] SoundButton: sound_off", Screen());
        Restart();
        Assert.Contains("[image] SoundButton: sound_off", Screen());
        Play("press HoopsGameManager.MuteOrUnMuteSound");
        Assert.Contains("[image] SoundButton: sound_on", Screen());
    }

    [Fact]
    public void ContactUsTermsAndPrivacyOpenTheirURLs_AndTheReceiptShowsItsText() {
        Play("press HoopsGameManager.OpenContactUs");
        Assert.Contains("[open url] https://www.facebook.com/exampleswishpage/", Play("wait 1", "press PromptManager.OnResponseButtonPressed"));
        Assert.Contains("[open url] https://www.hoops-league.example/terms-of-service", Play("press HoopsGameManager.OpenTermsOfService"));
        Assert.Contains("[open url] https://www.hoops-league.example/privacy-policy", Play("press HoopsGameManager.OpenPrivacyPolicy"));
        Play("press HoopsGameManager.GetReceipt");
        Assert.Contains("ThrowDebug: No purchases on this device.", Screen(0));
    }

    [Fact]
    public void TheTypedStartKeepsTheServersAccountsAcrossStarts() {
        static string Start(params string[] commands) {
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(string.Join("\n", commands)));
            Program.Main(new string[0]);
            return output.ToString();
        }
        Start("wait 6", "press PromptManager.OpenLoginPrompt true", "wait 1",
            "press FacebookLoginManager.LoginWithFacebook", "fb", "wait 2", "link WELCOME50", "wait 1", "quit");
        string second = Start("wait 7", "show", "link WELCOME50", "wait 1", "show");
        Assert.Contains("ResponseText: Login successful!", second);
        Assert.Contains("[image] ProfileButton: fb_10001.png", second);
        Assert.Contains("ResponseText: Invalid Link!!", second);
    }

    [Fact]
    public void ADynamicLinkIsValidatedAtOnceWhenLoggedIn_ElseAfterTheNextLogin() {
        Play("press HoopsGameManager.OnDoneButtonPressed", "wait 2", "link WELCOME50");
        Assert.Contains("[open] LoginPrompt", Screen());
        Play("type LoginManager._usernameField alice", "type LoginManager._passwordField secret123", "press LoginManager.LoginAccount");
        Assert.Contains("ResponseText: Success! 50 bonus points were added to your score.", Screen(3));
        Play("press PromptManager.OnResponseButtonPressed", "link WELCOME50");
        Assert.Contains("ResponseText: Invalid Link!!", Screen());
    }
}
