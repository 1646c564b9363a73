/*
 * Drives the app's modal prompts. Each prompt is a Transform that is shown by tweening its scale
 * to 1 and hidden by tweening it to 0 over a quarter second. Opening a prompt through Show also
 * scales in a shared main backdrop, which only OpenMainPrompt(false), CloseResponseAndMain or
 * HideAll shrink again. The static Instance is taken by the first object to Awake. The response
 * message stores callbacks for its two buttons, which the button handlers run later; when
 * autoClose is set, a coroutine runs the action after a delay instead. Update opens the version
 * prompt once HoopsGameManager reports the app is out of date, and a clicked notification stores
 * bonus game data and shows a game notification whose button is wired according to login state.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UTNotifications;

public class PromptManager : MonoBehaviour {
    private static PromptManager _instance;

    [SerializeField] private Transform _mainPrompt;
    [SerializeField] private Transform _loginPrompt;
    [SerializeField] private Transform _loginOrSkipPrompt;
    [SerializeField] private Transform _forgotPasswordPrompt;
    [SerializeField] private Transform _loadingPrompt;
    [SerializeField] private Transform _arqrLoadingPrompt;
    [SerializeField] private Transform _arOrQRPrompt;
    [SerializeField] private Transform _arqrResultPrompt;
    [SerializeField] private Transform _subscriptionPrompt;
    [SerializeField] private Transform _languagePrompt;
    [SerializeField] private Transform _versionPrompt;

    [Header("RESPONSE MESSAGE")]
    [SerializeField] private Transform _responsePrompt;
    [SerializeField] private Text _responseText;
    [SerializeField] private GameObject _responseButton;
    [SerializeField] private Text _responseButtonText;
    [SerializeField] private GameObject _responseSecondButton;
    [SerializeField] private Text _arqrResultText;

    [Header("GAME NOTIFICATION")]
    [SerializeField] private Transform _gameNotificationPrompt;
    [SerializeField] private Button _gameNotificationButton;

    private UnityAction _responseAction;
    private UnityAction _responseSecondAction;
    private bool _isGameNotificationOpen;
    /// <summary>
    /// Latches once the version prompt opens so Update does not restart the tween every frame; it
    /// is never reset here, so that prompt opens at most once per instance.
    /// </summary>
    private bool _isVersionPromptOpen;

    public static PromptManager Instance {
        get { return _instance; }
    }

    public bool IsGameNotificationOpen {
        get { return _isGameNotificationOpen; }
    }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    void Start() {
        // Manager.Instance must already be set when Start runs, or this line throws.
        Manager.Instance.OnNotificationClicked += OnNotificationClicked;
    }

    void Update() {
        if (!_isVersionPromptOpen && !HoopsGameManager.Instance.IsUpToDate) {
            _isVersionPromptOpen = true;
            // Only the version prompt grows; the main backdrop is not scaled with it, unlike
            // prompts opened through Show.
            _versionPrompt.DOScale(1f, .25f);
        }
    }

    // open over main
    void Show(Transform prompt, bool state, float delay = 0f) {
        // Opening scales the backdrop in, but closing leaves it as it is, so a prompt closed alone
        // still leaves the backdrop showing.
        if (state) {
            OpenMainPrompt(true);
        }
        // The delay postpones only the prompt's own tween, because the backdrop tween above starts
        // at once.
        prompt.DOScale(state ? 1f : 0f, .25f).SetDelay(delay);
    }

    public void OpenMainPrompt(bool state) {
        _mainPrompt.DOScale(state ? 1f : 0f, .25f);
    }

    public void OpenLoginPrompt(bool state) {
        Show(_loginPrompt, state);
    }

    public void OpenMainAndLogin() {
        OpenLoginPrompt(true);
    }

    public void OpenLoginOrSkipPrompt(bool state) {
        Show(_loginOrSkipPrompt, state);
    }

    public void OpenForgotPasswordPrompt(bool state) {
        Show(_forgotPasswordPrompt, state);
    }

    public void DisplayLoading(bool state) {
        Show(_loadingPrompt, state);
    }

    public void DisplayARQRLoading(bool state) {
        Show(_arqrLoadingPrompt, state);
    }

    public void OpenARorQRPrompt(bool state) {
        Show(_arOrQRPrompt, state);
    }

    public void OpenARQRResultPrompt(string result) {
        _arqrResultText.text = result;
        Show(_arqrResultPrompt, true);
    }

    public void OpenSubscriptionPrompt(bool state) {
        Show(_subscriptionPrompt, state);
    }

    public void DisplayLanguage() {
        Show(_languagePrompt, true);
    }

    public void HideLanguage() {
        Show(_languagePrompt, false);
    }

    // autoClose: no button
    public void DisplayResponseMessage(string message, float delay, UnityAction action, bool showSecondButton = false,
        bool autoClose = false, string closeButtonText = "OK", UnityAction secondAction = null) {
        _responseText.text = message;
        // A null or empty label falls back to OK, so passing null behaves like the default.
        _responseButtonText.text = string.IsNullOrEmpty(closeButtonText) ? "OK" : closeButtonText;
        _responseAction = action;
        // With no second action given, the second button closes every prompt through HideAll.
        _responseSecondAction = secondAction ?? HideAll;
        _responseButton.SetActive(!autoClose);
        _responseSecondButton.SetActive(showSecondButton);
        Show(_responsePrompt, true, delay);

        if (autoClose) {
            // The action runs 1.5 s after the opening delay, so a delay of 0.5 fires it 2 s after
            // this call.
            StartCoroutine(_AutoCloseResponseMessage(delay + 1.5f, action));
        }
    }

    IEnumerator _AutoCloseResponseMessage(float delay, UnityAction action) {
        // Captures the text shown now. If another message replaces it before the wait ends, the
        // comparison fails and this action is skipped, but a new message with identical text still
        // lets it fire.
        string message = _responseText.text;
        yield return new WaitForSeconds(delay);
        if (_responseText.text == message) {
            action();
        }
    }

    public void OnResponseButtonPressed() {
        // Runs the action stored by the latest DisplayResponseMessage, which may have been given
        // null.
        _responseAction();
    }

    public void OnResponseSecondButtonPressed() {
        _responseSecondAction();
    }

    public void CloseResponseMessage() {
        Show(_responsePrompt, false);
    }

    public void CloseResponseAndMain() {
        CloseResponseMessage();
        OpenMainPrompt(false);
    }

    // game notification stays
    public void HideAll() {
        // The version prompt is not in this list either, so it also stays open.
        foreach (Transform prompt in new[] { _loginPrompt, _loginOrSkipPrompt, _forgotPasswordPrompt, _loadingPrompt, _arqrLoadingPrompt,
                     _arOrQRPrompt, _arqrResultPrompt, _subscriptionPrompt, _languagePrompt, _responsePrompt }) {
            Show(prompt, false);
        }
        // Show with false leaves the backdrop alone, so it is shrunk separately here.
        OpenMainPrompt(false);
    }

    void OnNotificationClicked(ReceivedNotification notification) {
        // The multiplier and timer values must be integer strings, or int.Parse throws before the
        // prompt opens.
        HoopsGameManager.Instance.SetBonusGameInfo(int.Parse(notification.userData["multiplier"]), notification.userData["code"],
            int.Parse(notification.userData["timer"]));
        _isGameNotificationOpen = true;
        // Login state is read only now, so the button keeps this wiring until
        // UpdateGameNotificationButton is called again.
        UpdateGameNotificationButton();
        _gameNotificationPrompt.DOScale(1f, .25f);
    }

    public void UpdateGameNotificationButton() {
        _gameNotificationButton.onClick.RemoveAllListeners();
        if (LoginManager.Instance.IsLoggedIn) {
            // Listeners fire in the order added, so the prompt closes before the bonus game
            // starts.
            _gameNotificationButton.onClick.AddListener(CloseGameNotification);
            _gameNotificationButton.onClick.AddListener(HoopsGameManager.Instance.OnBonusGameStartButtonPressed);
        }
        else {
            // On this path the notification stays open, since CloseGameNotification is not
            // attached.
            _gameNotificationButton.onClick.AddListener(OpenMainAndLogin);
        }
    }

    void CloseGameNotification() {
        _isGameNotificationOpen = false;
        _gameNotificationPrompt.DOScale(0f, .25f);
    }
}
