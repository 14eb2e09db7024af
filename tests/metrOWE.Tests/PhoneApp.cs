using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.UserData;
using metrOWE.Controls;
using metrOWE;
using metrOWE.Data;
using metrOWE.ViewModels;
using StandIn;
using Xunit;

// The stand-in phone runs one app at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Installs and launches the app on the stand-in phone, and reads the page it shows.
    /// </summary>
    internal static class PhoneApp
    {
        /// <summary>
        /// A fresh install: empty isolated storage, an empty screen log and address book.
        /// </summary>
        public static void LaunchFresh()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.Remove();
            Phone.Screen.Clear();
            Phone.Contacts.Clear();
            Launch();
        }

        public static void Launch()
        {
            Phone.Launch(typeof(App).Assembly);
        }

        public static PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content; }
        }

        public static MainViewModel Main
        {
            get { return (MainViewModel)((MainPage)Page).DataContext; }
        }

        /// <summary>
        /// The current page's app bar button or menu item with this text.
        /// </summary>
        public static ApplicationBarMenuItem Bar(string text)
        {
            var bar = Page.ApplicationBar;
            return bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>()).Single(b => b.Text == text);
        }

        public static T Find<T>(string name)
        {
            return (T)Page.FindName(name);
        }

        public static Contact Contact(string name, string email = null)
        {
            var contact = new Contact { DisplayName = name };
            if (email != null)
                contact.EmailAddresses = new[] { new ContactEmailAddress { EmailAddress = email } };
            Phone.Contacts.Add(contact);
            return contact;
        }

        /// <summary>
        /// On the add-entry page: "add someone", then the contact with this name in the picker.
        /// </summary>
        public static void Pick(string name)
        {
            Phone.Tap(Bar("add someone"));
            var picker = Find<ContactPickerControl>("ContactPicker");
            var model = (ContactPickerViewModel)((FrameworkElement)picker.FindName("LayoutRoot")).DataContext;
            Phone.Do(() => ((LongListSelector)picker.FindName("lstMain")).SelectedItem = model.Contacts.First(c => c.DisplayName == name));
        }

        /// <summary>
        /// From the main page: add an entry for these people, lent (or borrowed), and save it.
        /// </summary>
        public static void AddEntry(string amount, bool lend, params string[] people)
        {
            Phone.Tap(Bar("add"));
            Phone.Tap(Find<Button>(lend ? "btnLend" : "btnBorrow"));
            Phone.Do(() =>
            {
                Find<TextBox>("txtAmount").Text = amount;
                Find<TextBox>("txtDescription").Text = "lunch";
            });
            foreach (var person in people)
                Pick(person);
            Phone.Tap(Bar("save"));
        }

        public static DateTime? CompletedDate(int entryId)
        {
            using (var db = new DBContext())
                return db.Entries.Single(e => e.EntryID == entryId).CompletedDate;
        }

        public static int Count(string start)
        {
            return Phone.Screen.FindAll(line => line.StartsWith(start)).Count;
        }
    }
}
