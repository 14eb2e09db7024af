/*
 * Exercises the entry, person, all-people and about pages. Each is reached from the main page by
 * selecting a list item or tapping an app bar item, and the tests check its view model and the
 * tasks, toasts and message boxes written to Phone.Screen. Open navigates from whatever page is
 * current to a raw URI, which reaches pages by ids that no list offers, such as a paid or unknown
 * entry.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using metrOWE;
using metrOWE.ViewModels;
using metrOWE.Views;
using StandIn;
using Xunit;

namespace Tests
{
    public class PageTests
    {
        private static void Open(string uri)
        {
            Phone.Do(() => PhoneApp.Page.NavigationService.Navigate(new Uri(uri, UriKind.Relative)));
        }

        /// <summary>
        /// Selecting the first row of the main page's entry list opens the entry page; its
        /// DataContext is returned. The main page must be showing when this is called.
        /// </summary>
        private static EntryViewModel OpenFirstEntry()
        {
            Phone.Do(() => PhoneApp.Find<ListBox>("entryList").SelectedItem = PhoneApp.Main.Entries[0]);
            return (EntryViewModel)PhoneApp.Page.DataContext;
        }

        [Fact]
        public void EntryPageShowsTheEntryAndPaysIt()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee", "ann@example.com");
            PhoneApp.AddEntry("8", true, "Ann Lee");
            var model = OpenFirstEntry();
            var id = model.EntryInfo.Id;

            // The message uses the contact's full name. The description "lunch" comes from
            // PhoneApp.AddEntry.
            Assert.Equal("Ann Lee owes you", model.EntryInfo.PersonDisplayMessage);
            Assert.Equal("lunch", model.EntryInfo.Description);
            Phone.Tap(PhoneApp.Bar("email reminder"));
            // The reminder goes to the contact's address with the amount formatted as $8.00. Line
            // breaks appear in the logged text as a literal backslash and n.
            Assert.StartsWith("task: e-mail to ann@example.com | $8.00 for lunch | Hey Ann,\\n\\nJust a quick reminder you owe me $8.00 for lunch from just now", Phone.Screen.Last());

            Phone.Tap(PhoneApp.Bar("paid"));
            Assert.Contains("toast: Entry Paid | Well done!", Phone.Screen);
            Assert.True(model.EntryInfo.IsCompleted);
            // After paying, cancel leaves the entry page, and the main list no longer shows the
            // entry.
            Phone.Tap(PhoneApp.Bar("cancel"));
            Assert.Empty(PhoneApp.Main.Entries);

            Open("/Views/EntryView.xaml?entryid=" + id);
            // Reopening the completed entry by id shows the page with its app bar hidden.
            Assert.False(PhoneApp.Page.ApplicationBar.IsVisible);
        }

        [Fact]
        public void EntryPageDeletesAfterAsking()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee");
            PhoneApp.AddEntry("8", false, "Ann Lee");
            OpenFirstEntry();

            // With Cancel the entry page stays. The next tap has no Cancel set, and it deletes the
            // entry and returns to the main page.
            Phone.MessageBoxAnswer = MessageBoxResult.Cancel;
            Phone.Tap(PhoneApp.Bar("delete"));
            Assert.IsType<EntryView>(PhoneApp.Page);
            Phone.Tap(PhoneApp.Bar("delete"));
            Assert.IsType<MainPage>(PhoneApp.Page);
            Assert.Empty(PhoneApp.Main.Entries);
            Assert.Equal("$0.00", PhoneApp.Main.BalanceDisplay);
        }

        [Fact]
        public void EntryPageErrorPaths()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee");
            PhoneApp.AddEntry("8", false, "Ann Lee");
            OpenFirstEntry();

            // This contact has no e-mail address, so the reminder is refused with a message box.
            Phone.Tap(PhoneApp.Bar("email reminder"));
            Assert.Equal("message box:  | Unable to send reminder email -> OK", Phone.Screen.Last());

            // An id that matches no entry sends the page back to the main page, and nothing is
            // logged as a crash.
            Open("/Views/EntryView.xaml?entryid=999");
            Assert.IsType<MainPage>(PhoneApp.Page);
            Assert.DoesNotContain(Phone.Screen, line => line.StartsWith("crashed"));
        }

        [Fact]
        public void PersonPageShowsTheBalanceAndHistoryAndPaysAll()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee", "ann@example.com");
            PhoneApp.AddEntry("30", true, "Ann Lee");
            Phone.Do(() => PhoneApp.Find<ListBox>("personList").SelectedItem = PhoneApp.Main.GroupedEntries[0]);
            // "Add" on the person page opens the add-entry page with Ann already picked. That
            // entry is then made as a borrow of 10 with no description.
            Phone.Tap(PhoneApp.Bar("add"));
            Assert.Equal(new[] { "Ann Lee" }, ((AddEntryViewModel)PhoneApp.Page.DataContext).Contacts.Select(c => c.DisplayName));
            Phone.Tap(PhoneApp.Find<Button>("btnBorrow"));
            Phone.Do(() => PhoneApp.Find<TextBox>("txtAmount").Text = "10");
            Phone.Tap(PhoneApp.Bar("save"));
            Phone.Do(() => PhoneApp.Find<ListBox>("personList").SelectedItem = PhoneApp.Main.GroupedEntries[0]);
            var model = (PersonViewModel)PhoneApp.Page.DataContext;

            // 30 lent − 10 borrowed = 20 in Ann's favour. The label uses her first name only.
            Assert.Equal("Ann owes you", model.PersonBalanceLabel);
            Assert.Equal("$20.00", model.PersonBalanceDisplay);
            Assert.Equal(1, model.TimesBorrowedFrom);
            Assert.Equal(1, model.TimesLendTo);
            // History lists the newer, borrowed entry first.
            Assert.Equal(new[] { "-$10.00", "$30.00" }, model.Entries.Select(e => e.AmountDisplay));

            Phone.Tap(PhoneApp.Bar("email reminder"));
            // Each open entry is listed with a bullet. The borrow set no description, so "no
            // description" is shown for it.
            Assert.Contains(" • -$10.00 for no description", Phone.Screen.Last());
            var paidId = model.Entries[1].Id;
            Phone.Hold(model.Entries[1], "paid");
            var paidDate = PhoneApp.CompletedDate(paidId);
            // Paying the 30 leaves −10, which flips the label to "you owe Ann".
            Assert.Equal("you owe Ann", model.PersonBalanceLabel);
            Phone.Do(() => PhoneApp.Find<ListBox>("entryList").SelectedItem = model.Entries[0]);
            Assert.IsType<EntryView>(PhoneApp.Page);
            Phone.Back();

            Phone.Tap(PhoneApp.Bar("pay all"));
            Assert.Contains("toast: All Paid | Well done!", Phone.Screen);
            Assert.Equal("$0.00", model.PersonBalanceDisplay);
            // "Pay all" settles only the remaining entry, so the earlier paid date stays as it
            // was.
            Assert.Equal(paidDate, PhoneApp.CompletedDate(paidId));
            // With nothing left open, the "pay all" item is gone, so Bar's Single throws.
            Assert.Throws<InvalidOperationException>(() => PhoneApp.Bar("pay all"));
        }

        [Fact]
        public void AllPeopleGroupsByFirstLetterAndOpensAPerson()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("bob");
            PhoneApp.Contact("9 Lives");
            PhoneApp.Contact("Ann Lee");
            PhoneApp.AddEntry("1", true, "bob", "9 Lives", "Ann Lee");
            Phone.Tap(PhoneApp.Bar("all people"));
            var model = (AllPeopleViewModel)PhoneApp.Page.DataContext;

            // There are 27 groups, "#" for names that do not start with a letter and then a to z,
            // all shown even when empty. "bob" sorts under b regardless of its lower case.
            Assert.Equal("#abcdefghijklmnopqrstuvwxyz", string.Concat(model.People.Select(g => g.Title)));
            Assert.Equal("9 Lives", model.People[0].Single().DisplayName);
            Assert.Equal("bob", model.People[2].Single().DisplayName);

            var list = PhoneApp.Find<LongListSelector>("lstMain");
            // People[1] is the "a" group, which holds Ann Lee.
            Phone.Do(() => list.SelectedItem = model.People[1][0]);
            Assert.Equal("Ann Lee", ((PersonViewModel)PhoneApp.Page.DataContext).Person.DisplayName);
            Phone.Back();
            // On return the selection is cleared.
            Assert.Null(list.SelectedItem);
        }

        [Fact]
        public void AboutSendsFeedbackAndOpensTheReview()
        {
            PhoneApp.LaunchFresh();
            Phone.Tap(PhoneApp.Bar("about"));

            Phone.Tap(PhoneApp.Find<Button>("btnSendEmail"));
            // The feedback mail has a fixed subject and an empty body.
            Assert.Equal("task: e-mail to feedback@metrowe.example | Metrowe Feedback | ", Phone.Screen.Last());
            Phone.Tap(PhoneApp.Find<Button>("btnReview"));
            Assert.Equal("task: store review", Phone.Screen.Last());
        }
    }
}
