/*
 * Drives the signed-in home screen through AppFixture's text commands and checks what it shows:
 * the overview tab with the account holder, the balance cards of each group, and the services
 * list. Each test starts at the landing page through SignIn. The last test also logs out, restarts
 * the server on the same port from a seed with three added services, and signs in again to check
 * that the longer list loads as it scrolls.
 */
using Newtonsoft.Json.Linq;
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
            // The first card of the default group is Anytime minutes; a swipe left moves to the
            // Texts card, and picking the Spend group replaces the cards with that group's.
            Assert.Matches("<Anytime minutes>\\s+<107 minutes used>", SignIn());
            Assert.Matches("<Texts>\\s+<214 used>", Do("swipe left"));
            Assert.Matches("<Out of bundle spend>\\s+<€23.75 spent>", Do("pick Balance group = Spend"));
        }

        [Fact]
        public void TheServicesTabListsTheOneServiceOfOneAccountAndAllFourOfTheNext()
        {
            Assert.Matches("<Credit>\\s+<€15.50 left>", SignIn(Ciaran, CiaranPassword));
            Assert.Contains("€10 Top-up", Do("tap boost"));
            var services = Do("back", "tap Services");
            Assert.Contains("• GSM | Ciaran's mobile", services);
            Assert.Contains("• Credit | €15.50 left", services);
            // Logging out and back in as Aoife by commands keeps the same running app; the
            // services tab is then scrolled twice before all four of her services are looked for.
            Do("menu", "tap Log out", "tap Log in", "signin " + Aoife + " " + AoifePassword, "tap Skip");
            services = Do("tap Services", "scroll", "scroll");
            foreach (var service in new[] { "Home phone", "Family mobile", "Aoife's mobile", "Home broadband" })
                Assert.Contains(service, services);

            // Past five services the next ones come in below them as the list scrolls.
            Do("menu", "tap Log out");
            // The seed's first customer gets three copies of its second service, for i = 2 to 4:
            // "Home phone 2" gets equipUid 500112, access number 015550002 and id SVC-500112, and
            // so on up to 4, so each copy differs from the others.
            RestartServer(seed =>
            {
                var list = (JArray)seed["customers"][0]["services"];
                for (int i = 2; i <= 4; i++)
                {
                    var copy = list[1].DeepClone();
                    copy["identifier"] = "Home phone " + i;
                    copy["equipUid"] = 500110 + i;
                    copy["accessNo"] = "01555000" + i;
                    copy["id"] = "SVC-50011" + i;
                    list.Add(copy);
                }
            });
            SignIn();
            // Before any scroll the last added service is not on the screen; four scrolls bring it
            // and the others in.
            Assert.DoesNotContain("Home phone 4", Do("tap Services"));
            services = Do("scroll", "scroll", "scroll", "scroll");
            foreach (var service in new[] { "Aoife's mobile", "Home broadband", "Family mobile", "Home phone 2", "Home phone 3", "Home phone 4" })
                Assert.Contains(service, services);
        }
    }
}
