/*
 * Logs in through Facebook and keeps the returned profile fields for other code to read through
 * getter-only properties. The login callback fills them, closes the login prompt and shows
 * loading. It then logs in to the game account through LoginManager with credentials derived from
 * the profile id.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookLoginManager : MonoBehaviour {
    private static FacebookLoginManager _instance;

    private string _firstName;
    private string _lastName;
    private string _username;
    private string _password;
    private string _email;
    private string _picture;

    public static FacebookLoginManager Instance {
        get { return _instance; }
    }

    public string FirstName {
        get { return _firstName; }
    }

    public string LastName {
        get { return _lastName; }
    }

    public string Username {
        get { return _username; }
    }

    public string Password {
        get { return _password; }
    }

    public string Email {
        get { return _email; }
    }

    public string Picture {
        get { return _picture; }
    }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    public void LoginWithFacebook() {
        FB.LogIn(OnFacebookLogin);
    }

    void OnFacebookLogin(FBProfile profile) {
        _firstName = profile.FirstName;
        _lastName = profile.LastName;
        // The username is "fb" followed by the id (id 123 gives fb123), and the bare id is used as
        // the password.
        _username = "fb" + profile.Id;
        _password = profile.Id;
        _email = profile.Email;
        _picture = profile.PictureUrl;

        PromptManager.Instance.OpenLoginPrompt(false);
        PromptManager.Instance.DisplayLoading(true);
        LoginManager.Instance.LoginAccount(_username, _password, true);
    }
}
