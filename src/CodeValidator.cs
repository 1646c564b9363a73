/*
 * Checks a scanned QR code or a recognised AR target name with the server and, on success, sets
 * the game up with the returned settings and opens it. Both public entry points build a GET URL
 * from a serialized base URL, the saved user token and the escaped code, then run the same
 * coroutine. A reply of exactly "Invalid" forces a logout. A reply whose "Code" node has entries
 * records the code, the multiplier and the game settings. Anything else shows an error prompt that
 * restarts scanning.
 */
using System.Collections;
using DataSecurity;
using UnityEngine;
using UTNotifications;

public class CodeValidator : MonoBehaviour {
    private static CodeValidator _instance;

    /// <summary>
    /// "token=" is appended directly, so each base URL must already end where a query parameter can
    /// follow.
    /// </summary>
    [SerializeField] private string _qrUrl;
    [SerializeField] private string _arUrl;

    private string _currentQRCode;
    private string _currentARCode;
    private SafeFloat _scoreMultiplier;

    public static CodeValidator Instance {
        get { return _instance; }
    }

    public string CurrentQRCode {
        get { return _currentQRCode; }
    }

    public string CurrentARCode {
        get { return _currentARCode; }
    }

    public SafeFloat ScoreMultiplier {
        get { return _scoreMultiplier; }
    }

    void Awake() {
        // The first instance to wake becomes Instance; later ones are left unregistered.
        if (_instance == null) {
            _instance = this;
        }
    }

    public void ValidateQRCode(string code) {
        StartCoroutine(_ValidateCode(_qrUrl + "token=" + Persistence.UserToken + "&qr_code=" + WWW.EscapeURL(code), code, false));
    }

    public void ValidateARCode(string targetName) {
        StartCoroutine(_ValidateCode(_arUrl + "token=" + Persistence.UserToken + "&image_name=" + WWW.EscapeURL(targetName), targetName, true));
    }

    IEnumerator _ValidateCode(string url, string code, bool isAR) {
        WWW www = new WWW(url);
        yield return www;

        if (www.error == null && www.text == "Invalid") {
            HoopsGameManager.Instance.ForceLogout();
            yield break;
        }

        // result is null when the request failed, which is why the test below checks the error
        // before reading result.Count.
        JSONNode result = www.error == null ? JSON.Parse(www.text)["Code"] : null;
        HoopsGameManager gameManager = HoopsGameManager.Instance;

        if (www.error == null && result.Count > 0) {
            if (isAR) {
                _currentARCode = code;
                gameManager.IsUDTRecognized = true;
            }
            else {
                _currentQRCode = code;
            }
            // The multiplier is kept as a SafeFloat and read by other code through
            // ScoreMultiplier.
            _scoreMultiplier = new SafeFloat(result["multiplier"].AsFloat);
            gameManager.SetStartTime(result["time"].AsFloat);
            gameManager.SetThrowRate(result["throw_rate"].AsFloat);
            gameManager.DisplayGame();
            gameManager.SetStartingTotalScore(result["totalscore"].AsInt);
        }
        else {
            // The prompt shows the transport error when there is one, and the server's text
            // otherwise. Closing it hides all prompts and resets whichever scanner was used.
            PromptManager.Instance.DisplayResponseMessage("INVALID CODE.\n" + (www.error ?? www.text), 0.25f, () => {
                PromptManager.Instance.HideAll();
                if (isAR) {
                    gameManager.ResetARScanning();
                }
                else {
                    gameManager.ResetQRDecoding();
                }
            });
        }
    }
}
