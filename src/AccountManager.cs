/*
 * Runs the signed-in player's account UI in Unity: a side panel toggled by a single profile
 * button, a full profile page that switches between read-only and edit modes, and score submission
 * for regular, QR and AR games. Each server exchange is a coroutine that appends the stored user
 * token and parameters to a configured URL, waits on a WWW request, parses the JSON reply and
 * writes into the shared profile objects or UI fields. Most of the fetch coroutines force a logout
 * when the reply contains "Invalid". Edit mode snapshots the field values so that closing or
 * saving can compare against them and upload only when something changed.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UTNotifications;
using UnityEngine.Events;

public class AccountManager : MonoBehaviour {

    /// <summary>
    /// Set only by the first Awake to run; a later instance leaves it pointing at the first one.
    /// </summary>
    private static AccountManager _instance;

    [SerializeField]
    private Button _profileButton;
    [SerializeField]
    private Image _profilePicture;
    [SerializeField]
    private Sprite _defaultProfilePicture;
    [SerializeField]
    private Transform _masterDetailPage;
    [SerializeField]
    private Transform _profilePage;
    [SerializeField]
    private string _url;
    [SerializeField]
    private string _qrarScoreUrl;
    [SerializeField]
    private string _gameProfileUrl;
    [SerializeField]
    private string _userProfileUrl;
    [SerializeField]
    private string _updateProfileUrl;
    [SerializeField]
    private string _submitQRScoreUrl;
    [SerializeField]
    private string _submitARScoreUrl;

    /// <summary>
    /// Replaced with a fresh object on each GetGameProfile call and set to null by
    /// ResetScoreProfile.
    /// </summary>
    private AccountScoreProfile _accountScoreProfile;
    /// <summary>
    /// Replaced with an empty object at the start of each GetUserProfile call and set to null by
    /// ResetUserProfile, so AccountInfo can be null between those calls.
    /// </summary>
    private AccountInformationProfile _accountInformationProfile;
    
    [SerializeField]
    private Text _fName;

    [SerializeField]
    private InputField _firstName;
    [SerializeField]
    private InputField _lastName;
    [SerializeField]
    private Dropdown _ageDropdown;
    [SerializeField]
    private Dropdown _genderDropdown;
    [SerializeField]
    private InputField _contact;
    [SerializeField]
    private InputField _email;
    [SerializeField]
    private InputField _city;
    [SerializeField]
    private InputField _address;
    [SerializeField]
    private Dropdown _countryDropdown;
    [SerializeField]
    private CountryScriptableObject _countryScriptableObject;
    [SerializeField]
    private Button _editButton;

    [SerializeField]
    private Text _qrarScore;
    [SerializeField]
    private Text[] _scoresText;
    [SerializeField]
    private Text[] _scoresVal;

    /// <summary>
    /// Holds the latest total returned by the server; the AR submit, the QR submit and the monthly
    /// score fetch all overwrite it.
    /// </summary>
    private int _currentARScore = 0;

    [SerializeField]
    private Text _subscriptionText;

    private int _maxWait = 10;
    private int profileCounter;
    private bool _isSubmittingScore;

    [Header("CUSTOMIZATION")] 
    [SerializeField] 
    private GameObject _customizationText;
    
    /// <summary>
    /// Becomes true only once a profile picture download succeeds, and false when the server
    /// reports the image as "null"; SetUserProfileInformation reads it to choose a picture source.
    /// </summary>
    private bool _isThereProfilePicture;

    /// <summary>
    /// These tmp values are the snapshot EditProfile takes when editing starts; IsThereAnyChanges
    /// compares the live fields against them.
    /// </summary>
    private string tmpFirstName;
    private string tmpLastName;
    private string tmpContact;
    private string tmpCity;
    private string tmpAddress;
    private int tmpAge;
    private int tmpCountry;
    private int tmpGender;
    /// <summary>
    /// Changed only through SetInteractable, so it always matches whether the profile inputs are
    /// editable.
    /// </summary>
    private bool _isInEditMode;

    public static AccountManager Instance {
        get { return _instance; }
    }

    public AccountInformationProfile AccountInfo {
        get { return _accountInformationProfile; }
    }

    public int CurrentARScore {
        get { return _currentARScore; }
    }

    /// <summary>
    /// Fills the country dropdown in the same order as the country array, so a dropdown index
    /// equals an array index; SetUserProfileInformation relies on that when it selects the user's
    /// country.
    /// </summary>
    void Awake() {
        if (_instance == null) {
            _instance = this;
        }

        _countryDropdown.ClearOptions();
        List <Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        foreach (var country in _countryScriptableObject._countries) {
            // Each option reads "<iso2> - <name>"; _SubmitUpdateProfile later cuts the caption at
            // the first hyphen to recover the code.
            Dropdown.OptionData optionData = new Dropdown.OptionData(country._iso2Code + " - " + country._name);
            options.Add(optionData);
        }

        _countryDropdown.AddOptions(options);

        // Logged-in users get the panel toggle, while everyone else gets the login prompt on the
        // same button.
        if (LoginManager.Instance.IsLoggedIn) {
            OnProfileButtonPressed(OpenMasterDetailPage);
        }
        else {
            OnProfileButtonPressed(PromptManager.Instance.OpenMainAndLogin);
        }
    }

    /// <summary>
    /// Rebinds the profile button to HideMasterDetailPage, so the next press closes the panel
    /// instead of reopening it.
    /// </summary>
    public void OpenMasterDetailPage() {
        SubscriptionManager.Instance.CheckAccountSubscription();
        _masterDetailPage.DOScaleX(1, .25f);
        OnProfileButtonPressed(HideMasterDetailPage);

        // The customization hint is hidden only when Persistence returns 0 for the "customization"
        // key; any other value shows it.
        if (Persistence.CheckIfHasBeenPressed("customization") == 0)
        {
            _customizationText.SetActive(false);
        }
        else
        {
            _customizationText.SetActive(true);
        }
    }

    /// <summary>
    /// The button is rebound to open the panel again only while logged in; otherwise its current
    /// listener is left in place.
    /// </summary>
    public void HideMasterDetailPage() {
        _masterDetailPage.DOScaleX(0, .25f);
        if (LoginManager.Instance.IsLoggedIn) {
            OnProfileButtonPressed(OpenMasterDetailPage);
        }
    }

    /// <summary>
    /// The name label is cleared and LogoutAccount runs before hiding, so the login check inside
    /// HideMasterDetailPage sees the state after logout.
    /// </summary>
    public void Logout() {
        _fName.text = string.Empty;
        LoginManager.Instance.LogoutAccount();
        HideMasterDetailPage();

    }
    /// <summary>
    /// Removing the old listeners first leaves exactly one action on the button; adding without
    /// removing would run every earlier action on each press.
    /// </summary>
    public void OnProfileButtonPressed(UnityAction action) {
        _profileButton.onClick.RemoveAllListeners();
        _profileButton.onClick.AddListener(action);
    }

    /// <summary>
    /// Resets the edit button to EDIT and makes the fields read-only, then starts the profile fetch
    /// and the monthly score fetch side by side. The unsubscribed notice is written here, while the
    /// subscribed notice is written later by _GetUserProfile.
    /// </summary>
    public void OpenFullProfile() {
        SubscriptionManager.Instance.CheckAccountSubscription();
        HideMasterDetailPage();
        _editButton.onClick.RemoveAllListeners();
        _editButton.onClick.AddListener(EditProfile);
        _editButton.GetComponentInChildren<Text>().text = "EDIT";
        SetInteractable(false);
        _profilePage.DOScaleX(1, .25f);
        GetUserProfile();
        StartCoroutine(_GetQRARScore());

        if (!SubscriptionManager.Instance.IsAccountSubscribed) {
            _subscriptionText.text = "<color=red>*</color>" + LocalizationText.GetText("AccountSubscriptionUnSubscribed1") + "\n" +
                                     "<color=red>*</color>" + LocalizationText.GetText("AccountSubscriptionUnSubscribed2") + "\n" +
                                     "<color=red>*</color>" + LocalizationText.GetText("AccountSubscriptionUnSubscribed3");
        }
    }

    /// <summary>
    /// A save prompt appears only when the page is in edit mode and IsThereAnyChanges reports a
    /// difference; in every other case the page simply scales shut.
    /// </summary>
    public void CloseFullProfile() {

        if (_isInEditMode) {
            if (IsThereAnyChanges()) {
                PromptManager.Instance.OpenMainPrompt(true);
                PromptManager.Instance.DisplayResponseMessage("Do you want to save the changes you have made?",
                    0.25f,
                    () => {
                        SaveProfile();
                        _profilePage.DOScaleX(0, .25f);
                        PromptManager.Instance.HideAll();
                    },
                    true,
                    false, "YES",
                    () => {
                        _profilePage.DOScaleX(0, .25f);
                        PromptManager.Instance.HideAll();
                    });
            }
            else {
                _profilePage.DOScaleX(0, .25f);
            }
        }
        else {
            _profilePage.DOScaleX(0, .25f);
        }
    }

    /// <summary>
    /// Starts concurrent requests for game types 1 and 2. Each writes to its own fields of the new
    /// profile, so the order in which they finish does not matter.
    /// </summary>
    public void GetGameProfile() {
        _accountScoreProfile = new AccountScoreProfile();
        for (int gameMode = 1; gameMode < 3; gameMode++) {
            StartCoroutine(_GetGameProfile(gameMode));
        }
    }

    IEnumerator _GetGameProfile(int gameType) {

        // The configured URL must already end where query parameters can be appended, because only
        // "game_type=..." and "&token=..." are added.
        string completeUrl = _gameProfileUrl + "game_type=" + gameType + "&token=" + Persistence.UserToken;

        WWW www = new WWW(completeUrl);

        yield return www;
        if (www.error == null && www.isDone) {
            Debug.Log(www.text + " " + _gameProfileUrl + "game_type=" + gameType);
            if (!www.text.Contains("Invalid")) {
                var results = JSONNode.Parse(www.text);
                // Only the first high-score entry is used. Accuracy is scaled to a percentage, so
                // 0.75 becomes 75. Game types other than TimeAttack and TimeAttackPRO are ignored.
                if (results["High Score"].Count > 0) {

                    switch (gameType) {
                        case (int)HoopsGameManager.GameMode.TimeAttack:
                            _accountScoreProfile.TimeAttackAccuracy = results["High Score"][0]["accuracy"].AsFloat * 100f;
                            _accountScoreProfile.TimeAttackTimePerGame = results["High Score"][0]["avg_time"].AsFloat;
                            break;
                        case (int)HoopsGameManager.GameMode.TimeAttackPRO:
                            _accountScoreProfile.TimeAttackPROAccuracy = results["High Score"][0]["accuracy"].AsFloat * 100f;
                            _accountScoreProfile.TimeAttackPROTimePerGame = results["High Score"][0]["avg_time"].AsFloat;
                            break;
                    }
                }
            } else {
                HoopsGameManager.Instance.ForceLogout();
            }
        }
    }

    public void ResetScoreProfile() {
        _accountScoreProfile = null;
    }
    /// <summary>
    /// The new empty profile exists before the reply arrives, so readers of AccountInfo see default
    /// fields until the coroutine fills them.
    /// </summary>
    public void GetUserProfile()  {
        _accountInformationProfile = new AccountInformationProfile();
        StartCoroutine(_GetUserProfile());
    }

    /// <summary>
    /// Normalizes each string field so that empty values and the literal text "null" both become an
    /// empty string. SetUserProfileInformation runs even when the "User Profile" array is empty,
    /// and then pushes the default values into the form.
    /// </summary>
    IEnumerator _GetUserProfile() {
        string completeUrl = _userProfileUrl + "token=" + Persistence.UserToken;

        WWW www = new WWW(completeUrl);
        yield return www;
        if (www.error == null) {
            if (www.isDone) {
                if (!www.text.Contains("Invalid")) {
                    var results = JSONNode.Parse(www.text);

                    if (results["User Profile"].Count > 0) {
                        // The explicit string cast yields the raw value, whereas the ToString
                        // calls further down return the JSON form with quotes, which is why those
                        // results have quotes stripped.
                        var firstname = (string) results["User Profile"][0]["firstname"];
                        if (firstname == "null" || string.IsNullOrEmpty(firstname)) {
                            _accountInformationProfile.FirstName = string.Empty;
                        }
                        else {
                            _accountInformationProfile.FirstName = firstname.Replace("\"", string.Empty);
                        }

                        var lastname = (string) results["User Profile"][0]["lastname"];
                        if (lastname == "null" || string.IsNullOrEmpty(lastname)) {
                            _accountInformationProfile.LastName = string.Empty;
                        }
                        else {
                            _accountInformationProfile.LastName = lastname.Replace("\"", string.Empty);
                        }
                        _accountInformationProfile.Email = results["User Profile"][0]["email"].ToString().Replace("\"", string.Empty);

                        // Gender and Age are stored as integers and used directly as dropdown
                        // indices in SetUserProfileInformation.
                        _accountInformationProfile.Gender = results["User Profile"][0]["gender"].AsInt;

                        _accountInformationProfile.Age = results["User Profile"][0]["age"].AsInt;

                        var contact = results["User Profile"][0]["mobile"].ToString().Replace("\"", string.Empty);
                        if (string.IsNullOrEmpty(contact) || contact == "null") {
                            _accountInformationProfile.ContactNumber = string.Empty;
                        }
                        else {
                            _accountInformationProfile.ContactNumber =
                                results["User Profile"][0]["mobile"].ToString().Replace("\"", string.Empty);
                        }

                        var address = results["User Profile"][0]["address"].ToString().Replace("\"", string.Empty);
                        if (string.IsNullOrEmpty(address) || address == "null") {
                            _accountInformationProfile.Address = string.Empty;
                        }
                        else {
                            // ToString keeps JSON escapes, so a line break arrives as backslash-n;
                            // the replace turns "A\\nB" into two lines, "A" and "B".
                            _accountInformationProfile.Address = results["User Profile"][0]["address"]
                                .ToString().Replace("\"", string.Empty).Replace("\\n", "\n");
                        }
                        
                        var city = (string) results["User Profile"][0]["city"];
                        if (city == "null") {
                            _accountInformationProfile.City = string.Empty;
                        } else {
                            // Any "null" substring is also removed from the city text, not only an
                            // exact "null" value.
                            _accountInformationProfile.City = results["User Profile"][0]["city"]
                                .ToString().Replace("\"", string.Empty).Replace("null", string.Empty);
                        }

                        var country = (string) results["User Profile"][0]["country"];
                        if (country == "null") {
                            _accountInformationProfile.Country = string.Empty;
                        }
                        else {
                            _accountInformationProfile.Country = (string) results["User Profile"][0]["country"];
                        }

                        var expDate = results["User Profile"][0]["expiration"].ToString().Replace("\"", string.Empty);
                        if (expDate == "null") {
                            _accountInformationProfile.ExpirationDate = string.Empty;
                        }
                        else {
                            _accountInformationProfile.ExpirationDate = expDate;
                        }
                        
                        // The subscribed notice, which includes the expiration text, is written
                        // only here, after the profile reply arrives.
                        if (SubscriptionManager.Instance.IsAccountSubscribed) {
                            _subscriptionText.text = "<color=#4693fb>*</color>" + LocalizationText.GetText("AccountSubscriptionSubscribed1") + "\n" +
                                                     "<color=#4693fb>*</color>" + LocalizationText.GetText("AccountSubscriptionSubscribed2") + expDate;
                        } 
                        
                        _accountInformationProfile.DailyFreeThrowsAvailability =results["User Profile"][0]["freethrow"].AsInt;
                        // A URL of "null" means there is no server picture. Otherwise the download
                        // runs on its own coroutine and finishes after SetUserProfileInformation
                        // has already run, so that call sees the flag left by any earlier
                        // download.
                        var url = (string) results["User Profile"][0]["image"];
                        if (url == "null") {
                            _isThereProfilePicture = false;
                        } else {
                            StartCoroutine(_GetProfilePicture(url));
                        }
                    }
                    SetUserProfileInformation();
                }
                else {
                    HoopsGameManager.Instance.ForceLogout();
                }
            }
        }
    }

    /// <summary>
    /// On success, builds a sprite covering the whole texture with a centre pivot and hands the
    /// same sprite to LoginManager.
    /// </summary>
    IEnumerator _GetProfilePicture(string url) {
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null && www.isDone) {
            _isThereProfilePicture = true;
            if (_profilePicture != null) {
                _profilePicture.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                LoginManager.Instance.UpdateProfilePicture(_profilePicture.sprite);
            }
        }
    }

    /// <summary>
    /// Picture fallback order is the downloaded picture, then the Facebook picture held by
    /// LoginManager when one is persisted, then the default sprite. The header shows the first name
    /// plus the last initial, so "Ana" and "Ruiz" become "Ana R."; with no last name only the first
    /// name is shown.
    /// </summary>
    void SetUserProfileInformation() {
        if (_isThereProfilePicture) {
            LoginManager.Instance.UpdateProfilePicture(_profilePicture.sprite);
        }
        else {
            if (string.IsNullOrEmpty(Persistence.FBProfilePicture)) {
                _profilePicture.sprite = _defaultProfilePicture;
            }
            else {
                _profilePicture.sprite = LoginManager.Instance.ProfileIcon.sprite;
            }
        }

        if (string.IsNullOrEmpty(_accountInformationProfile.LastName)) {
            _fName.text = _accountInformationProfile.FirstName;
        }
        else {
            _fName.text = _accountInformationProfile.FirstName + " " + _accountInformationProfile.LastName[0] + ".";
        }
        _firstName.text = _accountInformationProfile.FirstName;
        _lastName.text = _accountInformationProfile.LastName;
        _email.text = _accountInformationProfile.Email;
        _address.text = _accountInformationProfile.Address;
        _ageDropdown.value = _accountInformationProfile.Age;
        _genderDropdown.value = _accountInformationProfile.Gender;
        _contact.text = _accountInformationProfile.ContactNumber;
        _city.text = _accountInformationProfile.City;
        // Starts at index 0, then selects every country whose ISO code starts with the stored
        // value, so the last match wins; with no match or an empty country the first entry stays
        // selected.
        _countryDropdown.value = 0;
        for (int i = 0; i < _countryScriptableObject._countries.Length; i++) {
            if (!string.IsNullOrEmpty(_accountInformationProfile.Country) && _countryScriptableObject._countries[i]._iso2Code.StartsWith(_accountInformationProfile.Country)) {
                _countryDropdown.value = i;
            }
        }
    }

    /// <summary>
    /// Requests the rank only while logged in.
    /// </summary>
    void GetLoggedInUserRank() {
        if (LoginManager.Instance.IsLoggedIn) {
            StartCoroutine(_GetLoggedInUserRank());
        }
    }

    IEnumerator _GetLoggedInUserRank() {
        string completeUrl =
            "http://dashboard.example/scripts/hoop_dreams/game/post_current_rank.php?token=" +
            Persistence.UserToken;
        WWW www = new WWW(completeUrl);
        yield return www;
        if (www.error == null && www.isDone) {
            if (!www.text.Contains("Invalid")) {
                var results = JSONNode.Parse(www.text);
                if (results["Leaderboard"].Count > 0) {
                    var rank = results["Leaderboard"][0]["rank"].ToString().Replace("\"", string.Empty);
                    var lastname = results["Leaderboard"][0]["lastname"].ToString().Replace("\"", string.Empty);
                    // Builds the same "First L." form as the profile header; an empty last name
                    // leaves just the first name.
                    var fullname = results["Leaderboard"][0]["firstname"].ToString().Replace("\"", string.Empty) +
                                    (string.IsNullOrEmpty(lastname) ? string.Empty : " " +
                                    lastname[0] +
                                    ".");
                    var score = results["Leaderboard"][0]["totalscore"].ToString().Replace("\"", string.Empty);
                }
            }
            else {
                HoopsGameManager.Instance.ForceLogout();
            }
        }
    }

    /// <summary>
    /// Clears the form inputs and drops the profile object. The header label is cleared separately
    /// by Logout.
    /// </summary>
    public void ResetUserProfile() {
        _firstName.text = string.Empty;
        _lastName.text = string.Empty;
        _email.text = string.Empty;
        _contact.text = string.Empty;
        _city.text = string.Empty;
        _address.text = string.Empty;
        _ageDropdown.value = 0;
        _countryDropdown.value = 0;
        _genderDropdown.value = 0;
        _accountInformationProfile = null;
    }

    /// <summary>
    /// Fire-and-forget submission. "Success" ends the coroutine, a reply containing "Invalid"
    /// forces a logout, and any other reply or a network error leaves nothing shown to the player.
    /// </summary>
    public void SubmitScore(int score, int streak, int time, int throws, int gameMode) {
        StartCoroutine(_SubmitScore(score, streak, time, throws, gameMode));
    }

    IEnumerator _SubmitScore(int score, int streak, int time, int throws, int gameMode) {

        string completeUrl = _url + "token=" + Persistence.UserToken + "&score=" + score + "&streak=" + streak  + "&time=" + time + "&attempt=" + throws + "&game_type=" + gameMode;
        
        WWW www = new WWW(completeUrl);

        yield return www;
        if (www.error == null && www.isDone) {
            Debug.Log("response: " + www.text);
            if (www.text == "Success") {
                yield break;
            }
            else if (www.text.Contains("Invalid")) {
                HoopsGameManager.Instance.ForceLogout();
            }
        }
    }

    public void SubmitQRScore(int score, string code) {
        StartCoroutine(_SubmitQRScore(score, code));
    }

    public void SubmitARScore(int score, string code) {
        StartCoroutine(_SubmitARScore(score, code));
    }

    /// <summary>
    /// In DailyFreeThrows mode the score log comes from Persistence; in every other mode it comes
    /// from the game manager. The log is posted as a form field while the other values go in the
    /// query string.
    /// </summary>
    IEnumerator _SubmitARScore(int score, string code) {
        string completeUrl = _submitARScoreUrl + "token=" + Persistence.UserToken + "&image_name=" + code + "&score=" + score;

        WWWForm form = new WWWForm();
        if (HoopsGameManager.Instance.CurrentGameMode == HoopsGameManager.GameMode.DailyFreeThrows) {
            form.AddField("score_log", Persistence.CurrentScoreLog);
        } else {
            form.AddField("score_log", HoopsGameManager.Instance.GetScoreLogs());
        }

        WWW www = new WWW(completeUrl, form);

        yield return www;
        // The branches are checked in order: an exact "Invalid" logs out, any text containing
        // "Failed" shows the failure and resets the game, an exact "Invalid Link!!" does the same,
        // and anything else is parsed as JSON.
        if (www.error == null) {
            if (www.isDone) {
                PromptManager.Instance.DisplayLoading(false);
                if (www.text == "Invalid") {
                    HoopsGameManager.Instance.ForceLogout();
                }
                else if (www.text.Contains("Failed")) {
                    PromptManager.Instance.DisplayResponseMessage("SCORE SUBMISSION FAILED.\n" + www.text, 0.5f, CloseResponsePromptAndResetGame);
                }
                else if (www.text == "Invalid Link!!") {
                    PromptManager.Instance.DisplayResponseMessage("SCORE SUBMISSION FAILED.\n" + www.text, 0.5f, CloseResponsePromptAndResetGame);
                }
                else {
                    var results = JSONNode.Parse(www.text);
                    // The running AR total from the reply replaces the cached total that
                    // CurrentARScore exposes.
                    _currentARScore = results["AR Score"]["totalscore"].AsInt;

                    // Daily free throws bump a local availability of 0 up to 1, which requires
                    // AccountInfo to be loaded, and then lead into the subscribe prompt after the
                    // result is closed.
                    if (HoopsGameManager.Instance.CurrentGameMode == HoopsGameManager.GameMode.DailyFreeThrows) {
                        if (Instance.AccountInfo.DailyFreeThrowsAvailability == 0) {
                            Instance.AccountInfo.DailyFreeThrowsAvailability = 1;
                        }

                        PromptManager.Instance.DisplayResponseMessage(
                            LocalizationText.GetText("Score") + score + "\n" +
                            LocalizationText.GetText("TotalScore") + _currentARScore, 0.5f,
                            CloseResponsePromptAndDisplaySubscribePrompt);
                    }
                    else if (HoopsGameManager.Instance.CurrentGameMode == HoopsGameManager.GameMode.BonusPN)
                    {
                        // Bonus results offer a "Main Menu" button that closes the prompt and
                        // resets the game.
                        PromptManager.Instance.DisplayResponseMessage(
                            LocalizationText.GetText("Score") + score + "\n" +
                            LocalizationText.GetText("TotalScore") + _currentARScore, 0.5f,
                            CloseResponsePromptAndResetGame, false, false, "Main Menu");
                    }
                    else {
                        PromptManager.Instance.OpenARQRResultPrompt(LocalizationText.GetText("Score") + score + "\n" +
                                                                    LocalizationText.GetText("TotalScore") + _currentARScore);
                    }
                }
            }
        }
        else {
            // Network errors hide the loading indicator and offer RETRY; each failed retry shows
            // this prompt again, so retries continue for as long as the player presses it.
            PromptManager.Instance.DisplayLoading(false);
            PromptManager.Instance.DisplayResponseMessage("SCORE SUBMISSION FAILED.\nPlease check your internet connection and try again.", 0.5f,
                () => {
                    RetrySubmitScore(score, code, true);
                }, false, false, "RETRY");           
        }
    }
    
    /// <summary>
    /// Always uses the game manager's score log. The reply is read under "QR Score", but the total
    /// is still stored in _currentARScore.
    /// </summary>
    IEnumerator _SubmitQRScore(int score, string code) {
        string completeUrl = _submitQRScoreUrl + "token=" + Persistence.UserToken + "&qr_code=" + code + "&score=" + score;

        WWWForm form = new WWWForm();
        form.AddField("score_log", HoopsGameManager.Instance.GetScoreLogs());

        WWW www = new WWW(completeUrl, form);

        yield return www;
        if (www.error == null) {
            if (www.isDone) {
                PromptManager.Instance.DisplayLoading(false);
                if (www.text == "Invalid") {
                    HoopsGameManager.Instance.ForceLogout();
                }
                else if (www.text.Contains("Failed")) {
                    PromptManager.Instance.DisplayResponseMessage("SCORE SUBMISSION FAILED.\n" + www.text, 0.5f, CloseResponsePromptAndResetGame);
                }
                else if (www.text == "Invalid Link!!") {
                    PromptManager.Instance.DisplayResponseMessage("SCORE SUBMISSION FAILED.\n" + www.text, 0.5f, CloseResponsePromptAndResetGame);
                }
                else {
                    var results = JSONNode.Parse(www.text);
                    _currentARScore = results["QR Score"]["totalscore"].AsInt;

                    PromptManager.Instance.OpenARQRResultPrompt(LocalizationText.GetText("Score") + score + "\n" +
                                                                LocalizationText.GetText("TotalScore") + _currentARScore);
                }
            }
        }
        else {
            PromptManager.Instance.DisplayLoading(false);
            PromptManager.Instance.DisplayResponseMessage("SCORE SUBMISSION FAILED.\nPlease check your internet connection and try again.", 0.5f,
                () => {
                    RetrySubmitScore(score, code, false);
                }, false, false, "RETRY");  
        }
    }

    void RetrySubmitScore(int score, string code, bool isAR) {
        PromptManager.Instance.HideAll();
        StartCoroutine(_RetrySubmitScore(score, code, isAR));
    }

    /// <summary>
    /// Waits 0.5 s for the prompt to close, shows the loading view, waits 3 more seconds and then
    /// resubmits, so each retry starts about 3.5 s after the press.
    /// </summary>
    IEnumerator _RetrySubmitScore(int score, string code, bool isAR) {
        yield return new WaitForSeconds(.5f);
        PromptManager.Instance.OpenMainPrompt(true);
        PromptManager.Instance.DisplayLoading(true);
        yield return new WaitForSeconds(3);
        if (isAR) {
            SubmitARScore(score, code);
        } else {
            SubmitQRScore(score, code);
        }
    }

    void CloseResponsePromptAndResetGame() {
        PromptManager.Instance.HideAll();
        HoopsGameManager.Instance.ResetGame();
    }

    /// <summary>
    /// The game is reset immediately, and the return prompt appears 0.5 s later through Invoke;
    /// nameof keeps the method name and the Invoke string in step.
    /// </summary>
    void CloseResponsePromptAndDisplaySubscribePrompt() {
        HoopsGameManager.Instance.ResetGame();
        Invoke(nameof(DisplayPrompt), 0.5f);
    }

    void DisplayPrompt() {
        PromptManager.Instance.OpenMainPrompt(true);
        PromptManager.Instance.DisplayResponseMessage(LocalizationText.GetText("DFTReturnPrompt"),
            0.5f,
            () => {  CloseResponsePromptAndDisplaySubscribe(); },
            true,
            false, LocalizationText.GetText("PromptSubscribeNowButton"));
    }

    /// <summary>
    /// Closes the result prompt before opening the subscription prompt, so the two do not overlap.
    /// </summary>
    void CloseResponsePromptAndDisplaySubscribe() {
        PromptManager.Instance.HideAll();
        PromptManager.Instance.OpenSubscriptionPrompt(true);
    }

    /// <summary>
    /// Compares the live fields against the snapshot taken by EditProfile. Email is not compared
    /// because it is never made editable. In the shown flows this is reached only after EditProfile
    /// has filled the snapshot.
    /// </summary>
    bool IsThereAnyChanges() {
        if (_firstName.text != tmpFirstName
            || _lastName.text != tmpLastName
            || _contact.text != tmpContact
            || _city.text != tmpCity
            || _ageDropdown.value != tmpAge
            || _countryDropdown.value != tmpCountry
            || _genderDropdown.value != tmpGender
            || _address.text != tmpAddress) {

            return true;

        }
        return false;
    }
    
    /// <summary>
    /// Rebinds the edit button to SaveProfile and takes the snapshot at the moment editing starts,
    /// so any later change counts as a difference.
    /// </summary>
    public void EditProfile() {
        _editButton.onClick.RemoveAllListeners();
        _editButton.onClick.AddListener(SaveProfile);
        _editButton.GetComponentInChildren<Text>().text = "SAVE";

        SetInteractable(true);

        tmpFirstName = _firstName.text;
        tmpLastName = _lastName.text;
        tmpContact = _contact.text;
        tmpCity = _city.text;
        tmpAge = _ageDropdown.value;
        tmpCountry = _countryDropdown.value;
        tmpGender = _genderDropdown.value;
        tmpAddress = _address.text;

    }

    /// <summary>
    /// Restores the EDIT binding and read-only mode first, and then uploads only if a field differs
    /// from the snapshot.
    /// </summary>
    public void SaveProfile() {
        _editButton.onClick.RemoveAllListeners();
        _editButton.onClick.AddListener(EditProfile);
        _editButton.GetComponentInChildren<Text>().text = "EDIT";

        SetInteractable(false);

        if (IsThereAnyChanges()) {
            StartCoroutine(_SubmitUpdateProfile());
        }
    }

    /// <summary>
    /// Also records the mode in _isInEditMode. Text turns black while editing and white when
    /// read-only. Email takes the colour but never becomes interactable.
    /// </summary>
    void SetInteractable(bool state) {
        _isInEditMode = state;
        _firstName.interactable = state;
        _lastName.interactable = state;
        _ageDropdown.interactable = state;
        _genderDropdown.interactable = state;
        _contact.interactable = state;
        _city.interactable = state;
        _countryDropdown.interactable = state;
        _address.interactable = state;

        Color color = Color.black;
        if (state) {
            color = Color.black;
        }

        else {
            color = Color.white;
        }
        _firstName.textComponent.color = color;
        _lastName.textComponent.color = color;
        _ageDropdown.captionText.color = color;
        _genderDropdown.captionText.color = color;
        _contact.textComponent.color = color;
        _city.textComponent.color = color;
        _email.textComponent.color = color;
        _countryDropdown.captionText.color = color;
        _address.textComponent.color = color;
    }

    IEnumerator _SubmitUpdateProfile() {
        // Recovers the ISO code from the caption by cutting before the space ahead of the first
        // hyphen: "US - United States" has its hyphen at index 3, so Remove(2) leaves "US". A
        // caption without a hyphen makes IndexOf return -1 and Remove throw.
        var modifiedCountryValue = _countryDropdown.captionText.text.Remove(_countryDropdown.captionText.text.IndexOf("-") - 1);
        // Free-text fields are URL-escaped; age and gender are sent as dropdown indices and the
        // country code unescaped. The address goes in the form body, which keeps its line breaks
        // out of the query string.
        string completeUrl = _updateProfileUrl + "token=" + Persistence.UserToken + "&fname=" + WWW.EscapeURL(_firstName.text) + "&lname=" + WWW.EscapeURL(_lastName.text) + "&email=" + WWW.EscapeURL(_email.text) +
                             "&uname=" + WWW.EscapeURL(Persistence.Username) + "&mobile=" + WWW.EscapeURL(_contact.text) + "&age=" + _ageDropdown.value +
                             "&gender=" + _genderDropdown.value + "&city=" + WWW.EscapeURL(_city.text) + "&country=" + modifiedCountryValue;

        
        var form = new WWWForm();
        form.AddField("address", _address.text);

        WWW www = new WWW(completeUrl, form);

        yield return www;
        Debug.Log("Complete URL: " + _updateProfileUrl + " response: " + www.text + " address: " + _address.text);
        if (www.error == null && www.isDone) {
            if (!www.text.Contains("Invalid")) {
                
            }
            else {
                HoopsGameManager.Instance.ForceLogout();
            }
        }
    }

    /// <summary>
    /// Entry 0 of "AR Score" supplies the current total. Each entry i fills label pair i, so a
    /// reply with more entries than _scoresText or _scoresVal has elements throws on the extra
    /// index.
    /// </summary>
    IEnumerator _GetQRARScore() {
        string completeUrl = _qrarScoreUrl + "token=" + Persistence.UserToken;

        WWW www = new WWW(completeUrl);
        yield return www;
        if (www.error == null && www.isDone) {

            if (!www.text.Contains("Invalid")) {
                var results = JSONNode.Parse(www.text);
                if (results["AR Score"].Count > 0) {
                    for (int i = 0; i < results["AR Score"].Count; i++) {
                        if (i == 0) {
                            _currentARScore = results["AR Score"][i]["totalscore"].AsInt;
                            // A totalscore whose text is "null" resets the cached total to 0.
                            if (string.IsNullOrEmpty(_currentARScore.ToString()) || results["AR Score"][i]["totalscore"].ToString().Replace("\"", string.Empty) == "null") {
                                _currentARScore = 0;
                            }
                        }
                        _scoresText[i].text = (string) results["AR Score"][i]["monthName"];
                        // N0 adds group separators with no decimals, so 12345 shows as "12,345" in
                        // cultures that use commas.
                        _scoresVal[i].text = results["AR Score"][i]["totalscore"].AsInt.ToString("N0");
                    }
                }
            }
            else {
                HoopsGameManager.Instance.ForceLogout();
            }
        }
    }
}

/// <summary>
/// Holds per-mode accuracy as a percentage and the average time per game, both filled by
/// _GetGameProfile.
/// </summary>
public class AccountScoreProfile {
    public float TimeAttackAccuracy { get; set; }
    public float TimeAttackTimePerGame { get; set; }
    public float TimeAttackPROAccuracy { get; set; }
    public float TimeAttackPROTimePerGame { get; set; }
}

/// <summary>
/// Holds the fields filled by _GetUserProfile; string fields use an empty string for missing
/// values, and Gender and Age are dropdown indices.
/// </summary>
public class AccountInformationProfile {
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Fullname { get; set; }
    public int Gender { get; set; }
    public int Age { get; set; }
    public string ContactNumber { get; set; }
    public string Email { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string Country { get; set; }
    public string ImageUrl { get; set; }
    public string ExpirationDate { get; set; }
    public int DailyFreeThrowsAvailability { get; set; }
}
