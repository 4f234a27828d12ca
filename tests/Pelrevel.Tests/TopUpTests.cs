/*
 * Drives top-ups, boosters, gifting, balance transfers and bill payments through the headless app
 * and asserts on the screen text. Push opens pages straight on the Overview tab's navigation
 * stack. BalanceOf reads balances from BusinessManager for building view models directly. Card
 * payments are declined until SetCardPaymentsPaid is called, so several tests first check a
 * decline and then the success. Operations sent on worker threads are awaited with Screen.WaitFor
 * rather than read from the result of Do.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Headless;
using Pelrevel.ViewModels;
using Pelrevel.Views;
using Xamarin.Forms;
using Xunit;

namespace Pelrevel.Tests
{
    /// <summary>Top-ups and boosters on the own line, the hosted card page, gifting, balance transfer and bill payments.</summary>
    public class TopUpTests : AppFixture
    {
        /// <summary>Opens a page on the Overview tab, as the code behind a switch that is Off would.</summary>
        private void Push(Func<OverviewViewModel, INavigation, Page> page)
        {
            // Runs on the UI thread: it finds the one OverviewPage under the top page and pushes
            // the new page onto that page's Navigation, built with its view model. Single throws
            // if there is not exactly one such page.
            HeadlessPlatform.Ui.Invoke(() =>
            {
                var overview = HeadlessWindow.Chain(HeadlessWindow.TopPage()).OfType<OverviewPage>().Single();
                overview.Navigation.PushAsync(page((OverviewViewModel)overview.BindingContext, overview.Navigation));
            });
            // Settle lets the push finish before the next step reads the screen.
            Screen.Settle();
        }

        [Fact]
        public void BoosterFromTheOverviewGoesOnTheBillWhenTheCreditIsTooLow()
        {
            SignIn();
            var booster = Do("tap Add booster", "tap Roaming 1GB");
            Assert.Contains("Your credit balance is not enough for this payment.", booster);
            // With too little credit, Confirm stays disabled and no stored card is offered until
            // another way to pay is picked.
            Assert.Contains("[Confirm] (disabled)", booster);
            Assert.DoesNotContain("Card: ****4242", booster);
            // The booster is sent on a worker thread: the toast and the way back come once it is through.
            Do("tap Add to my bill", "tap Confirm");
            Assert.True(Screen.WaitFor("toast: Your booster has been added."));
            Assert.True(Screen.WaitFor("[Overview]"));
            // The booster went on the bill, so after a refresh the outstanding amount rises from
            // the €86.40 owed at sign-in to €96.40.
            Assert.Matches(@"Outstanding amount\s+€96.40", Do("refresh"));
        }

        [Fact]
        public void TopUpOfThePrepaidLineGoesOnTheBill()
        {
            SignIn();
            Do("tap Services", "tap Add top-up", "tap €10 Top-up", "tap Add to my bill", "tap Confirm");
            Assert.True(Screen.WaitFor("toast: Your top-up has been added."));
            // €6.20 credit + €10 top-up = €16.20.
            Assert.True(Screen.WaitFor("Credit | €16.20 left"));
        }

        [Fact]
        public void LoyaltyPointsPurchaseSaysItIsPaidWithPoints()
        {
            SignIn(Ciaran, CiaranPassword);
            Do("pick Balance group = Allowances", "tap Add top-up");
            // The loyalty switch shows as it does with FuncSwitchLoyaltyPointsOnOff "On".
            HeadlessPlatform.Ui.Invoke(() => ((BaseAddBoosterViewModel)HeadlessWindow.Chain(HeadlessWindow.TopPage()).OfType<AddBoosterToBalance>().Single().BindingContext).IsLoyaltyVisible = true);
            Assert.Contains("This will be paid with your loyalty points.", Do("toggle You have 650 loyalty points", "tap 1GB Data Add-on", "tap Confirm"));
            Assert.Contains("toast: Your top-up has been added.", Do("tap Confirm"));
        }

        [Fact]
        public void TopUpOnAServiceOffersCreditBillAndCardsAndIsPaidByTheStoredCardOnceBillingTakesIt()
        {
            SignIn();
            var options = Do("tap Services", "tap Add top-up", "tap 1GB Data Add-on");
            // (?s) lets .* cross line breaks. The pattern fixes the order: credit (checked), bill,
            // stored card, new card.
            Assert.Matches("(?s)radiobutton_checked>\\s+<Pay €5.00 +from your credit of €6.20>.*Add to my bill.*Card: \\*{4}4242.*Pay with a new card", options);
            Do("tap Card: ****4242");
            Assert.Contains("The payment will be taken from Card: ****4242.", Do("tap Confirm"));
            // The first card attempt is declined because card payments are not yet marked as paid.
            Assert.Contains("toast: Top-up unsuccessful", Do("tap Confirm"));
            SetCardPaymentsPaid();
            // After SetCardPaymentsPaid, the same confirmation succeeds.
            var services = Do("tap Confirm", "tap Confirm");
            Assert.Contains("toast: Your top-up has been added.", services);
            Assert.Contains("3 GB Data | 1.50 GB left", services);
        }

        [Fact]
        public void HostedCardPageCancelsHomeAndAPaymentBillingDeclinesShowsTheOrder()
        {
            SignIn(Ciaran, CiaranPassword);
            // Ciaran has no stored card here, so Confirm opens the hosted card page.
            var page = Do("tap Add top-up", "tap €20 Top-up", "tap Confirm");
            Assert.Contains("web: Card payment · €20 Top-up: EUR 20.00 · [Pay] · Cancel", page);
            Assert.Contains("[Overview]", Do("tap Cancel"));

            // The order id is group 1 of the gateway path found in the page text, and the decline
            // message must repeat it.
            var order = Regex.Match(Do("tap Add top-up", "tap €20 Top-up", "tap Confirm"), "/gateway/v1/(\\w+)\\)").Groups[1].Value;
            Assert.Contains("! Top-up unsuccessful: Top-up unsuccessful" + Environment.NewLine + order, Do("tap Pay"));
            Assert.Contains("[Overview]", Do("tap OK"));

            SetCardPaymentsPaid();
            var paid = Do("tap Add top-up", "tap €20 Top-up", "tap Confirm", "tap Pay");
            Assert.Contains("toast: Your top-up has been added.", paid);
            Assert.Contains("[Overview]", Do("tap Done"));
        }

        [Fact]
        public void CybersourceFormIsSignedAgainForTheGatewayAndTheCardCanBeStored()
        {
            // Copies the server's embedded seed, sets the gateway type to cybersource, writes the
            // copy to the data folder and restarts the server from it.
            var seed = JObject.Parse(new StreamReader(typeof(Selfcare.SelfcareServer).Assembly.GetManifestResourceStream("seed.json")).ReadToEnd());
            seed["config"]["gatewayPaymentType"] = "cybersource";
            var file = Path.Combine(DeviceServices.DataFolder, "seed.json");
            File.WriteAllText(file, seed.ToString());
            StopServer();
            StartServer(seed: file);
            SetCardPaymentsPaid();
            SignIn(Ciaran, CiaranPassword);
            var page = Do("tap Add top-up", "tap €20 Top-up", "tap Store this card", "tap Confirm");
            Assert.Contains("web: Card payment · €20 Top-up: EUR 20.00", page);
            Do("tap Pay");
            Assert.True(Screen.WaitFor("toast: Your top-up has been added."));
            // Ticking "Store this card" makes the card ending 1111 an option on the next top-up.
            Assert.Contains("Card: ****1111", Do("tap Done", "tap Add top-up", "tap €10 Top-up"));
        }

        [Fact]
        public void WithoutAStoredCardTheLinkOpensTheSelfCareWebsite()
        {
            SignIn(Ciaran, CiaranPassword);
            var url = Environment.GetEnvironmentVariable("PELREVEL_SELF_SERVICE_URL");
            // With no stored card, the link opens the address given in PELREVEL_SELF_SERVICE_URL.
            Assert.Contains("» opens " + url, Do("tap Add top-up", "tap €10 Top-up", "tap self-service"));
        }

        [Fact]
        public void GiftChecksTheNumberTakesAContactKeepsTheMessageShortAndReachesTheOtherLine()
        {
            SignIn();
            Push((overview, nav) => new AddGiftingToBooster(overview, overview.PrimaryServiceItem));
            Assert.Contains("Please enter a valid mobile number.", Do("tap Continue"));
            // The user's own number and 0800000000 are both refused before any offers are listed.
            Assert.Contains("You cannot send a gift to your own number.", Do("type 1 = 0831112222", "tap Continue"));
            Assert.Contains("This number cannot receive a gift.", Do("type 1 = 0800000000", "tap Continue"));
            // A number picked from the phonebook with spaces is accepted, and the offers for it
            // are listed.
            Assert.Contains("• €10.00 | €10 Top-up", Do("tap phonebook", "answer 086 987 6543", "tap Continue"));
            // Continuing again must not list the offer a second time.
            Assert.Single(Regex.Matches(Do("tap Continue"), "€10 Top-up"));
            // A refused number clears the offer list.
            Assert.DoesNotContain("€10 Top-up", Do("type 1 = 0800000000", "tap Continue"));
            Assert.Contains("• €10.00 | €10 Top-up", Do("tap phonebook", "answer 086 987 6543", "tap Continue"));
            var gift = Do("tap €10 Top-up", "type Write a message = " + new string('x', 100));
            // A message of 100 characters is cut to 80.
            Assert.Contains("'" + new string('x', 80) + "'", gift);
            SetCardPaymentsPaid();
            Assert.Contains("toast: Your top-up has been added.", Do("tap Card: ****4242", "tap Confirm", "tap Confirm"));
            // Signs in as the receiving line to see the gift arrive.
            Do("menu", "tap Log out", "tap Log in", "signin " + Ciaran + " " + CiaranPassword, "tap Skip");
            Assert.Contains("€25.50 left", Do("tap Add top-up"));
        }

        [Fact]
        public void TransferRefusesTooMuchRoundsTheAmountAndMovesItToTheOtherLine()
        {
            SignIn(Ciaran, CiaranPassword);
            // The view model is built on the UI thread with no navigation. 2.5 on the Minutes
            // balance ends as 2.
            var minutes = HeadlessPlatform.Ui.Get(() => new TransferBalanceViewModel(null, BalanceOf("Minutes")) { TransferValue = 2.5 });
            Assert.Equal(2, minutes.TransferValue);

            Push((overview, nav) => new BalanceTransferPage(nav, BalanceOf("Credit")));
            Assert.Contains("Please enter a valid mobile number.", Do("tap Continue"));
            Assert.Contains("This number is not eligible for a balance transfer.", Do("type 1 = 0871234567", "tap Continue"));
            // The number is accepted and the limit shown is the whole €20.00 credit.
            Assert.Contains("20 out of €20.00", Do("type 1 = 0831112222", "tap Continue"));
            // 25 is over the €20.00 limit, so the field is set back to 20.
            Assert.Contains("field 20 out of €20.00: '20'", Do("type 2 = 25"));
            var popup = Do("type 2 = 12.346", "tap Submit");
            // 12.346 becomes 12.35, and €20.00 − €12.35 = €7.65 remains.
            Assert.Matches("Transfer amount\\s+12.35\\s+Remaining balance\\s+7.65", popup);
            Assert.Contains("toast: Your balance has been transferred.", Do("tap Confirm"));
            Assert.Contains("€3.15 left", Do("refresh", "tap Add top-up"));
            Do("back", "menu", "tap Log out", "tap Log in", "signin " + Aoife + " " + AoifePassword, "tap Skip");
            // The receiving line had €6.20, and €6.20 + €12.35 = €18.55.
            Assert.Contains("Credit | €18.55 left", Do("tap Services"));
        }

        [Fact]
        public void BillPaymentStartsAtTheAmountOwedIsDeclinedUntilBillingTakesCardsThenClearsIt()
        {
            SignIn();
            Push((overview, nav) => new MakePaymentPage());
            // The amount field starts at the €86.40 owed.
            Assert.Contains("field Enter amount: '86.40'", Screen.Show());
            Assert.Contains("The payment will be taken from Card: ****4242.", Do("tap Pay now"));
            Assert.Contains("toast: Payment failed", Do("tap Confirm"));
            SetCardPaymentsPaid();
            Assert.Contains("toast: Payment successful", Do("tap Pay now", "tap Confirm"));
            var payments = Do("tap Payments");
            Assert.Contains("Nothing outstanding", payments);
            Assert.Matches("• Paid on \\| .+ \\| €86.40", payments);
        }

        [Fact]
        public void BillPaymentRefusesAnAmountThatIsNotANumberAndWarnsOfPayingMoreThanIsOwed()
        {
            SignIn();
            Push((overview, nav) => new MakePaymentPage());
            Assert.Contains("toast: Please enter a valid payment amount.", Do("type Enter amount = ", "tap Pay now"));
            Assert.Contains("toast: Please enter a valid payment amount.", Do("type Enter amount = abc", "tap Pay now"));
            // €100 is more than the €86.40 due, so a warning is shown.
            Assert.Contains("You are paying more than the amount due. The payment", Do("type Enter amount = 100", "tap Pay now"));
        }

        [Fact]
        public void TransferFromAnotherLineOfTheAccountTakesThatLinesBalance()
        {
            SignIn();
            // Another line of the same account is found by number, and Single throws unless
            // exactly one matches.
            var family = BusinessManager.GetAllServices().Single(s => s.AccessNo == "0831112222");
            // The Credit balance comes from that line, so the transfer is taken from it and not
            // from the primary line.
            Push((overview, nav) => new BalanceTransferPage(nav, family.GetUniqueBalances().First(b => b.BalanceDescription == "Credit")));
            Do("type 1 = 0869876543", "tap Continue", "type 2 = 4", "tap Submit");
            Assert.Contains("toast: Your balance has been transferred.", Do("tap Confirm"));
        }

        /// <summary>
        /// Reads the balance with this description from the primary access number's service. First
        /// throws if there is none.
        /// </summary>
        private static BalanceItem BalanceOf(string description) =>
            BusinessManager.GetPrimaryService(BusinessManager.GetPrimaryAccessNumber()).GetUniqueBalances().First(b => b.BalanceDescription == description);
    }
}
