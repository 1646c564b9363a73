using UnityEngine;
using Vuforia;

// hands the name of a target that cloud reco recognized over to the code validator
public class CloudRecoHandler : MonoBehaviour, ICloudRecoEventHandler {
    void Start() {
        GetComponent<CloudRecoBehaviour>().RegisterEventHandler(this);
    }

    public void OnNewSearchResult(TargetSearchResult targetSearchResult) {
        GetComponent<CloudRecoBehaviour>().CloudRecoEnabled = false;
        CodeValidator.Instance.ValidateARCode(targetSearchResult.TargetName);
    }
}
