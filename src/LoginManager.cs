/*
 * Handles account login, logout, forgotten-password requests and token checks against configured
 * URLs, and exposes the first instance through the static Instance property along with the login
 * state. The parameterless LoginAccount checks the input fields and calls the overload, which runs
 * _LoginAccount: it first waits for CheckPublicIP, then sends the username and device id in the
 * query and the IP addresses and password in a form. A reply of "0" counts as failure; any other
 * reply is saved as the user token, and the account, profile, subscription and daily free-throw
 * state are then refreshed. Awake adds CheckToken to the buttons it finds, so a click on one of
 * those buttons while logged in sends the stored token to _tokenCheckerUrl and forces a logout
 * when the reply contains "Invalid". LogoutAccount clears _isLoggedIn and resets persisted data,
 * the profile and the icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; later instances do not replace it.
    /// </summary>
    private static LoginManager _instance;

    [SerializeField]
    private string _url;
    [SerializeField]
    private string _forgotPasswordUrl;
    [SerializeField]
    private string _tokenCheckerUrl;

    [SerializeField]
    private InputField _usernameField;
    [SerializeField]
    private InputField _passwordField;

    [SerializeField]
    private Image _profileIcon;
    [SerializeField]
    private Sprite _profileDefaultIcon;

    /// <summary>
    /// Becomes true only after a successful login reply and false again in LogoutAccount;
    /// CheckToken does nothing while it is false.
    /// </summary>
    private bool _isLoggedIn = false;

    public static LoginManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public Image ProfileIcon
    {
        get
        {
            return _profileIcon;
        }
    }

    public bool IsLoggedIn
    {
        get
        {
            return _isLoggedIn;
        }
    }

    // Use this for initialization
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        // Only buttons found when Awake runs get the listener; buttons created later are not
        // hooked.
        Button[] buttons = FindObjectsOfType(typeof(Button)) as Button[];

        foreach (Button button in buttons)
        {
            button.onClick.AddListener( CheckToken );
        }
    }

    void CheckToken()
    {
        if ( IsLoggedIn == false )
            return;

        StartCoroutine( _CheckToken() );
    }

    IEnumerator _CheckToken()
    {
        // The token is appended directly, so _tokenCheckerUrl must end exactly where the token
        // value begins.
        string completeUrl = _tokenCheckerUrl + Persistence.UserToken;

        WWW www = new WWW(completeUrl);
        yield return www;

        // An error or a reply without "Invalid" leaves the session as it is.
        if (www.error == null && www.isDone && www.text.Contains("Invalid" ) )
        {
            HoopsGameManager.Instance.ForceLogout();
        }
    }

    string MyPublicIPAddress = string.Empty;

    /// <summary>
    /// Stores the result in MyPublicIPAddress, or an empty string on a network error, for
    /// _LoginAccount to send.
    /// </summary>
    IEnumerator CheckPublicIP()
    {
        WWW www = new WWW("http://checkip.dyndns.com");
        yield return www;

        if ( string.IsNullOrEmpty( www.error ) )
        {
            MyPublicIPAddress = www.text;

            // Skips the colon and the one character after it, then cuts at the next '<', so only
            // the text between them remains.
            MyPublicIPAddress = MyPublicIPAddress.Substring( MyPublicIPAddress.IndexOf( ":" ) + 2 );
            MyPublicIPAddress = MyPublicIPAddress.Substring( 0, MyPublicIPAddress.IndexOf( "<" ) );
        }
        else
        {
            MyPublicIPAddress = string.Empty;
        }
    }

    string GetLocalIPAddress()
    {
        return Network.player.ipAddress;
    }

    public void LoginAccount()
    {
        // The login prompt is closed first; the empty-field branch reopens it through
        // CloseResponseOpenLogin.
        PromptManager.Instance.OpenLoginPrompt(false);

        if (_usernameField.text.Length > 0 && _passwordField.text.Length > 0)
        {
            LoginAccount(_usernameField.text, _passwordField.text);

            // Clearing the fields is safe here because the overload has already received the
            // strings.
            _usernameField.text = string.Empty;
            _passwordField.text = string.Empty;
        }
        else
        {
            PromptManager.Instance.DisplayResponseMessage(LocalizationText.GetText("LoginInvalid"), 0f, CloseResponseOpenLogin, false, false, string.Empty, null);
        }
    }

    public void LoginAccount(string username, string password, bool isFB = false)
    {
        StartCoroutine(_LoginAccount(username, password, isFB));
    }

    IEnumerator _LoginAccount(string username, string password, bool isFB)
    {
        // Waiting for the lookup ensures MyPublicIPAddress is filled, or empty, before the form is
        // built.
        yield return StartCoroutine(CheckPublicIP());

        string uid = SystemInfo.deviceUniqueIdentifier;

        // Concatenate url
        string completeLoginUrl = _url + "uname=" + WWW.EscapeURL(username ?? string.Empty) + "&uid=" + uid;

        // _url must already end with a query separator, since "uname=" is appended directly; the
        // username is escaped but the device id is not.
        WWWForm form = new WWWForm();
        form.AddField("ip_address_local", GetLocalIPAddress());
        form.AddField("ip_address_public", MyPublicIPAddress);
        form.AddField("password", password ?? string.Empty);

        // Passing a form sends a POST, so the password and both IP addresses travel in the body
        // rather than in the URL.
        WWW www = new WWW(completeLoginUrl, form);

        yield return www;

        if ( string.IsNullOrEmpty( www.error ) )
        {
            if (www.isDone)
            {
                PromptManager.Instance.DisplayLoading(false);

                // A reply of "0" means the login was rejected; for a Facebook login this leads to
                // a signup with the profile data held by FacebookLoginManager.
                if (www.text == "0")
                {
                    if (isFB)
                    {
                        FacebookLoginManager flm = FacebookLoginManager.Instance;
                        SignupManager.Instance.Signup(flm.FirstName, flm.LastName, flm.Username, flm.Password, flm.Email, flm.Picture, true);
                    }
                    else
                    {
                        // response failed
                        PromptManager.Instance.DisplayResponseMessage(LocalizationText.GetText("LoginFailed"), 0.75f, CloseResponseOpenLogin, false, true, string.Empty, null);
                    }
                    // The red tint marks the logged-out icon, the same colour LogoutAccount sets.
                    _profileIcon.color = new Color(1, 0.31f, 0.31f);
                }
                else
                {
                    // response success
                    _isLoggedIn = true;

                    // save the token
                    Persistence.SaveUserToken(www.text);

                    // save account
                    int loginSource = 0;

                    // The login source saved with the account is 1 for username and password and 2
                    // for Facebook.
                    if (isFB)
                    {
                        loginSource = 2;
                    }
                    else
                    {
                        loginSource = 1;
                    }

                    Persistence.SaveAccount(username, password, loginSource);

                    // The picture is saved only when the stored value does not already contain the
                    // username; _GetFBProfilePicture expects that value to start with the username
                    // and one separator.
                    if (isFB && !Persistence.FBProfilePicture.Contains(Persistence.Username))
                    {
                        Persistence.SetProfilePicture(FacebookLoginManager.Instance.Picture);
                    }


                    if (!string.IsNullOrEmpty(Persistence.IsTherePreviouslySelectedTeam()))
                    {
                        CustomizationManager.Instance.DownloadTeamAssetByPreviouslySelectedTeam(Persistence.TeamCode(), Persistence.IsTherePreviouslySelectedTeam(), Persistence.BundleVersion());
                    }

                    ServerTime.Instance.GetRankingURL();


                    // response success
                    PromptManager.Instance.DisplayResponseMessage(LocalizationText.GetText("LoginSuccessful"), 0.75f, CloseResponseAndMain, false, true, string.Empty, null);

                    AccountManager am = AccountManager.Instance;
                    am.GetUserProfile();
                    // The profile button now opens the detail page; LogoutAccount points it back
                    // to OpenMainAndLogin.
                    am.OnProfileButtonPressed(am.OpenMasterDetailPage);

                    // Account logins get a green tint, while Facebook logins get white so the
                    // downloaded picture shows in its own colours.
                    if (!isFB)
                    {
                        _profileIcon.color = new Color(0.31f, 1, 0.31f);
                    }
                    else
                    {
                        _profileIcon.color = Color.white;
                        StartCoroutine(_GetFBProfilePicture());
                    }

                    // The flag is cleared after validation, so a pending code is handled once, on
                    // the first successful login.
                    if (FirebaseDynamicLinkingManager.Instance.IsTherePendingCode)
                    {
                        FirebaseDynamicLinkingManager.Instance.Validate();
                        FirebaseDynamicLinkingManager.Instance.IsTherePendingCode = false;
                    }

                    SubscriptionManager.Instance.CheckAccountSubscription(false);

                    // With HasBeenReset 1 and availability 0, throws are reset only if ResetDate
                    // is not today's short date; with HasBeenReset 0 and availability 0 they are
                    // always reset; with availability 1 and HasBeenReset 1 the info is cleared;
                    // any other pair is left as it is.
                    if (Persistence.HasBeenReset == 1 && AccountManager.Instance.AccountInfo.DailyFreeThrowsAvailability == 0)
                    {
                        // has not extended already
                        if (System.DateTime.Now.ToShortDateString() != Persistence.ResetDate)
                        {
                            Persistence.ResetDailyFreeThrows();
                        }
                    }
                    else if (Persistence.HasBeenReset == 0 && AccountManager.Instance.AccountInfo.DailyFreeThrowsAvailability == 0)
                    {
                        Persistence.ResetDailyFreeThrows();
                    }
                    else if (AccountManager.Instance.AccountInfo.DailyFreeThrowsAvailability == 1 && Persistence.HasBeenReset == 1)
                    {
                        Persistence.ClearDailyFreeThrowsInfo();
                    }

                    

                    if (PromptManager.Instance.IsGameNotificationOpen)
                    {
                        PromptManager.Instance.UpdateGameNotificationButton();
                    }
                }
            }
        }
        else
        {
            // A network error only hides the prompts; no message is shown, and _isLoggedIn keeps
            // its previous value.
            PromptManager.Instance.HideAll();
        }
    }

    IEnumerator _GetFBProfilePicture()
    {
        // Drops the username and one separator character, so for a three-letter username the first
        // four characters are removed and the rest is used as the URL.
        string profilePictureURL = Persistence.FBProfilePicture.Remove( 0, Persistence.Username.Length + 1 );
        WWW www = new WWW(profilePictureURL);
        yield return www;

        if (www.error == null && www.isDone)
        {
            Texture2D texture = www.texture;
            // The sprite spans the whole texture with a centred pivot.
            _profileIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }

    void CloseResponseOpenLogin()
    {
        PromptManager.Instance.CloseResponseMessage();
        PromptManager.Instance.OpenLoginPrompt(true);
    }

    void CloseResponseAndMain()
    {
        PromptManager.Instance.HideAll();
    }

    public void LogoutAccount()
    {
        _isLoggedIn = false;
        HoopsGameManager.Instance.ResetGame();
        Persistence.ResetAll();
        AccountManager am = AccountManager.Instance;
        am.CloseFullProfile();
        am.OnProfileButtonPressed(PromptManager.Instance.OpenMainAndLogin);
        am.ResetUserProfile();
        am.ResetScoreProfile();
        _profileIcon.sprite = _profileDefaultIcon;
        _profileIcon.color = new Color(1, 0.31f, 0.31f);

        CustomizationManager.Instance.ResetGameUI();
    }

    [SerializeField]
    private InputField _emailInputField;

    public void ForgotPassword()
    {
        // An empty email does nothing, and no message is shown.
        if (_emailInputField.text.Length < 1)
            return;

        if (PromptManager.Instance != null)
        {
            PromptManager.Instance.OpenForgotPasswordPrompt(false);
            PromptManager.Instance.DisplayLoading(true);
            StartCoroutine(_ForgotPassword());
        }
    }

    IEnumerator _ForgotPassword()
    {
        // Concatenate url
        string completeUrl = _forgotPasswordUrl + "email=" + WWW.EscapeURL(_emailInputField.text);

        WWW www = new WWW(completeUrl);

        yield return www;

        // The loading indicator is hidden before the reply is checked, so it is cleared in both
        // branches.
        PromptManager.Instance.DisplayLoading(false);

        if (www.error == null)
        {
            if (www.isDone)
            {
                // The field is cleared only once a reply has arrived.
                _emailInputField.text = string.Empty;

                // Success is detected by the substring "Success" in the reply; any other reply
                // shows the failure message.
                if (www.text.Contains("Success"))
                {
                    // send mail success
                    PromptManager.Instance.DisplayResponseMessage(LocalizationText.GetText("ForgotPasswordSuccessful"), 0.25f, PromptManager.Instance.HideAll, false, false, "CLOSE");
                }
                else
                {
                    // send mail failed
                    PromptManager.Instance.DisplayResponseMessage(LocalizationText.GetText("ForgotPasswordFailed"), 0.25f, PromptManager.Instance.HideAll, false, false, "CLOSE");

                }
            }
        }
        else
        {
            PromptManager.Instance.DisplayResponseMessage(LocalizationText.GetText("ForgotPasswordFailed"), 0.25f, PromptManager.Instance.HideAll, false, false, "CLOSE");
        }
    }

    public void UpdateProfilePicture(Sprite newSprite)
    {
        // White removes the red or green login tint, so the new sprite shows in its own colours.
        _profileIcon.color = Color.white;
        _profileIcon.sprite = newSprite;
    }
}
