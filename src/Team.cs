/*
 * UI entry for one team: setting its info downloads the icon, which on success becomes the Image
 * sprite and scales in, while asset downloads go to CustomizationManager.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Team : MonoBehaviour
{

    /// <summary>
    /// Starts as an empty instance, so DownloadTeamAsset before SetTeamInfo passes a non-null
    /// object.
    /// </summary>
    private TeamInfo _teamInfo = new TeamInfo();

    public void SetTeamInfo(TeamInfo teamInfo) {
        _teamInfo = teamInfo;
        StartCoroutine(GetTeamIcon());
    }

    IEnumerator GetTeamIcon() {
        WWW www = new WWW(_teamInfo.TeamIconUrl);
        yield return www;
        // On a failed request the sprite stays unchanged and no tween runs.
        if (string.IsNullOrEmpty(www.error) && www.isDone) {
            Sprite sprite = Sprite.Create(www.texture, new Rect(0.0f, 0.0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            GetComponent<Image>().sprite = sprite;
            transform.DOScale (new Vector2(1.0f,1.0f), 0.25f);
        }
    }

    public void DownloadTeamAsset() {
        CustomizationManager.Instance.DownloadTeamAsset(_teamInfo);
    }
}
