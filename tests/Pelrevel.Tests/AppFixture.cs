using System;
using System.IO;
using Pelrevel.Headless;
using Xunit;

namespace Pelrevel.Tests
{
    /// <summary>
    /// The program as a user runs it: the server stand-in, then App started on the phone stand-in with an empty
    /// store and no preferences, driven through the text screen's commands.
    /// </summary>
    public abstract class AppFixture : SelfcareServerFixture
    {
        protected Screen Screen { get; private set; }

        protected AppFixture()
        {
            foreach (var store in new[] { "preferences.json", "securestorage.json" })
                File.Delete(Path.Combine(DeviceServices.DataFolder, store));
            StartServer();
        }

        /// <summary>Starts the app as the phone does (again after a restart: the store and preferences stay).</summary>
        protected string Open()
        {
            Screen = Screen.Start();
            return Screen.Show();
        }

        /// <summary>Runs the commands in order and answers what the screen shows after the last.</summary>
        protected string Do(params string[] commands)
        {
            foreach (var command in commands)
                Screen.Do(command);
            return Screen.Show();
        }

        /// <summary>Keycloak sign-in from the landing page, declining fingerprint sign-in: ends on the home tabs.</summary>
        protected string SignIn(string user = Aoife, string password = AoifePassword)
        {
            Open();
            var shown = Do("tap Log in", "signin " + user + " " + password, "tap Skip");
            Assert.Contains("tabs:", shown);
            return shown;
        }
    }
}
