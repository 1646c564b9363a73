using System;
using System.Collections;
using System.Web;
using Firebase.DynamicLinks;
using UnityEngine;

public class FirebaseDynamicLinkingManager : MonoBehaviour {
    private static FirebaseDynamicLinkingManager _instance;

    [SerializeField] private string _url;

    private string _code;

    public static FirebaseDynamicLinkingManager Instance {
        get { return _instance; }
    }

    public bool IsTherePendingCode { get; set; }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }

        DynamicLinks.DynamicLinkReceived += OnDynamicLink;
    }

    // logged out, the code waits for the next login
    void OnDynamicLink(object sender, ReceivedDynamicLinkEventArgs args) {
        _code = HttpUtility.ParseQueryString(args.ReceivedDynamicLink.Url.Query)["code"];

        if (LoginManager.Instance.IsLoggedIn) {
            Validate();
        }
        else {
            IsTherePendingCode = true;
            PromptManager.Instance.OpenMainAndLogin();
        }
    }

    public void Validate() {
        StartCoroutine(_Validate());
    }

    IEnumerator _Validate() {
        WWW www = new WWW(_url + "token=" + Persistence.UserToken + "&code=" + WWW.EscapeURL(_code));
        yield return www;

        PromptManager.Instance.DisplayResponseMessage(www.error ?? www.text, 0.5f, PromptManager.Instance.HideAll);
    }
}
