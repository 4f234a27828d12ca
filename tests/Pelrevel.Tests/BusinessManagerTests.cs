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
