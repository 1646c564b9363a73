// Stand-in for Unity's device and web services (UnityEngine): time, touch input, camera, screen, application,
// PlayerPrefs (a file in the folder named by HOOPS_PREFS_DIR), WWW (real HTTP), textures, sprites, audio and animator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine {
    public static class Time {
        public static float deltaTime => Engine.FrameTime;
        public static float time => (float)Engine.Time;
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input {
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5f;
        /// <summary>
        /// Returns the first camera found with no tag check, whereas Unity's Camera.main is the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => (Object.FindObjectsOfType(typeof(Camera)) as Camera[]).FirstOrDefault();
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel + transform.position.x, (p.y - Screen.height / 2f) * UnitsPerPixel + transform.position.y, p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) =>
            new Vector3((p.x - transform.position.x) / UnitsPerPixel + Screen.width / 2f, (p.y - transform.position.y) / UnitsPerPixel + Screen.height / 2f, p.z);
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
    }

    public static class Screen {
        /// <summary>
        /// These sizes are fixed here, whereas Unity reports the real screen resolution.
        /// </summary>
        public static int width = 1080, height = 1920, sleepTimeout;
    }

    public static class Application {
        public static string version { get; set; } = "1.0.0";
        public static bool isQuitting { get; private set; }
        public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);
        /// <summary>
        /// Only sets a flag here, whereas Unity's Application.Quit shuts the player down.
        /// </summary>
        public static void Quit() => isQuitting = true;
        static Application() { Engine.OnReset += () => isQuitting = false; }
    }

    public static class SystemInfo {
        public static string deviceUniqueIdentifier => Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    public struct NetworkPlayer {
        public string ipAddress => NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .Select(a => a.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))?.ToString() ?? "127.0.0.1";
    }

    public static class Network {
        public static NetworkPlayer player => new NetworkPlayer();
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine("[log] " + message);
    }

    public static class PlayerPrefs {
        static string _folder;
        static Dictionary<string, string> _data;

        // The setting: the folder that holds the saved prefs (HOOPS_PREFS_DIR, else ~/.hoops).
        public static string Folder {
            get => _folder ??= Environment.GetEnvironmentVariable("HOOPS_PREFS_DIR") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".hoops");
            set { _folder = value; _data = null; }
        }

        static string FilePath => Path.Combine(Folder, "playerprefs.json");
        static Dictionary<string, string> Data => _data ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out string v) ? v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(GetString(key), out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            float.TryParse(GetString(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static void SetFloat(string key, float value) => SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        /// <summary>
        /// Every set writes the whole JSON file at once, whereas Unity keeps changes in memory
        /// until Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static void DeleteKey(string key) { Data.Remove(key); Save(); }

        public static void Save() {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
        }
    }

    public class WWWForm {
        internal readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
    }

    // Real HTTP, finished before the constructor returns. HOOPS_HOSTS ("host=127.0.0.1:port;...") is the setting
    // that points the game's hard-coded hosts at this machine.
    public class WWW {
        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false });
        readonly byte[] _bytes = new byte[0];
        readonly string _url;
        public string error { get; }
        public bool isDone { get; }

        public WWW(string url, WWWForm form = null) {
            _url = url;
            var uri = new UriBuilder(url);
            foreach (string[] pair in (Environment.GetEnvironmentVariable("HOOPS_HOSTS") ?? "").Split(';').Select(p => p.Split('=')).Where(p => p.Length == 2 && p[0] == uri.Host)) {
                uri.Host = pair[1].Split(':')[0];
                uri.Port = int.Parse(pair[1].Split(':')[1]);
            }
            try {
                HttpResponseMessage response = form == null ? Client.GetAsync(uri.Uri).Result : Client.PostAsync(uri.Uri, new FormUrlEncodedContent(form._fields)).Result;
                _bytes = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) {
                error = e.InnerException?.Message ?? e.Message;
            }
            isDone = true;
        }

        public string text => Encoding.UTF8.GetString(_bytes);
        public Texture2D texture => new Texture2D(_bytes, Path.GetFileName(new Uri(_url).AbsolutePath));
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
    }

    public class Texture2D : Object {
        public int width, height;

        // Width and height come from the PNG header.
        public Texture2D(byte[] png, string name) {
            this.name = name;
            if (png.Length >= 24 && png[1] == 'P' && png[2] == 'N' && png[3] == 'G') {
                width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
                height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            }
        }
    }

    public class Sprite : Object {
        /// <summary>
        /// Only the texture's name is kept; the rect and pivot are ignored, unlike Unity's
        /// Sprite.Create.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour {
        public bool mute;
        /// <summary>
        /// Plays nothing here, whereas Unity plays the clip once on this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animator : Behaviour {
        /// <summary>
        /// Does nothing here, whereas Unity's Animator sets the trigger parameter for its state
        /// machine.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
        public int sortingOrder;
        public bool flipX;
    }
}
