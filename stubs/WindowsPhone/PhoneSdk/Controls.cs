// Stand-in for the Windows Phone SDK's Microsoft.Phone.Controls: the frame and its pages. Navigation is queued on
// the dispatcher; the URI's path names the page's XAML resource, whose x:Class is created.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : UserControl
    {
        internal Uri Source;

        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public IApplicationBar ApplicationBar { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        internal void RaiseNavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> _backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;
        public event EventHandler<CancelEventArgs> BackKeyPress;

        public bool Navigate(Uri source)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => Load(source));
            return true;
        }

        private void Load(Uri source)
        {
            var parts = source.OriginalString.Split('?');
            PhoneApplicationPage page;
            try
            {
                page = (PhoneApplicationPage)StandIn.XamlLoader.Create(Application.Current.GetType().Assembly, parts[0].TrimStart('/'));
            }
            catch (Exception e)
            {
                StandIn.Phone.Show("navigation failed: " + source);
                if (NavigationFailed != null)
                    NavigationFailed(this, new NavigationFailedEventArgs(source, e));
                return;
            }
            var query = (parts.Length > 1 ? parts[1] : "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('='))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "");
            page.NavigationContext = new NavigationContext(query);
            page.Source = source;
            if (Content != null)
                _backStack.Push((PhoneApplicationPage)Content);
            Show(page, NavigationMode.New);
        }

        private void Show(PhoneApplicationPage page, NavigationMode mode)
        {
            page.NavigationService = new NavigationService(this);
            Content = page;
            StandIn.Phone.Show((mode == NavigationMode.Back ? "back to: " : "navigated: ") + page.Source);
            var args = new NavigationEventArgs(page, page.Source, mode);
            if (Navigated != null)
                Navigated(this, args);
            page.RaiseNavigatedTo(args);
            page.RaiseLoaded();
        }

        /// <summary>
        /// The hardware back key: unless a handler cancels it, goes back a page, or leaves the app from the
        /// first one.
        /// </summary>
        internal void PressBack()
        {
            // Only the frame's BackKeyPress is raised, whereas on the phone the current page's
            // OnBackKeyPress also runs and can cancel the key.
            var args = new CancelEventArgs();
            if (BackKeyPress != null)
                BackKeyPress(this, args);
            if (args.Cancel)
                return;
            // From the first page only Closing is raised and the frame keeps showing its page,
            // whereas the phone then ends the app.
            if (_backStack.Count > 0)
                Show(_backStack.Pop(), NavigationMode.Back);
            else
                PhoneApplicationService.Current.RaiseClosing();
        }
    }
}
