/*
 * Registers with the CloudRecoBehaviour on the same object when it starts. On each search result,
 * it turns cloud recognition off and passes the target's name to
 * CodeValidator.Instance.ValidateARCode.
 */
using UnityEngine;
using Vuforia;

public class CloudRecoHandler : MonoBehaviour, ICloudRecoEventHandler {
    void Start() {
        GetComponent<CloudRecoBehaviour>().RegisterEventHandler(this);
    }

    public void OnNewSearchResult(TargetSearchResult targetSearchResult) {
        GetComponent<CloudRecoBehaviour>().CloudRecoEnabled = false;
        CodeValidator.Instance.ValidateARCode(targetSearchResult.TargetName);
    }
}
