/*
 * Checks what the app shows around launches: the review prompt, the crash report prompt and the
 * live tile images. Restart closes and relaunches the app without clearing isolated storage or
 * Phone.Screen. Because of that, whatever the app saved survives, and the Count results add up
 * over every launch since LaunchFresh.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using StandIn;
using Xunit;

namespace Tests
{
    public class PromptTests
    {
        private static void Restart()
        {
            Phone.Close();
            PhoneApp.Launch();
        }

        [Fact]
        public void TheRatePromptNeedsTwoEntriesAndAPaymentAndShowsOnce()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee");
            PhoneApp.AddEntry("5", true, "Ann Lee");
            Phone.Hold(PhoneApp.Main.Entries[0], "paid");
            Restart();
            // One entry and one payment are not enough for the review prompt.
            Assert.Equal(0, PhoneApp.Count("prompt: Review Metrowe"));

            PhoneApp.AddEntry("6", true, "Ann Lee");

            // The second entry brings the review prompt, exactly once.
            Assert.Equal(1, PhoneApp.Count("prompt: Review Metrowe"));
            var prompt = Phone.Prompts.Last();
            Phone.Tap(prompt.ActionPopUpButtons[0]);
            Assert.Equal("task: store review", Phone.Screen.Last());
            Phone.Tap(prompt.ActionPopUpButtons[1]);
            Assert.DoesNotContain(prompt, Phone.Prompts);
            Restart();
            // After a restart neither count grows: the review prompt is not repeated, and the
            // welcome prompt was shown only on the fresh launch.
            Assert.Equal(1, PhoneApp.Count("prompt: Review Metrowe"));
            Assert.Equal(1, PhoneApp.Count("prompt: Welcome to Metrowe"));
        }

        [Fact]
        public void AFailedNavigationIsReportedOnTheNextMainPageVisitInsteadOfOtherPrompts()
        {
            PhoneApp.LaunchFresh();
            // Navigating to a page with no XAML resource fails inside the app's navigation
            // handling. The log is cleared so only the prompts of the next launch are counted.
            Phone.Do(() => PhoneApp.Page.NavigationService.Navigate(new Uri("/Views/Missing.xaml", UriKind.Relative)));
            Phone.Screen.Clear();
            Phone.Close();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.DeleteFile("AppEvents.txt");

            PhoneApp.Launch();

            Assert.Equal(0, PhoneApp.Count("prompt: Welcome to Metrowe"));
            var prompt = Phone.Prompts.Single();
            // The crash prompt is the only prompt on this launch, and it replaces the welcome
            // prompt.
            Assert.Equal("A crash happened previously", prompt.Title);
            Phone.Tap(prompt.ActionPopUpButtons[0]);
            var mail = Phone.Screen.Last();
            // The bug report starts with the app version and the handler name, and it carries the
            // loader's "No XAML resource" message.
            Assert.StartsWith("task: e-mail to bugreports@metrowe-support.example | Bug Report for Metrowe | App Version: 1.0.0.0\\nRootFrame_NavigationFailed\\n", mail);
            Assert.Contains("No XAML resource Views/Missing.xaml", mail);
            Restart();
            // The report prompt is not shown again after the next restart.
            Assert.Equal(1, PhoneApp.Count("prompt: A crash happened previously"));
        }

        [Fact]
        public void AnUnhandledExceptionCrashesTheAppAndIsReportedAfterTheRestart()
        {
            PhoneApp.LaunchFresh();

            Phone.Do(() => { throw new InvalidOperationException("boom"); });

            // The unhandled exception is logged as a crash, and the phone refuses further actions
            // until the app is launched again.
            Assert.Equal("crashed: InvalidOperationException: boom", Phone.Screen.Last());
            Assert.Throws<InvalidOperationException>(() => Phone.Do(() => { }));
            PhoneApp.Launch();
            Phone.Tap(Phone.Prompts.Single(p => p.Title == "A crash happened previously").ActionPopUpButtons[0]);
            Assert.Contains("UnHandled\\nboom\\nSystem.InvalidOperationException", Phone.Screen.Last());
        }

        [Fact]
        public void EachBalanceChangeUpdatesTheTile()
        {
            PhoneApp.LaunchFresh();
            // Before any entry exists, only the front tile image is set.
            Assert.Equal("tile: front isostore:/Shared/ShellContent/tile_front.jpg, back ", Phone.Screen.Last(l => l.StartsWith("tile")));
            PhoneApp.Contact("Ann Lee");

            PhoneApp.AddEntry("5", true, "Ann Lee");

            // A balance change writes both tile images to isolated storage and points the tile at
            // them.
            Assert.Equal("tile: front isostore:/Shared/ShellContent/tile_front.jpg, back isostore:/Shared/ShellContent/tile_back.jpg",
                Phone.Screen.Last(l => l.StartsWith("tile")));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                Assert.True(store.FileExists("Shared/ShellContent/tile_front.jpg"));
                Assert.True(store.FileExists("Shared/ShellContent/tile_back.jpg"));
            }
        }
    }
}
