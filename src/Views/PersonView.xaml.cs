/*
 * Code-behind for the page showing one person's entries, driven by a PersonViewModel loaded from
 * the personid query value. After loading, it adds a pay all button and, if the model allows
 * email, an email reminder menu item. Both are added only when some entry is still open, and two
 * flags stop repeat visits from adding them twice. The handlers mark one or all entries paid, open
 * an entry with a continuum animation, limit adding entries in the trial, and compose a reminder
 * email from EmailTemplater.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using metrOWE.ViewModels;
using metrOWE.Animations;
using metrOWE.Helpers;
using Microsoft.Phone.Shell;
using metrOWE.Email;
using Coding4Fun.Phone.Controls;
using AppEvents;
using metrOWE.Phone;

namespace metrOWE.Views
{
    public partial class PersonView : PhoneApplicationPage
    {
        private PersonViewModel _model;
        private bool _addedEmail = false;
        private bool _addedPay = false;

        public PersonView()
        {
            InitializeComponent();

            _model = new PersonViewModel(this);
            DataContext = _model;
        }

        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Without a personid there is nothing to show, so the user is sent to the main page
            // instead.
            if (NavigationContext.QueryString.ContainsKey("personid"))
            {
                // Convert.ToInt32 throws on a value that is not a whole number.
                int id = Convert.ToInt32(NavigationContext.QueryString["personid"]);
                await _model.LoadData(id);

                var hasIncompleteEntries = _model.Entries.Any(en => !en.IsCompleted);

                if (hasIncompleteEntries)
                {
                    // The same page instance can be navigated to again, for example on Back, so
                    // this flag stops a second pay all button from being added.
                    if (!_addedPay)
                    {
                        var btnEntryDone = new ApplicationBarIconButton(new Uri("/Toolkit.Content/ApplicationBar.Check.png", UriKind.Relative))
                        {
                            Text = "pay all",
                        };

                        btnEntryDone.Click += PayAll_Click;

                        this.ApplicationBar.Buttons.Add(btnEntryDone);

                        _addedPay = true;
                    }

                    if (_model.CanEmail && !_addedEmail)
                    {
                        var emailReminder = new ApplicationBarMenuItem("email reminder");

                        emailReminder.Click += email_Click;

                        this.ApplicationBar.MenuItems.Add(emailReminder);

                        _addedEmail = true;
                    }
                }
            }
            else
            {
                this.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
        }

        private async void ctxEntryPaid_Click(object sender, RoutedEventArgs e)
        {
            // The clicked context menu item's DataContext is the entry row the menu was opened on.
            var entry = (sender as MenuItem).DataContext as EntryInfoViewModel;

            await _model.MarkEntryAsPaid(entry.Id);

            AppEventsClient.Current.Fire("paid", false, true);

            var note = new ToastPrompt();
            note.Title = "Entry Paid";
            note.Message = "Well done!";
            note.Show();
        }

        private void entryList_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var entry = e.AddedItems[0] as EntryInfoViewModel;

                ListBox listBox = sender as ListBox;
                // The list item's container is the element the continuum animation flies out from
                // and back into, so it is looked up before navigating.
                FrameworkElement selectedElement = listBox.ItemContainerGenerator.ContainerFromIndex(listBox.SelectedIndex) as FrameworkElement;

                continuate(selectedElement);

                NavigationService.Navigate(new Uri("/Views/EntryView.xaml?entryid=" + entry.Id, UriKind.Relative));
            }
        }

        /// <summary>
        /// Attaches a continuum out-transition for forward navigation and a matching in-transition
        /// for coming back, both anchored on the given element, to whichever page the root frame
        /// currently shows.
        /// </summary>
        private void continuate(FrameworkElement selectedElement)
        {
            NavigationOutTransition navigationOutTransition = new NavigationOutTransition();
            navigationOutTransition.Forward = new ContinuumTransition(ContinuumTransitionMode.ContinuumForwardOutStoryboard, selectedElement);

            NavigationInTransition navigationInTransition = new NavigationInTransition();
            navigationInTransition.Backward = new ContinuumTransition(ContinuumTransitionMode.ContinuumBackwardInStoryboard, selectedElement);

            var currentPage = ((Application.Current as App).RootVisual as PhoneApplicationFrame).Content as PhoneApplicationPage;

            TransitionService.SetNavigationInTransition(currentPage, navigationInTransition);
            TransitionService.SetNavigationOutTransition(currentPage, navigationOutTransition);
        }

        private void AddEntry_Click(object sender, EventArgs e)
        {
            var isTrial = PhoneState.Instance.IsTrial;

            // In the trial, adding is blocked once this person already has MaxTrialEntries
            // entries; the prompt then offers an upgrade through the Marketplace or a dismiss
            // button.
            if (isTrial && _model.Entries.Count >= PhoneState.MaxTrialEntries)
            {
                var msg = new MessagePrompt() { Title = "Upgrade Metrowe", IsAppBarVisible = false };
                msg.Message = "The trial version only allows you to add two entries. Upgrade to paid for unlimited entries, gain access to more features and make a developers day.";
                var upgradeButton = new Button() { Content = "Upgrade" };
                upgradeButton.Click += (s, ev) =>
                    {
                        var upgradeTask = new MarketplaceDetailTask{ ContentType = MarketplaceContentType.Applications, ContentIdentifier = null };

                        upgradeTask.Show();
                    };

                var cancelButton = new Button() { Content = "Dismiss" };
                // Hide is sent through the dispatcher so it runs on the UI thread.
                cancelButton.Click += (s, ev) => DispatcherHelper.SafeDispatch(() => msg.Hide());

                // The prompt's default buttons are cleared so only Upgrade and Dismiss appear.
                msg.ActionPopUpButtons.Clear();
                msg.ActionPopUpButtons.Add(upgradeButton);
                msg.ActionPopUpButtons.Add(cancelButton);

                msg.Show();

                return;
            }

            this.NavigationService.Navigate(new Uri("/Views/AddEntry.xaml?personid=" + _model.Person.PersonID, UriKind.Relative));
        }

        private async void PayAll_Click(object sender, EventArgs e)
        {
            var person = _model.Person;

            if (MessageBox.Show(string.Format("Mark all {0} entries as paid", person.DisplayName), "Mark as Paid?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                await _model.MarkAllAsPaid();

                // This relies on pay all being the second application bar button; clearing the
                // flag lets a later visit add it again if new open entries appear.
                this.ApplicationBar.Buttons.RemoveAt(1);
                _addedPay = false;

                AppEventsClient.Current.Fire("paid", false, true);

                var note = new ToastPrompt();
                note.Title = "All Paid";
                note.Message = "Well done!";
                note.Show();
            }
        }

        private void email_Click(object sender, EventArgs e)
        {
            if (_model.CanEmail)
            {
                // Only open entries go into the list, while the total is the person's whole
                // balance from the model.
                var body = EmailTemplater.PersonReminderTemplate(_model.Person.DisplayName, _model.PersonBalance, _model.Entries.Where(en => !en.IsCompleted).ToList());
                // The subject is the balance without its minus sign, then " for " and the person's
                // display name.
                var subject = string.Format("{0} for {1}", _model.PersonBalanceDisplay.Replace("-", ""), _model.Person.DisplayName);

                var emailTask = new EmailComposeTask
                {
                    To = _model.EmailAddress,
                    Subject = subject,
                    Body = body
                };

                emailTask.Show();
            }
            else
            {
                MessageBox.Show("Unable to send reminder email");
            }
        }
    }
}
