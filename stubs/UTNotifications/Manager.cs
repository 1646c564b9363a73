// Stand-in for UTNotifications' push notifications (a messaging service, not rebuilt): the host plays
// the player tapping a notification (`notify`), which reaches the game's OnNotificationClicked handlers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications {
    public class ReceivedNotification {
        public IDictionary<string, string> userData;
    }

    public class Manager {
        public static Manager Instance { get; } = new Manager();
        public event Action<ReceivedNotification> OnNotificationClicked;

        Manager() { Engine.OnReset += () => OnNotificationClicked = null; }

        public void Click(ReceivedNotification notification) => OnNotificationClicked?.Invoke(notification);
    }
}
