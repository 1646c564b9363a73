/*
 * Serializable record of a team's code, icon URL, asset bundle string and version code.
 */
using UnityEngine;

[System.Serializable]
public class TeamInfo {
    public string TeamCode { get; set; }
    public string TeamIconUrl { get; set; }
    public string TeamAssetBundle { get; set; }
    public float VersionCode { get; set; }
}
