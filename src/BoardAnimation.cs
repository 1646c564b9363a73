/*
 * Serializable asset data pairing animation names with score values or times, plus a flag, created
 * from the editor's ScriptableObject/BoardAnimation menu.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "ScriptableObject/BoardAnimation")]
public class BoardAnimation : ScriptableObject {
    public bool _isByTime;
    public AnimationByScore[] _animationsByScore;
    public AnimationByTime[] _animationsByTime;
}

[System.Serializable]
public class AnimationByScore {
    public string _animationName;
    public int _score;
}

[System.Serializable]
public class AnimationByTime {
    public string _animationName;
    public float _time;   
}
