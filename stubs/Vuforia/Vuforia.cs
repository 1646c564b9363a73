// Stand-in for Vuforia's AR camera and cloud recognition (a device and cloud service, not rebuilt):
// while cloud reco is enabled, a target that the host shows (`target NAME`) reaches the registered handlers by name.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia {
    public class VuforiaRuntime {
        public static VuforiaRuntime Instance { get; } = new VuforiaRuntime();
        public void InitVuforia() { }
    }

    public class TargetSearchResult {
        public string TargetName;
    }

    public interface ICloudRecoEventHandler {
        void OnNewSearchResult(TargetSearchResult targetSearchResult);
    }

    public class CloudRecoBehaviour : MonoBehaviour {
        public bool CloudRecoEnabled;
        readonly List<ICloudRecoEventHandler> _handlers = new List<ICloudRecoEventHandler>();

        public void RegisterEventHandler(ICloudRecoEventHandler handler) => _handlers.Add(handler);

        // The host holds a target in front of the camera; returns whether a running cloud reco saw it.
        public static bool ShowTarget(string targetName) {
            bool seen = false;
            foreach (CloudRecoBehaviour reco in FindObjectsOfType(typeof(CloudRecoBehaviour)) as CloudRecoBehaviour[]) {
                if (!reco.CloudRecoEnabled) continue;
                seen = true;
                foreach (ICloudRecoEventHandler handler in reco._handlers.ToArray()) handler.OnNewSearchResult(new TargetSearchResult { TargetName = targetName });
            }
            return seen;
        }
    }
}
