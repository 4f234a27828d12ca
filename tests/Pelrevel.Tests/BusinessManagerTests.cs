using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.Models;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using pelrevel.mobile.Web;
using SqliteAsync.Services;
using Xunit;

namespace Pelrevel.Tests
{
    /// <summary>BusinessManager as the view models call it, against the self-care server stand-in.</summary>
    public class BusinessManagerTests : SelfcareServerFixture
    {
        [Fact]
        public async Task OverviewShowsTheAccountItsPrimaryServiceAndPartnerApps()
        {
            await LogIn(Aoife, AoifePassword);
            Assert.Equal("Byrne", BusinessManager.GetPersonalDetails().Name1);
            var mobile = BusinessManager.GetPrimaryService(BusinessManager.GetPrimaryAccessNumber());
            Assert.Equal("Aoife's mobile", mobile.Identifier);
            Assert.Equal(new[] { "Allowances", "Spend", "Loyalty" }, mobile.BalanceGroupNames);
            Assert.Equal(9663676416m, mobile.GetUniqueBalances().Single(b => b.UniqueId == "A-DATA").RemainingValue);
            Assert.Equal(2, mobile.GetSpendingLimits().Count);
            Assert.Equal(new[] { "DATA5G", "ROAM1G" }, mobile.AllBoostUps.Select(b => b.TariffCode));
            Assert.Equal(1200m, mobile.LoyaltyPointBalanceTotal);
            Assert.Contains(BusinessManager.GetMoreApp().thirdPartyApps, a => a.promoted == "Yes" && a.promotionImageUrl != null);
        }

        [Fact]
        public async Task BillsTheirPdfPaymentsAndTheStoredCardRead()
        {
            await LogIn(Aoife, AoifePassword);
            var bill = BusinessManager.GetBills().Single(b => b.BillId == 70012);
            Assert.Equal(86.4m, bill.BillBalance);
            Assert.Equal(4, bill.Categories.Count);
            var pdf = BusinessManager.GetBillPDF(70012).Content.ReadAsByteArrayAsync().Result;
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
            Assert.Equal(new[] { "DD", "CARD", "CASH", "CHEQUE" }, BusinessManager.GetPayments().Select(p => p.PayCode));
            Assert.Equal("CRD-88121", BusinessManager.GetPaymentCard().cardUID);
        }

        [Fact]
        public async Task UsageIsPagedFilteredAndSortedAsTheUsageScreensAsk()
        {
            await LogIn(Aoife, AoifePassword);
            Assert.Contains("DateRange", BusinessManager.GetFilters(true));
            var newest = BusinessManager.GetBalanceUsageDetails("SVC-500101", "A-MIN", "CALLS", 0, 2, "", "-datetime").UsageRecords;
            Assert.Equal(new[] { "0879998877", "442071234567" }, newest.Select(u => u.Destination));
            Assert.Empty(BusinessManager.GetBalanceUsageDetails("SVC-500101", "A-MIN", "CALLS", 6, 2, "", "-datetime").UsageRecords);
            var roaming = BusinessManager.GetBilledUsageDetails(70012, "CALLS", 0, 10, "&roamingOnly=True&country=FR", "").UsageRecords;
            Assert.Equal("France", Assert.Single(roaming).FullCountry);
            // Nothing at all to show is null: the "no usage" cell.
            Assert.Null(BusinessManager.GetBilledUsageDetails(70012, "CALLS", 0, 10, "&startDate=01/01/2030", ""));
        }

        [Fact]
        public async Task BoostUpsByCreditSpendTheCreditAndStoredCardPaymentsNeedPaying()
        {
            await LogIn(Ciaran, CiaranPassword);
            var line = BusinessManager.GetPrimaryAccessNumber();
            Assert.Equal(0, BusinessManager.PostBoostUp("DATA1G", "A", "1", line, true, false, "false", "true"));
            Assert.Equal(1000, BusinessManager.PostBoostUp("DATA5G", "A", "2", line, true, false, "false", "true"));
            var mobile = BusinessManager.GetAllServices().Single();
            Assert.Equal(10.5m, mobile.CreditBalanceTotal);
            Assert.Equal(4294967296m, mobile.GetUniqueBalances().Single(b => b.UniqueId == "C-DATA").RemainingValue);

            Assert.NotEqual(0, BusinessManager.PostBoostUp("MIN100", "A", "1", line, false, false, "false", "true"));
            SetCardPaymentsPaid();
            Assert.Equal(0, BusinessManager.PostBoostUp("MIN100", "A", "1", line, false, false, "false", "true"));
        }

        [Fact]
        public async Task PackageOptionsChangeAndTheNextReadShowsThem()
        {
            await LogIn(Aoife, AoifePassword);
            long package = BusinessManager.GetPrimaryService(BusinessManager.GetPrimaryAccessNumber()).PackageEquipUid;
            ProductDetailItem Product(string code) => BusinessManager.GetServiceAndPackageDetails(package).TopLevelItems.Single()
                .CompGroupsForProducts.SelectMany(g => g.Products).Single(p => p.productCode == code);
            Assert.True(BusinessManager.GetServiceAndPackageDetails(package).UpfrontPaymentRequired);
            Assert.Equal(0, Product("CLOUD50").equipUid);

            var added = new List<ProductDetailItem> { new ProductDetailItem { productCode = "CLOUD50", compGroupCode = "MOBADD" } };
            var removed = new List<ProductDetailItem> { new ProductDetailItem { productCode = "INTLMIN", compGroupCode = "MOBADD" } };
            Assert.Equal(0, BusinessManager.ChangePackageOptions(package, added, removed, new UpfrontPaymentsDetailItem()));
            Assert.NotEqual(0, Product("CLOUD50").equipUid);
            Assert.Equal(0, Product("INTLMIN").equipUid);
        }

        [Fact]
        public async Task IssuesAreRaisedAndAClosedOneReopensWithAReply()
        {
            await LogIn(Aoife, AoifePassword);
            Assert.Equal(9001, Assert.Single(BusinessManager.GetIssues(true, null, 0)).id);
            var type = BusinessManager.GetIssueTypes().Single(t => t.Code == "NET");
            var now = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            var text = new ReplyItem(new ResponderItem("Aoife Byrne", true), now, "No signal at home since Monday.");
            Assert.Equal(0, BusinessManager.CreateIssue(new IssueItem(-1, type.Description, type.Code, now, now, new List<ReplyItem> { text }, true, true, false, true, "500101")));
            Assert.Equal(text.message, Assert.Single(BusinessManager.GetIssues(true, 500101, 0)).replies[0].message);

            Assert.Equal(0, BusinessManager.ModifyIssue(9002, "500103", true, true, "It is dropping again."));
            Assert.Equal(3, Assert.Single(BusinessManager.GetIssues(true, 500103, 9002)).replies.Count);
        }

        [Fact]
        public async Task NetworkSettingsChangeUntilTheProvisioningLimit()
        {
            await LogIn(Aoife, AoifePassword);
            BusinessManager.NetworkServiceAccessNo = BusinessManager.GetPrimaryAccessNumber();
            bool VoicemailOn() => BusinessManager.GetNetworkServicesForUser(BusinessManager.NetworkServiceAccessNo).topLevelServices
                .Single(s => s.code == "VOICEMAIL").actions.Single().isSet.booleanValue;
            int Voicemail(string value) => BusinessManager.UpdateNetworkServicesForUser(new NetworkSettingsOP
            {
                accessNo = BusinessManager.NetworkServiceAccessNo, operationCode = "SET_VOICEMAIL",
                namedParams = new List<NamedParam> { new NamedParam { name = "VM_ENABLED", value = value } }
            });
            Assert.True(VoicemailOn());
            Assert.Equal(0, Voicemail("N"));
            Assert.False(VoicemailOn());
            // The seed's config allows 3 changes in 300 seconds.
            Assert.Equal(0, Voicemail("Y"));
            Assert.Equal(0, Voicemail("N"));
            Assert.Equal(-1, Voicemail("Y"));
        }

        [Fact]
        public async Task ReadsInsideTheRefreshIntervalAnswerTheStoredCopyAsDoFailedOnes()
        {
            await LogIn(Aoife, AoifePassword);
            Assert.Equal("0871234567", BusinessManager.GetPersonalDetails().PhoneNumber1);
            // Saved elsewhere (not through BusinessManager): the stored copy is answered until the interval ends.
            new RestService().RestCall<ApiResponse>("/user/details/v1", RestService.RestMethod.Put, BusinessManager.GetAuth().Token.GetAuthString(), true,
                new AccountUpdateDetails("PAPER", "aoife@example.net", "0870000000", "", true), true, false);
            Assert.Equal("0871234567", BusinessManager.GetPersonalDetails().PhoneNumber1);
            // A save through BusinessManager drops the stamp of the details it changes.
            Assert.Equal(0, BusinessManager.SaveAccountDetails("PAPER", "aoife@example.net", "0870000001", "", true));
            Assert.Equal("0870000001", BusinessManager.GetPersonalDetails().PhoneNumber1);

            StopServer();
            DatabaseService.Instance.RemoveRefreshDetails(StateInformation.RefreshType.UserDetails);
            Assert.Equal("aoife@example.net", BusinessManager.GetPersonalDetails().BillingEmailAddress);
            Assert.Equal("-256", BusinessManager.GetPaymentCard().cardUID);
        }
    }
}
