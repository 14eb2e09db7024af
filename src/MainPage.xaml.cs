/*
 * Drives the app's home page: it builds a MainViewModel as the data context, subscribes to app
 * events so that added or completed entries reload the model's data, and shows an upgrade panel
 * based on the trial state. On each navigation to the page it fires a "mainpage" event, awaits the
 * model's data load, and then runs the event client unless LittleWatson reports a previous
 * exception. Click and context-menu handlers either call the model (mark an entry paid, delete it,
 * pay all of a person's entries) or navigate to other views, and adding entries is gated by a
 * trial limit that opens an upgrade prompt. Selecting a person or entry attaches continuum
 * transitions to the current page before navigating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using metrOWE.ViewModels;
using metrOWE.Phone;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Tasks;
using metrOWE.Animations;
using metrOWE.Helpers;
using metrOWE.Email;
using AppEvents;
using System.Windows.Navigation;

namespace metrOWE
{
    public partial class MainPage : PhoneApplicationPage
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor and shared by every handler; the event subscriptions and
        /// OnNavigatedTo refresh it through LoadData.
        /// </summary>
        MainViewModel _model;
        #endregion

        #region Constructor

        public MainPage()
        {
            InitializeComponent();

            this.Loaded += MainPage_Loaded;

            // The view model receives the page itself and is set as DataContext, so the XAML
            // bindings read from it.
            _model = new MainViewModel(this);
            DataContext = _model;

            // Both events reload the page's lists.
            AppEventsClient.Current.On("entry-added", updatePendingEntryList);
            AppEventsClient.Current.On("entry-marked-as-complete", updatePendingEntryList);
            // A license-approved event collapses the upgrade panel; the event data is ignored.
            AppEventsClient.Current.On("license-approved", (data) => ShowUpgradePanel = false);

            // The panel starts from the trial flag; within this page, only the license-approved
            // event changes it afterwards.
            ShowUpgradePanel = PhoneState.Instance.IsTrial;
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Write-only: true maps to Visible and false to Collapsed, so the hidden panel takes no
        /// layout space.
        /// </summary>
        private bool ShowUpgradePanel
        {
            set { upgradePanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Matches the AppEventsClient callback shape; the event data is unused and the task
        /// returned by LoadData is not awaited here.
        /// </summary>
        private void updatePendingEntryList(AppEventData data)
        {
            _model.LoadData();
        }

        #endregion

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #region Events
        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Reports the navigation to the event client before the data load starts.
            AppEventsClient.Current.Fire("mainpage", false, true);
            await _model.LoadData();

            // When CheckForPreviousException returns true, Run is skipped for this navigation.
            if (!LittleWatson.CheckForPreviousException())
                AppEventsClient.Current.Run();
        }

        #endregion

        #region Click Handlers

        /// <summary>
        /// A trial user whose loaded entry count is at or above PhoneState.MaxTrialEntries gets an
        /// upgrade prompt instead of navigating. Paid users, and trial users under the limit, go
        /// straight to AddEntry. The count comes from the model's last LoadData.
        /// </summary>
        private void AddEntry_Click(object sender, EventArgs e)
        {
            bool trial = PhoneState.Instance.IsTrial;
            if (trial && _model.Entries.Count >= PhoneState.MaxTrialEntries)
            {
                MessagePrompt t = new MessagePrompt();
                t.Title = "Upgrade Metrowe";
                t.IsAppBarVisible = false;
                t.Message = "The trial version only allows you to add two entries. Upgrade to paid for unlimited entries, gain access to more features and make a developers day.";

                Button b = new Button();
                b.Content = "Upgrade";
                // Upgrade opens the Marketplace detail task for applications and does not hide the
                // prompt itself.
                b.Click += (object s, RoutedEventArgs ev) =>
                    {
                        MarketplaceDetailTask task = new MarketplaceDetailTask()
                        {
                            ContentIdentifier = null,
                            ContentType = MarketplaceContentType.Applications
                        };

                        task.Show();
                    };

                Button d = new Button();
                d.Content = "Dismiss";
                d.Click += (object s, RoutedEventArgs ev) =>
                    {
                        // Dismiss hides the prompt through DispatcherHelper.SafeDispatch rather
                        // than calling Hide directly.
                        DispatcherHelper.SafeDispatch(() =>
                        {
                            t.Hide();
                        });
                        
                    };

                // The prompt's default buttons are cleared so that only Upgrade and Dismiss
                // appear, in that order.
                t.ActionPopUpButtons.Clear();
                t.ActionPopUpButtons.Add(b);
                t.ActionPopUpButtons.Add(d);

                t.Show();
            }
            else
        		NavigationService.Navigate(new Uri("/Views/AddEntry.xaml", UriKind.Relative));
        }
        async private void ctxEntryPaid_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is the entry the context menu was opened on, and its Id
            // is what the model marks as paid.
            EntryInfoViewModel contextEntryInfo = (sender as MenuItem).DataContext as EntryInfoViewModel;
            await _model.MarkEntryAsPaid(contextEntryInfo.Id);
            // Fired only after the await, so the event follows the model update.
            AppEventsClient.Current.Fire("paid", false, true);
            ToastPrompt toast = new ToastPrompt();
            toast.Title = "Entry Paid";
            toast.Message = "Well done!";
            toast.Show();
        }

        async private void ctxEntryDelete_Click(object sender, RoutedEventArgs e)
        {
            // The message text is empty and the question sits in the caption; Cancel leaves the
            // entry untouched and shows no toast.
            if (MessageBox.Show("", "Delete Entry?", MessageBoxButton.OKCancel) ==
                MessageBoxResult.OK)
            {
                EntryInfoViewModel contextEntryInfo = (sender as MenuItem).DataContext as EntryInfoViewModel;
                await _model.DeleteEntry(contextEntryInfo.Id);

                ToastPrompt toast = new ToastPrompt();
                toast.Title = "Entry Deleted";
                toast.Message = "Goodbye...";
                toast.Show();
            }
        }

        private void personList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when nothing is added; those calls are ignored.
            if (e.AddedItems.Count > 0)
            {
                PersonGroupedEntriesViewModel person = e.AddedItems[0] as PersonGroupedEntriesViewModel;

                ListBox list = sender as ListBox;
                // The selected row's container is looked up so that the continuum animation starts
                // from the tapped item.
                FrameworkElement selectedElement = list.ItemContainerGenerator.ContainerFromIndex(
                    list.SelectedIndex) as FrameworkElement;          

                continuate(selectedElement);
                // PersonId is passed as the personid query value; for example, PersonId 7 gives
                // /Views/PersonView.xaml?personid=7.
                NavigationService.Navigate(new Uri("/Views/PersonView.xaml?personid=" + person.PersonId, UriKind.Relative));
            }
        }

        private void entryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                EntryInfoViewModel entry = e.AddedItems[0] as EntryInfoViewModel;

                ListBox list = sender as ListBox;
                FrameworkElement selectedElement = list.ItemContainerGenerator.ContainerFromIndex(
                    list.SelectedIndex) as FrameworkElement;     

                continuate(selectedElement);
                // For example, an entry with Id 12 navigates to /Views/EntryView.xaml?entryid=12,
                // which EntryView reads in OnNavigatedTo.
                NavigationService.Navigate(new Uri("/Views/EntryView.xaml?entryid=" + entry.Id, UriKind.Relative));
            }
        }

        /// <summary>
        /// Attaches a forward-out and a backward-in continuum transition, both tied to the tapped
        /// element, so that leaving animates from the item and returning animates back into it.
        /// Callers run this before Navigate so that the out transition is already set.
        /// </summary>
        private void continuate(FrameworkElement selectedElement)
        {
            NavigationOutTransition navOutTransition = new NavigationOutTransition();
            NavigationInTransition navInTransition = new NavigationInTransition();

            navOutTransition.Forward = new ContinuumTransition(ContinuumTransitionMode.ContinuumForwardOutStoryboard, selectedElement);
            navInTransition.Backward = new ContinuumTransition(ContinuumTransitionMode.ContinuumBackwardInStoryboard, selectedElement);

            // The target page is taken from the root frame's Content.
            PhoneApplicationPage page = (PhoneApplicationPage)((PhoneApplicationFrame
                )App.Current.RootVisual).Content;
            TransitionService.SetNavigationOutTransition(page, navOutTransition);
            TransitionService.SetNavigationInTransition(page, navInTransition);
        }

        /// <summary>
        /// Handler for the upgrade panel; it opens the same Marketplace task as the prompt's
        /// Upgrade button.
        /// </summary>
        private void upgrade_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceDetailTask task = new MarketplaceDetailTask()
            {
                ContentIdentifier = null,
                ContentType = MarketplaceContentType.Applications
            };

            task.Show();
        }

        private void about_Click(object sender, EventArgs e){
            NavigationService.Navigate(new Uri("/Views/About.xaml", UriKind.Relative));
        }

        private void allPeople_Click(object sender, EventArgs e){
            NavigationService.Navigate(new Uri("/Views/AllPeople.xaml", UriKind.Relative));
        }

        private void ctxPersonPaid_Click(object sender, EventArgs e)
        {
            PersonGroupedEntriesViewModel group = (sender as MenuItem).DataContext as PersonGroupedEntriesViewModel;

            // The caption names the person; for example, a DisplayName X gives "Pay all X
            // entries?". Unlike ctxEntryPaid_Click, this handler fires no paid event and shows no
            // toast.
            if (MessageBox.Show("Mark all as paid",
                    String.Format("Pay all {0} entries?", group.DisplayName),
                    MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                _model.MarkPersonAsPaid(group.PersonId);
            }
        }
        /// <summary>
        /// Applies the same trial gate as AddEntry_Click, but a null group does nothing, and the
        /// navigation carries the person's id so that AddEntry opens for that person.
        /// </summary>
        private void ctxPersonAddEntry_Click(object sender, EventArgs e)
        {
            PersonGroupedEntriesViewModel group = (sender as MenuItem).DataContext as PersonGroupedEntriesViewModel;

            if (group != null)
            {
                bool trial = PhoneState.Instance.IsTrial;
                if (trial && _model.Entries.Count >= PhoneState.MaxTrialEntries)
                {
                    MessagePrompt t = new MessagePrompt();
                    t.Title = "Upgrade Metrowe";
                    t.IsAppBarVisible = false;
                    t.Message = "The trial version only allows you to add two entries. Upgrade to paid for unlimited entries, gain access to more features and make a developers day.";

                    Button b = new Button();
                    b.Content = "Upgrade";
                    b.Click += (object s, RoutedEventArgs ev) =>
                        {
                            MarketplaceDetailTask task = new MarketplaceDetailTask()
                            {
                                ContentIdentifier = null,
                                ContentType = MarketplaceContentType.Applications
                            };

                            task.Show();
                        };

                    Button d = new Button();
                    d.Content = "Dismiss";
                    d.Click += (object s, RoutedEventArgs ev) =>
                        {
                            DispatcherHelper.SafeDispatch(() =>
                            {
                                t.Hide();
                            });
                            
                        };

                    t.ActionPopUpButtons.Clear();
                    t.ActionPopUpButtons.Add(b);
                    t.ActionPopUpButtons.Add(d);

                    t.Show();
                }
                else
                    NavigationService.Navigate(new Uri("/Views/AddEntry.xaml?personid=" + group.PersonId, UriKind.Relative));
            }
        }
        #endregion
    }
}
