using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Pelrevel.Headless;
using pelrevel.mobile.BusinessLayer;
using SelfServicePCL.DataLayer;
using Xunit;

namespace Pelrevel.Tests
{
    /// <summary>
    /// Each test gets an empty app store and its own self-care server on a free loopback port, which the app's
    /// CoreSettings read from the environment.
    /// </summary>
    public abstract class SelfcareServerFixture : IDisposable
    {
        protected const string Aoife = "aoife.byrne@example.com", AoifePassword = "Aoife#2025";
        protected const string Ciaran = "ciaran.doyle@example.com", CiaranPassword = "Ciaran#2025";

        private static readonly HttpClient Browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private WebApplication server;
        private string url;

        protected SelfcareServerFixture()
        {
            Phone.Start();
            DatabaseLayer.CreateAllTables();
            DatabaseLayer.TruncateAllTables();
        }

        /// <summary>
        /// Starts the server on <paramref name="port"/> (0: a free one), from <paramref name="seed"/> when given, keeping its state
        /// in <paramref name="state"/> when given.
        /// </summary>
        protected void StartServer(int tokenLifetime = 300, int port = 0, string seed = null, string state = null)
        {
            if (port == 0)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            var args = new[] { "--token-lifetime", tokenLifetime.ToString() }.Concat(seed == null ? new string[0] : new[] { "--seed", seed })
                .Concat(state == null ? new string[0] : new[] { "--state", state });
            server = Selfcare.SelfcareServer.Start(port, args.ToArray());
            url = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("PELREVEL_BASE_SERVER_URL", url);
            Environment.SetEnvironmentVariable("PELREVEL_SELF_SERVICE_URL", url);
            Environment.SetEnvironmentVariable("PELREVEL_KEYCLOAK_BASE_URL", url + "/auth/realms/CERPROD_SELF/protocol/openid-connect");
        }

        protected static int ServerPort => new Uri(Environment.GetEnvironmentVariable("PELREVEL_BASE_SERVER_URL")).Port;

        /// <summary>Restarts the server on its port from the seed as <paramref name="change"/> leaves it.</summary>
        protected void RestartServer(Action<JObject> change = null)
        {
            var seed = JObject.Parse(new StreamReader(typeof(Selfcare.SelfcareServer).Assembly.GetManifestResourceStream("seed.json")).ReadToEnd());
            change?.Invoke(seed);
            var file = Path.Combine(DeviceServices.DataFolder, "seed.json");
            File.WriteAllText(file, seed.ToString());
            int port = ServerPort;
            StopServer();
            StartServer(port: port, seed: file);
        }

        protected void StopServer()
        {
            server?.StopAsync().GetAwaiter().GetResult();
            server?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            server = null;
        }

        public void Dispose() => StopServer();

        /// <summary>
        /// The Keycloak code flow as the sign-in page's web view runs it: the form, the user's post, the redirect to
        /// the app's URI; then LoginManager turns the redirect into an access token.
        /// </summary>
        protected async Task<string> SignIn(string user, string password)
        {
            var authUrl = LoginManager.CreateLoginAuthUrl().Url;
            var form = await Browser.GetStringAsync(authUrl);
            var fields = Regex.Matches(form, "type=\"hidden\" name=\"(\\w+)\" value=\"([^\"]*)\"")
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            fields["username"] = user;
            fields["password"] = password;
            var action = new Uri(new Uri(authUrl), WebUtility.HtmlDecode(Regex.Match(form, "action=\"([^\"]*)\"").Groups[1].Value));
            var answer = await Browser.PostAsync(action, new FormUrlEncodedContent(fields));
            Assert.Equal(HttpStatusCode.Redirect, answer.StatusCode);
            return await LoginManager.GetAccessToken(answer.Headers.Location.OriginalString);
        }

        protected async Task LogIn(string user, string password)
        {
            StartServer();
            Assert.Equal(200, LoginManager.Login(user, await SignIn(user, password)).StatusCode);
        }

        /// <summary>The server's test switch: card payments go through from now on.</summary>
        protected void SetCardPaymentsPaid() =>
            Browser.PostAsync(url + "/test/payments/paid", new StringContent("{\"paid\":true}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
    }
}
