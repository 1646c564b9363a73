/*
 * Keeps the signed-in account, the chosen team, the daily free-throw state and a few settings in
 * PlayerPrefs under fixed keys, with only the password kept in ZPlayerPrefs. Getters read their
 * key directly, so a key never set reads as an empty string or 0. Save methods write whole groups
 * of keys together. ResetAll removes the account group on logout and leaves the other settings in
 * place.
 */
using System;
using UnityEngine;

public static class Persistence {
    /// <summary>
    /// These keys are removed by ResetAll. Sound, language and Pressed_ keys are absent from the
    /// list, so they survive a logout.
    /// </summary>
    static readonly string[] _accountKeys = {
        "UserToken", "Username", "Password", "LoginSource", "FBProfilePicture", "TeamCode", "TeamAsset", "TeamVersion",
        "DFTLives", "DFTScore", "DFTScoreLog", "DFTHasBeenReset", "DFTResetDate"
    };

    public static string UserToken { get { return PlayerPrefs.GetString("UserToken"); } }
    public static string Username { get { return PlayerPrefs.GetString("Username"); } }
    public static string FBProfilePicture { get { return PlayerPrefs.GetString("FBProfilePicture"); } }
    /// <summary>
    /// LoginSource stays 0 until SaveAccount writes 1 or 2, so a fresh install or a reset reads as
    /// no account.
    /// </summary>
    public static bool IsThereExistingAccount { get { return PlayerPrefs.GetInt("LoginSource") != 0; } }
    public static int CurrentLives { get { return PlayerPrefs.GetInt("DFTLives"); } }
    public static int CurrentScore { get { return PlayerPrefs.GetInt("DFTScore"); } }
    public static string CurrentScoreLog { get { return PlayerPrefs.GetString("DFTScoreLog"); } }
    public static int HasBeenReset { get { return PlayerPrefs.GetInt("DFTHasBeenReset"); } }
    public static string ResetDate { get { return PlayerPrefs.GetString("DFTResetDate"); } }
    public static int IsSoundMuted { get { return PlayerPrefs.GetInt("SoundMuted"); } }
    public static int DidLanguagePromptOpen { get { return PlayerPrefs.GetInt("LanguagePromptOpened"); } }

    public static void SaveUserToken(string token) {
        PlayerPrefs.SetString("UserToken", token);
    }

    // loginSource: 1 own account, 2 Facebook
    public static void SaveAccount(string username, string password, int loginSource) {
        PlayerPrefs.SetString("Username", username);
        ZPlayerPrefs.SetString("Password", password);
        PlayerPrefs.SetInt("LoginSource", loginSource);
    }

    public static void LoginExistingAccount() {
        // A login source of 2 is passed on as the Facebook flag.
        LoginManager.Instance.LoginAccount(Username, ZPlayerPrefs.GetString("Password"), PlayerPrefs.GetInt("LoginSource") == 2);
    }

    public static void SetProfilePicture(string url) {
        PlayerPrefs.SetString("FBProfilePicture", Username + "|" + url);
    }

    /// <summary>
    /// Returns the saved asset bundle name, or an empty string when no team has been saved.
    /// </summary>
    public static string IsTherePreviouslySelectedTeam() {
        return PlayerPrefs.GetString("TeamAsset");
    }

    public static string TeamCode() {
        return PlayerPrefs.GetString("TeamCode");
    }

    public static float BundleVersion() {
        return PlayerPrefs.GetFloat("TeamVersion");
    }

    public static void SaveTeam(TeamInfo team) {
        PlayerPrefs.SetString("TeamCode", team.TeamCode);
        PlayerPrefs.SetString("TeamAsset", team.TeamAssetBundle);
        PlayerPrefs.SetFloat("TeamVersion", team.VersionCode);
    }

    public static void SaveDailyFreeThrowsInfo(int score, int lives, string log) {
        PlayerPrefs.SetInt("DFTScore", score);
        PlayerPrefs.SetInt("DFTLives", lives);
        PlayerPrefs.SetString("DFTScoreLog", log);
    }

    public static void ResetDailyFreeThrows() {
        // A daily reset gives score 0, 5 lives and an empty log. It also marks the reset and
        // stores today's date in the local culture's short date format.
        SaveDailyFreeThrowsInfo(0, 5, string.Empty);
        PlayerPrefs.SetInt("DFTHasBeenReset", 1);
        PlayerPrefs.SetString("DFTResetDate", DateTime.Now.ToShortDateString());
    }

    public static void ClearDailyFreeThrowsInfo() {
        // Clearing sets lives to 0 rather than 5 and lowers the reset flag, but leaves ResetDate
        // as it was.
        SaveDailyFreeThrowsInfo(0, 0, string.Empty);
        PlayerPrefs.SetInt("DFTHasBeenReset", 0);
    }

    public static void SetSoundState(int isMuted) {
        PlayerPrefs.SetInt("SoundMuted", isMuted);
    }

    public static void SetLanguagePromptDidOpen() {
        PlayerPrefs.SetInt("LanguagePromptOpened", 1);
    }

    public static int CheckIfHasBeenPressed(string key) {
        // A key reads 0 until SetHasBeenPressed is called for it.
        return PlayerPrefs.GetInt("Pressed_" + key);
    }

    public static void SetHasBeenPressed(string key) {
        PlayerPrefs.SetInt("Pressed_" + key, 1);
    }

    // logout: sound and language stay
    public static void ResetAll() {
        foreach (string key in _accountKeys) {
            PlayerPrefs.DeleteKey(key);
        }
        // The password lives in ZPlayerPrefs, so it is deleted there separately.
        ZPlayerPrefs.DeleteKey("Password");
    }
}
