// Stand-in for Firebase Dynamic Links (Firebase.DynamicLinks), a messaging service, not rebuilt:
// the host opens a link (`link CODE`), which reaches the game's DynamicLinkReceived handlers.
using System;
using UnityEngine;

namespace Firebase.DynamicLinks {
    public class ReceivedDynamicLink {
        public Uri Url;
    }

    public class ReceivedDynamicLinkEventArgs : EventArgs {
        public ReceivedDynamicLink ReceivedDynamicLink;
    }

    public static class DynamicLinks {
        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived;

        static DynamicLinks() { Engine.OnReset += () => DynamicLinkReceived = null; }

        public static void Open(Uri url) =>
            DynamicLinkReceived?.Invoke(null, new ReceivedDynamicLinkEventArgs { ReceivedDynamicLink = new ReceivedDynamicLink { Url = url } });
    }
}
