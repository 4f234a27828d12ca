using Xunit;

namespace Pelrevel.Tests
{
    public class HomeTests : AppFixture
    {
        [Fact]
        public void KeycloakSignInShowsTheAccountOnTheHomeTabs()
        {
            var overview = SignIn();
            Assert.Contains("[Overview]", overview);
            Assert.Contains("Aoife Byrne", overview);
            Assert.Contains("Home broadband", Do("tap Services"));
            Assert.Contains("€81.20", Do("tap Bills"));
            Assert.Contains("€38.50", Do("tap Payments"));
        }
    }
}
