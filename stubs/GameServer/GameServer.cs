// Stand-in for the game's web server (HttpListener on 127.0.0.1): every scene URL points at it, and the
// setting HOOPS_HOSTS points dashboard.hoops-league.example and checkip.dyndns.com at it too.
// State is in memory, seeded from seed.json; under the typed start it is kept in a file (statePath) across starts.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer {
    public class HoopsServer : IDisposable {
        static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        class Account {
            public string Username, Password, Email, Firstname, Lastname, Mobile, Address, City, Country, Image, Expiration = null;
            public int Gender, Age, Total;
            public JArray Months = new JArray();
            [JsonIgnore] public string Token;
            [JsonIgnore] public bool Subscribed;
            public DateTime? FreethrowDate;
            public HashSet<string> UsedLinks = new HashSet<string>();
        }

        public readonly List<string> Received = new List<string>();
        public string Url { get; private set; }
        public int Port { get; private set; }

        readonly object _gate = new object();
        HttpListener _listener;
        JObject _seed;
        List<Account> _accounts;
        string _statePath;

        // port: the one to take when it is free (0: any free port); statePath: the kept state (null: in memory)
        public static HoopsServer Start(string seedPath = null, int port = 0, string statePath = null) {
            var server = new HoopsServer { _statePath = statePath };
            server._seed = JObject.Parse(File.ReadAllText(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json")));
            server._accounts = statePath != null && File.Exists(statePath)
                ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(statePath))
                : server._seed["accounts"].Select(Seeded).ToList();
            var probe = new TcpListener(IPAddress.Loopback, port);
            try {
                probe.Start();
            } catch (SocketException) {
                probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
            }
            server.Port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            server.Url = "http://127.0.0.1:" + server.Port;
            server._listener = new HttpListener();
            server._listener.Prefixes.Add(server.Url + "/");
            server._listener.Start();
            new Thread(server.Loop) { IsBackground = true, Name = "HoopsServer" }.Start();
            return server;
        }

        // a seed sets only the account's own data
        static Account Seeded(JToken entry) {
            var account = entry.ToObject<Account>();
            account.FreethrowDate = null;
            account.UsedLinks.Clear();
            return account;
        }

        public void SetSubscribed(string username, bool subscribed) {
            lock (_gate) {
                _accounts.First(a => a.Username == username).Subscribed = subscribed;
            }
        }

        public void SetAppVersion(string version, string message) {
            lock (_gate) {
                _seed["appVersion"] = new JObject { ["version"] = version, ["message"] = message };
            }
        }

        public void Dispose() {
            _listener.Close();
        }

        void Loop() {
            while (true) {
                HttpListenerContext context;
                try {
                    context = _listener.GetContext();
                } catch (Exception) {
                    return;
                }
                try {
                    lock (_gate) {
                        Handle(context);
                        if (_statePath != null) {
                            Directory.CreateDirectory(Path.GetDirectoryName(_statePath));
                            File.WriteAllText(_statePath, JsonConvert.SerializeObject(_accounts));
                        }
                    }
                } catch (Exception e) {
                    Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        void Handle(HttpListenerContext context) {
            var request = context.Request;
            string body = null;
            if (request.HasEntityBody) {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) {
                    body = reader.ReadToEnd();
                }
            }
            string line = request.HttpMethod + " " + WebUtility.UrlDecode(request.Url.PathAndQuery);
            if (request.HttpMethod == "POST" && !string.IsNullOrEmpty(body)) {
                line += " form: " + WebUtility.UrlDecode(body);
            }
            lock (Received) {
                Received.Add(line);
            }
            string path = request.Url.AbsolutePath;
            if (path.StartsWith("/img/") && path.EndsWith(".png")) {
                Reply(context, 200, "image/png", Png);
                return;
            }
            object answer = Answer(path, request, request.QueryString, HttpUtility.ParseQueryString(body ?? ""));
            if (answer == null) {
                Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
                return;
            }
            bool json = answer is JToken;
            string text = json ? ((JToken) answer).ToString(Formatting.None) : (string) answer;
            Reply(context, 200, json ? "application/json; charset=utf-8" : "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        static void Reply(HttpListenerContext context, int status, string type, byte[] bytes) {
            try {
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            } catch (Exception) {
            }
        }

        object Answer(string path, HttpListenerRequest request, NameValueCollection q, NameValueCollection form) {
            switch (path) {
                case "/":
                    return "<html><head><title>Current IP Check</title></head><body>Current IP Address: " +
                           request.RemoteEndPoint.Address + "</body></html>";
                case "/scripts/hoop_dreams/post_swish_app_version.php":
                    return new JObject { ["App Version"] = new JArray(_seed["appVersion"].DeepClone()) };
                case "/login.php": {
                    var match = _accounts.FirstOrDefault(a => a.Username == q["uname"] && a.Password == form["password"]);
                    if (match == null) {
                        return "0";
                    }
                    match.Token = Guid.NewGuid().ToString("N");
                    return match.Token;
                }
                case "/check_token.php":
                    return ByToken(q) == null ? "Invalid" : "Valid";
                case "/forgot_password.php":
                    return _accounts.Any(a => !string.IsNullOrEmpty(a.Email) && a.Email == q["email"]) ? "Success" : "Failed";
                case "/leaderboard.php":
                    return new JObject { ["Leaderboard"] = new JArray(Ranked().Select((a, i) => new JObject {
                        ["firstname"] = a.Firstname, ["lastname"] = a.Lastname, ["totalscore"] = a.Total,
                        ["prize"] = i < _seed["prizes"].Count() ? (string) _seed["prizes"][i] : ""
                    })) };
                case "/banners.php":
                    return new JObject { ["Swish Ads"] = Absolute(_seed["banners"], "image"), ["timeout"] = _seed["timeout"] };
                case "/promotions.php":
                    return new JObject { ["Promotions"] = Absolute(_seed["promotions"], "image") };
                case "/teams.php":
                    return new JObject { ["Teams"] = Absolute(_seed["teams"], "icon", "asset") };
                case "/ranking_url.php":
                    return Absolute((string) _seed["rankingUrl"]);
                case "/signup.php":
                    if (_accounts.Any(a => a.Username == q["uname"])) {
                        return "Failed: username already taken";
                    }
                    _accounts.Add(new Account {
                        Username = q["uname"], Password = form["password"], Email = q["email"], Firstname = q["fname"],
                        Lastname = q["lname"], Image = string.IsNullOrEmpty(q["image"]) ? null : q["image"]
                    });
                    return "Success";
            }
            string[] withToken = {
                "/user_profile.php", "/update_profile.php", "/qrar_score.php", "/submit_score.php",
                "/submit_qr_score.php", "/submit_ar_score.php", "/user_rank.php",
                "/subscription.php", "/validate_qr.php", "/validate_ar.php", "/validate_link.php"
            };
            if (!withToken.Contains(path)) {
                return null;
            }
            var account = ByToken(q);
            if (account == null) {
                return "Invalid";
            }
            switch (path) {
                case "/user_profile.php":
                    return new JObject { ["User Profile"] = new JArray(new JObject {
                        ["firstname"] = account.Firstname, ["lastname"] = account.Lastname, ["email"] = account.Email,
                        ["gender"] = account.Gender, ["age"] = account.Age, ["mobile"] = account.Mobile,
                        ["address"] = account.Address, ["city"] = account.City, ["country"] = account.Country,
                        ["expiration"] = account.Expiration, ["freethrow"] = account.FreethrowDate == DateTime.Today ? 1 : 0,
                        ["image"] = Absolute(account.Image)
                    }) };
                case "/update_profile.php":
                    account.Firstname = q["fname"];
                    account.Lastname = q["lname"];
                    account.Email = q["email"];
                    account.Mobile = q["mobile"];
                    account.Age = Int(q["age"]);
                    account.Gender = Int(q["gender"]);
                    account.City = q["city"];
                    account.Country = q["country"];
                    account.Address = form["address"];
                    return "Success";
                case "/qrar_score.php": {
                    var months = new JArray(new JObject {
                        ["monthName"] = DateTime.Now.ToString("MMMM", CultureInfo.InvariantCulture), ["totalscore"] = account.Total
                    });
                    foreach (var month in account.Months.Take(2)) {
                        months.Add(month.DeepClone());
                    }
                    return new JObject { ["AR Score"] = months };
                }
                case "/submit_score.php":
                    account.Total += Int(q["score"]);
                    return "Success";
                case "/submit_qr_score.php":
                    if (_seed["qrCodes"][q["qr_code"] ?? ""] == null) {
                        return "Failed: invalid QR code";
                    }
                    account.Total += Int(q["score"]);
                    return new JObject { ["QR Score"] = new JObject { ["totalscore"] = account.Total } };
                case "/submit_ar_score.php":
                    account.Total += Int(q["score"]);
                    if (q["image_name"] == "FREETHROW") {
                        account.FreethrowDate = DateTime.Today;
                    }
                    return new JObject { ["AR Score"] = new JObject { ["totalscore"] = account.Total } };
                case "/user_rank.php": {
                    var rows = new JArray();
                    int rank = Ranked().IndexOf(account) + 1;
                    if (rank > 0) {
                        rows.Add(new JObject {
                            ["rank"] = rank, ["firstname"] = account.Firstname, ["lastname"] = account.Lastname,
                            ["totalscore"] = account.Total
                        });
                    }
                    return new JObject { ["Leaderboard"] = rows };
                }
                case "/subscription.php":
                    return account.Subscribed ? "1" : "0";
                case "/validate_qr.php":
                case "/validate_ar.php": {
                    var code = _seed[path == "/validate_qr.php" ? "qrCodes" : "arTargets"][(path == "/validate_qr.php" ? q["qr_code"] : q["image_name"]) ?? ""];
                    if (code == null) {
                        return "Failed: this code is not valid.";
                    }
                    var answer = (JObject) code.DeepClone();
                    answer["totalscore"] = account.Total;
                    return new JObject { ["Code"] = answer };
                }
                default: {
                    string key = q["code"] ?? "";
                    var link = _seed["links"][key];
                    if (link == null || account.UsedLinks.Contains(key)) {
                        return "Invalid Link!!";
                    }
                    account.UsedLinks.Add(key);
                    account.Total += (int) link["points"];
                    return (string) link["message"];
                }
            }
        }

        Account ByToken(NameValueCollection q) {
            string token = q["token"];
            return string.IsNullOrEmpty(token) ? null : _accounts.FirstOrDefault(a => a.Token == token);
        }

        List<Account> Ranked() {
            return _accounts.Where(a => a.Total > 0).OrderByDescending(a => a.Total).ToList();
        }

        string Absolute(string path) {
            return path != null && path.StartsWith("/") ? Url + path : path;
        }

        JArray Absolute(JToken list, params string[] keys) {
            var copy = (JArray) list.DeepClone();
            foreach (JObject item in copy) {
                foreach (string key in keys) {
                    item[key] = Absolute((string) item[key]);
                }
            }
            return copy;
        }

        static int Int(string text) {
            int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
            return value;
        }
    }
}
