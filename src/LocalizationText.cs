/*
 * Maps text keys to fixed English strings. GetText returns the string for a known key and the key
 * itself for an unknown one.
 */
using System.Collections.Generic;

public static class LocalizationText {
    /// <summary>
    /// Several values start or end with a space, such as "You have " and " Daily Free Throw ". Text
    /// joined to them therefore needs no space of its own. Keys use the dictionary's default
    /// comparer, so "Score" and "score" are different keys.
    /// </summary>
    static readonly Dictionary<string, string> _english = new Dictionary<string, string> {
        { "AccountSubscriptionSubscribed1", "Your account is subscribed to the QR and AR bonus games." },
        { "AccountSubscriptionSubscribed2", "Subscription valid until " },
        { "AccountSubscriptionUnSubscribed1", "Your account is not subscribed." },
        { "AccountSubscriptionUnSubscribed2", "Subscribe to play the QR and AR bonus games." },
        { "AccountSubscriptionUnSubscribed3", "Only subscribers' scores count for the monthly prizes." },
        { "CloseButton", "CLOSE" },
        { "DFTRemainingPrompt", "Each set lasts 24 seconds. Make every shot count!" },
        { "DFTReturnPrompt", "That's all your Daily Free Throws for today. Come back tomorrow, or subscribe to play the QR and AR bonus games!" },
        { "DFTShootBall", "Shoot the ball to start your 5 Daily Free Throw sets!" },
        { "DFTShootBallText1", "You have " },
        { "DFTShootBallText2", "Shoot the ball to start!" },
        { "DFTText1", "You have " },
        { "DFTText3", " Daily Free Throw " },
        { "DFTUsedPrompt", "You have used your Daily Free Throws for today. Come back tomorrow!" },
        { "ForgotPasswordFailed", "We could not find an account with that e-mail." },
        { "ForgotPasswordSuccessful", "We have sent a password reset link to your e-mail." },
        { "GameStart", "Shoot the ball to start!" },
        { "GameStartWarmup", "Warm up! Shoot the ball to start." },
        { "LoginFailed", "Login failed. Wrong username or password." },
        { "LoginInvalid", "Please enter your username and password." },
        { "LoginSuccessful", "Login successful!" },
        { "PromptAccountLogout", "Are you sure you want to log out?" },
        { "PromptAccountLogoutButton", "LOG OUT" },
        { "PromptForceLogout", "Your account was logged in on another device. Please log in again." },
        { "PromptPlayAgainButton", "PLAY AGAIN" },
        { "PromptSubscribeNowButton", "SUBSCRIBE NOW" },
        { "Score", "Score: " },
        { "TotalScore", "Total Score: " }
    };

    /// <summary>
    /// Returns the key unchanged when it is missing, so "Unknown" comes back as "Unknown" and shows
    /// on screen as is. A null key makes TryGetValue throw ArgumentNullException.
    /// </summary>
    public static string GetText(string key) {
        string text;
        return _english.TryGetValue(key, out text) ? text : key;
    }
}
