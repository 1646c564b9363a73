// Stand-in for the Facebook SDK's sign-in (Facebook.Unity), a sign-in service, not rebuilt: LogIn opens the
// login dialog, and the host plays the user who signs in there (`fb`).
using System;
using UnityEngine;

namespace Facebook.Unity {
    public class FBProfile {
        public string Id, FirstName, LastName, Email, PictureUrl;
    }

    public static class FB {
        static Action<FBProfile> _onLogin;

        static FB() { Engine.OnReset += () => _onLogin = null; }

        public static void LogIn(Action<FBProfile> onLogin) {
            _onLogin = onLogin;
            Console.WriteLine("[facebook] login dialog open");
        }

        // The user signs in at the open dialog; false when no dialog is open.
        public static bool SignIn(FBProfile user) {
            Action<FBProfile> onLogin = _onLogin;
            _onLogin = null;
            onLogin?.Invoke(user);
            return onLogin != null;
        }
    }
}
