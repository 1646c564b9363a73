/*
 * Serializable asset that holds a country list, where each entry is a two-letter ISO code and a
 * name.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "ScriptableObject/Countries")]
public class CountryScriptableObject : ScriptableObject {
    public Country[] _countries;
}

[System.Serializable]
public class Country {
    public string _iso2Code;
    public string _name;
}
