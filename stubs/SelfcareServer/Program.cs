// Stands in for the operator's self-care REST server and its Keycloak sign-in server (realm CERPROD_SELF),
// neither of which can be had here. One ASP.NET Core process on 127.0.0.1 serves both: the REST API the app's
// RestService calls (Api.cs) and a plain OpenID Connect sign-in service under
// /auth/realms/CERPROD_SELF/protocol/openid-connect (auth, token, userinfo, logout). Data comes from seed.json
// (embedded; --seed FILE overrides it). With --state FILE the accounts, sign-in sessions and tokens are written
// to that file after every request and read from it at the next start (the seed only when there is no such
// file yet, or when --seed is given); without it they are kept in memory only.
//
// Command line: [PORT | --urls http://127.0.0.1:PORT] [--token-lifetime SECONDS] [--seed FILE] [--state FILE]
// In-process: SelfcareServer.Start(port, args) returns the started WebApplication (dispose it to stop).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Selfcare
{
    public static partial class SelfcareServer
    {
        public const string OidcPath = "/auth/realms/{realm}/protocol/openid-connect";

        public static void Main(string[] args) => Build(args).Run();

        /// <summary>Builds and starts the server on 127.0.0.1:port; the caller disposes it.</summary>
        public static WebApplication Start(int port, params string[] args)
        {
            var app = Build(args.Concat(new[] { port.ToString() }).ToArray());
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static WebApplication Build(string[] args)
        {
            string url = "http://127.0.0.1:5080", seedFile = null, stateFile = null;
            int lifetime = 300;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i];
                else if (args[i] == "--token-lifetime" && i + 1 < args.Length) lifetime = int.Parse(args[++i]);
                else if (args[i] == "--seed" && i + 1 < args.Length) seedFile = args[++i];
                else if (args[i] == "--state" && i + 1 < args.Length) stateFile = args[++i];
                else if (int.TryParse(args[i], out int port)) url = "http://127.0.0.1:" + port;
            }
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            var saved = seedFile == null && stateFile != null && File.Exists(stateFile) ? JObject.Parse(File.ReadAllText(stateFile)) : null;
            var seed = saved != null ? null : seedFile != null ? File.ReadAllText(seedFile) : new StreamReader(typeof(SelfcareServer).Assembly.GetManifestResourceStream("seed.json")).ReadToEnd();
            var state = new State(saved != null ? (JObject)saved["data"] : JObject.Parse(seed, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore }), lifetime) { StateFile = stateFile };
            if (saved != null) state.Restore(saved);
            else Prepare(state.Data);
            MapKeycloak(app, state);
            MapApi(app, state);
            return app;
        }

        /// <summary>Everything the server keeps; handlers work under lock(state), so one request sees a consistent state.</summary>
        public class State
        {
            public readonly JObject Data;
            public readonly int TokenLifetime;
            public readonly Dictionary<string, (JObject User, DateTime Expires, string Offline)> AccessTokens = new Dictionary<string, (JObject, DateTime, string)>();
            public readonly Dictionary<string, JObject> OfflineTokens = new Dictionary<string, JObject>();
            public readonly Dictionary<string, (JObject User, string RedirectUri)> Codes = new Dictionary<string, (JObject, string)>();
            /// <summary>The REST API's sessions (/auth/login/v1) by session token.</summary>
            public readonly Dictionary<string, (JObject User, string AccessNo, DateTime Expires)> Sessions = new Dictionary<string, (JObject, string, DateTime)>();
            public long NextUid = 900000;
            /// <summary>Where Save keeps the state for the next start (--state), or null.</summary>
            public string StateFile;
            /// <summary>Card payments succeed only while a test has set this through POST /test/payments/paid.</summary>
            public bool CardPaymentsPaid;

            public State(JObject data, int tokenLifetime)
            {
                Data = data;
                TokenLifetime = tokenLifetime;
            }

            public IEnumerable<JObject> Customers => Data["customers"].Children<JObject>();

            public JObject Customer(string username) => Customers.FirstOrDefault(c => string.Equals((string)c["username"], username, StringComparison.OrdinalIgnoreCase));

            /// <summary>Writes the accounts, sessions and tokens to StateFile; gateway orders and sign-in codes are not kept.</summary>
            public void Save()
            {
                if (StateFile == null) return;
                string U(JObject user) => (string)user["username"];
                File.WriteAllText(StateFile + ".tmp", JsonConvert.SerializeObject(new
                {
                    data = Data, nextUid = NextUid,
                    sessions = Sessions.ToDictionary(p => p.Key, p => new { user = U(p.Value.User), accessNo = p.Value.AccessNo, expires = p.Value.Expires }),
                    accessTokens = AccessTokens.ToDictionary(p => p.Key, p => new { user = U(p.Value.User), expires = p.Value.Expires, offline = p.Value.Offline }),
                    offlineTokens = OfflineTokens.ToDictionary(p => p.Key, p => U(p.Value))
                }));
                File.Move(StateFile + ".tmp", StateFile, true);
            }

            public void Restore(JObject saved)
            {
                NextUid = (long)saved["nextUid"];
                foreach (var p in (JObject)saved["sessions"]) Sessions[p.Key] = (Customer((string)p.Value["user"]), (string)p.Value["accessNo"], (DateTime)p.Value["expires"]);
                foreach (var p in (JObject)saved["accessTokens"]) AccessTokens[p.Key] = (Customer((string)p.Value["user"]), (DateTime)p.Value["expires"], (string)p.Value["offline"]);
                foreach (var p in (JObject)saved["offlineTokens"]) OfflineTokens[p.Key] = Customer((string)p.Value);
            }

            public string IssueAccessToken(JObject user, string offline)
            {
                var token = NewId();
                AccessTokens[token] = (user, DateTime.UtcNow.AddSeconds(TokenLifetime), offline);
                return token;
            }
        }

        public static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        public static IResult Json(JToken token, int status = 200) => Results.Content(token.ToString(Formatting.None), "application/json", Encoding.UTF8, status);

        /// <summary>An error answer whose body is the bare integer code the app parses (e.g. 401 with 477).</summary>
        public static IResult Code(int status, int code) => Results.Text(code.ToString(), "text/plain", Encoding.UTF8, status);

        public static async Task<JToken> Body(HttpRequest request)
        {
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JToken.Parse(text);
        }

        static IResult Locked(State s, Func<IResult> handler)
        {
            lock (s)
            {
                var result = handler();
                s.Save();
                return result;
            }
        }

        static IResult Html(string html, int status = 200) => Results.Content(html, "text/html", Encoding.UTF8, status);

        static void MapKeycloak(WebApplication app, State s)
        {
            var clientId = (string)s.Data["keycloakClientId"];

            app.MapGet(OidcPath + "/auth", (HttpRequest r) => r.Query["client_id"] != clientId || r.Query["response_type"] != "code" || string.IsNullOrEmpty(r.Query["redirect_uri"])
                ? Html(Page("Invalid request", "Unknown client, no redirect_uri or a response_type other than code."), 400)
                : Html(SignInForm(r.Path, r.Query["state"], r.Query["redirect_uri"], clientId, null)));

            app.MapPost(OidcPath + "/auth", async (HttpRequest r) =>
            {
                var f = await r.ReadFormAsync();
                return Locked(s, () =>
                {
                    var user = s.Customer(f["username"]);
                    if (f["client_id"] != clientId || string.IsNullOrEmpty(f["redirect_uri"])) return Html(Page("Invalid request", "Unknown client or no redirect_uri."), 400);
                    if (user == null || (string)user["password"] != f["password"]) return Html(SignInForm(r.Path, f["state"], f["redirect_uri"], clientId, "Invalid username or password."));
                    var code = NewId();
                    s.Codes[code] = (user, f["redirect_uri"]);
                    return Results.Redirect(f["redirect_uri"] + "#state=" + Uri.EscapeDataString(f["state"].ToString()) + "&session_state=" + NewId() + "&code=" + code);
                });
            });

            // authorization_code and refresh_token grants; the public client authenticates with Basic "client_id:" (or client_id in the form).
            app.MapPost(OidcPath + "/token", async (HttpRequest r) =>
            {
                var f = await r.ReadFormAsync();
                var basic = BasicAuth(r);
                if ((basic == "" ? (string)f["client_id"] : WebUtility.UrlDecode(basic.Split(':')[0])) != clientId) return Json(new JObject { ["error"] = "invalid_client" }, 401);
                return Locked(s, () =>
                {
                    JObject user = null;
                    string offline = f["refresh_token"];
                    if (f["grant_type"] == "authorization_code" && s.Codes.Remove(f["code"], out var grant) && grant.RedirectUri == f["redirect_uri"])
                    {
                        s.OfflineTokens[offline = NewId()] = user = grant.User;
                    }
                    else if (f["grant_type"] == "refresh_token")
                    {
                        user = s.OfflineTokens.GetValueOrDefault(offline ?? "");
                    }
                    if (user == null) return Json(new JObject { ["error"] = "invalid_grant" }, 400);
                    return Json(new JObject
                    {
                        ["access_token"] = s.IssueAccessToken(user, offline), ["expires_in"] = s.TokenLifetime, ["refresh_expires_in"] = 0, ["refresh_token"] = offline,
                        ["token_type"] = "Bearer", ["scope"] = "offline_access"
                    });
                });
            });

            // No openid scope is asked for, and none is required here.
            app.MapGet(OidcPath + "/userinfo", (HttpRequest r) => Locked(s, () =>
            {
                string bearer = r.Headers.Authorization;
                return bearer != null && bearer.StartsWith("Bearer ") && s.AccessTokens.TryGetValue(bearer.Substring(7), out var t) && t.Expires > DateTime.UtcNow
                    ? Json(new JObject { ["sub"] = t.User["sub"], ["email"] = t.User["username"], ["email_verified"] = true, ["preferred_username"] = t.User["username"] })
                    : Json(new JObject { ["error"] = "invalid_token" }, 401);
            }));

            // Ends the offline session and every access token issued from it.
            app.MapPost(OidcPath + "/logout", async (HttpRequest r) =>
            {
                var f = await r.ReadFormAsync();
                return Locked(s, () =>
                {
                    string offline = f["refresh_token"];
                    if (f["client_id"] != clientId || offline == null || !s.OfflineTokens.Remove(offline)) return Json(new JObject { ["error"] = "invalid_grant" }, 400);
                    foreach (var key in s.AccessTokens.Where(a => a.Value.Offline == offline).Select(a => a.Key).ToList()) s.AccessTokens.Remove(key);
                    return Results.NoContent();
                });
            });
        }

        static string SignInForm(string action, string state, string redirect, string clientId, string error)
        {
            string H(string v) => WebUtility.HtmlEncode(v ?? "");
            return Page("Sign in to your account",
                (error == null ? "" : "<p id=\"error\">" + H(error) + "</p>") +
                "<form id=\"kc-form-login\" method=\"post\" action=\"" + H(action) + "\">" +
                "<label for=\"username\">Username or email</label><input id=\"username\" name=\"username\" type=\"text\"/>" +
                "<label for=\"password\">Password</label><input id=\"password\" name=\"password\" type=\"password\"/>" +
                "<input type=\"hidden\" name=\"state\" value=\"" + H(state) + "\"/>" +
                "<input type=\"hidden\" name=\"redirect_uri\" value=\"" + H(redirect) + "\"/>" +
                "<input type=\"hidden\" name=\"client_id\" value=\"" + H(clientId) + "\"/>" +
                "<input id=\"kc-login\" name=\"login\" type=\"submit\" value=\"Sign In\"/></form>");
        }

        static string Page(string title, string body)
        {
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><h1>"
                + WebUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>";
        }
    }
}
