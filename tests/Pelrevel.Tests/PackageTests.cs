/*
 * Checks the package details page, the change-options flow with its confirmation and upfront
 * charge, the component-group limits checked on save, and the renewal actions of a recurring
 * prepaid plan. Most steps are Screen commands. Where no command reaches a control, the test takes
 * the top page's view model and calls it on the UI thread, as the control would, then reads the
 * screen or waits for a toast. The server's card-payment switch and a restart from a changed seed
 * set up the cases. Plan reads the server's own copy of the plan to confirm what a renewal action
 * changed.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Headless;
using Pelrevel.ViewModels;
using Xunit;

namespace Pelrevel.Tests
{
    /// <summary>The package's products and charges, changing its options, and recurring prepaid plans.</summary>
    public class PackageTests : AppFixture
    {
        /// <summary>
        /// From the home tabs: opens the package through the GSM product, then Change options and
        /// Standalone Products, then runs the given taps; answers the screen after the last one.
        /// </summary>
        private string ChangeOptions(params string[] taps) =>
            Do(new[] { "tap GSM", "tap Change options", "tap Standalone Products" }.Concat(taps).ToArray());

        /// <summary>
        /// Reads the binding context of the last page in the top page's chain on the UI thread; the
        /// cast throws if that page's view model is not a T.
        /// </summary>
        private static T ViewModelOf<T>() => HeadlessPlatform.Ui.Get(() => (T)HeadlessWindow.Chain(HeadlessWindow.TopPage()).Last().BindingContext);

        /// <summary>Runs an action of the page's view model on the UI thread, as its control would, and answers the toast it shows.</summary>
        private bool Toasts(Action action, string toast)
        {
            Do("show");
            HeadlessPlatform.Ui.Invoke(action);
            // The action may start work it does not wait for, since the callers discard
            // SaveChanges' task, so the toast is waited for rather than read once.
            return Screen.WaitFor("toast: " + toast);
        }

        [Fact]
        public void ThePackageOpensFromTheProductNameAndAServiceWithoutOneGoesBack()
        {
            SignIn();
            var package = Do("tap GSM");
            // The pattern fixes the order: package name, monthly price, its products, then the
            // Change options button. The option that has not been added is not listed.
            Assert.Matches("== Package details ==[\\s\\S]*Home & Mobile Bundle[\\s\\S]*€60.00 per month[\\s\\S]*Fibre 500[\\s\\S]*International minutes[\\s\\S]*\\[Change options\\]", package);
            Assert.DoesNotContain("Cloud storage 50GB", package);
            // Package details on the Services tab, for a service with no package, shows a toast
            // and stays on Services.
            var services = Do("back", "tap Services", "tap Package details");
            Assert.Contains("toast: Package details could not be found.", services);
            Assert.Contains("[Services]", services);

            // A group that lists an optional product before its primary one still lists the primary one.
            Do("menu", "tap Log out");
            // Marks the first product of package 400100's first component group as not primary, so
            // the group lists an optional product before its primary one.
            RestartServer(seed => seed["customers"][0]["packages"]["400100"]["topLevelItems"][0]["compGroupsForProducts"][0]["products"][0]["primaryService"] = false);
            SignIn();
            Assert.Matches("Core services[\\s\\S]*Fibre 500[\\s\\S]*Mobile Unlimited Talk", Do("tap GSM"));
        }

        [Fact]
        public void AddingAnOptionChangesThePackage()
        {
            SignIn();
            // Ticking the option changes the total to €147.00; Save changes lists it with its
            // €2.00 monthly price, and Confirm saves it and returns to the package.
            Assert.Contains("€147.00", ChangeOptions("tap Cloud storage 50GB"));
            Assert.Matches("Added items\\s+Cloud storage 50GB\\s+€2.00 per month", Do("tap Save changes"));
            var package = Do("tap Confirm");
            Assert.Contains("toast: Your option changes have been saved.", package);
            Assert.Matches("== Package details ==[\\s\\S]*Cloud storage 50GB", package);
        }

        [Fact]
        public void AnUpfrontChargeOnTheStoredCardIsSavedOnlyOnceTheCardPays()
        {
            SignIn();
            Assert.Matches("Payable now\\s+€10.00", ChangeOptions("tap EU roaming pass", "tap Save changes"));
            // The first Confirm names the stored card. The second fails while the server's card
            // payments are not yet paid; once they are, the card is picked again and both confirms
            // succeed.
            Assert.Contains("The payment will be taken from Card: ****4242.", Do("tap Confirm"));
            Assert.Contains("toast: Your changes could not be saved.", Do("tap Confirm"));
            SetCardPaymentsPaid();
            var package = Do("tap Card: ****4242", "tap Confirm", "tap Confirm");
            Assert.Contains("toast: Your option changes have been saved.", package);
            Assert.Contains("EU roaming pass", package);
        }

        [Fact]
        public void TheGatewaysPagePaysTheUpfrontChargeAndARadioChoiceSwapsTheSpeed()
        {
            SetCardPaymentsPaid();
            SignIn();
            var confirmation = ChangeOptions("tap 1Gb speed", "tap Save changes");
            Assert.Matches("Payable now\\s+€25.00", confirmation);
            // The speeds form a radio group: picking 1Gb speed puts 500Mb speed under the removed
            // items.
            Assert.Matches("Added items\\s+1Gb speed[\\s\\S]*Removed items\\s+500Mb speed", confirmation);
            Assert.Contains("web: Card payment", Do("tap Pay with a new card", "tap Confirm"));
            Assert.Contains("toast: Your option changes have been saved.", Do("tap Pay"));
            // Only SPD1000 has an equipUid above zero among the BBSPEED group's products, so it
            // alone belongs to the package.
            var speeds = BusinessManager.GetServiceAndPackageDetails(400100).TopLevelItems[0].CompGroupsForProducts.Single(g => g.CompGroupCode == "BBSPEED").Products;
            Assert.Equal(new[] { "SPD1000" }, speeds.Where(p => p.equipUid > 0).Select(p => p.productCode));
        }

        [Fact]
        public void SavingChecksEachComponentGroupAgainstItsLimits()
        {
            SignIn();
            Assert.Contains("toast: No changes were made.", ChangeOptions("tap Save changes"));
            var options = ViewModelOf<ChangeOptionsViewModel>();
            // Single throws unless exactly one row has that description.
            DetailsForProductsForChangeOptionsViewModel Row(string name) =>
                options.ProductsGrouped.OfType<DetailsForProductsForChangeOptionsViewModel>().Single(p => p.ProductDescription == name);
            // Setting the checkbox and then calling PerformChangeOptionOperations is what the
            // row's control does; that call updates the other rows' enabled state.
            void Select(string name, bool on)
            {
                Row(name).IsProductSelected = on;
                options.PerformChangeOptionOperations(Row(name));
            }

            // At the group's maximum the unselected rows cannot be picked; below it again they can.
            HeadlessPlatform.Ui.Invoke(() => Select("Cloud storage 50GB", true));
            Assert.False(Row("EU roaming pass").IsProductSelectionControlEnabled);
            HeadlessPlatform.Ui.Invoke(() => Select("Cloud storage 50GB", false));
            Assert.True(Row("EU roaming pass").IsProductSelectionControlEnabled);

            // Setting IsProductSelected directly ignores the disabled state, so both options end
            // up selected and the group is over its maximum.
            HeadlessPlatform.Ui.Invoke(() => { Select("Cloud storage 50GB", true); Select("EU roaming pass", true); });
            Assert.True(Toasts(() => _ = options.SaveChanges(), "Too many products are selected in Mobile add-ons."));

            // Clearing 500Mb speed leaves Broadband speed below its minimum; the failed save keeps
            // the Change options page open.
            HeadlessPlatform.Ui.Invoke(() => { Select("Cloud storage 50GB", false); Select("EU roaming pass", false); Select("500Mb speed", false); });
            Assert.True(Toasts(() => _ = options.SaveChanges(), "Not enough products are selected in Broadband speed."));
            Assert.Contains("== Change options ==", Screen.Show());
        }

        [Fact]
        public void RecurringPrepaidRenewalStopsStartsAndThePlanRestartsOnTheServer()
        {
            SignIn(Ciaran, CiaranPassword);
            // The plan's package lists the line it renews; its renewal buttons show there when the switch is On.
            Assert.Matches("Prepay Smart 15\\s+0869876543", Do("tap GSM"));
            Do("back", "tap Services");
            var services = ViewModelOf<ServiceViewModel>();
            // Ciaran's account has one service, the plan, so Single finds it.
            var plan = BusinessManager.GetAllServices().Single();

            string Toggle(Action<ServiceItem> action)
            {
                HeadlessPlatform.Ui.Invoke(() => action(plan));
                // After the action, "show" brings up its dialog and "tap Confirm" accepts it.
                return Do("show", "tap Confirm");
            }

            Assert.Contains("toast: Renewal has been stopped.", Toggle(services.StopRenewal));
            Assert.False((bool)Plan()["recurEnabled"]);
            Assert.Contains("toast: Renewal has been started.", Toggle(services.StartRenewal));
            Assert.True((bool)Plan()["recurEnabled"]);
            // The plan is stopped first, so the restart is checked for turning renewal back on.
            Toggle(services.StopRenewal);
            Assert.Contains("toast: Your plan has been restarted.", Toggle(services.RestartPlan));
            Assert.True((bool)Plan()["recurEnabled"]);
        }

        /// <summary>The plan as the server keeps it.</summary>
        private static JToken Plan()
        {
            using (var client = new HttpClient())
            {
                // The same Basic auth string the app sends; the call blocks on Result. Single
                // holds only while the signed-in user has exactly one service.
                client.DefaultRequestHeaders.Add("Authorization", "Basic " + BusinessManager.GetAuth().Token.GetAuthString());
                var answer = client.GetStringAsync(Environment.GetEnvironmentVariable("PELREVEL_BASE_SERVER_URL") + "/services/v1").Result;
                return JObject.Parse(answer)["services"].Single();
            }
        }
    }
}
