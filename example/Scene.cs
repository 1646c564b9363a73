// The game's scene, as Unity would load it: every object, prefab and [SerializeField] that the scripts expect,
// with every URL pointing at the game server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene in code. Small helpers make GameObjects with their components, and Set
/// writes fields by name through reflection, so private [SerializeField] fields receive the values
/// an inspector would give them.
/// </summary>
public static class Scene {
    // A button's persistent call that carries an argument, as Unity's inspector sets it.
    public class PersistentCall {
        /// <summary>
        /// Method, Target and Arg are filled by Call; Invoke passes Arg as the single argument.
        /// </summary>
        public MethodInfo Method;
        public object Target, Arg;
        public void Invoke() => Method.Invoke(Target, new[] { Arg });
    }

    /// <summary>
    /// GetMethod(name) finds only public methods. It throws AmbiguousMatchException if the name is
    /// overloaded, and a missing name leaves Method null, which fails only when the button is
    /// clicked. For example, Call(prompts, "OpenLoginPrompt", true) runs
    /// prompts.OpenLoginPrompt(true) on each click.
    /// </summary>
    static UnityAction Call(object target, string method, object arg) =>
        new PersistentCall { Target = target, Method = target.GetType().GetMethod(method), Arg = arg }.Invoke;

    /// <summary>
    /// fields alternates names and values, so Set(board, "_speed", 0.5f, "_loops", 2) writes two
    /// fields. An odd count fails at fields[i + 1], and a value of the wrong type makes SetValue
    /// throw. Returns the target so calls can be chained.
    /// </summary>
    static T Set<T>(T target, params object[] fields) {
        for (int i = 0; i < fields.Length; i += 2) {
            FieldInfo f = null;
            // GetField on a derived type does not return private fields declared in a base type,
            // so the loop climbs BaseType until one declares the name. If none does, t becomes
            // null and the next GetField throws.
            for (Type t = target.GetType(); f == null; t = t.BaseType) f = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            f.SetValue(target, fields[i + 1]);
        }
        return target;
    }

    static Transform Obj(string name, Transform parent, float scale = 1f, params Type[] components) {
        // The RectTransform comes first, before the given components, so every object made here
        // has a RectTransform, court objects included.
        var g = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        if (parent != null) g.transform.SetParent(parent);
        // Only x and y take the scale; z stays 1. The panels built with 0f therefore start
        // invisible.
        g.transform.localScale = new Vector3(scale, scale, 1);
        return g.transform;
    }

    /// <summary>
    /// Only x is zeroed, so the page is collapsed sideways while keeping its full height.
    /// </summary>
    static Transform Page(string name, Transform parent) {
        Transform page = Obj(name, parent);
        page.localScale = new Vector3(0, 1, 1);
        return page;
    }

    static Text Txt(string name, Transform parent, string text = "") {
        Text t = Obj(name, parent).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Each listener is added in the given order and runs in that order on click. At 253 this hides
    /// one prompt before opening the next.
    /// </summary>
    static Button Btn(string name, Transform parent, string label, params UnityAction[] calls) {
        Button b = Obj(name, parent, 1f, typeof(Image)).gameObject.AddComponent<Button>();
        Txt(name + "Text", b.transform, label);
        foreach (UnityAction call in calls) b.onClick.AddListener(call);
        return b;
    }

    /// <summary>
    /// The InputField shows its text through a Text child named after it plus "Text".
    /// </summary>
    static InputField Field(string name, Transform parent) {
        InputField f = Obj(name, parent).gameObject.AddComponent<InputField>();
        f.textComponent = Txt(name + "Text", f.transform);
        return f;
    }

    /// <summary>
    /// Options are added in the order given, so index 0 is the first option.
    /// </summary>
    static Dropdown Drop(string name, Transform parent, params string[] options) {
        Dropdown d = Obj(name, parent).gameObject.AddComponent<Dropdown>();
        d.captionText = Txt(name + "Label", d.transform);
        foreach (string o in options) d.options.Add(new Dropdown.OptionData(o));
        return d;
    }

    /// <summary>
    /// Managers and audio sources are plain GameObjects with no RectTransform and no parent.
    /// </summary>
    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();
    /// <summary>
    /// The sprite carries only a name.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// server is the base URL without a trailing slash, since each path below starts with "/": base
    /// S gives S + "/login.php?". checkVersion reaches the game manager's _shouldCheckVersionNumber
    /// at the end.
    /// </summary>
    public static void Build(string server, bool checkVersion = false) {
        Application.version = "1.0.90";
        Add<Camera>("Main Camera").transform.position = new Vector3(0, 0, -10);

        // managers, in the order that their Awake needs
        var prompts = Add<PromptManager>("PromptManager");
        var login = Add<LoginManager>("LoginManager");
        var account = Add<AccountManager>("AccountManager");
        var subscription = Add<SubscriptionManager>("SubscriptionManager");
        var validator = Add<CodeValidator>("CodeValidator");
        var promotions = Add<PromotionsManager>("PromotionsManager");
        var customization = Add<CustomizationManager>("CustomizationManager");
        var serverTime = Add<ServerTime>("ServerTime");
        var facebook = Add<FacebookLoginManager>("FacebookLoginManager");
        var signup = Add<SignupManager>("SignupManager");
        var links = Add<FirebaseDynamicLinkingManager>("FirebaseDynamicLinkingManager");
        var leaderboard = Add<LeaderboardManager>("LeaderboardManager");
        var banners = Add<BannerAdManager>("BannerAdManager");
        var game = Add<HoopsGameManager>("HoopsGameManager");

        // the court
        Transform board = Obj("Board", null, 1f, typeof(Board));
        board.position = new Vector3(0, 2.45f, 0);
        // Board's private _speed and _loops are set through reflection to 0.5 and 2.
        Set(board.GetComponent<Board>(), "_speed", 0.5f, "_loops", 2);
        Obj("Counter", board, 1f, typeof(Counter));
        Transform ring = Obj("Ring", board, 1f, typeof(Ring), typeof(Animator), typeof(SpriteRenderer));
        ring.GetComponent<SpriteRenderer>().sprite = Art("ring");
        Transform ground = Obj("Ground", null, 1f, typeof(Ground));
        ground.position = new Vector3(0, -5, 0);
        Transform shadow = Obj("BallShadow", null);
        Transform background = Obj("Background", null);
        GameObject arCamera = Obj("ARCamera", null).gameObject, arTarget = Obj("ARTarget1", null).gameObject;
        // CloudRecoHandler finds its CloudRecoBehaviour with GetComponent, so both must sit on the
        // same object.
        GameObject cloudReco = Obj("CloudRecoHandler", null, 1f, typeof(Vuforia.CloudRecoBehaviour), typeof(CloudRecoHandler)).gameObject;
        GameObject qrCamera = Obj("QRCamera", null, 1f, typeof(DeviceCameraController), typeof(QRCodeDecodeController)).gameObject;
        GameObject scanline = Obj("Scanline", null).gameObject;
        // These five objects start inactive, so their components run no Start until activated; for
        // example, CloudRecoHandler registers only then.
        foreach (GameObject g in new[] { arCamera, arTarget, cloudReco, qrCamera, scanline }) g.SetActive(false);

        // The same sprite goes on the ball and into CustomizationManager's _defaultBallSprite, so
        // ResetGameUI restores exactly this sprite.
        Sprite defaultBall = Art("ball_default");
        Transform ball = Engine.MakePrefab(Obj("Ball", null, 1f, typeof(Ball), typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(CircleCollider2D)).gameObject).transform;
        ball.position = new Vector3(0, -3.5f, 0);
        ball.GetComponent<SpriteRenderer>().sprite = defaultBall;

        Transform canvas = Obj("Canvas", null);

        // menu
        Transform menu = Obj("Menu", canvas);
        // Each handler passed as a method group must take no parameters; handlers that need an
        // argument go through Call.
        Transform freestyle = Btn("FreestyleButton", menu, "FREESTYLE", game.OnFreeStyleModePressed).transform;
        Transform timeAttack = Btn("TimeAttackButton", menu, "TIME ATTACK", game.OnTimeAttackModePressed).transform;
        Transform timeAttackPro = Btn("TimeAttackPROButton", menu, "TIME ATTACK PRO", game.OnTimeAttackPROModePressed).transform;
        Transform freeThrows = Btn("FreeThrowsButton", menu, "DAILY FREE THROWS", game.OnDailyFreeThrowsModePressed).transform;
        Transform arButton = Btn("ARButton", menu, "QR / AR", game.OpenQRARPrompt).transform;
        Transform promosButton = Btn("PromosButton", menu, "PROMOS", promotions.DisplayPromotions).transform;
        Transform leaderboardButton = Btn("LeaderboardButton", menu, "LEADERBOARD", leaderboard.DisplayLeaderboard).transform;
        // These four menu buttons start collapsed to x scale 0; the free-play buttons before them
        // stay visible.
        foreach (Transform t in new[] { timeAttackPro, arButton, promosButton, leaderboardButton }) t.localScale = new Vector3(0, 1, 1);
        Button sound = Btn("SoundButton", menu, "", game.MuteOrUnMuteSound);
        Btn("ContactUsButton", menu, "CONTACT US", game.OpenContactUs);
        Btn("TermsButton", menu, "TERMS OF SERVICE", game.OpenTermsOfService);
        Btn("PrivacyButton", menu, "PRIVACY POLICY", game.OpenPrivacyPolicy);
        // Clicking runs game.GetReceipt with this fixed string, which a plain click could not
        // supply.
        Btn("ReceiptButton", menu, "RECEIPT", Call(game, "GetReceipt", "No purchases on this device."));
        // ProfileButton gets no click listener here. Its Button goes to AccountManager, and its
        // Image becomes LoginManager's _profileIcon.
        Button profileButton = Btn("ProfileButton", menu, "");
        Transform bannerParent = Obj("BannerParent", menu);

        // game screen
        Transform hud = Obj("GameUI", canvas);
        Text total = Txt("TotalScore", hud, "TOTAL\n0");
        total.gameObject.SetActive(false);
        Text startText = Txt("StartText", hud);
        // Start text is scaled to zero on both x and y, while the back-to-menu button below is
        // zeroed on x only.
        startText.transform.localScale = new Vector3(0, 0, 1);
        Transform backToMenu = Btn("BackToMenuButton", hud, "MENU", game.ResetGame).transform;
        backToMenu.localScale = new Vector3(0, 1, 1);
        // HUD texts start with their captions and zero values. _startButton and _resetButton are
        // plain objects with no Button, and _focusCamera is a collapsed page.
        Set(game, "_totalScoreCounter", total, "_scoreCounter", Txt("Score", hud, "SCORE\n0"), "_throwsCounter", Txt("Throws", hud, "THROWS\n0"),
            "_streakCounter", Txt("Streak", hud, "STREAK\n0"), "_accuracyCounter", Txt("Accuracy", hud, "ACCURACY\n0%"),
            "_timerText", Txt("Timer", hud, "TIME\n00:00"), "_message", Txt("Message", hud), "_throwDebug", Txt("ThrowDebug", hud),
            "_startText", startText.transform, "_backToMenuButton", backToMenu,
            "_stopButton", Btn("StopButton", hud, "PAUSE", game.StopGame).transform, "_resumeButton", Btn("ResumeButton", hud, "RESUME", game.ResumeGame).transform,
            "_startButton", Obj("StartButton", hud), "_resetButton", Obj("ResetButton", hud), "_focusCamera", Page("FocusCamera", hud));

        Transform timerSettings = Obj("TimerSettingsPanel", canvas, 0f);
        Txt("TimerSettingsTitle", timerSettings, "Set your time (seconds):");
        // The timer input is a Text, not an InputField, and it fills _timerInputField.
        Text timerInput = Txt("TimerInput", timerSettings);
        Btn("PlayButton", timerSettings, "PLAY", game.OnPlayButtonPressed);
        Btn("MainMenuButton", timerSettings, "MENU", game.OnMainMenuButtonPressed);

        Transform gameEnd = Obj("GameEndPanel", canvas, 0f);
        Txt("GameOverText", gameEnd, "TIME'S UP!");
        Set(game, "_bestScore", Txt("BestScore", gameEnd), "_bestAccuracy", Txt("BestAccuracy", gameEnd),
            "_yourScore", Txt("YourScore", gameEnd), "_yourAccuracy", Txt("YourAccuracy", gameEnd));
        Btn("GameEndMenuButton", gameEnd, "MENU", game.ResetGame);

        // profile
        Transform master = Page("MasterDetailPage", canvas);
        Text fName = Txt("ProfileName", master);
        Image picture = Obj("ProfilePicture", master, 1f, typeof(Image)).GetComponent<Image>();
        Btn("FullProfileButton", master, "PROFILE", account.OpenFullProfile);
        Btn("TeamsButton", master, "TEAMS", customization.DisplayTeams);
        Btn("LogoutButton", master, "LOG OUT", game.OnLogoutPressed);
        GameObject customizationText = Txt("CustomizationText", master, "Your team look").gameObject;

        Transform profile = Page("ProfilePage", canvas);
        Dropdown country = Drop("Country", profile);
        var countries = ScriptableObject.CreateInstance<CountryScriptableObject>();
        // countries.json must sit next to the executable, or ReadAllText throws and the build
        // stops. Its entries map by name onto Country's public _iso2Code and _name fields.
        countries._countries = JsonConvert.DeserializeObject<Country[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "countries.json")));
        // URLs ending in "?" or "=" take a query or value appended by their manager. The five age
        // options fill the dropdown at indexes 0 to 4.
        Set(account, "_profileButton", profileButton, "_profilePicture", picture, "_defaultProfilePicture", Art("profile_default"),
            "_masterDetailPage", master, "_profilePage", profile, "_url", server + "/submit_score.php?", "_qrarScoreUrl", server + "/qrar_score.php?",
            "_gameProfileUrl", server + "/game_profile.php?", "_userProfileUrl", server + "/user_profile.php?", "_updateProfileUrl", server + "/update_profile.php?",
            "_submitQRScoreUrl", server + "/submit_qr_score.php?", "_submitARScoreUrl", server + "/submit_ar_score.php?", "_fName", fName,
            "_firstName", Field("FirstName", profile), "_lastName", Field("LastName", profile),
            "_ageDropdown", Drop("Age", profile, "Under 18", "18-24", "25-34", "35-44", "45+"), "_genderDropdown", Drop("Gender", profile, "Male", "Female"),
            "_contact", Field("Contact", profile), "_email", Field("Email", profile), "_city", Field("City", profile), "_address", Field("Address", profile),
            "_countryDropdown", country, "_countryScriptableObject", countries, "_editButton", Btn("EditButton", profile, "EDIT"),
            "_qrarScore", Txt("QRARScore", profile), "_scoresText", new[] { Txt("Month1", profile), Txt("Month2", profile), Txt("Month3", profile) },
            "_scoresVal", new[] { Txt("MonthScore1", profile), Txt("MonthScore2", profile), Txt("MonthScore3", profile) },
            "_subscriptionText", Txt("SubscriptionText", profile), "_customizationText", customizationText);
        Btn("CloseProfileButton", profile, "CLOSE", account.CloseFullProfile);
        Btn("SubscribeButton", profile, "SUBSCRIBE", game.OpenSubscriptionPrompt);

        // leaderboard, promotions, teams
        Transform leaderboardPage = Obj("LeaderboardPage", canvas, 0f);
        // The row prefab is inactive. Set fills its four Text fields on the prefab itself.
        GameObject row = Engine.MakePrefab(Obj("LeaderboardRow", null, 1f, typeof(LeaderboardItem), typeof(LayoutElement)).gameObject);
        row.SetActive(false);
        Set(row.GetComponent<LeaderboardItem>(), "_rankNumber", Txt("Rank", row.transform), "_fullname", Txt("FullName", row.transform),
            "_score", Txt("TotalScore", row.transform), "_prize", Txt("Prize", row.transform));
        // leaderboard.php has no "?", while user_rank.php has one.
        Set(leaderboard, "_url", server + "/leaderboard.php", "_userRankUrl", server + "/user_rank.php?", "_leaderboardMainPage", leaderboardPage,
            "_leaderboardParent", Obj("LeaderboardParent", leaderboardPage), "_leaderboardPrefab", row, "_userMessage", Txt("UserMessage", leaderboardPage));
        Btn("CloseLeaderboardButton", leaderboardPage, "CLOSE", leaderboard.HideLeaderboard);

        Transform promotionsPage = Obj("PromotionsPage", canvas, 0f);
        Transform description = Obj("ItemDescriptionPage", promotionsPage, 0f);
        // Promotion items and teams start at scale 0, unlike the row and ball prefabs.
        Transform item = Engine.MakePrefab(Obj("PromotionsItem", null, 0f, typeof(Image), typeof(PromotionsItem)).gameObject).transform;
        Set(item.GetComponent<PromotionsItem>(), "_image", item.GetComponent<Image>());
        // The click listener is added to the prefab's own Button and calls its
        // PromotionsItem.OpenDescription.
        item.gameObject.AddComponent<Button>().onClick.AddListener(item.GetComponent<PromotionsItem>().OpenDescription);
        Set(promotions, "_url", server + "/promotions.php", "_promotionsPage", promotionsPage,
            "_promotionsParent", Obj("PromotionsParent", promotionsPage, 1f, typeof(LayoutElement)), "_promotionsItemPrefab", item.gameObject,
            "_itemHeight", 320f, "_itemDescriptionPage", description, "_itemName", Txt("ItemName", description), "_itemDescription", Txt("ItemDescription", description));
        Btn("ClosePromotionsButton", promotionsPage, "CLOSE", promotions.HidePromotions);

        Transform teamsPage = Obj("TeamsPage", canvas, 0f);
        Transform team = Engine.MakePrefab(Obj("Team", null, 0f, typeof(Image), typeof(Team)).gameObject).transform;
        // Clicking the team prefab runs its own Team.DownloadTeamAsset.
        team.gameObject.AddComponent<Button>().onClick.AddListener(team.GetComponent<Team>().DownloadTeamAsset);
        // _ballPrefab is the ball prefab's SpriteRenderer, so a downloaded team sprite also
        // reaches balls spawned later.
        Set(customization, "_url", server + "/teams.php", "_teamsPage", teamsPage, "_teamsParent", Obj("TeamsParent", teamsPage),
            "_teamPrefab", team.gameObject, "_ballPrefab", ball.GetComponent<SpriteRenderer>(), "_defaultBallSprite", defaultBall);

        Transform banner = Engine.MakePrefab(Obj("Banner", null, 1f, typeof(Image), typeof(Button), typeof(SwishBannerAd)).gameObject).transform;
        banner.localScale = new Vector3(1, 0, 1);
        // BannerAdManager's URL field is named url, with no underscore. The banner prefab starts
        // with y scale 0.
        Set(banners, "url", server + "/banners.php", "_transitionSpeed", 0.25f, "_bannerPrefab", banner.gameObject, "_bannerParent", bannerParent);

        // prompts
        Transform main = Obj("MainPrompt", canvas, 0f);
        Transform loginPrompt = Obj("LoginPrompt", canvas, 0f);
        InputField username = Field("UsernameField", loginPrompt), password = Field("PasswordField", loginPrompt);
        Btn("LoginButton", loginPrompt, "LOG IN", login.LoginAccount);
        Btn("FacebookButton", loginPrompt, "LOG IN WITH FACEBOOK", facebook.LoginWithFacebook);
        Btn("ForgotPasswordButton", loginPrompt, "FORGOT PASSWORD?", Call(prompts, "OpenForgotPasswordPrompt", true));
        Btn("CloseLoginButton", loginPrompt, "CLOSE", prompts.HideAll);
        Transform loginOrSkip = Obj("LoginOrSkipPrompt", canvas, 0f);
        Txt("LoginOrSkipText", loginOrSkip, "Log in to save your scores and join the league.");
        // Both listeners run in order: the first hides this prompt with false, and the second
        // opens the login prompt with true.
        Btn("LoginOrSkipLoginButton", loginOrSkip, "LOG IN", Call(prompts, "OpenLoginOrSkipPrompt", false), Call(prompts, "OpenLoginPrompt", true));
        Btn("SkipButton", loginOrSkip, "SKIP", prompts.HideAll);
        Transform forgot = Obj("ForgotPasswordPrompt", canvas, 0f);
        InputField email = Field("EmailField", forgot);
        Btn("SendButton", forgot, "SEND", login.ForgotPassword);
        // The token checker URL ends in "token=", so the token is appended directly.
        Set(login, "_url", server + "/login.php?", "_forgotPasswordUrl", server + "/forgot_password.php?", "_tokenCheckerUrl", server + "/check_token.php?token=",
            "_usernameField", username, "_passwordField", password, "_profileIcon", profileButton.GetComponent<Image>(),
            "_profileDefaultIcon", Art("profile_icon"), "_emailInputField", email);

        Transform loading = Obj("LoadingPrompt", canvas, 0f);
        Txt("LoadingText", loading, "Loading...");
        Transform arqrLoading = Obj("ARQRLoadingPrompt", canvas, 0f);
        Txt("ARQRLoadingText", arqrLoading, "Checking your subscription...");
        Transform arOrQR = Obj("ARorQRPrompt", canvas, 0f);
        Btn("QRGameButton", arOrQR, "QR GAME", game.LoadQRGame);
        Btn("ARGameButton", arOrQR, "AR GAME", game.LoadARGame);
        Btn("CloseARorQRButton", arOrQR, "CLOSE", prompts.HideAll);
        Transform result = Obj("ARQRResultPrompt", canvas, 0f);
        Text resultText = Txt("ARQRResultText", result);
        Btn("ResultMenuButton", result, "MAIN MENU", game.ResetGame);
        Transform subscribe = Obj("SubscriptionPrompt", canvas, 0f);
        Txt("SubscriptionPromptText", subscribe, "Subscribe to play the QR and AR bonus games.");
        Btn("CloseSubscriptionButton", subscribe, "CLOSE", prompts.HideAll);
        Transform language = Obj("LanguagePrompt", canvas, 0f);
        Txt("LanguageText", language, "Language: English");
        Btn("DoneButton", language, "DONE", game.OnDoneButtonPressed);
        Transform version = Obj("VersionPrompt", canvas, 0f);
        Text versionMessage = Txt("VersionMessage", version);
        // The version button gets a listener here only if one is added elsewhere.
        Button versionButton = Btn("VersionButton", version, "");
        Transform response = Obj("ResponsePrompt", canvas, 0f);
        Text responseText = Txt("ResponseText", response);
        Button responseButton = Btn("ResponseButton", response, "OK", prompts.OnResponseButtonPressed);
        Button secondButton = Btn("ResponseSecondButton", response, "CANCEL", prompts.OnResponseSecondButtonPressed);
        Transform notification = Obj("GameNotificationPrompt", canvas, 0f);
        Txt("GameNotificationText", notification, "Bonus game! Every hoop counts more.");
        // The notification button and the version button get no listeners here.
        Set(prompts, "_mainPrompt", main, "_loginPrompt", loginPrompt, "_loginOrSkipPrompt", loginOrSkip, "_forgotPasswordPrompt", forgot,
            "_loadingPrompt", loading, "_arqrLoadingPrompt", arqrLoading, "_arOrQRPrompt", arOrQR, "_arqrResultPrompt", result,
            "_subscriptionPrompt", subscribe, "_languagePrompt", language, "_versionPrompt", version, "_responsePrompt", response,
            "_responseText", responseText, "_responseButton", responseButton.gameObject, "_responseButtonText", responseButton.GetComponentInChildren<Text>(),
            "_responseSecondButton", secondButton.gameObject, "_arqrResultText", resultText, "_gameNotificationPrompt", notification,
            "_gameNotificationButton", Btn("GameNotificationButton", notification, "PLAY"));

        // These managers need only their URLs; ServerTime's has no "?".
        Set(subscription, "_url", server + "/subscription.php?");
        Set(validator, "_qrUrl", server + "/validate_qr.php?", "_arUrl", server + "/validate_ar.php?");
        Set(serverTime, "_url", server + "/ranking_url.php");
        Set(signup, "_url", server + "/signup.php?");
        Set(links, "_url", server + "/validate_link.php?");

        // One BoardAnimation asset serves as both the by-score and the by-time settings.
        var animations = ScriptableObject.CreateInstance<BoardAnimation>();
        // The game manager gets its remaining references last, after every panel, prompt and
        // button they point to exists. A name missing from HoopsGameManager and its base types
        // makes Set throw.
        Set(game, "_ballPrefab", ball.gameObject, "_ballShadow", shadow, "_yThrowMultiplier", 11f, "_xPositionMultiplier", 1f, "_gravityScale", 1,
            "_gameEndPanel", gameEnd, "_timerSettingsPanel", timerSettings, "_timerInputField", timerInput,
            "_timeAttackButton", timeAttack, "_timeAttackPROButton", timeAttackPro, "_freeStyleButton", freestyle, "_arButton", arButton,
            "_promosButton", promosButton, "_leaderboardButton", leaderboardButton, "_freeThrowsButton", freeThrows,
            "_soundImageButton", sound.GetComponent<Image>(), "_muteIcon", Art("sound_off"), "_unMuteIcon", Art("sound_on"),
            "_bgAudioSource", Add<AudioSource>("BackgroundMusic"), "_sfxAudioSource", Add<AudioSource>("SoundEffects"),
            "_shootSound", new AudioClip { name = "shoot" }, "_bounceSound", new AudioClip { name = "bounce" }, "_throwSound", new AudioClip { name = "throw" },
            "_gameEndSound", new AudioClip { name = "game_end" }, "_countDownSound", new AudioClip { name = "countdown" },
            "_ringAnimator", ring.GetComponent<Animator>(), "_boardAnimationSettingsByScore", animations, "_boardAnimationSettingsByTime", animations,
            "_board", board.GetComponent<Board>(), "_arCamera", arCamera, "_arTarget1", arTarget, "_ground", ground.gameObject,
            "_background", background.gameObject, "_arCloudRecoHandler", cloudReco, "_qrCamera", qrCamera,
            "_qrDecoder", qrCamera.GetComponent<QRCodeDecodeController>(), "_scanlineObject", scanline,
            "_versionMessage", versionMessage, "_versionButton", versionButton, "_shouldCheckVersionNumber", checkVersion,
            "_buildTargetButton", Obj("BuildTargetButton", hud).gameObject);
    }
}
