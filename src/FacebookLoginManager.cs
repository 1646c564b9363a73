using Facebook.Unity;
using UnityEngine;

public class FacebookLoginManager : MonoBehaviour {
    private static FacebookLoginManager _instance;

    public static FacebookLoginManager Instance {
        get { return _instance; }
    }

    public string FirstName { get; private set; }
    public string LastName { get; private set; }
    public string Username { get; private set; }
    public string Password { get; private set; }
    public string Email { get; private set; }
    public string Picture { get; private set; }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    public void LoginWithFacebook() {
        FB.LogIn(OnFacebookLogin);
    }

    void OnFacebookLogin(FBProfile profile) {
        FirstName = profile.FirstName;
        LastName = profile.LastName;
        Username = "fb" + profile.Id;
        Password = profile.Id;
        Email = profile.Email;
        Picture = profile.PictureUrl;

        PromptManager.Instance.OpenLoginPrompt(false);
        PromptManager.Instance.DisplayLoading(true);
        LoginManager.Instance.LoginAccount(Username, Password, true);
    }
}
