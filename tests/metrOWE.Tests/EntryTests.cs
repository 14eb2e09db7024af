using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using metrOWE;
using metrOWE.Phone;
using metrOWE.ViewModels;
using metrOWE.Views;
using Microsoft.Phone.UserData;
using StandIn;
using Xunit;

namespace Tests
{
    public class EntryTests
    {
        [Fact]
        public void SavingAnEntryWritesOneEntryPerPersonAndUpdatesTheBalance()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee", "ann@example.com").Picture = new byte[] { 1, 2, 3 };
            PhoneApp.Contact("Bob Roe");
            // This contact has only a first name and an empty last name. Pick matches display
            // names exactly, so the picker must list it as "Cy " with a trailing space.
            Phone.Contacts.Add(new Contact { CompleteName = new CompleteName { FirstName = "Cy", LastName = "" } });

            PhoneApp.AddEntry("12.50", true, "Ann Lee", "Bob Roe", "Cy ");

            Assert.IsType<MainPage>(PhoneApp.Page);
            Assert.Equal(3, PhoneApp.Main.Entries.Count);
            // Grouped names show the first name and the last initial. "Cy " keeps its trailing
            // space because its last name is empty.
            Assert.Equal(new[] { "Ann L.", "Bob R.", "Cy " }, PhoneApp.Main.GroupedEntries.Select(g => g.DisplayName));
            Assert.NotNull(PhoneApp.Main.GroupedEntries[0].Image);
            Assert.Null(PhoneApp.Main.GroupedEntries[1].Image);
            Assert.Equal("owed to you:", PhoneApp.Main.BalanceLabel);
            // Each of the three people is lent 12.50, so the balance is 3 × 12.50 = 37.50. It is
            // positive, which gives the "owed to you:" label.
            Assert.Equal("$37.50", PhoneApp.Main.BalanceDisplay);
        }

        [Fact]
        public void AddEntryRefusesBadInputAndKeepsOnePersonPerContact()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee");
            PhoneApp.Contact("Bob Roe");
            Phone.Tap(PhoneApp.Bar("add"));
            var model = (AddEntryViewModel)PhoneApp.Page.DataContext;

            PhoneApp.Pick("Ann Lee");
            PhoneApp.Pick("Bob Roe");
            // Picking Ann a second time must not add a second row for her.
            PhoneApp.Pick("Ann Lee");
            Assert.Equal(new[] { "Ann Lee", "Bob Roe" }, model.Contacts.Select(c => c.DisplayName));

            Phone.Do(() => PhoneApp.Find<TextBox>("txtAmount").Text = "0");
            Phone.Tap(PhoneApp.Bar("save"));
            // An amount of 0 is refused with a message box, and the page stays open.
            Assert.Contains("message box:  | Amount must be greater than zero -> OK", Phone.Screen);

            // Each "remove" on the first contact drops one of the two people, so two holds empty
            // the list.
            Phone.Hold(model.Contacts[0], "remove");
            Phone.Hold(model.Contacts[0], "remove");
            Assert.Empty(model.Contacts);
            Phone.Do(() => PhoneApp.Find<TextBox>("txtAmount").Text = "5");
            Phone.Tap(PhoneApp.Bar("save"));
            // A valid amount with no people is refused as well.
            Assert.Contains("message box:  | Must select at least one person -> OK", Phone.Screen);
            Assert.IsType<AddEntry>(PhoneApp.Page);

            // Cancel returns to the main page without saving anything.
            Phone.Tap(PhoneApp.Bar("cancel"));
            Assert.IsType<MainPage>(PhoneApp.Page);
            Assert.Empty(PhoneApp.Main.Entries);

            // Back from a tombstone, the add-entry page is built before the frame is shown.
            Phone.Launch(typeof(App).Assembly, "/Views/AddEntry.xaml");
            // After launching straight into the add-entry page, picking still works and gives
            // exactly one contact.
            PhoneApp.Pick("Ann Lee");
            Assert.Equal("Ann Lee", ((AddEntryViewModel)PhoneApp.Page.DataContext).Contacts.Single().DisplayName);
        }

        [Fact]
        public void TheTrialAllowsTwoOpenEntries()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee");
            Assert.Equal(Visibility.Visible, PhoneApp.Find<StackPanel>("upgradePanel").Visibility);
            PhoneApp.AddEntry("5", true, "Ann Lee");
            PhoneApp.AddEntry("6", true, "Ann Lee");
            // Two entries for the same contact fall into one grouped person.
            Assert.Single(PhoneApp.Main.GroupedEntries);

            Phone.Tap(PhoneApp.Bar("add"));

            Assert.IsType<MainPage>(PhoneApp.Page);
            var prompt = Phone.Prompts.Last();
            Assert.Equal("Upgrade Metrowe", prompt.Title);
            // The first prompt button opens the store detail task. The second dismisses the
            // prompt.
            Phone.Tap(prompt.ActionPopUpButtons[0]);
            Assert.Equal("task: store detail Applications ", Phone.Screen.Last());
            Phone.Tap(prompt.ActionPopUpButtons[1]);
            Assert.DoesNotContain(prompt, Phone.Prompts);
            // The "add entry" item on a person's hold menu is blocked by the same prompt.
            Phone.Hold(PhoneApp.Main.GroupedEntries[0], "add entry");
            Assert.Equal("Upgrade Metrowe", Phone.Prompts.Last().Title);
            Assert.IsType<MainPage>(PhoneApp.Page);
        }

        [Fact]
        public void TheBalanceCountsOpenEntriesLentPositiveAndBorrowedNegative()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee");
            PhoneApp.Contact("Bob Roe");
            PhoneApp.AddEntry("30", true, "Ann Lee");
            PhoneApp.AddEntry("10", false, "Bob Roe");
            // Lending 30 and borrowing 10 gives 30 − 10 = 20. Entries lists the later, borrowed
            // entry first, with a negative amount.
            Assert.Equal("$20.00", PhoneApp.Main.BalanceDisplay);
            Assert.Equal("-$10.00", PhoneApp.Main.Entries[0].AmountDisplay);

            Phone.Hold(PhoneApp.Main.Entries.Single(e => !e.IsOwed), "paid");

            Assert.Contains("toast: Entry Paid | Well done!", Phone.Screen);
            Assert.Single(PhoneApp.Main.Entries);
            Assert.Equal("you owe:", PhoneApp.Main.BalanceLabel);
            Assert.Equal("-$10.00", PhoneApp.Main.BalanceDisplay);

            // A page that was left no longer listens for the balance once it is gone.
            var listeners = BalanceListeners();
            // Opening an entry and going back leaves the entry page behind, so the listener count
            // must return to the count taken before.
            Phone.Do(() => PhoneApp.Find<ListBox>("entryList").SelectedItem = PhoneApp.Main.Entries[0]);
            Phone.Back();
            Assert.Equal(listeners, BalanceListeners());
        }

        private static int BalanceListeners()
        {
            // Garbage is collected and finalizers run first, so a page that is no longer reachable
            // can be gone before UpdateBalance runs and the OnBalanceUpdate handlers are counted.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Phone.Do(() => PhoneState.Instance.UpdateBalance());
            return PhoneState.Instance.OnBalanceUpdate.GetInvocationList().Length;
        }

        [Fact]
        public void DeleteAndPayAllAskFirst()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee");
            PhoneApp.AddEntry("3", true, "Ann Lee");
            var paidId = PhoneApp.Main.Entries[0].Id;
            Phone.Hold(PhoneApp.Main.Entries[0], "paid");
            var paidDate = PhoneApp.CompletedDate(paidId);
            PhoneApp.AddEntry("8", true, "Ann Lee");
            var entry = PhoneApp.Main.Entries[0];

            // A Cancel answer to the confirmation keeps the entry.
            Phone.MessageBoxAnswer = MessageBoxResult.Cancel;
            Phone.Hold(entry, "delete");
            Assert.Single(PhoneApp.Main.Entries);
            Phone.MessageBoxAnswer = MessageBoxResult.Cancel;
            Phone.Hold(PhoneApp.Main.GroupedEntries[0], "pay all");
            Assert.Single(PhoneApp.Main.Entries);

            // No Cancel is set for this hold, and the entries are paid, so this confirmation was
            // accepted.
            Phone.Hold(PhoneApp.Main.GroupedEntries[0], "pay all");
            Assert.Empty(PhoneApp.Main.Entries);
            Assert.Equal("$0.00", PhoneApp.Main.BalanceDisplay);
            Assert.NotNull(PhoneApp.CompletedDate(entry.Id));
            Assert.Equal(paidDate, PhoneApp.CompletedDate(paidId));

            PhoneApp.AddEntry("4", true, "Ann Lee");
            Phone.Hold(PhoneApp.Main.Entries[0], "delete");
            Assert.Contains("toast: Entry Deleted | Goodbye...", Phone.Screen);
            Assert.Empty(PhoneApp.Main.Entries);
            // After its only open entry is deleted, the person is still listed among the grouped
            // entries.
            Assert.Single(PhoneApp.Main.GroupedEntries);
        }

        [Fact]
        public void MainPageOpensEntriesAndPeople()
        {
            PhoneApp.LaunchFresh();
            PhoneApp.Contact("Ann Lee");
            PhoneApp.AddEntry("8", true, "Ann Lee");
            var entry = PhoneApp.Main.Entries[0];
            var person = PhoneApp.Main.GroupedEntries[0];

            Phone.Do(() => PhoneApp.Find<ListBox>("entryList").SelectedItem = entry);
            // Selecting an entry navigates to the entry page with the entry's id in the query
            // string.
            Assert.Contains("navigated: /Views/EntryView.xaml?entryid=" + entry.Id, Phone.Screen);
            Phone.Back();
            Phone.Do(() => PhoneApp.Find<ListBox>("personList").SelectedItem = person);
            Assert.IsType<PersonView>(PhoneApp.Page);
            Phone.Back();

            // "Add entry" from a person's hold menu opens the add-entry page with that person
            // already picked.
            Phone.Hold(person, "add entry");
            Assert.Equal(new[] { "Ann Lee" }, ((AddEntryViewModel)PhoneApp.Page.DataContext).Contacts.Select(c => c.DisplayName));
        }
    }
}
