/*
 * Drives the app's side-menu and support pages through scripted screen commands and checks the
 * text each step returns. Each test signs in, then opens a page either by a command or by pushing
 * it straight onto the home tabs' navigation on the UI thread. Assertions read the screen dump,
 * view models fetched on the UI thread, the tags sent to the push service, or the bytes of a
 * generated image. The helpers all follow one order: touch app objects inside
 * HeadlessPlatform.Ui.Invoke or Get, then Settle, then Show. Tests that change the notifications
 * flag restore it in a finally block, and the test that stops the server does so as its last step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using OneSignalSDK.Xamarin;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Headless;
using Pelrevel.ViewModels;
using Pelrevel.Views;
using QRCoder;
using Xamarin.Forms;
using Xunit;

namespace Pelrevel.Tests
{
    /// <summary>
    /// The side menu's pages (account details, notification settings, about) and those whose switch is Off, opened by
    /// the code that opens them: issues, network settings, more apps, the QR code; and opening a push notification.
    /// </summary>
    public class AccountAndSupportTests : AppFixture
    {
        /// <summary>Opens a page as the side menu does: pushed over the home tabs.</summary>
        private string Push(Func<Page> page)
        {
            // The MainPage is found in the page chain and its Detail is cast to NavigationPage, so
            // back returns to the home tabs. The factory runs inside Invoke, so the page is built
            // on the UI thread.
            HeadlessPlatform.Ui.Invoke(() =>
                ((NavigationPage)HeadlessWindow.Chain(HeadlessWindow.TopPage()).OfType<MainPage>().First().Detail).PushAsync(page()));
            // The returned text is read by Show only after Settle.
            Screen.Settle();
            return Screen.Show();
        }

        /// <summary>
        /// A service's ellipsis on the Services tab, then its issues or network settings: the ellipsis opens its popup only when
        /// their switch is On, so the test opens the page as the popup's item would.
        /// </summary>
        private string FromService(string ellipsis, string accessNo, Action<ServiceViewModel, ServiceItem> open)
        {
            Do("tap Services", "tap " + ellipsis);
            // First throws when no service has this access number, so accessNo must belong to the
            // signed-in account. The view model and service go to open on the UI thread.
            HeadlessPlatform.Ui.Invoke(() => open((ServiceViewModel)HeadlessWindow.Chain(HeadlessWindow.TopPage()).OfType<ServicesPage>().First().BindingContext,
                BusinessManager.GetAllServices().First(s => s.AccessNo == accessNo)));
            Screen.Settle();
            return Screen.Show();
        }

        /// <summary>
        /// Pulls the page down to refresh and answers whether the list that the view model's <paramref name="property"/>
        /// gives changed, on the UI thread only.
        /// </summary>
        private bool RefreshesOnTheUiThread(string property, Func<object, INotifyCollectionChanged> list)
        {
            // The last page's view model is read by reflection on the UI thread. If property names
            // no public property, GetProperty returns null and GetValue throws.
            var watched = list(HeadlessPlatform.Ui.Get(() =>
            {
                var viewModel = HeadlessWindow.Chain(HeadlessWindow.TopPage()).Last().BindingContext;
                return viewModel.GetType().GetProperty(property).GetValue(viewModel);
            }));
            // The list is locked because CollectionChanged may be raised on any thread during the
            // refresh.
            var onUi = new List<bool>();
            NotifyCollectionChangedEventHandler changed = (s, e) => { lock (onUi) onUi.Add(HeadlessPlatform.Ui.IsUiThread); };
            watched.CollectionChanged += changed;
            Do("refresh");
            // The handler is unsubscribed so that changes from later steps are not recorded.
            watched.CollectionChanged -= changed;
            // All is true on an empty list, so the Count check makes a refresh that changed
            // nothing count as a failure.
            return onUi.Count > 0 && onUi.All(ui => ui);
        }

        /// <summary>Whether the view with this AutomationId on the page shown takes touches.</summary>
        private bool Enabled(string automationId) => HeadlessPlatform.Ui.Get(() => ((IElementController)HeadlessWindow.Chain(HeadlessWindow.TopPage()).Last())
            .Descendants().OfType<View>().First(v => v.AutomationId == automationId).IsEnabled);

        /// <summary>
        /// Choosing paper delivery swaps the email field for the billing address, and the saved
        /// values survive leaving the page and opening it again.
        /// </summary>
        [Fact]
        public void AccountDetailsChangeTheBillDeliveryAndNumbers()
        {
            SignIn();
            var details = Do("menu", "tap Account details");
            Assert.Contains("picker Bill delivery: Email", details);
            Assert.Contains("field Email address: 'aoife.byrne@example.com'", details);
            details = Do("pick Bill delivery = Paper");
            Assert.Contains("field Billing address: '12 Harbour Road, Dun Laoghaire, Co. Dublin'", details);
            Assert.DoesNotContain("Email address", details);
            // Saving asks for confirmation before anything is sent.
            Assert.Contains("Your changes have been saved.", Do("type Contact number = 0879999999", "tap Save details", "tap Confirm"));

            details = Do("back", "menu", "tap Account details");
            Assert.Contains("picker Bill delivery: Paper", details);
            Assert.Contains("field Contact number: '0879999999'", details);
        }

        [Fact]
        public void AccountDetailsCheckTheNumbersAndTellWhatWasSaved()
        {
            SignIn();
            Do("menu", "tap Account details");
            Assert.True(Enabled("ContactNumberEntry"));
            // With nothing changed, Save reports it and goes no further.
            Assert.Contains("No changes were made.", Do("tap Save details"));
            Assert.Contains("The contact number is not valid.", Do("type Contact number = 087 123", "tap Save details"));
            // A number of 31 digits is refused as too long.
            Assert.Contains("The contact number is too long.", Do("type Contact number = " + new string('1', 31), "tap Save details"));
            // An alternate number with a plus sign and country code is refused even while the
            // contact number is valid.
            Assert.Contains("The alternate number is not valid.", Do("type Contact number = 0871234567", "type Alternate number = +35315551234", "tap Save details"));

            // The server keeps no number longer than 15 digits but keeps the rest.
            var details = Do("type Alternate number = 015550000", "type Contact number = 12345678901234567890", "tap Save details", "tap Confirm");
            // The partial save drops the 20-digit contact number, so that field shows 0871234567
            // again, while the alternate number is kept.
            Assert.Contains("Some of your changes could not be saved.", details);
            Assert.Contains("field Contact number: '0871234567'", details);
            Assert.Contains("field Alternate number: '015550000'", details);

            // With the server down the whole save fails, and the message differs from the partial
            // case.
            StopServer();
            Assert.Contains("Your changes could not be saved.", Do("type Alternate number = 015551234", "tap Save details", "tap Confirm"));
        }

        [Fact]
        public void OnlyThePrimaryContactChangesTheNumbers()
        {
            // This account cannot change the numbers: it sees them, but both entries are disabled.
            SignIn(Ciaran, CiaranPassword);
            Assert.Contains("field Contact number: '0869876543'", Do("menu", "tap Account details"));
            Assert.False(Enabled("ContactNumberEntry"));
            Assert.False(Enabled("AlternateNumberEntry"));
        }

        [Fact]
        public void NotificationChoicesAreKeptAndSentToThePushService()
        {
            SignIn();
            var settings = Do("menu", "tap Notification settings");
            Assert.Contains("switch When a bill is ready or due: on", settings);
            Assert.DoesNotContain("Bill overdue", settings);
            // A group turned off shows its categories, each switched on its own (by its switch or its row).
            settings = Do("toggle When a bill is ready or due", "toggle Bill overdue", "tap Bill ready");
            Assert.Contains("switch Bill overdue: on", settings);
            Assert.Contains("switch Bill nearly overdue: off", settings);
            // After the group is turned off, its untouched category reads off, so the two flipped
            // ones began off. Tags arrive as the strings True and False, in the order ready,
            // nearly overdue, overdue.
            var tags = OneSignal.Default.GetTags().Result;
            Assert.Equal(new object[] { "True", "False", "True" }, new[] { "pref-bill-ready", "pref-bill-being-nearly-overdue", "pref-bill-being-overdue" }.Select(t => tags[t]));

            // Opening the page again shows the kept choices.
            settings = Do("back", "menu", "tap Notification settings");
            Assert.Contains("switch When a bill is ready or due: off", settings);
            Assert.Contains("switch Bill ready: on", settings);
            Assert.Contains("switch Bill nearly overdue: off", settings);
        }

        [Fact]
        public void WithNotificationsOffOnThePhoneTheSwitchesAreOffAndDisabled()
        {
            SignIn();
            // The flag is restored in finally, so an assert that fails here does not leave
            // notifications off for other tests.
            DeviceServices.NotificationsEnabled = false;
            try
            {
                var settings = Do("menu", "tap Notification settings");
                Assert.Contains("Notifications are turned off for this app.", settings);
                Assert.Contains("switch When a bill is ready or due: off", settings);
                var page = HeadlessPlatform.Ui.Get(() => HeadlessWindow.Chain(HeadlessWindow.TopPage()).OfType<NotificationSettingsPage>().Single());
                // Every group and category view model must be disabled, not only shown as off.
                Assert.All(page._viewModel.Items.OfType<NotificationItemViewModel>(), group => Assert.False(group.IsEnabled));
                Assert.All(page._viewModel.Items.OfType<NotificationCategoryViewModel>(), category => Assert.False(category.IsEnabled));
            }
            finally
            {
                DeviceServices.NotificationsEnabled = true;
            }
        }

        [Fact]
        public void OpeningANotificationWithABillIdShowsThatBill()
        {
            // Opened before signing in: the bill shows when the home tabs come.
            Open();
            // The notification arrives before sign-in, and its bill opens once the home tabs
            // appear.
            Do("notify bill-id=70011");
            var bills = Do("tap Log in", "signin " + Aoife + " " + AoifePassword, "tap Skip");
            Assert.Contains("[Bills]", bills);
            // The amount tells which bill is shown.
            Assert.Matches(@"€81\.20>\s+Monthly charges", bills);

            // Opened while the app is in the background: on resume.
            Do("tap Overview", "sleep", "notify bill-id=70012");
            // A notification that arrives while the app sleeps takes effect on resume and replaces
            // the first bill, so the first amount must be gone.
            bills = Do("resume");
            Assert.Contains("[Bills]", bills);
            Assert.Matches(@"€86\.40>\s+Monthly charges", bills);
            Assert.DoesNotMatch(@"€81\.20>\s+Monthly charges", bills);
        }

        [Fact]
        public void IssuesShowForTheAccountAndForAService()
        {
            SignIn();
            var issues = Push(() => new IssuesPage());
            Assert.Contains("My June bill shows a premium SMS charge", issues);
            // The open tab lists only the open issue.
            Assert.DoesNotContain("Broadband drops every evening.", issues);
            // The first tab of TabbedFrame holds the open issues, and a pull-to-refresh must
            // change it only on the UI thread.
            Assert.True(RefreshesOnTheUiThread("TabbedFrame", tabs => ((ObservableCollection<TabbedFrameItem>)tabs)[0].Items));
            Assert.Contains("My June bill shows a premium SMS charge", Do("show"));
            Do("tap Closed");
            // The closed tab fills later, so the test waits for its text.
            Assert.True(Screen.WaitFor("Broadband drops every evening."));
            Assert.Contains("[Reopen issue]", Do("show"));

            Do("back");
            // From the broadband service's page, the account-wide billing issue is not listed.
            issues = FromService("ellipsis 4", "BB1029384", (vm, s) => vm.ViewIssuesForService(s));
            Assert.Contains("No open issues", issues);
            Assert.DoesNotContain("My June bill", issues);
        }

        [Fact]
        public void AnIssueIsRaisedForTheServiceItsPageWasOpenedFrom()
        {
            SignIn();
            FromService("ellipsis 2", "0831112222", (vm, s) => vm.ViewIssuesForService(s));
            var raise = Do("tap Raise issue");
            // The raise form preselects the service its page was opened from.
            Assert.Contains("picker Service: 0831112222", raise);
            var issues = Do("pick Issue type = Network fault", "type Description = No data since Monday", "tap Raise issue", "tap Confirm");
            Assert.Contains("Your issue has been raised.", issues);
            // A new issue shows its type and its service's kind.
            Assert.Contains("<Network fault> | <GSM>", issues);
            Assert.Contains("No data since Monday", issues);

            // On the account's list each issue names its own service.
            Do("back");
            issues = Push(() => new IssuesPage());
            Assert.Contains("<Network fault> | <GSM>", issues);
            Do("tap Closed");
            // The account list shows the new issue under open and the broadband issue under
            // closed.
            Assert.True(Screen.WaitFor("<Network fault> | <Broadband>"));
        }

        [Fact]
        public void AnOpenIssueTakesRepliesAndAClosedOneIsReopened()
        {
            SignIn();
            Push(() => new IssuesPage());
            var chat = Do("tap My June bill", "type Comments = It is still on my bill.", "tap Reply");
            Assert.Contains("Your reply has been sent.", chat);
            // A new reply carries its author and a relative time of zero seconds.
            Assert.Contains("Aoife Byrne | 0 seconds ago", chat);
            Assert.Contains("It is still on my bill.", chat);
            // The Replies collection must also change only on the UI thread.
            Assert.True(RefreshesOnTheUiThread("Replies", replies => (INotifyCollectionChanged)replies));

            Do("back", "tap Closed");
            Screen.WaitFor("[Reopen issue]");
            // A closed issue is refreshed as it stands.
            Assert.DoesNotContain("offline", Do("tap Reopen issue", "refresh"));
            // Reopening with a comment brings back the Reply button and removes the closed notice.
            chat = Do("type Comments = It drops again.", "tap Reopen issue", "tap Confirm");
            Assert.Contains("Your issue has been reopened.", chat);
            Assert.Contains("It drops again.", chat);
            Assert.Contains("[Reply]", chat);
            Assert.DoesNotContain("This issue is closed.", chat);
            Assert.DoesNotContain("offline", chat);
        }

        [Fact]
        public void AnIssueNeedsADescriptionOfAtMost200CharactersAndARepliesText()
        {
            SignIn();
            Push(() => new IssuesPage());
            Do("tap Raise issue");
            Assert.Contains("Please enter a description.", Do("tap Raise issue"));
            // 201 characters are refused and 200 reach the confirmation, so the limit includes
            // 200.
            Assert.Contains("The description is too long.", Do("type Description = " + new string('x', 201), "tap Raise issue"));
            Assert.Contains("Do you want to raise this issue?", Do("type Description = " + new string('x', 200), "tap Raise issue"));

            Do("tap Cancel", "back", "tap My June bill");
            // A reply with empty comments sends nothing.
            Assert.Contains("No changes were made.", Do("tap Reply"));
            Do("back", "tap Closed");
            Screen.WaitFor("[Reopen issue]");
            // Reopening with no comment reports no changes, even after Confirm.
            Assert.Contains("No changes were made.", Do("tap Reopen issue", "tap Reopen issue", "tap Confirm"));
        }

        [Fact]
        public void NetworkSettingsChangeFromAServicesSettings()
        {
            SignIn();
            var settings = FromService("ellipsis 3", "0871234567", (vm, s) => vm.ViewSettingForService(s));
            Assert.Contains("switch Voicemail: on", settings);
            // A switch applies at once, with no Submit.
            settings = Do("toggle Voicemail");
            Assert.Contains("Your network settings have been applied.", settings);
            Assert.Contains("switch Voicemail: off", settings);
            Assert.Contains("Your network settings have been applied.", Do("type New PIN = 4321", "type Confirm password = 4321", "tap Submit"));
            Do("type Divert to number = 0871112222", "pick Select = Always");
            // The divert form has its own second Submit button.
            Assert.Contains("Your network settings have been applied.", Do("tap Submit 2"));

            Do("back");
            // Opening the page again shows both changes kept.
            settings = FromService("ellipsis 3", "0871234567", (vm, s) => vm.ViewSettingForService(s));
            Assert.Contains("switch Voicemail: off", settings);
            Assert.Contains("picker Select: Always", settings);
        }

        [Fact]
        public void NetworkSettingsCheckThePatternAndPasswordAndAreThrottled()
        {
            SignIn();
            FromService("ellipsis 3", "0871234567", (vm, s) => vm.ViewSettingForService(s));
            Assert.Contains("The passwords do not match.", Do("type New PIN = 4321", "type Confirm password = 4322", "tap Submit"));
            // A two-digit PIN fails the pattern even when both entries match.
            Assert.Contains("Please enter a valid password.", Do("type New PIN = 43", "type Confirm password = 43", "tap Submit"));
            Do("type Divert to number = 08");
            // A two-digit divert number gets the same message as a bad PIN.
            Assert.Contains("Please enter a valid password.", Do("tap Submit 2"));

            // The seed's config allows 3 changes in 300 seconds; a refused change puts the switch back.
            Do("toggle Voicemail", "toggle Voicemail", "toggle Voicemail");
            // Three toggles leave Voicemail off. The fourth would turn it on, but it is refused
            // and the switch returns to off.
            var settings = Do("toggle Voicemail");
            Assert.Contains("Network settings cannot be applied while the service is suspended.", settings);
            Assert.Contains("switch Voicemail: off", settings);
        }

        [Fact]
        public void MoreAppsAndThePromotedAppOpenTheirStorePage()
        {
            SignIn();
            // The launcher's opened address appears in the text that Do returns.
            Assert.Contains("opens https://play.google.com/store/apps/details?id=com.example.pelreveltv", Do("tap Pelrevel TV"));
            var apps = Push(() => new ThirdPartyAppPage());
            Assert.Contains("<Pelrevel TV>", apps);
            Assert.Contains("opens https://play.google.com/store/apps/details?id=com.example.pelrevelwallet", Do("tap Pelrevel Wallet"));
        }

        [Fact]
        public void TheQrCodePageShowsTheAccountNumbersCode()
        {
            SignIn();
            // The page encodes the account Id as text.
            var page = Push(() => new GenerateQRCodePage(BusinessManager.GetPersonalDetails().Id.ToString()));
            Assert.Contains("100234\n(image)", page);
            var png = new MemoryStream();
            // The image's stream source is read on the UI thread and compared byte for byte with a
            // PNG built at level Q with 20 pixels per module.
            HeadlessPlatform.Ui.Get(() => ((StreamImageSource)((IElementController)HeadlessWindow.Chain(HeadlessWindow.TopPage()).Last())
                .Descendants().OfType<Image>().Single().Source).Stream(CancellationToken.None).Result).CopyTo(png);
            Assert.Equal(new PngByteQRCode(QRCodeGenerator.GenerateQrCode("100234", QRCodeGenerator.ECCLevel.Q)).GetGraphic(20), png.ToArray());
            // 8000 digits are more than a QR code can hold, so the page shows its error.
            Assert.Contains("The QR code could not be generated.", Push(() => new GenerateQRCodePage(new string('9', 8000))));
        }
    }
}
