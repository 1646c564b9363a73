/*
 * Shows the team list and applies a chosen team's look to the ball. DisplayTeams opens the page,
 * removes the old entries and fetches the list from _url. It then builds one Team prefab copy per
 * entry and hands each its TeamInfo. DownloadTeamAsset closes the page before downloading; the
 * previously-selected variant builds a TeamInfo from saved values and skips the page. A successful
 * download becomes the ball sprite and is saved through Persistence, and ResetGameUI puts the
 * default sprite back. Instance is claimed by the first Awake only.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UTNotifications;

public class CustomizationManager : MonoBehaviour {
    private static CustomizationManager _instance;

    [SerializeField] private string _url;
    [SerializeField] private Transform _teamsPage;
    [SerializeField] private Transform _teamsParent;
    [SerializeField] private GameObject _teamPrefab;

    [Header("GAME LOOK")]
    [SerializeField] private SpriteRenderer _ballPrefab;
    [SerializeField] private Sprite _defaultBallSprite;

    public static CustomizationManager Instance {
        get { return _instance; }
    }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    public void DisplayTeams() {
        Persistence.SetHasBeenPressed("customization");
        _teamsPage.DOScale(1f, .25f);
        // Destroy takes effect at the end of the frame, so childCount stays the same during this
        // loop and every old entry is removed. The coroutine yields before adding new entries, so
        // they are never caught here.
        for (int i = 0; i < _teamsParent.childCount; i++) {
            Destroy(_teamsParent.GetChild(i).gameObject);
        }
        StartCoroutine(_GetTeams());
    }

    IEnumerator _GetTeams() {
        WWW www = new WWW(_url);
        yield return www;

        // On a network error nothing is built and the opened page stays empty.
        if (www.error == null && www.isDone) {
            JSONNode teams = JSON.Parse(www.text)["Teams"];
            for (int i = 0; i < teams.Count; i++) {
                TeamInfo teamInfo = new TeamInfo();
                teamInfo.TeamCode = (string)teams[i]["code"];
                teamInfo.TeamIconUrl = (string)teams[i]["icon"];
                teamInfo.TeamAssetBundle = (string)teams[i]["asset"];
                teamInfo.VersionCode = teams[i]["version"].AsFloat;

                GameObject team = Instantiate(_teamPrefab);
                team.transform.SetParent(_teamsParent);
                team.GetComponent<Team>().SetTeamInfo(teamInfo);
            }
        }
    }

    public void DownloadTeamAsset(TeamInfo teamInfo) {
        _teamsPage.DOScale(0f, .25f);
        StartCoroutine(_DownloadTeamAsset(teamInfo));
    }

    public void DownloadTeamAssetByPreviouslySelectedTeam(string teamCode, string assetUrl, float version) {
        TeamInfo teamInfo = new TeamInfo();
        teamInfo.TeamCode = teamCode;
        teamInfo.TeamAssetBundle = assetUrl;
        teamInfo.VersionCode = version;
        StartCoroutine(_DownloadTeamAsset(teamInfo));
    }

    /// <summary>
    /// The asset URL is read as an image: the returned texture becomes the sprite. On error, the
    /// ball keeps its sprite and nothing is saved.
    /// </summary>
    IEnumerator _DownloadTeamAsset(TeamInfo teamInfo) {
        WWW www = new WWW(teamInfo.TeamAssetBundle);
        yield return www;

        if (www.error == null && www.isDone) {
            // The sprite covers the whole texture with its pivot at the centre, for example the
            // full 256×256 rect of a 256×256 image.
            SetBallSprite(Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f)));
            Persistence.SaveTeam(teamInfo);
        }
    }

    public void ResetGameUI() {
        SetBallSprite(_defaultBallSprite);
    }

    /// <summary>
    /// Changing the prefab's renderer covers balls spawned later. The loop covers every Ball
    /// already in the scene.
    /// </summary>
    void SetBallSprite(Sprite sprite) {
        _ballPrefab.sprite = sprite;
        foreach (Ball ball in FindObjectsOfType(typeof(Ball)) as Ball[]) {
            ball.GetComponent<SpriteRenderer>().sprite = sprite;
        }
    }
}
