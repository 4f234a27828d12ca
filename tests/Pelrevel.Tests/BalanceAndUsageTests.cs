/*
 * Drives the app through its text screen to cover switching service, a balance's details, top-ups
 * and usage, monthly and roaming spend limits saved on the server, a bill's usage, and the bill's
 * PDF. Each test signs in with AppFixture.SignIn, chains screen commands through Do, and checks
 * the text shown after the last one. A few tests also call the business layer or a view model
 * directly, or stop the server to see a failure.
 */
using System.IO;
using System.Text.RegularExpressions;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.Headless;
using Pelrevel.ViewModels;
using Xunit;

namespace Pelrevel.Tests
{
    /// <summary>Switching service, balance details with spend limits, usage of a balance or a bill, and the bill PDF.</summary>
    public class BalanceAndUsageTests : AppFixture
    {
        /// <summary>
        /// Counts usage rows, meaning bullets whose first cell starts with a date such as
        /// 05/03/2025, so neither the header "• &lt;Date/time&gt; | ..." nor "• No call usage" is
        /// counted.
        /// </summary>
        private static int UsageRows(string screen) => Regex.Matches(screen, @"• <\d\d/\d\d/\d{4} [\d:]+>").Count;

        [Fact]
        public void SwitchingServiceSignsInToItAndShowsItsOverview()
        {
            SignIn();
            // Opening the service picker lists every service, and the current one ends its row
            // with ✓.
            Assert.Contains("• Aoife's mobile | Mobile Unlimited Talk | 0871234567 | 100234 | ✓", Do("tap Aoife's mobile ▼"));
            var overview = Do("tap Family mobile");
            Assert.Contains("<Family mobile ▼>", overview);
            Assert.Contains("picker Balance group: Credit  of Credit / Allowances", overview);
            // The switch reaches the business layer too: the primary access number becomes the
            // family service's.
            Assert.Equal("0831112222", BusinessManager.GetPrimaryAccessNumber());
        }

        [Fact]
        public void BalanceDetailsListTheTopUpsAndOpenTheBoosterAndUsagePages()
        {
            SignIn();
            var details = Do("tap Services", "tap Credit");
            Assert.Contains("€6.20 left", details);
            Assert.DoesNotContain("Expires on", details);
            // The expiry appears only on the top-ups list, where each top-up shows what is left
            // out of what was added.
            Assert.Contains("• €6.20 out of €10.00 | Expires on 12/31/2030", Do("tap Top-ups"));
            Assert.Contains("• €10.00 | €10 Top-up | Adds €10 credit", Do("tap Add top-up"));
            Assert.Contains("• No call usage", Do("back", "tap View usage"));
        }

        [Fact]
        public void SpendLimitIsSetAndRemovedOnTheServer()
        {
            SignIn();
            Do("tap Services", "tap Out of bundle spend", "tap Change spend limits");
            var saved = Do("tap Monthly spend limit", "type Set limit = 75", "tap Save");
            Assert.Contains("toast: Your spend limit has been saved.", saved);
            // Spending €12.30 against the new €75 limit is 12.30 / 75 = 16.4%, shown as 16%.
            Assert.Contains("<16% of your monthly spend limit used>", saved);
            // Reopening the editor while a limit is in place and saving asks to remove the limit
            // before anything else happens.
            Assert.Contains("Do you want to remove this spend limit?", Do("tap Monthly spend limit", "tap Save"));
            Assert.Contains("<€12.30 spent, no limit set>", Do("tap Confirm"));
        }

        [Fact]
        public void SpendLimitsAreWholeAmountsAndAnOperatorLimitIsFixed()
        {
            SignIn();
            Do("tap Services", "tap Out of bundle spend", "tap Change spend limits", "tap Monthly spend limit");
            // A fractional amount and a negative amount are both refused with the same message.
            Assert.Contains("! Spend limit unsuccessful: Invalid amount", Do("type Set limit = 7.5", "tap Save"));
            Assert.Contains("! Spend limit unsuccessful: Invalid amount", Do("tap OK", "type Set limit = -5", "tap Save"));
            // Without a limit, an empty amount has nothing to remove.
            Do("tap OK", "type Set limit = ", "tap Save", "tap Confirm");
            // Once the limit is gone, an empty amount is reported as an error rather than offered
            // as a removal.
            Assert.Contains("! Spend limit unsuccessful: Enter a spend limit", Do("tap Monthly spend limit", "tap Save"));

            // OK closes the error and Cancel closes the editor, and the roaming limit can then be
            // read but not saved.
            var roaming = Do("tap OK", "tap Cancel", "tap Roaming spend limit");
            Assert.Contains("Set by operator", roaming);
            Assert.DoesNotContain("[Save]", roaming);
        }

        [Fact]
        public void BalanceUsagePagesWhenTheLastRowShowsAndIsSortedAndFilteredByTheServer()
        {
            SignIn();
            var usage = Do("tap Services", "tap Texts", "tap View usage");
            Assert.Contains("[SMS]", usage);
            Assert.DoesNotContain("[Calls]", usage);
            // The first page shows 12 rows, and scrolling to the last row loads the next page,
            // bringing the total to 14.
            Assert.Equal(12, UsageRows(usage));
            Assert.Equal(14, UsageRows(Do("scroll", "scroll")));

            // Sorted oldest first, the row right after the header is dated 05/03/2025.
            Assert.Matches(@"• <Date/time> \| <Called number> \| <Charges>\s+• <05/03/2025 [\d:]+>", Do("tap Sort", "tap Date (oldest first)"));
            // A balance's usage is one service's: no Service filter, which a bill's usage has.
            Assert.Matches(@"• Date range\s+• Location\s+• Called number", Do("tap Filter"));
            var filtered = Do("pick StartDatePicker = 2025-06-05", "pick EndDatePicker = 2025-06-08", "tap Done");
            // Filtering from 5 to 8 June leaves four rows, the first dated 06/05/2025.
            Assert.Equal(4, UsageRows(filtered));
            Assert.Matches(@"• <06/05/2025 [\d:]+> \| <0879998877>", filtered);
        }

        [Fact]
        public void UsageLocationFilterAsksForRoamingOrHomeRecords()
        {
            SignIn();
            // The June bill's usage has four rows, and the roaming and home filters below split
            // them 1 + 3.
            Assert.Equal(4, UsageRows(Do("tap Bills", "tap June", "tap View usage")));
            Assert.Matches(@"• Date range\s+• Service\s+• Location\s+• Called number", Do("tap Filter"));
            var roaming = Do("tap Location", "tap International roaming", "tap Done");
            Assert.Equal(1, UsageRows(roaming));
            Assert.Contains("<1m 35s> | <€1.20>", roaming);
            var home = Do("tap Filter", "tap Location", "tap Home", "tap Done");
            Assert.Equal(3, UsageRows(home));
            Assert.DoesNotContain("<1m 35s>", home);
        }

        [Fact]
        public void BillUsageFollowsTheBillPicker()
        {
            SignIn();
            var june = Do("tap Bills", "tap June", "tap View usage");
            Assert.Contains("picker Select bill: June  of June / May / April", june);
            Assert.Contains("05/01/2025 - 06/01/2025", june);
            // A bill's usage has all four category tabs, whereas the texts balance's usage shows
            // only SMS.
            Assert.Matches(@"\[Calls\]\s+\[SMS\]\s+\[Data\]\s+\[Other\]", june);
            var may = Do("pick Select bill = May");
            Assert.Contains("04/01/2025 - 05/01/2025", may);
            Assert.Contains("• No call usage", may);
            // Back to the later bill, the filter's dates are that bill's.
            Assert.Matches(@"StartDatePicker: 2025-05-01\s+To:\s+date EndDatePicker: 2025-06-01", Do("pick Select bill = June", "tap Filter"));
        }

        [Fact]
        public void BillPickerIgnoresAnIndexOutsideTheBills()
        {
            SignIn();
            var bills = BusinessManager.GetBills();
            var usage = new BillUsageViewModel(bills[0], bills);
            // The first call uses the starting index, then the index is set one past the last bill
            // and then to -1, and the bill stays the first one throughout.
            usage.BillDateIndexChangedAsync();
            usage.SelectedBillDateIndex = bills.Count;
            usage.BillDateIndexChangedAsync();
            usage.SelectedBillDateIndex = -1;
            usage.BillDateIndexChangedAsync();
            Assert.Equal(bills[0].BillId, usage.BillId);
        }

        [Fact]
        public void BillPdfIsSavedAndAFailedDownloadSaysSo()
        {
            SignIn();
            var path = Path.Combine(DeviceServices.DataFolder, "70012.pdf");
            Assert.Contains("opens " + path, Do("tap Bills", "tap June", "tap Download PDF"));
            Assert.StartsWith("%PDF", File.ReadAllText(path));
            StopServer();
            // With the server stopped, the same download shows a toast instead of opening a file.
            Assert.Contains("toast: The request could not be completed.", Do("tap Download PDF"));
        }
    }
}
