// The host program's part of Unity: starts the server stand-in, loads the scene, runs frames, and turns
// typed commands into a player's touches and presses (README lists them). The tests drive it the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DeadMosquito.AndroidGoodies;
using Facebook.Unity;
using Firebase.DynamicLinks;
using GameServer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UTNotifications;
using Vuforia;
using ZXing;
using ZXing.QrCode;

/// <summary>
/// Owns a running HoopsServer and drives the scene through it. The private constructor means a Host
/// comes only from Start, and Run turns each typed line into one action on the scene.
/// </summary>
public class Host {
    public HoopsServer Server { get; }

    Host(HoopsServer server) { Server = server; }

    public static Host Start(bool checkVersion = false, HoopsServer server = null) {
        server ??= HoopsServer.Start();
        string here = "127.0.0.1:" + server.Port;
        Environment.SetEnvironmentVariable("HOOPS_HOSTS", "checkip.dyndns.com=" + here + ";dashboard.hoops-league.example=" + here);
        Engine.Reset();
        Scene.Build(server.Url, checkVersion);
        Engine.Load();
        Wait(0.1f);
        return new Host(server);
    }

    public void Run(string line) {
        // Splits the line into at most two parts, the command word and everything after it, so an
        // argument keeps its inner spaces: "type Login._name Ann Lee" gives "type" and
        // "Login._name Ann Lee".
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0]) {
            case "press": Press(arg); break;
            // Only an InputField or a Text can take typed text; any other field value is just
            // reported.
            case "type": Fill(arg, (o, text) => { if (o is InputField f) f.text = text; else if (o is Text t) t.text = text; else Console.WriteLine("not a text field: " + arg); }); break;
            // The option must parse as an int; it becomes the dropdown's value as given, without
            // any range check here.
            case "pick": Fill(arg, (o, n) => { if (o is Dropdown d && int.TryParse(n, out int v)) d.value = v; else Console.WriteLine("not a dropdown and an option number: " + arg); }); break;
            // A bare "swipe" uses dx 0, a straight swipe up from the ball.
            case "swipe": if (Number(arg.Length > 0 ? arg : "0", out float dx)) Swipe(dx); break;
            case "hit": Hit(arg); break;
            // A mistyped number is reported by Number and no frames run.
            case "wait": if (Number(arg, out float seconds)) Wait(seconds); break;
            case "qr": ShowQR(arg); break;
            case "target": if (!CloudRecoBehaviour.ShowTarget(arg)) Console.WriteLine("the AR camera is not scanning"); break;
            case "fb":
                // Completes a login dialog that is already open, with a fixed profile whose
                // picture URL points at this server's /img/ path.
                if (!FB.SignIn(new FBProfile { Id = "10001", FirstName = "Fiona", LastName = "Banks", Email = "fiona@example.com", PictureUrl = Server.Url + "/img/fb_10001.png" }))
                    Console.WriteLine("no Facebook login dialog is open");
                break;
            case "notify": Notify(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
            // The code is URL-escaped into the code query parameter, so spaces or '&' in it stay a
            // single value.
            case "link": DynamicLinks.Open(new Uri("https://hoops-league.example/link?code=" + Uri.EscapeDataString(arg))); break;
            case "deny": AGPermissions.DenyRequests = true; break;
            case "show": Show(); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    // a typed number; a mistyped one is reported
    static bool Number(string text, out float value) {
        // Invariant culture makes "0.5" parse the same on every machine locale, while "0,5" fails
        // and is reported.
        bool ok = float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        if (!ok) Console.WriteLine("not a number: " + text);
        return ok;
    }

    public static void Wait(float seconds) {
        // The frame count is Math.Round(seconds / FrameTime). With a frame time of 0.02 s, "wait
        // 0.1" runs 5 steps, and a negative or tiny value runs none. The loop also stops early
        // once the application is quitting.
        for (int i = 0; i < Math.Round(seconds / Engine.FrameTime) && !Application.isQuitting; i++) Engine.Step();
    }

    static IEnumerable<Component> Components() => Engine.SceneObjects().SelectMany(g => g.GetComponents<Component>());
    /// <summary>
    /// Matches the simple type name without a namespace and takes the first match in scene order.
    /// </summary>
    static Component Find(string typeName) => Components().FirstOrDefault(c => c.GetType().Name == typeName);

    /// <summary>
    /// Listeners wired by the scene as persistent calls are labelled by their target method, and
    /// any other listener by its delegate's own method. Either way the label is "Type.Method" for
    /// Press to compare.
    /// </summary>
    static string Label(UnityAction call) => call.Target is Scene.PersistentCall p
        ? p.Method.DeclaringType.Name + "." + p.Method.Name : call.Method.DeclaringType?.Name + "." + call.Method.Name;

    // press Type.Method [arg] | press Type#n[.Method]
    static void Press(string what) {
        string[] parts = what.Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1] : null;
        IEnumerable<Button> buttons;
        string method = parts[0];
        // Handles the "Type#n" form, which picks the n-th (1-based) spawned object that carries a
        // component of that type. For "press TeamItem#2.Select", n is ["TeamItem","2","Select"],
        // one object is skipped, and the method becomes "TeamItem.Select". A non-numeric n skips
        // every object. Without ".Method", the method is null, so any visible button on that
        // object counts.
        if (parts[0].Contains('#')) {
            string[] n = parts[0].Split('#', '.');
            buttons = Engine.Spawned.Where(g => g != null && g.GetComponents<Component>().Any(c => c.GetType().Name == n[0]))
                .Skip(int.TryParse(n[1], out int i) ? i - 1 : int.MaxValue).Take(1).SelectMany(g => g.GetComponents<Button>());
            method = n.Length > 2 ? n[0] + "." + n[2] : null;
        }
        else buttons = Components().OfType<Button>();
        // Takes the first visible candidate that has a listener with a matching label. When an
        // argument is typed, it also needs a persistent-call argument equal to it, ignoring case.
        // Invoking onClick then runs all of that button's listeners, not only the matched one.
        Button button = buttons.FirstOrDefault(b => Visible(b) && (method == null || b.onClick.Listeners.Any(c =>
            Label(c) == method && (arg == null || string.Equals((c.Target as Scene.PersistentCall)?.Arg?.ToString(), arg, StringComparison.OrdinalIgnoreCase)))));
        if (button == null) Console.WriteLine("no button for " + what);
        else button.onClick.Invoke();
    }

    // type Type._field text | pick Type._dropdown N
    static void Fill(string what, Action<object, string> set) {
        string[] parts = what.Split(' ', 2);
        string[] name = parts[0].Split('.');
        Component c = Find(name[0]);
        // The field may be public or private, but only on the first component of that type name. A
        // name without a dot, or an unknown type, leaves f null and is reported.
        FieldInfo f = name.Length < 2 ? null : c?.GetType().GetField(name[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (f == null) Console.WriteLine("no field " + parts[0]);
        else set(f.GetValue(c), parts.Length > 1 ? parts[1] : "");
    }

    static void Swipe(float dx) {
        // Only an active Ball that has not been thrown yet can be swiped.
        GameObject ball = Engine.SceneObjects().FirstOrDefault(g => g.name == "Ball" && g.activeInHierarchy && !g.GetComponent<Ball>().HasBeenThrown);
        if (ball == null) { Console.WriteLine("no ball to swipe"); return; }
        Vector2 start = Camera.main.WorldToScreenPoint(ball.transform.position);
        // Each touch phase is set for exactly one frame: Began at the ball's screen point, then
        // Moved and Ended 300 pixels higher and dx pixels sideways. For example, "swipe -50" ends
        // 50 left and 300 up.
        foreach (Touch touch in new[] {
                     new Touch { position = start, phase = TouchPhase.Began },
                     new Touch { position = start + new Vector2(dx, 300), phase = TouchPhase.Moved },
                     new Touch { position = start + new Vector2(dx, 300), phase = TouchPhase.Ended } }) {
            Input.touches = new[] { touch };
            Engine.Step();
        }
        // Clearing the touches afterwards keeps later frames from seeing a held finger.
        Input.touches = new Touch[0];
    }

    // a contact of the live thrown ball with the Counter, Ring or Ground
    static void Hit(string what) {
        // LastOrDefault takes the last thrown Ball in scene order.
        GameObject ball = Engine.SceneObjects().LastOrDefault(g => g.name == "Ball" && g.GetComponent<Ball>().HasBeenThrown);
        Component target = Find(what);
        if (ball == null || target == null) { Console.WriteLine("no thrown ball or no " + what); return; }
        // A target with a non-public OnTriggerEnter2D gets the ball's CircleCollider2D. Any other
        // target gets OnCollisionEnter2D with a Collision2D made from the ball.
        if (target.GetType().GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.NonPublic) != null)
            Engine.Call(target, "OnTriggerEnter2D", ball.GetComponent<CircleCollider2D>());
        else Engine.Call(target, "OnCollisionEnter2D", new Collision2D(ball));
    }

    static void ShowQR(string text) {
        DeviceCameraController camera = Components().OfType<DeviceCameraController>().FirstOrDefault(c => c.isActiveAndEnabled && c.isPlaying);
        if (camera == null) { Console.WriteLine("the QR camera is not open"); return; }
        // Encodes the text as a 240 by 240 QR bit matrix.
        ZXing.Common.BitMatrix code = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 240, 240);
        var pixels = new byte[code.Width * code.Height];
        // Walks the matrix row by row: index i maps to x = i % width and y = i / width. Set
        // modules become 0 (black) and the rest 255 (white). With width 240, i = 241 is (1, 1).
        for (int i = 0; i < pixels.Length; i++) pixels[i] = code[i % code.Width, i / code.Width] ? (byte)0 : (byte)255;
        camera.ShowFrame(pixels, code.Width, code.Height);
    }

    // notify [multiplier] [code] [timer]
    static void Notify(string[] a) {
        // The arguments are positional, so typing a code also requires a multiplier; any missing
        // ones default to "2", "BONUS2X" and "24".
        Manager.Instance.Click(new ReceivedNotification {
            userData = new Dictionary<string, string> {
                { "multiplier", a.Length > 0 ? a[0] : "2" }, { "code", a.Length > 1 ? a[1] : "BONUS2X" }, { "timer", a.Length > 2 ? a[2] : "24" }
            }
        });
    }

    static bool Visible(Component c) {
        if (!c.gameObject.activeInHierarchy) return false;
        // A zero x or y scale on the component or on any ancestor hides it, even while it is
        // active.
        for (Transform t = c.transform; t != null; t = t.parent)
            if (t.localScale.x == 0 || t.localScale.y == 0) return false;
        return true;
    }

    // the screen: open prompts and pages, visible texts and pictures
    static void Show() {
        // Each visible component prints under the first rule it meets: transforms whose names end
        // in Prompt, Page or Panel, then non-empty texts, then Image sprites, then SpriteRenderer
        // sprites. Texts have their <...> tags stripped lazily and newlines shown as " | ".
        foreach (Component c in Components().Where(Visible)) {
            if (c is Transform && new[] { "Prompt", "Page", "Panel" }.Any(c.name.EndsWith)) Console.WriteLine("[open] " + c.name);
            else if (c is Text t && t.text.Length > 0) Console.WriteLine(c.name + ": " + Regex.Replace(t.text, "<.*?>", "").Replace("\n", " | "));
            else if ((c as Image)?.sprite is Sprite s) Console.WriteLine("[image] " + c.name + ": " + s.name);
            else if ((c as SpriteRenderer)?.sprite is Sprite r) Console.WriteLine("[image] " + c.name + ": " + r.name);
        }
    }
}
