/*
 * Drives the whole app headlessly through the fixture's helpers and asserts on the screen text
 * they return. Open starts the app. Do runs steps such as taps, typing and prompt answers in
 * order. SignIn signs a user in. StopServer, StartServer and RestartServer control the local
 * self-care server the app talks to. Assertions check that text and the login that BusinessManager
 * has stored. Server state, the port and DeviceServices.VersionName are shared with later tests,
 * which is why the version is set back in a finally block.
 */
using System;
using System.ComponentModel;
using System.IO;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Headless;
using Pelrevel.Views;
using Xamarin.Forms;
using Xunit;

namespace Pelrevel.Tests
{
    /// <summary>The app's start as a user meets it: sign-in, stored login, fingerprint, update page, sign-out, menu.</summary>
    public class StartTests : AppFixture
    {
        [Fact]
        public void AWrongPasswordStaysOnTheFormAndAServerThatDoesNotAnswerOffersRetry()
        {
            Open();
            Do("tap Log in");
            // The server refuses the password, so the form must show its message, and
            // GetLoginDetails must still be null because nothing was stored.
            var refused = Do("signin " + Aoife + " Wrong#2025");
            Assert.Contains("Invalid username or password", refused);
            Assert.Null(BusinessManager.GetLoginDetails());

            // The port is kept so that the server started again below answers at the address the
            // app used before it went down.
            int port = ServerPort;
            StopServer();
            Open();
            var down = Do("tap Log in");
            Assert.Contains("The server is not available", down);
            StartServer(port: port);
            // Retry has to replace the unavailable message with the sign-in form now that the
            // server answers.
            var form = Do("tap Retry");
            Assert.DoesNotContain("The server is not available", form);
            Assert.Contains("Sign in to your account", form);
            // Skip dismisses the offer shown after sign-in, and the "tabs:" line appears only once
            // the home page is showing.
            Assert.Contains("tabs:", Do("signin " + Aoife + " " + AoifePassword, "tap Skip"));
        }

        [Fact]
        public void UserNameAndPasswordSignInRefusesAnEmptyFieldAndSaysWhyTheServerRefused()
        {
            // App opens this page only when the Keycloak switch is Off; here the test opens it.
            Open();
            // Pages are created and MainPage is set on the headless UI thread, as Xamarin.Forms
            // needs.
            HeadlessPlatform.Ui.Invoke(() => Application.Current.MainPage = new NavigationPage(new LoginPageStyle2()));
            // Only the username is typed, so the empty password field is what stops the sign-in.
            Assert.Contains("Incorrect username or password", Do("type Username = " + Aoife, "tap Log in"));
            Assert.Contains("Your account is locked", Do("type Username = locked.user@example.com", "type Password = Locked#2025", "tap Log in"));
            Assert.Contains("tabs:", Do("type Username = " + Aoife, "type Password = " + AoifePassword, "tap Log in", "tap Skip"));
        }

        [Fact]
        public void AStoredLoginOpensHomeAndAVersionChangeRefreshesTheToken()
        {
            SignIn();
            Assert.Contains("[Overview]", Open());

            // A version name different from the stored one makes the next Open refresh the token
            // and store the new version.
            DeviceServices.VersionName = "22.3.0.1";
            try
            {
                Assert.Contains("[Overview]", Open());
                Assert.Equal("22.3.0.1", BusinessManager.GetStoredVersionDetails().StoreVersion);

                // A refresh the server refuses (it forgot the session: restarted from its seed) signs the user out.
                DeviceServices.VersionName = "22.3.0.2";
                // RestartServer reloads the seed, so the refresh token the app holds is unknown
                // and the refresh is refused.
                RestartServer();
                Assert.Contains("[Log in]", Open());
            }
            finally
            {
                DeviceServices.VersionName = "22.2.0.13";
            }
        }

        [Fact]
        public void AfterTheProgramAndServerStartAgainTheSessionAndATopUpAreKept()
        {
            // The state file is deleted first so the server starts from its seed and then writes
            // its changes to this file.
            var state = Path.Combine(DeviceServices.DataFolder, "selfcare-server.json");
            File.Delete(state);
            StopServer();
            StartServer(state: state);
            SignIn();
            // Buys the €5.00 add-on from the €6.20 credit, which later shows as €6.20 − €5.00 =
            // €1.20 left.
            Do("tap Services", "tap Add top-up", "tap 1GB Data Add-on", "tap Pay €5.00", "tap Confirm", "tap Confirm");

            StopServer();
            StartServer(state: state);
            Open();
            // The server loaded its state file after the restart, so the payment made earlier is
            // still listed.
            Assert.Contains("• Paid on | 05/14/2025 | €81.20", Do("tap Payments"));
            var signIn = Do("menu", "tap Log out");
            // The session survived the server restart, so sign-out gets an answer and shows no
            // failure.
            Assert.DoesNotContain("Sign-out failed", signIn);
            Assert.Contains("[Log in]", signIn);
            Assert.Contains("• Credit | €1.20 left", Do("tap Log in", "signin " + Aoife + " " + AoifePassword, "tap Skip", "tap Services"));
        }

        [Fact]
        public void AServerThatNoLongerSupportsTheReleaseShowsTheUpdatePage()
        {
            RestartServer(seed => seed["minimumReleaseNumber"] = "22.3.0.0");
            Open();
            Do("tap Log in");
            var shown = Do("signin " + Aoife + " " + AoifePassword);
            Assert.Contains("no longer supported", shown);
            // "show" only reads the current screen, which proves the home tabs were never reached.
            Assert.DoesNotContain("tabs:", Do("show"));
        }

        [Fact]
        public void FingerprintSignInIsOfferedAfterSignInAndAskedForAfterSignOut()
        {
            Open();
            Do("tap Log in", "signin " + Aoife + " " + AoifePassword);
            // A second try after a cancelled one opens the home page once.
            int homes = 0;
            // Counts MainPage changes, but it is attached only around the final matched answer, so
            // the cancelled try is not counted.
            PropertyChangedEventHandler counted = (s, e) => homes += e.PropertyName == "MainPage" ? 1 : 0;
            Do("tap Allow", "answer cancel", "tap Allow");
            Application.Current.PropertyChanged += counted;
            Assert.Contains("tabs:", Do("answer matched"));
            Application.Current.PropertyChanged -= counted;
            Assert.Equal(1, homes);

            var prompt = Do("menu", "tap Log out");
            Assert.Contains("Touch the fingerprint sensor", prompt);
            // The prompt shown at sign-out offers no Skip, so the user must answer it.
            Assert.DoesNotContain("Skip", prompt);

            // After a restart the signed-out user is asked for the finger again; a failed finger leaves the prompt open.
            Assert.Contains("Touch the fingerprint sensor", Open());
            Assert.Contains("Touch the fingerprint sensor", Do("answer failed"));
            Assert.Contains("[Overview]", Do("answer matched"));

            // Cancelling the next sign-out's prompt ends the session, once.
            var signIn = Do("menu", "tap Log out", "answer cancel");
            Assert.Contains("Sign in to your account", signIn);
            Assert.DoesNotContain("Sign-out failed", signIn);
            // Cancelling ends the session: the stored login is gone.
            Assert.Null(BusinessManager.GetLoginDetails());
        }

        [Fact]
        public void SignOutClearsTheDataAndShowsTheSignInPage()
        {
            SignIn();
            Assert.Contains("[Log in]", Do("menu", "tap Log out"));
            Assert.Null(BusinessManager.GetLoginDetails());
            Assert.Contains("[Log in]", Open());

            // Without an answer from the server the data is cleared all the same.
            SignIn();
            StopServer();
            // Even with the server stopped, sign-out still reaches the sign-in page and clears the
            // stored login.
            Assert.Contains("[Log in]", Do("menu", "tap Log out"));
            Assert.Null(BusinessManager.GetLoginDetails());
        }

        [Fact]
        public void TheSideMenuOpensItsPagesAndTheWalkthrough()
        {
            SignIn();
            Assert.Contains("== About ==  (back)\nVersion\n22.2.0.13 (22.2.0.13)", Do("menu", "tap About"));
            Assert.Contains("aoife.byrne@example.com", Do("back", "menu", "tap Account details"));
            Assert.Contains("When a bill is ready or due", Do("back", "menu", "tap Notification settings"));

            Assert.Contains("1 of 7", Do("back", "menu", "tap Start walkthrough"));
            // Tapping the "n of 7" marker moves the walkthrough to the next page, and tapping 7 of
            // 7 returns to Overview.
            Assert.Contains("2 of 7", Do("tap 1 of 7"));
            Do("tap 2 of 7", "tap 3 of 7", "tap 4 of 7", "tap 5 of 7", "tap 6 of 7");
            Assert.Contains("[Overview]", Do("tap 7 of 7"));
            Do("menu", "tap Start walkthrough");
            // Quit leaves the walkthrough early and returns to Overview.
            Assert.Contains("[Overview]", Do("tap Quit"));
        }

        [Fact]
        public void APrepayAccountHasNoBillsTab()
        {
            var overview = SignIn(Ciaran, CiaranPassword);
            // Ciaran's tab line has no Bills tab between Overview and Payments.
            Assert.Contains("tabs: [Overview]  Payments  Services", overview);
        }

        [Fact]
        public void WithoutAnAnswerTheOverviewAndItsPullToRefreshStopBeingBusy()
        {
            Open();
            Do("tap Log in", "signin " + Aoife + " " + AoifePassword);
            StopServer();
            // The server stops before Skip, so the overview loads with no answer and must not stay
            // busy.
            var overview = Do("tap Skip");
            Assert.Contains("[Overview]", overview);
            Assert.DoesNotContain("(busy)", overview);
            Assert.DoesNotContain("(busy)", Do("refresh"));
        }
    }
}
