using StandIn;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchShowsTheEmptyMainPageAndTheWelcomeTipOnce()
        {
            // After this launch the main page must show no entries, no groups and a zero balance,
            // with the welcome prompt counted once.
            PhoneApp.LaunchFresh();

            Assert.Contains("navigated: /MainPage.xaml", Phone.Screen);
            Assert.Empty(PhoneApp.Main.Entries);
            Assert.Empty(PhoneApp.Main.GroupedEntries);
            Assert.Equal("$0.00", PhoneApp.Main.BalanceDisplay);
            Assert.Equal(1, PhoneApp.Count("prompt: Welcome to Metrowe"));

            Phone.Close();
            // Relaunching with Launch rather than LaunchFresh must navigate again but not prompt
            // again, so navigations reach 2 while the welcome count stays at 1.
            PhoneApp.Launch();

            Assert.Equal(2, PhoneApp.Count("navigated: /MainPage.xaml"));
            Assert.Equal(1, PhoneApp.Count("prompt: Welcome to Metrowe"));
        }
    }
}
