using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Controls;
using metrOWE;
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

        public static int Count(string start)
        {
            return Phone.Screen.FindAll(line => line.StartsWith(start)).Count;
        }
    }
}
