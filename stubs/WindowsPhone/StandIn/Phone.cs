// The host's part of the stand-in phone, used by the example and the tests: it launches the app, runs a user's
// touches on the UI thread and waits until the app is idle, and keeps what the phone showed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.UserData;

namespace StandIn
{
    public static class Phone
    {
        private static Exception _crash;

        static Phone()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            Screen = new List<string>();
            MessageBoxAnswer = MessageBoxResult.OK;
            Prompts = new List<MessagePrompt>();
            Contacts = new List<Contact>();
        }

        /// <summary>
        /// What the phone showed, a line each.
        /// </summary>
        public static List<string> Screen { get; private set; }

        /// <summary>
        /// How the next message box is answered.
        /// </summary>
        public static MessageBoxResult MessageBoxAnswer { get; set; }

        public static List<MessagePrompt> Prompts { get; private set; }

        /// <summary>
        /// The phone's address book.
        /// </summary>
        public static List<Contact> Contacts { get; private set; }

        internal static void Show(string line)
        {
            line = line.Replace("\r\n", "\n").Replace("\n", "\\n");
            lock (Screen)
                Screen.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>
        /// Creates the app's Application, raises Launching and navigates to the manifest's default page. Given a
        /// page, it is a tombstoned app coming back instead: Activated is raised and that page is the first one.
        /// </summary>
        public static void Launch(Assembly app, string page = null)
        {
            _crash = null;
            Prompts.Clear();
            Do(() =>
            {
                var application = XamlLoader.Create(app, "App.xaml");
                if (page == null)
                {
                    PhoneApplicationService.Current.RaiseLaunching();
                    var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml"));
                    page = "/" + (string)manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage");
                }
                else
                {
                    PhoneApplicationService.Current.RaiseActivated();
                }
                var frame = (PhoneApplicationFrame)application.GetType().GetProperty("RootFrame").GetValue(application);
                frame.Navigate(new Uri(page, UriKind.Relative));
            });
        }

        public static void Close()
        {
            Do(() => PhoneApplicationService.Current.RaiseClosing());
        }

        public static void Activate()
        {
            Do(() => PhoneApplicationService.Current.RaiseActivated());
        }

        public static void Deactivate()
        {
            Do(() => PhoneApplicationService.Current.RaiseDeactivated());
        }

        /// <summary>
        /// Runs the action on the UI thread as a user's touch would, then waits until the app is idle.
        /// </summary>
        public static void Do(Action action)
        {
            if (_crash != null)
                throw new InvalidOperationException("The app has crashed; launch it again.", _crash);
            Deployment.Current.Dispatcher.BeginInvoke(action);
            var deadline = DateTime.UtcNow.AddSeconds(30);
            for (int quiet = 0; quiet < 3; quiet = Deployment.Current.Dispatcher.IsIdle && TaskEx.IsIdle ? quiet + 1 : 0)
            {
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("The app did not become idle.");
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Taps a Button, an app bar button or menu item, or a context-menu item.
        /// </summary>
        public static void Tap(object element)
        {
            var button = element as Button;
            var barItem = element as ApplicationBarMenuItem;
            var menuItem = element as MenuItem;
            if (button != null)
                Do(button.RaiseClick);
            else if (barItem != null)
                Do(barItem.RaiseClick);
            else if (menuItem != null)
                Do(menuItem.RaiseClick);
            else
                throw new ArgumentException("Nothing to tap", "element");
        }

        /// <summary>
        /// Tap-and-hold the row that shows item on the current page and choose the context-menu entry header.
        /// </summary>
        public static void Hold(object item, string header)
        {
            var page = (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;
            var xml = page.Xaml.Descendants().First(e => e.Name.LocalName == "MenuItem" && (string)e.Attribute("Header") == header
                && e.Ancestors().Any(a => a.Name.LocalName == "DataTemplate"));
            var menuItem = new MenuItem { Header = header, DataContext = item };
            XamlLoader.Hook(menuItem, typeof(MenuItem).GetEvent("Click"), page, (string)xml.Attribute("Click"));
            Tap(menuItem);
        }

        /// <summary>
        /// The hardware back key.
        /// </summary>
        public static void Back()
        {
            Do(() => ((PhoneApplicationFrame)Application.Current.RootVisual).PressBack());
        }

        /// <summary>
        /// Runs the app's work on the UI thread; what escapes is raised as Application.UnhandledException, and
        /// unless a handler sets Handled, the app has crashed and its work stops until it is launched again.
        /// </summary>
        internal static void Run(Action action)
        {
            if (_crash != null)
                return;
            try
            {
                action();
            }
            catch (Exception e)
            {
                var handled = false;
                try
                {
                    handled = Application.Current != null && Application.Current.RaiseUnhandledException(e);
                }
                catch (Exception)
                {
                }
                if (!handled)
                {
                    _crash = e;
                    Show("crashed: " + e.GetType().Name + ": " + e.Message);
                }
            }
        }
    }
}
