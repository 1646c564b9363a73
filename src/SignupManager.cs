/*
 * Registers an account. The profile fields go escaped in the query string of a POST to a
 * serialized base URL, and only the password goes in the form body. Any reply text containing
 * "Success" signs the new user in through LoginManager with the same name, password and Facebook
 * flag. A failed request or any other reply shows an error prompt.
 */
using System.Collections;
using UnityEngine;

public class SignupManager : MonoBehaviour {
    private static SignupManager _instance;

    [SerializeField] private string _url;

    public static SignupManager Instance {
        get { return _instance; }
    }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    public void Signup(string firstName, string lastName, string username, string password, string email, string picture, bool isFB) {
        StartCoroutine(_Signup(firstName, lastName, username, password, email, picture, isFB));
    }

    IEnumerator _Signup(string firstName, string lastName, string username, string password, string email, string picture, bool isFB) {
        string completeUrl = _url + "fname=" + WWW.EscapeURL(firstName) + "&lname=" + WWW.EscapeURL(lastName) + "&uname=" + WWW.EscapeURL(username) +
                             "&email=" + WWW.EscapeURL(email) + "&image=" + WWW.EscapeURL(picture) + "&fb=" + (isFB ? 1 : 0);

        WWWForm form = new WWWForm();
        form.AddField("password", password);

        // Passing a WWWForm makes this a POST request.
        WWW www = new WWW(completeUrl, form);
        yield return www;

        // This is a substring test, so any reply that contains "Success" counts as a successful
        // signup.
        if (www.error == null && www.text.Contains("Success")) {
            LoginManager.Instance.LoginAccount(username, password, isFB);
        }
        else {
            PromptManager.Instance.DisplayResponseMessage("SIGN UP FAILED.\n" + (www.error ?? www.text), 0.25f, PromptManager.Instance.HideAll);
        }
    }
}
