/*
 * Checks, without a server, the rules behind cached screens. RefreshManager allows a refresh only
 * once the Config interval for that data has passed since the last attempt, and Helper formats
 * amounts and balances by symbol position and unit system.
 */
using System;
using System.Globalization;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using SelfServicePCL.DataLayer;
using SqliteAsync.Services;
using Xunit;

namespace Pelrevel.Tests
{
    /// <summary>The rules under every cached screen: the store, the refresh intervals, and how amounts and balances read.</summary>
    public class StoreAndFormatTests
    {
        public StoreAndFormatTests()
        {
            Phone.Start();
            // en-GB fixes the separators the formatted strings expect, such as the comma in
            // £1,234.50.
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            DatabaseLayer.CreateAllTables();
        }

        [Fact]
        public void TheConfigsIntervalsDecideRefreshes()
        {
            DatabaseService.Instance.AddItem(new Config { RefreshBills = 60 });

            // An attempt 30 seconds ago is inside the 60-second bills interval, so no refresh is
            // allowed, while one 90 seconds ago is past it.
            RefreshManager.SetLastRefreshDateTime(new LastRefresh { Type = StateInformation.RefreshType.Bills, LastRefreshAttempt = DateTime.Now.AddSeconds(-30) });
            Assert.False(RefreshManager.RefreshAllowed(StateInformation.RefreshType.Bills));
            RefreshManager.SetLastRefreshDateTime(new LastRefresh { Type = StateInformation.RefreshType.Bills, LastRefreshAttempt = DateTime.Now.AddSeconds(-90) });
            Assert.True(RefreshManager.RefreshAllowed(StateInformation.RefreshType.Bills));
            // AlwaysRefresh is allowed whatever the stored attempts are.
            Assert.True(RefreshManager.RefreshAllowed(StateInformation.RefreshType.AlwaysRefresh));
        }

        [Fact]
        public void AmountsShowTheSymbolWhereTheAccountSaysAndTruncateLargeOnes()
        {
            Assert.Equal("£1,234.50", Helper.FormatAmount(1234.5m, "£", "Y"));
            // "Y" puts the symbol in front of the amount and "N" puts it after.
            Assert.Equal("-5.00€", Helper.FormatAmount(-5m, "€", "N"));
            // Above the cap of 100 the pence are dropped, while 99.99 is below the cap and keeps
            // them.
            Assert.Equal("£123", Helper.FormatAmount(123.45m, "£", "Y", 100m));
            Assert.Equal("£99.99", Helper.FormatAmount(99.99m, "£", "Y", 100m));
        }

        [Fact]
        public void BalancesReadInTheirUnitSystem()
        {
            Assert.Equal("2.00 GB", Helper.FormatBalance(2m * BalanceItem.Gb, "DATAVOLUME", null, null));
            Assert.Equal("512.00 MB", Helper.FormatBalance(512m * BalanceItem.Mb, "DATAVOLUME", null, null));
            // TIME is counted in seconds, so 5400 / 60 = 90 minutes, while 45 stays in seconds.
            Assert.Equal("90 minutes", Helper.FormatBalance(5400m, "TIME", null, null));
            Assert.Equal("45 seconds", Helper.FormatBalance(45m, "TIME", null, null));
            Assert.Equal("12", Helper.FormatBalance(12m, "QUANTITY", null, null));
            Assert.Equal("£7.25", Helper.FormatBalance(7.25m, "MONEY", "£", "Y"));
        }
    }
}
