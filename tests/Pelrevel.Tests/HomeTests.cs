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

        [Fact]
        public void TheOverviewCardsShowTheBalancesOfTheGroup()
        {
            // The first card is the first balance of the group. Swiping shows the next card, and
            // picking another group replaces the cards.
            Assert.Matches("<Anytime minutes>\\s+<107 minutes used>", SignIn());
            Assert.Matches("<Texts>\\s+<214 used>", Do("swipe left"));
            Assert.Matches("<Out of bundle spend>\\s+<€23.75 spent>", Do("pick Balance group = Spend"));
        }

        [Fact]
        public void TheServicesTabListsTheOneServiceOfOneAccountAndAllFourOfTheNext()
        {
            // This account has a single service, with a credit balance and a boost button.
            Assert.Matches("<Credit>\\s+<€15.50 left>", SignIn(Ciaran, CiaranPassword));
            Assert.Contains("€10 Top-up", Do("tap boost"));
            var services = Do("back", "tap Services");
            Assert.Contains("• GSM | Ciaran's mobile", services);
            Assert.Contains("• Credit | €15.50 left", services);
            Do("menu", "tap Log out", "tap Log in", "signin " + Aoife + " " + AoifePassword, "tap Skip");
            // Two scrolls are needed before all four of this account's services have been listed.
            services = Do("tap Services", "scroll", "scroll");
            foreach (var service in new[] { "Home phone", "Family mobile", "Aoife's mobile", "Home broadband" })
                Assert.Contains(service, services);
        }
    }
}
