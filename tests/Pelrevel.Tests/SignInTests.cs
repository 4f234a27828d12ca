using System.Threading.Tasks;
using pelrevel.mobile.BusinessLayer;
using Xunit;

namespace Pelrevel.Tests
{
    /// <summary>Sign-in through the Keycloak stand-in and LoginManager, and the refusals the login page shows.</summary>
    public class SignInTests : SelfcareServerFixture
    {
        [Fact]
        public async Task RefusedLoginsAnswerTheCodesTheLoginPageShows()
        {
            StartServer();
            await SignIn(Aoife, AoifePassword);
            // A wrong password gets 460 and leaves no login details stored.
            Assert.Equal(460, LoginManager.Login(Aoife, "Wrong#2025").StatusCode);
            Assert.Null(BusinessManager.GetLoginDetails());

            var locked = LoginManager.Login("locked.user@example.com", await SignIn("locked.user@example.com", "Locked#2025"));
            Assert.Equal(461, locked.StatusCode);
            Assert.Equal(900, locked.LockOutSeconds);
            Assert.Equal(462, LoginManager.Login("no.services@example.com", await SignIn("no.services@example.com", "NoServices#2025")).StatusCode);
        }

        [Fact]
        public async Task AnExpiredTokenIsRefreshedAndTheCallRepeated()
        {
            StartServer(tokenLifetime: 3);
            Assert.Equal(200, LoginManager.Login(Aoife, await SignIn(Aoife, AoifePassword)).StatusCode);
            var session = BusinessManager.GetAuth().Token.token;
            // Waits past the 3-second token lifetime, so the next call meets an expired token.
            await Task.Delay(3500);
            Assert.Equal(4, BusinessManager.GetIssueTypes().Count);
            // The call still answered, and it now uses a different token than before.
            Assert.NotEqual(session, BusinessManager.GetAuth().Token.token);
        }
    }
}
