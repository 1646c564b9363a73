// Stand-in for Android Goodies (DeadMosquito.AndroidGoodies), a device API, not rebuilt: runtime permissions
// start ungranted and a request grants them, unless the host was told to deny (`deny`); toasts are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DeadMosquito.AndroidGoodies {
    public static class AGPermissions {
        public enum PermissionStatus { Granted, Denied }

        public class PermissionRequestResult {
            public string Permission { get; set; }
            public PermissionStatus Status { get; set; }
            public bool ShouldShowRequestPermissionRationale { get; set; }
        }

        static readonly HashSet<string> Granted = new HashSet<string>();
        public static bool DenyRequests { get; set; }

        static AGPermissions() { Engine.OnReset += () => { Granted.Clear(); DenyRequests = false; }; }

        public static bool IsPermissionGranted(string permission) => Granted.Contains(permission);

        public static void RequestPermissions(string[] permissions, Action<PermissionRequestResult[]> onRequestPermissionsResults) {
            // Grants at once with no dialog here, whereas the library asks the user through
            // Android's permission dialog.
            if (!DenyRequests) Granted.UnionWith(permissions);
            onRequestPermissionsResults(permissions.Select(p => new PermissionRequestResult {
                Permission = p,
                Status = DenyRequests ? PermissionStatus.Denied : PermissionStatus.Granted,
                ShouldShowRequestPermissionRationale = DenyRequests
            }).ToArray());
        }
    }

    public static class AGUIMisc {
        /// <summary>
        /// Prints to the console, whereas Android Goodies shows a toast on the device.
        /// </summary>
        public static void ShowToast(string text) => Console.WriteLine("[toast] " + text);
    }
}
