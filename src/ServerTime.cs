/*
 * Fetches text from the configured address in a coroutine and keeps it as the ranking URL, but
 * only when the request reports no error; a failed request leaves the previous value.
 */
using System.Collections;
using UnityEngine;

public class ServerTime : MonoBehaviour {
    private static ServerTime _instance;

    [SerializeField] private string _url;

    private string _rankingURL;

    public static ServerTime Instance {
        get { return _instance; }
    }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    public void GetRankingURL() {
        StartCoroutine(_GetRankingURL());
    }

    IEnumerator _GetRankingURL() {
        WWW www = new WWW(_url);
        yield return www;

        if (www.error == null && www.isDone) {
            _rankingURL = www.text;
        }
    }
}
