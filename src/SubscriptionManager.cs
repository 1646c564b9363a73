/*
 * Asks the server whether the stored user token has an active subscription and caches the answer
 * as a flag. The coroutine resets the flag before checking, so a failed request reads as
 * unsubscribed. A reply containing "Invalid" forces a logout and ends before the prompt step,
 * leaving any loading prompt as it was. When asked to open a prompt, it swaps the AR/QR loading
 * prompt for either the AR/QR choice or the subscription offer.
 */
using System.Collections;
using UnityEngine;

public class SubscriptionManager : MonoBehaviour {
    private static SubscriptionManager _instance;

    [SerializeField] private string _url;

    private bool _isAccountSubscribed;

    public static SubscriptionManager Instance {
        get { return _instance; }
    }

    public bool IsAccountSubscribed {
        get { return _isAccountSubscribed; }
    }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    // shouldOpenPrompt: QR/AR button
    public void CheckAccountSubscription(bool shouldOpenPrompt = false) {
        StartCoroutine(_CheckAccountSubscription(shouldOpenPrompt));
    }

    IEnumerator _CheckAccountSubscription(bool shouldOpenPrompt) {
        WWW www = new WWW(_url + "token=" + Persistence.UserToken);
        yield return www;

        _isAccountSubscribed = false;
        if (www.error == null && www.isDone) {
            if (www.text.Contains("Invalid")) {
                HoopsGameManager.Instance.ForceLogout();
                yield break;
            }
            // Only the exact reply 1 counts as subscribed; any other text, including 1 with
            // trailing whitespace, does not.
            _isAccountSubscribed = www.text == "1";
        }

        if (shouldOpenPrompt) {
            PromptManager.Instance.DisplayARQRLoading(false);
            if (_isAccountSubscribed) {
                PromptManager.Instance.OpenARorQRPrompt(true);
            }
            else {
                PromptManager.Instance.OpenSubscriptionPrompt(true);
            }
        }
    }
}
