using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using DeadMosquito.AndroidGoodies;
using Vuforia;
using UTNotifications;
using DataSecurity;
using System;

public class HoopsGameManager : MonoBehaviour {
    public enum GameMode {
        Freestyle, TimeAttack, TimeAttackPRO, QR, AR, DailyFreeThrows, BonusPN, None
    }

    //VERSION CONTROL
    [Header("VERSION CONTROL")]
    private bool _isUpToDate = true;

    //SINGLETON METHOD
    static HoopsGameManager _instance;
    public static HoopsGameManager Instance { get { return _instance; } }

    GameMode _currentGameMode;
    public GameMode CurrentGameMode { get { return _currentGameMode; } }

    //GAME STATS
    [Header("GAME STATS")]
    [SerializeField] Text _totalScoreCounter;
    SafeInt _totalScoreCount;
    [SerializeField] Text _scoreCounter;
    SafeFloat _currentScore;
    [SerializeField] Text _throwsCounter;
    float _throwsCount;
    [SerializeField] Text _streakCounter;
    int _streakCount;
    [SerializeField] Text _accuracyCounter;
    float _currentAccuracy;
    [SerializeField] Text _timerText;
    SafeFloat _timer;
    [SerializeField] Text _message;
    bool _firstBallThrown;

    public bool IsFirstBallThrown {
        get { return _firstBallThrown; }
    }

    public bool IsGamePaused {
        get { return _isGamePaused; }
        set { _isGamePaused = value; }
    }

    [System.Serializable]
    public class ScoreLog {
        public float _timer;
        public int _score, _throws;
    };

    List<ScoreLog> gameData = new List<ScoreLog>();
    public List<ScoreLog> GameData { get { return gameData; } }

    void SaveData(ScoreLog data) {
        gameData.Add(data);
    }

    public void ClearGameData() {
        gameData.Clear();
    }

    //BALL VARIABLES
    [Header("BALL CONTROLS")]
    [SerializeField] GameObject _ballPrefab;
    GameObject _ballClone;
    [SerializeField] Transform _ballShadow;
    Vector3 _firstMousePos, _secondMousePos;
    Vector2
        _firstPressPos,
        _secondPressPos,
        _currentSwipe;

    //MOBILE SWIPE
    [SerializeField] float
        _maxSwipeTime = 0.2f,
        _minSwipeDistance = 14f;
    bool
        _canThrowBall = true,
        _shouldRandomlyInstantiate;
    Vector2 _startPos;
    float _startTime;
    bool _ballPressed;

    Vector2 _throwSpeed;
    [SerializeField] float _yThrowMultiplier;
    [SerializeField] float _xPositionMultiplier;
    [SerializeField] int _gravityScale;

    //UI CONTROLS
    [Header("UI GAME CONTROLS")]
    [SerializeField] Transform _startText;
    [SerializeField] Transform _startButton;
    [SerializeField] Transform _stopButton;
    [SerializeField] Transform _resumeButton;
    [SerializeField] Transform _resetButton;

    //THROW DEBUG
    [Header("GAME CONTROLS")]
    [SerializeField] Text _throwDebug;

    //animation speeds
    [SerializeField] float
        _openAnimationSpeed = 0.75f,
        _closeAnimationSpeed = 0.2f;

    //GAME END OPTIONS
    [SerializeField] Transform _gameEndPanel;

    //GAMEMODE
    [SerializeField] Transform _timerSettingsPanel;
    int _desiredTime = 0;
    [SerializeField] Text _timerInputField;

    [SerializeField] Transform _timeAttackButton;
    [SerializeField] Transform _timeAttackPROButton;
    [SerializeField] Transform _freeStyleButton;

    [SerializeField] Transform _arButton;
    [SerializeField] Transform _promosButton;
    [SerializeField] Transform _leaderboardButton;

    [SerializeField] Transform _freeThrowsButton;

    //GAMEMODE RESET
    bool
        _isGamePaused = false,
        _isGameReset = false,
        _isPlayButtonPressed = false,
        _isGameEnded = false;

    //SFX
    [Header("SFX CONTROLS")]
    [SerializeField] Image _soundImageButton;
    [SerializeField] Sprite _muteIcon, _unMuteIcon;
    [SerializeField] AudioSource _bgAudioSource;
    [SerializeField] AudioSource _sfxAudioSource;
    [SerializeField] AudioClip
        _shootSound,
        _bounceSound,
        _throwSound,
        _gameEndSound,
        _countDownSound;

    //BEST SCORE STATS
    [Header("GAME END STATS")]
    [SerializeField] Text _bestScore;
    [SerializeField] Text _bestAccuracy;
    [SerializeField] Text _yourScore;
    [SerializeField] Text _yourAccuracy;

    //ANIMATIONS
    [Header("ANIMATION")]
    [SerializeField] Animator _ringAnimator;
    [SerializeField] BoardAnimation _boardAnimationSettingsByScore, _boardAnimationSettingsByTime;
    [SerializeField] Board _board;

    //CHECK FOR AR CONTROLS
    [Header("AR CONTROLS")]
    [SerializeField] GameObject _arCamera;
    [SerializeField] GameObject _arTarget1;
    [SerializeField] GameObject _ground;
    [SerializeField] GameObject _background;
    [SerializeField] Transform _backToMenuButton;
    [SerializeField] Transform _focusCamera;
    [SerializeField] GameObject _arCloudRecoHandler;
    bool _isArCloudRecoActive;

    bool _isUDTRecognized = false;

    //QR CONTROLS
    [Header("QR CONTROLS")]
    [SerializeField] GameObject _qrCamera;
    [SerializeField] QRCodeDecodeController _qrDecoder;
    [SerializeField] GameObject _scanlineObject;
    [SerializeField] Text _versionMessage;
    [SerializeField] Button _versionButton;
    [SerializeField] bool _shouldCheckVersionNumber;

    [SerializeField] GameObject _buildTargetButton;
    Vector3 difference;
    bool canThrow;
    Vector2 endPos;
    Vector2 worldEndPos;

    bool _isInMenuPage = true;

    public bool IsArCloudRecoActive {
        get {
            return _arCloudRecoHandler.GetComponent<CloudRecoBehaviour>().CloudRecoEnabled;
        }
    }

    public bool IsUDTRecognized {
        get { return _isUDTRecognized; }
        set {
            _isUDTRecognized = value;
        }
    }

    public bool IsUpToDate {
        get { return _isUpToDate; }
    }

    IEnumerator GetCurrentVersion() {
        string url = "http://dashboard.hoops-league.example/scripts/hoop_dreams/post_swish_app_version.php?" + "device=";

#if UNITY_ANDROID
        url += "Android";
#elif UNITY_IOS
        url += "iOS";
#elif UNITY_PC
        url += "Windows64";
#endif

        WWW www = new WWW(url);

        yield return www;

        if (www.error == null && www.isDone) {
            JSONNode res = JSON.Parse(www.text);
            if (res["App Version"].Count > 0) {
                string latestVersion, latestMessage;
                latestVersion = res["App Version"][0]["version"].ToString().Replace("\"", string.Empty);
                latestMessage = res["App Version"][0]["message"].ToString().Replace("\"", string.Empty).Replace("\\n", "\n");

                _versionButton.onClick.RemoveAllListeners();
                if (latestVersion == "Maintenance") {
                    _isUpToDate = false;
                    _versionButton.GetComponentInChildren<Text>().text = "Quit";
                    _versionButton.onClick.AddListener(Application.Quit);

                }

                else {
                    _isUpToDate = CheckVersion(latestVersion);
                    _versionButton.GetComponentInChildren<Text>().text = "Update Now";
                    _versionButton.onClick.AddListener(GoToStore);

                }
                _versionMessage.text = latestMessage;

            }
        }
    }



    bool CheckVersion(string version) {
        if (version == Application.version || version == "1.0.92") {
            return true;
        }

        else if (string.IsNullOrEmpty(version)) {
            return true;
        }

        else {
            return false;
        }
    }

    public void GoToStore() {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.hoopsgame");
    }

    public void GetReceipt(string receipt) {
        _throwDebug.text = receipt;
    }

    IEnumerator _GameModeSelection(bool shouldDisplay) {
        if (shouldDisplay) {
            yield return new WaitForSeconds(_closeAnimationSpeed);
            _timeAttackPROButton.DOScaleX(1, _closeAnimationSpeed);
            _promosButton.DOScaleX(1, _closeAnimationSpeed);
            _leaderboardButton.DOScaleX(1, _closeAnimationSpeed);
            _arButton.DOScaleX(1, _closeAnimationSpeed);
        }

        else {
            _isGamePaused = false;
            _timeAttackPROButton.DOScaleX(0, _closeAnimationSpeed);
            _arButton.DOScaleX(0, _closeAnimationSpeed);
            _leaderboardButton.DOScaleX(0, _closeAnimationSpeed);
            _promosButton.DOScaleX(0, _closeAnimationSpeed);
        }
    }

    void ShowOrHideGameModeSelection(bool state) {
        StartCoroutine(_GameModeSelection(state));
    }

    bool _dailyFreeThrowMessageOpened = false;

    public void OnDailyFreeThrowsModePressed() {

        if (PromotionsManager.Instance.IsPromotionsPageOpen) {
            PromotionsManager.Instance.HidePromotions();
            PromotionsManager.Instance._shouldOpenAgain = true;
        }

        if (!LoginManager.Instance.IsLoggedIn) {
            PromptManager.Instance.OpenMainAndLogin();
            return;
        }

        if (AccountManager.Instance.AccountInfo.DailyFreeThrowsAvailability == 1 || Persistence.CurrentLives <= 0) {
            PromptManager.Instance.OpenMainPrompt(true);
            PromptManager.Instance.DisplayResponseMessage(
                LocalizationText.GetText("DFTUsedPrompt"),
                0.25f,
                PromptManager.Instance.HideAll,
                closeButtonText: LocalizationText.GetText("CloseButton"));
            if (Persistence.HasBeenReset == 1) {
                Persistence.ClearDailyFreeThrowsInfo();
            }
            return;
        }

        if (!_dailyFreeThrowMessageOpened) {
            _dailyFreeThrowMessageOpened = true;
            PromptManager.Instance.OpenMainPrompt(true);
            PromptManager.Instance.DisplayResponseMessage(LocalizationText.GetText("DFTText1")
                + Persistence.CurrentLives
                + LocalizationText.GetText("DFTText3")
                + (Persistence.CurrentLives > 1 ? "sets. " : "set. ")
                + LocalizationText.GetText("DFTRemainingPrompt"),
                0.25f,
                PromptManager.Instance.HideAll,
                closeButtonText: LocalizationText.GetText("CloseButton"));
        }

        PromotionsManager.Instance.HidePromotions();

        _backToMenuButton.DOScaleX(1, 0.25f);
        ShowOrHideGameModeSelection(false);
        _currentGameMode = GameMode.DailyFreeThrows;
        _shouldRandomlyInstantiate = false;
        SetStartTime(24f);
        UpdateStartText();
        Animate(_startText, true);
        _isPlayButtonPressed = true;
    }

    SafeInt _bonusGameMultiplier;
    string _bonusGameCode = string.Empty;
    SafeInt _bonusTimer;

    public void SetBonusGameInfo(int multiplier = 1, string code = "", int timer = 24) {
        _bonusGameMultiplier = new SafeInt(multiplier);
        _bonusGameCode = code;
        _bonusTimer = new SafeInt(timer);
    }

    public void OnBonusGameStartButtonPressed() {
        _backToMenuButton.DOScaleX(1, 0.25f);
        ShowOrHideGameModeSelection(false);
        _currentGameMode = GameMode.BonusPN;
        _shouldRandomlyInstantiate = false;
        SetStartTime(_bonusTimer.GetValue());
        _startText.GetComponent<Text>().text = LocalizationText.GetText("GameStart");
        Animate(_startText, true);
        _isPlayButtonPressed = true;
    }

    void UpdateStartText() {
        if (Persistence.CurrentLives == 5) {
            _startText.GetComponent<Text>().text = LocalizationText.GetText("DFTShootBall");
        }

        if (Persistence.CurrentLives == 4) {
            _startText.GetComponent<Text>().text = LocalizationText.GetText("DFTShootBallText1") + "4 more Free Throw sets.\n" + LocalizationText.GetText("DFTShootBallText2");
        }

        if (Persistence.CurrentLives == 3) {
            _startText.GetComponent<Text>().text = LocalizationText.GetText("DFTShootBallText1") + "3 more Free Throw sets.\n" + LocalizationText.GetText("DFTShootBallText2");
        }

        if (Persistence.CurrentLives == 2) {
            _startText.GetComponent<Text>().text = LocalizationText.GetText("DFTShootBallText1") + "2 more Free Throw sets.\n" + LocalizationText.GetText("DFTShootBallText2");
        }

        if (Persistence.CurrentLives == 1) {
            _startText.GetComponent<Text>().text = LocalizationText.GetText("DFTShootBallText1") + "1 more Free Throw set.\n" + LocalizationText.GetText("DFTShootBallText2");
        }
    }

    public void OnTimeAttackModePressed() {
        _backToMenuButton.DOScaleX(1, 0.25f);
        ShowOrHideGameModeSelection(false);
        _currentGameMode = GameMode.TimeAttack;
        _shouldRandomlyInstantiate = false;
        Animate(_timerSettingsPanel, true);
        skipTimeSettings = true;
    }

    public void OnTimeAttackPROModePressed() {
        _backToMenuButton.DOScaleX(1, 0.25f);
        ShowOrHideGameModeSelection(false);
        _currentGameMode = GameMode.TimeAttackPRO;
        _shouldRandomlyInstantiate = false;
        SetStartTime(24f);
        _startText.GetComponent<Text>().text = LocalizationText.GetText("GameStartWarmup");
        Animate(_startText, true);
        throwRate = new SafeFloat(0);
        _isPlayButtonPressed = true;
    }

    public void OnFreeStyleModePressed() {
        _backToMenuButton.DOScaleX(1, 0.25f);
        ShowOrHideGameModeSelection(false);
        _currentGameMode = GameMode.Freestyle;
        _shouldRandomlyInstantiate = false;
        _timerText.text = "TIME\n" + "--:--";
        _startText.GetComponent<Text>().text = LocalizationText.GetText("GameStartWarmup");
        Animate(_startText, true);
        _isPlayButtonPressed = true;
    }

    public void OpenQRARPrompt() {
        if (PromotionsManager.Instance.IsPromotionsPageOpen) {
            PromotionsManager.Instance.HidePromotions();
            PromotionsManager.Instance._shouldOpenAgain = true;
        }

        if (!LoginManager.Instance.IsLoggedIn) {
            PromptManager.Instance.OpenMainAndLogin();
            return;
        }

        PromptManager.Instance.DisplayARQRLoading(true);

        SubscriptionManager.Instance.CheckAccountSubscription(true);
    }

    public void OpenSubscriptionPrompt() {
        PromptManager.Instance.CloseResponseAndMain();
        PromptManager.Instance.OpenSubscriptionPrompt(true);
    }

    void HidePromptAndBackToMenu() {
        PromptManager.Instance.HideAll();
        OnMainMenuButtonPressed();
    }

    public void LoadQRGame() {
        if (!AGPermissions.IsPermissionGranted("android.permission.CAMERA")) {
            OnRequestPermissions(false);
            return;
        }


        PromotionsManager.Instance.HidePromotions();

        ShowOrHideGameModeSelection(false);
        _currentGameMode = GameMode.QR;
        PromptManager.Instance.OpenARorQRPrompt(false);
        _shouldRandomlyInstantiate = false;
        _timerText.text = "TIME\n" + FormattedTime();
        GameStatsDisplay(true);
        _streakCounter.gameObject.SetActive(false);
        _totalScoreCounter.gameObject.SetActive(true);
        _accuracyCounter.gameObject.SetActive(false);
        Animate(_startText, true);
        _isPlayButtonPressed = true;
        _background.SetActive(false);
        HideGame();
        _qrCamera.SetActive(true);
        _qrCamera.GetComponent<DeviceCameraController>().StartQRCamera();
        _scanlineObject.SetActive(true);


    }

    private void qrScanFinished(string dataText) {
        _scanlineObject.SetActive(false);
        CodeValidator.Instance.ValidateQRCode(dataText);
    }


    public void ResetQRDecoding() {
        _scanlineObject.SetActive(true);
        _qrDecoder.Reset();
    }

    public void OnRequestPermissions(bool isAR) {
        var permissions = new[] { "android.permission.CAMERA", "android.permission.ACCESS_FINE_LOCATION" };

        var notGrantedPermissions = permissions
          .ToList()
          .Where(x => !AGPermissions.IsPermissionGranted(x))
          .ToArray();

        if (notGrantedPermissions.Length == 0) {

            var msg = "User already granted all these permissions: " + string.Join(",", permissions);
            Debug.Log(msg);
            AGUIMisc.ShowToast(msg);

            return;
        }



        AGPermissions.RequestPermissions(permissions,
          (results) => {
              foreach (var result in results) {
                  var msg = string.Format("Permission [{0}] is [{1}], should show explanation?: {2}",
                    result.Permission,
                    result.Status,
                    result.ShouldShowRequestPermissionRationale);

                  Debug.Log(msg);
                  if (result.Status == AGPermissions.PermissionStatus.Denied) {
                      AGUIMisc.ShowToast("DENIED: " + msg);
                      if (result.ShouldShowRequestPermissionRationale) {
                          PromptManager.Instance.OpenARorQRPrompt(false);
                          PromptManager.Instance.DisplayResponseMessage("CAMERA feature is not permitted.", 0.25f, HidePromptAndBackToMenu);
                      }
                  }
                  else {
                      AGUIMisc.ShowToast("GRANTED: " + msg);

                      if (isAR) {
                          VuforiaRuntime.Instance.InitVuforia();
                          LoadARGame();
                      }
                      else {
                          LoadQRGame();
                      }
                      break;
                  }
              }
          });
    }

    public void LoadARGame() {


        if (!AGPermissions.IsPermissionGranted("android.permission.CAMERA") || !AGPermissions.IsPermissionGranted("android.permission.ACCESS_FINE_LOCATION")) {
            OnRequestPermissions(true);
            return;
        }


        PromotionsManager.Instance.HidePromotions();

        _isInMenuPage = false;
        ShowOrHideGameModeSelection(false);
        _currentGameMode = GameMode.AR;
        PromptManager.Instance.OpenARorQRPrompt(false);
        _shouldRandomlyInstantiate = false;
        _timerText.text = "TIME\n" + FormattedTime();
        GameStatsDisplay(true);
        _streakCounter.gameObject.SetActive(false);
        _totalScoreCounter.gameObject.SetActive(true);
        _accuracyCounter.gameObject.SetActive(false);
        Animate(_startText, true);
        _isPlayButtonPressed = true;
        _arCamera.SetActive(true);
        _background.SetActive(false);
        _arCloudRecoHandler.GetComponent<CloudRecoBehaviour>().CloudRecoEnabled = false;
        _arCloudRecoHandler.SetActive(false);
        HideGame();

        StartCoroutine(_UseARCloudReco());
    }

    IEnumerator _UseARCloudReco() {
        yield return new WaitForSeconds(4f);
        if (!_isUDTRecognized && !_isInMenuPage) {
            _arCloudRecoHandler.SetActive(true);
            _arCloudRecoHandler.GetComponent<CloudRecoBehaviour>().CloudRecoEnabled = true;
        }
    }

    public void ResetARScanning() {
        if (!_isUDTRecognized) {
            StartCoroutine(_UseARCloudReco());
        }

        else {
            _isUDTRecognized = false;
        }
    }

    public void OnLogoutPressed() {
        PromptManager.Instance.OpenMainPrompt(true);
        PromptManager.Instance.DisplayResponseMessage(LocalizationText.GetText("PromptAccountLogout"), 0.25f, () => {
            AccountManager.Instance.Logout();
            PromptManager.Instance.HideAll();
        },
        true, false, LocalizationText.GetText("PromptAccountLogoutButton"), null);
    }

    public void ForceLogout() {
        PromptManager.Instance.OpenMainPrompt(true);
        PromptManager.Instance.DisplayResponseMessage(LocalizationText.GetText("PromptForceLogout"), 0.5f, () => {
            shouldRestartGame = false;
            AccountManager.Instance.Logout();
            if (!_isGameReset) {
                ResetGame();
            }
            PromptManager.Instance.HideAll();
        }, false, false, "OK", null);
    }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }

        StartCoroutine(_GameModeSelection(true));
    }

    void Start() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");
        
        if (_shouldCheckVersionNumber) {
            StartCoroutine(GetCurrentVersion());
        }
        SetSoundState();

        if (Persistence.DidLanguagePromptOpen == 0) {
            Persistence.SetLanguagePromptDidOpen();
            PromptManager.Instance.DisplayLanguage();
        }
        else if (FirebaseDynamicLinkingManager.Instance != null) {
            Invoke("StartCheckingAccount", 2f);
        }

        Physics2D.IgnoreLayerCollision(8, 8, true);

        _qrDecoder.onQRScanFinished += qrScanFinished;

        CreateBall();
    }

    void StartCheckingAccount() {
        if (FirebaseDynamicLinkingManager.Instance.IsTherePendingCode) {
            return;
        }

        PromptManager.Instance.OpenMainPrompt(true);
        PromptManager.Instance.DisplayLoading(true);
        Invoke("CheckIfTheresLoggedInAccount", 3f);
    }

    public void OnDoneButtonPressed() {
        PromptManager.Instance.HideLanguage();
        PromptManager.Instance.OpenMainPrompt(true);
        PromptManager.Instance.DisplayLoading(true);
        Invoke("CheckIfTheresLoggedInAccount", 1f);
    }

    void CheckIfTheresLoggedInAccount() {
        PromptManager.Instance.DisplayLoading(false);
        if (Persistence.IsThereExistingAccount) {
            Persistence.LoginExistingAccount();
        }
        else if (!PromptManager.Instance.IsGameNotificationOpen) {
            PromptManager.Instance.OpenLoginOrSkipPrompt(true);
        }
        else {
            PromptManager.Instance.HideAll();
        }
    }

    void Update() {
        if (!_isPlayButtonPressed) {
            return;
        }

        if (_isGamePaused) {
            return;
        }

        if (_isGameEnded) {
            return;
        }

        if (Input.touchCount > 0) {
            Touch touch = Input.touches[0];
            switch (touch.phase) {

                case TouchPhase.Began:
                    Vector2 mousePos = Camera.main.ScreenToWorldPoint(touch.position);
                    RaycastHit2D mouseCollision = Physics2D.Raycast(mousePos, Vector2.zero);

                    _startPos = touch.position;
                    _startTime = Time.time;

                    if (mouseCollision.collider != null && mouseCollision.collider.name == "Ball") {
                        _ballPressed = true;
                    }
                    break;
                case TouchPhase.Moved:
            if (!_ballPressed) {
                break;
            }
            if (Mathf.Abs(touch.position.y - _startPos.y) < _minSwipeDistance) {
                        canThrow = false;
                    } else {
                        canThrow = true;
                    }

                    float swipeDist = (touch.position - _startPos).magnitude;
                    if (canThrow && swipeDist > _minSwipeDistance) {
                        endPos = touch.position;
                        worldEndPos = Camera.main.ScreenToWorldPoint(endPos);
                        if (Time.time > nextFire) {
                            nextFire = Time.time + throwRate.GetValue();
                            ThrowBall(0);
                        }
                        _ballPressed = false;
                    }
                    break;
                case TouchPhase.Ended:
                    _canThrowBall = true;
                    _ballPressed = false;
                    break;
            }
        }
        if (_firstBallThrown && !_isGameEnded) {
            if (_currentGameMode == GameMode.TimeAttack || _currentGameMode == GameMode.TimeAttackPRO || _currentGameMode == GameMode.AR || _currentGameMode == GameMode.QR
                || _currentGameMode == GameMode.DailyFreeThrows || _currentGameMode == GameMode.BonusPN) {

                _timer = new SafeFloat(_timer.GetValue() - Time.deltaTime);

                if (_currentGameMode == GameMode.TimeAttack || _currentGameMode == GameMode.AR || _currentGameMode == GameMode.QR) {
                    if ((int)_timer.GetValue() == _desiredTime - 5) {
                        _board.StartAnimation();
                    }
                }
                else if (_currentGameMode == GameMode.TimeAttackPRO || _currentGameMode == GameMode.DailyFreeThrows || _currentGameMode == GameMode.BonusPN) {
                    if ((int)_timer.GetValue() == _desiredTime - 3) {
                        _board.StartAnimation();
                    }
                }

                string timer = string.Empty;
                if (_timer.GetValue() <= 10) {
                    timer = "<color=red>" + FormattedTime() + "</color>";

                    _animateTimer = true;
                    if (_animateTimer && !_isTimerAnimating) {
                        StartCoroutine(_AnimateTimer());
                    }
                }
                else {
                    timer = FormattedTime();
                }
                _timerText.text = "TIME\n" + timer;

                if (_timer.GetValue() <= 0) {
                    GameEnd();
                    _timer = new SafeFloat(0);
                    _timerText.text = "TIME\n00:00";
                    _animateTimer = false;
                }
            }
        }
    }

    void CreateBall() {
        if (_ballClone != null) {
            Destroy(_ballClone);
        }

        var startPos = _ballPrefab.transform.position;
        if (_shouldRandomlyInstantiate) {
            startPos.x = UnityEngine.Random.Range(-1.5f, 1.5f);
        }
        else {
            startPos.x = 0;
        }
        _ballShadow.localPosition = new Vector3(startPos.x, -4.6f, startPos.z);

        _ballClone = Instantiate(_ballPrefab, startPos, Quaternion.identity);
        _ballClone.name = "Ball";

        _ballClone.GetComponent<Rigidbody2D>().Sleep();

        if (_currentGameMode == GameMode.Freestyle) {
            AnimateBallShadow(true);
        }

    }

    void AnimateBallShadow(bool state) {
        if (state) {
            _ballShadow.DOScale(new Vector2(0.8f, 0.225f), 0.1f).SetDelay(0.15f);
        }
        else {
            _ballShadow.DOScale(new Vector2(0, 0), 0.25f);
        }
    }

    void ThrowBall(float xPos) {
        if (_ballClone == null) {
            return;
        }

        _canThrowBall = false;

        _sfxAudioSource.PlayOneShot(_throwSound);

        if (!_firstBallThrown) {

            //close start text
            _startText.DOScaleY(0, 0.25f);
            _backToMenuButton.DOScaleX(0, 0.25f);
            _firstBallThrown = true;
            StartGame();
        }

        UpdateThrowsCount();

        _ballClone.GetComponent<Rigidbody2D>().WakeUp();
        Rigidbody2D ballRB = _ballClone.GetComponent<Rigidbody2D>();
        ballRB.AddForce(new Vector2(worldEndPos.x * _xPositionMultiplier, _yThrowMultiplier), ForceMode2D.Impulse);
        ballRB.gravityScale = _gravityScale;
        ballRB.drag = 0;

        Ball ballComponent = _ballClone.GetComponent<Ball>();

        ballComponent.HasBeenThrown = true;
        ballComponent.XThrowSpeed = _throwSpeed.x;

        _ballClone = null;

        if (_currentGameMode == GameMode.Freestyle) {
            Invoke("CreateBall", 0.1f);
            AnimateBallShadow(false);
        } else {
            CreateBall();
        }
    }

    public void IncreaseScoreCounter() {
        if (_isGameEnded || _isGamePaused) {
            return;
        }

        SafeFloat scoreMultiplier;

        if (_currentGameMode == GameMode.AR || _currentGameMode == GameMode.QR) {
            scoreMultiplier = CodeValidator.Instance.ScoreMultiplier;
        }

        else if (_currentGameMode == GameMode.BonusPN) {
            scoreMultiplier = new SafeFloat(_bonusGameMultiplier.GetValue());
        }

        else {
            scoreMultiplier = new SafeFloat(1);
        }

        _currentScore = new SafeFloat(_currentScore.GetValue() + scoreMultiplier.GetValue());

        if (_currentGameMode == GameMode.Freestyle) {
            if (_currentScore.GetValue() == 15) {
                _board.StartAnimation();
            }
        }

        if (!_isRingAnimating) {
            StartCoroutine(_AnimateRing());
        }

        _scoreCounter.text = "SCORE\n" + _currentScore.GetValue();
        UpdateTotalScore();
        UpdateAccuracyPercentage();

        if (CurrentGameMode != GameMode.TimeAttackPRO) {
            ScoreLog newData = new ScoreLog();
            newData._timer = _timer.GetValue();
            newData._score = (int)_currentScore.GetValue();
            newData._throws = (int)_throwsCount;
            SaveData(newData);
        }
    }

    public void SetStartingTotalScore(int score) {
        _totalScoreCount = new SafeInt(score);
        _totalScoreCounter.text = "TOTAL\n" + score;
    }

    void UpdateTotalScore() {
        int finalScore = _totalScoreCount.GetValue() + (int)_currentScore.GetValue();
        _totalScoreCounter.text = "TOTAL\n" + finalScore;
    }

    void CheckBoardAnimationSettings(BoardAnimation bAnimation) {
        if (_isGamePaused) { return; }
    }

    bool _isRingAnimating = false;
    IEnumerator _AnimateRing() {
        _isRingAnimating = true;

        float rand = UnityEngine.Random.Range(1f, 4f);
        if (rand <= 2) {
            _ringAnimator.GetComponent<SpriteRenderer>().flipX = true;
        }
        else {
            _ringAnimator.GetComponent<SpriteRenderer>().flipX = false;
        }

        _ringAnimator.SetTrigger("RingAnimate");
        yield return new WaitForSeconds(0.2f);
        _ringAnimator.SetTrigger("RingAnimate");

        _isRingAnimating = false;
    }

    public void UpdateThrowsCount() {
        if (_isGameEnded || _isGamePaused) {
            return;
        }

        _throwsCount++;
        _throwsCounter.text = "THROWS\n" + _throwsCount;

        if (CurrentGameMode != GameMode.TimeAttackPRO) {
            ScoreLog newData = new ScoreLog();
            newData._timer = _timer.GetValue();
            newData._score = (int)_currentScore.GetValue();
            newData._throws = (int)_throwsCount;
            SaveData(newData);
        }
    }

    bool shouldRestartGame = false;

    public void UpdateAccuracyPercentage() {
        if (_isGameEnded || _isGamePaused) {
            return;
        }

        float gameScore = _currentScore.GetValue();

        if (_currentGameMode == GameMode.AR || _currentGameMode == GameMode.QR) {
            gameScore /= CodeValidator.Instance.ScoreMultiplier.GetValue();
        }

        else if (_currentGameMode == GameMode.BonusPN) {
            gameScore /= _bonusGameMultiplier.GetValue();
        }

        _currentAccuracy = (gameScore / _throwsCount) * 100;
        _accuracyCounter.text = "ACCURACY\n" + _currentAccuracy.ToString("F2") + "%";
    }

    public void UpdateStreakCounter() {
        if (_isGameEnded || _isGamePaused) {
            return;
        }

        _streakCount++;
        _streakCounter.text = "STREAK\n" + _streakCount;
    }

    public void ResetStreakCounter() {
        _streakCount = 0;
        _streakCounter.text = "STREAK\n" + _streakCount;
    }

    void Animate(Transform obj, bool state, float delay = 0) {
        if (state) {
            obj.DOScale(new Vector2(1, 1), _openAnimationSpeed).SetDelay(delay);
        }

        else {
            obj.DOScale(new Vector2(0, 0), _closeAnimationSpeed).SetDelay(delay);
        }
    }

    void GameStatsDisplay(bool isARQR) {
        if (isARQR) {
            _totalScoreCounter.gameObject.SetActive(true);
            _accuracyCounter.gameObject.SetActive(false);
            _streakCounter.gameObject.SetActive(false);
            _timerText.rectTransform.anchorMin = new Vector2(0, 0);
            _timerText.rectTransform.anchorMax = new Vector2(0.25f, 1);

            _throwsCounter.rectTransform.anchorMin = new Vector2(0.25f, 0);
            _throwsCounter.rectTransform.anchorMax = new Vector2(0.5f, 1);

            _scoreCounter.rectTransform.anchorMin = new Vector2(0.5f, 0);
            _scoreCounter.rectTransform.anchorMax = new Vector2(0.75f, 1);
        }

        else {
            _totalScoreCounter.gameObject.SetActive(false);
            _accuracyCounter.gameObject.SetActive(true);

            _timerText.rectTransform.anchorMin = new Vector2(0, 0);
            _timerText.rectTransform.anchorMax = new Vector2(0.25f, 1);

            _throwsCounter.rectTransform.anchorMin = new Vector2(0.5f, 0);
            _throwsCounter.rectTransform.anchorMax = new Vector2(0.75f, 1);

            _scoreCounter.rectTransform.anchorMin = new Vector2(0.25f, 0);
            _scoreCounter.rectTransform.anchorMax = new Vector2(0.5f, 1);
        }
    }

    bool skipTimeSettings = false;

    public bool ShouldRestartGame {
        get { return shouldRestartGame; }
        set { shouldRestartGame = value; }
    }

    void RestartGame() {
        shouldRestartGame = false;
        PromptManager.Instance.HideAll();
        _isGameReset = true;
        _isPlayButtonPressed = false;
        _firstBallThrown = false;
        _isGameEnded = false;
        GameStatsDisplay(false);
        OpenGameEndPage(false);
        _backToMenuButton.DOScaleX(1, 0.25f);

        _totalScoreCount = new SafeInt(0);
        _totalScoreCounter.text = "TOTAL\n" + 0;
        _totalScoreCounter.gameObject.SetActive(false);
        _accuracyCounter.gameObject.SetActive(true);
        _throwsCount = 0;
        _currentScore = new SafeFloat(0);
        _timer = new SafeFloat(0);
        _streakCount = 0;
        _desiredTime = 0;
        _accuracyCounter.text = "ACCURACY\n0%";
        _timerText.text = "TIME\n00:00";
        _scoreCounter.text = "SCORE\n0";
        _throwsCounter.text = "THROWS\n0";
        _streakCounter.text = "STREAK\n0";
        CreateBall();
        SetStartTime(24f);
        ClearGameData();

        if (_currentGameMode == GameMode.DailyFreeThrows) {
            throwRate = new SafeFloat(0);
            UpdateStartText();
        }
        else if (_currentGameMode == GameMode.AR) {
            LoadARGame();
            ResetARScanning();
        }
        else if (_currentGameMode == GameMode.QR) {
            LoadQRGame();
            ResetQRDecoding();
        }
        else {
            _startText.GetComponent<Text>().text = LocalizationText.GetText("GameStart");
        }

        Animate(_startText, true);
        _isPlayButtonPressed = true;
    }

    public bool SkipTimeSettings {
        get { return skipTimeSettings; }
        set { skipTimeSettings = value; }
    }

    public void ResetGame() {

        if (shouldRestartGame) {
            if (_currentGameMode == GameMode.TimeAttackPRO || _currentGameMode == GameMode.AR || _currentGameMode == GameMode.QR) {
                RestartGame();
                return;
            }
        }

        PromptManager.Instance.HideAll();
        throwRate = new SafeFloat(0);
        ClearGameData();

        _isGamePaused = true;
        _board.StopAnimation();
        _isGameReset = true;
        _isPlayButtonPressed = false;
        _firstBallThrown = false;

        if (_isGameEnded) {
            _isGameEnded = false;
        }
        GameStatsDisplay(false);

        if (_currentGameMode == GameMode.QR) {
            _scanlineObject.SetActive(false);
            if (_qrDecoder != null) {
                _qrDecoder.StopWork();
                _qrDecoder.Reset();
            }

            if (_qrCamera != null) {
                _qrCamera.SetActive(false);
            }
        }
        else if (_currentGameMode == GameMode.AR) {
            _isInMenuPage = true;
            _isUDTRecognized = false;
            _focusCamera.DOScaleX(0, 0.25f);
            _arCamera.SetActive(false);
            _arCloudRecoHandler.GetComponent<CloudRecoBehaviour>().CloudRecoEnabled = false;
            _arCloudRecoHandler.SetActive(false);
        }

        DisplayGame();

        _startText.GetComponent<Text>().text = LocalizationText.GetText("GameStart");
        Animate(_startText, false);
        _background.SetActive(true);
        OpenGameEndPage(false);

        if (_currentGameMode == GameMode.TimeAttack && !skipTimeSettings) {
            skipTimeSettings = true;
            Animate(_timerSettingsPanel, true);
            _backToMenuButton.DOScaleX(1, 0.25f);
        }
        else {
            Animate(_timerSettingsPanel, false);
            ShowOrHideGameModeSelection(true);
        }
        _shouldRandomlyInstantiate = false;

        _totalScoreCount = new SafeInt(0);
        _totalScoreCounter.text = "TOTAL\n" + 0;
        _totalScoreCounter.gameObject.SetActive(false);
        _accuracyCounter.gameObject.SetActive(true);
        _throwsCount = 0;
        _currentScore = new SafeFloat(0);
        _timer = new SafeFloat(0);
        _streakCount = 0;
        _desiredTime = 0;
        _accuracyCounter.text = "ACCURACY\n0%";
        _timerText.text = "TIME\n00:00";
        _scoreCounter.text = "SCORE\n0";
        _throwsCounter.text = "THROWS\n0";
        _streakCounter.text = "STREAK\n0";
        CreateBall();
    }

    public void ResumeGame() {
        if (_isGamePaused) {
            _isGamePaused = false;
        }
    }

    public void StopGame() {
        if (!_isGamePaused) {
            _isGamePaused = true;
        }
    }

    public void StartGame() {
        _isGameReset = false;
    }

    void GameEnd() {
        _isGameEnded = true;
        _sfxAudioSource.PlayOneShot(_gameEndSound);
        Invoke("GameEndDelay", 2f);
    }

    void GameEndDelay() {
        _board.StopAnimation();
        SaveAndGetStats();

        if (_currentGameMode == GameMode.TimeAttack || _currentGameMode == GameMode.TimeAttackPRO) {
            OpenGameEndPage(true);
        }
    }

    public string GetScoreLogs() {
        string dataValue = "App Version: " + Application.version + "\nDevice ID: " + SystemInfo.deviceUniqueIdentifier + "\n";
        for (int i = 0; i < GameData.Count; i++) {
            dataValue += string.Format("({0}, {1}, {2})", GameData[i]._timer.ToString("##.00"), GameData[i]._score, GameData[i]._throws) + "\n";
        }
        return dataValue;
    }

    void SaveAndGetStats() {
        if (_currentGameMode == GameMode.TimeAttackPRO) {
            int bestScore = ZPlayerPrefs.GetInt("MY_BEST_SCORE");
            float bestAccuracy = ZPlayerPrefs.GetFloat("MY_BEST_ACCURACY");

            if ((int)_currentScore.GetValue() > bestScore) {
                ZPlayerPrefs.SetInt("MY_BEST_SCORE", (int)_currentScore.GetValue());
            }

            if (_currentAccuracy > bestAccuracy) {
                ZPlayerPrefs.SetFloat("MY_BEST_ACCURACY", _currentAccuracy);
            }

            _bestScore.text = bestScore.ToString();
            _bestAccuracy.text = bestAccuracy.ToString("F2") + "%";

            _yourScore.text = _currentScore.ToString();
            _yourAccuracy.text = _currentAccuracy.ToString("F2") + "%";
        }

        if (LoginManager.Instance.IsLoggedIn) {
            if (_currentGameMode == GameMode.QR) {
                PromptManager.Instance.OpenMainPrompt(true);
                AccountManager.Instance.SubmitQRScore((int)_currentScore.GetValue(), CodeValidator.Instance.CurrentQRCode);
            }
            else if (_currentGameMode == GameMode.AR) {
                PromptManager.Instance.OpenMainPrompt(true);
                AccountManager.Instance.SubmitARScore((int)_currentScore.GetValue(), CodeValidator.Instance.CurrentARCode);
            }
            else if (_currentGameMode == GameMode.DailyFreeThrows) {
                PromptManager.Instance.OpenMainPrompt(true);

                int tempScore = (int)_currentScore.GetValue() + Persistence.CurrentScore;
                int tempLives = Persistence.CurrentLives - 1;

                Persistence.SaveDailyFreeThrowsInfo(tempScore, tempLives, Persistence.CurrentScoreLog + GetScoreLogs());

                if (Persistence.CurrentLives <= 0) {
                    PromptManager.Instance.DisplayLoading(true);
                    AccountManager.Instance.SubmitARScore(Persistence.CurrentScore, "FREETHROW");
                }
                else {
                    _backToMenuButton.DOScaleX(1, 0.25f);
                    string message = LocalizationText.GetText("Score") + (int)_currentScore.GetValue() + "\n"
                    + LocalizationText.GetText("DFTText1") + tempLives + LocalizationText.GetText("DFTText3")
                    + (tempLives > 1 ? "sets!" : "set!");

                    PromptManager.Instance.DisplayResponseMessage(
                       message,
                        0.5f,
                        RestartGame,
                        true, false, LocalizationText.GetText("PromptPlayAgainButton"), null);
                }
            }
            else if (_currentGameMode == GameMode.BonusPN) {
                PromptManager.Instance.OpenMainPrompt(true);
                AccountManager.Instance.SubmitARScore((int)_currentScore.GetValue(), _bonusGameCode);
            }
            else {
                AccountManager.Instance.SubmitScore((int)_currentScore.GetValue(), _streakCount, _desiredTime, (int)_throwsCount, (int)_currentGameMode);
            }
        }
    }

    public void PlayBounceSound() {
        _sfxAudioSource.PlayOneShot(_bounceSound);
    }

    public void OnPlayButtonPressed() {
        if (_timerInputField.text.Length > 0) {
            var receivedTime = Convert.ToInt32(_timerInputField.text);
            if (receivedTime > 15) {
                _timer = new SafeFloat(receivedTime);
            }
            else {
                _timer = new SafeFloat(15);
            }

            _desiredTime = (int)_timer.GetValue();
            _timerText.text = "TIME\n" + FormattedTime();

            Animate(_timerSettingsPanel, false);
            Animate(_startText, true);
            _isPlayButtonPressed = true;
            _backToMenuButton.DOScaleX(1, 0.25f);
        }
    }

    public void SetStartTime(float time) {
        _desiredTime = (int)time;
        _timer = new SafeFloat(time);
        _timerText.text = "TIME\n" + FormattedTime();
    }

    public void SetThrowRate(float val) {
        throwRate = new SafeFloat(val);
    }

    public void OnMainMenuButtonPressed() {
        Animate(_timerSettingsPanel, false);
        ShowOrHideGameModeSelection(true);
    }

    string FormattedTime() {
        string minutes = (Mathf.Floor(Mathf.Round(_timer.GetValue()) / 60)).ToString("00");
        string seconds = (Mathf.Round(_timer.GetValue()) % 60).ToString("00");

        return string.Format("{0}:{1}", minutes, seconds);
    }

    bool _animateTimer;
    bool _isTimerAnimating = false;
    IEnumerator _AnimateTimer() {
        _sfxAudioSource.PlayOneShot(_countDownSound);
        _isTimerAnimating = true;
        _timerText.CrossFadeAlpha(0, 0.5f, false);
        yield return new WaitForSeconds(0.5f);
        _timerText.CrossFadeAlpha(1, 0.5f, false);
        yield return new WaitForSeconds(0.5f);
        _isTimerAnimating = false;
    }

    SafeFloat throwRate;
    float nextFire = 0;

    bool _isGameDisplayed;
    public bool IsGameDisplayed {
        get { return _isGameDisplayed; }
    }

    public void DisplayGame() {
        _isGameDisplayed = true;

        _backToMenuButton.DOScaleX(0, 0.25f);
        if (_currentGameMode == GameMode.AR) {
            _focusCamera.DOScaleX(0, 0.25f);
        }
        if (_ballClone != null) {
            _ballClone.SetActive(true);
        }
        if (_board != null) {
            _board.gameObject.SetActive(true);
        }
        if (_isGamePaused) {
            _isGamePaused = false;
        }
        _startText.gameObject.SetActive(true);
        _ground.SetActive(true);
        _ballShadow.gameObject.SetActive(true);
    }

    public void HideGame() {
        _isGameDisplayed = false;

        _backToMenuButton.DOScaleX(1, 0.25f);
        if (_currentGameMode == GameMode.AR) {
            _focusCamera.DOScaleX(1, 0.25f);
        }
        if (_ballClone != null) {
            _ballClone.SetActive(false);
        }
        if (_board != null) {
            _board.gameObject.SetActive(false);
        }
        if (!_isGamePaused) {
            _isGamePaused = true;
        }
        _startText.gameObject.SetActive(false);
        _ground.SetActive(false);
        _ballShadow.gameObject.SetActive(false);
    }

    public void OpenGameEndPage(bool state) {
        Animate(_gameEndPanel, state);
    }

    public void MuteOrUnMuteSound() {
        if (Persistence.IsSoundMuted == 0) {
            Persistence.SetSoundState(1);

        }

        else {
            Persistence.SetSoundState(0);
        }
        SetSoundState();
    }

    void SetSoundState() {
        if (Persistence.IsSoundMuted == 0) {
            _bgAudioSource.mute = false;
            _sfxAudioSource.mute = false;
            _soundImageButton.sprite = _unMuteIcon;
        }
        else {
            _bgAudioSource.mute = true;
            _sfxAudioSource.mute = true;
            _soundImageButton.sprite = _muteIcon;
        }
    }
    public void OpenContactUs() {
        PromptManager.Instance.OpenMainPrompt(true);
        PromptManager.Instance.DisplayResponseMessage("Contact us on\nSwish FB Messenger.", 0.5f, () => {
            Application.OpenURL("https://www.facebook.com/exampleswishpage/");
        }, true, false, "Swish FB Page", null);
    }
    public void OpenTermsOfService() {
        Application.OpenURL("https://www.hoops-league.example/terms-of-service");
    }
    public void OpenPrivacyPolicy() {
        Application.OpenURL("https://www.hoops-league.example/privacy-policy");
    }
}
