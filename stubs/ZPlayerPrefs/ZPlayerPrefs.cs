// Stand-in for the ZPlayerPrefs asset: ints, floats and strings kept in PlayerPrefs, encrypted with AES under a key
// made from the password and salt given to Initialize.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs {
    static byte[] _key;

    public static void Initialize(string password, string salt) {
        _key = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), 10000, HashAlgorithmName.SHA256, 32);
    }

    public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Get(key), out int v) ? v : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0f) =>
        float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
    public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
    public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
    public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;
    public static void SetString(string key, string value) => Set(key, value);
    public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(Name(key));

    static string Name(string key) => Convert.ToHexString(HMACSHA256.HashData(_key, Encoding.UTF8.GetBytes(key)));

    static void Set(string key, string value) {
        using Aes aes = Aes.Create();
        aes.Key = _key;
        byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
        PlayerPrefs.SetString(Name(key), Convert.ToBase64String(aes.IV) + ":" + Convert.ToBase64String(cipher));
    }

    static string Get(string key) {
        string[] stored = PlayerPrefs.GetString(Name(key)).Split(':');
        if (stored.Length != 2) return null;
        using Aes aes = Aes.Create();
        aes.Key = _key;
        return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(stored[1]), Convert.FromBase64String(stored[0])));
    }
}
