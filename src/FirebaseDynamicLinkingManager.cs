/*
 * Receives dynamic links, takes the code from the link's query and validates it with the server,
 * sending the saved user token. When nobody is logged in, the code is kept and marked pending, and
 * the main and login prompts open. Other code can read or clear IsTherePendingCode and call
 * Validate later.
 */
using System.Collections;
using Firebase.DynamicLinks;
using UnityEngine;

public class FirebaseDynamicLinkingManager : MonoBehaviour {
    private static FirebaseDynamicLinkingManager _instance;

    [SerializeField] private string _url;

    private string _code;
    private bool _isTherePendingCode;

    public static FirebaseDynamicLinkingManager Instance {
        get { return _instance; }
    }

    public bool IsTherePendingCode {
        get { return _isTherePendingCode; }
        set { _isTherePendingCode = value; }
    }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }

        // Every instance subscribes in Awake, including one that did not become Instance.
        DynamicLinks.DynamicLinkReceived += OnDynamicLink;
    }

    // logged out: pending until login
    void OnDynamicLink(object sender, ReceivedDynamicLinkEventArgs args) {
        // For "?code=AB%20C&x=1" the code becomes "AB C". With several code pairs the last one
        // wins; with none, _code keeps its earlier value.
        foreach (string pair in args.ReceivedDynamicLink.Url.Query.TrimStart('?').Split('&')) {
            if (pair.StartsWith("code=")) {
                _code = WWW.UnEscapeURL(pair.Substring(5));
            }
        }

        if (LoginManager.Instance.IsLoggedIn) {
            Validate();
        }
        else {
            _isTherePendingCode = true;
            PromptManager.Instance.OpenMainAndLogin();
        }
    }

    public void Validate() {
        StartCoroutine(_Validate());
    }

    IEnumerator _Validate() {
        WWW www = new WWW(_url + "token=" + Persistence.UserToken + "&code=" + WWW.EscapeURL(_code));
        yield return www;

        // Shows the error text if the request failed, otherwise the server's reply, and hides all
        // prompts afterwards.
        PromptManager.Instance.DisplayResponseMessage(www.error ?? www.text, 0.5f, PromptManager.Instance.HideAll);
    }
}
