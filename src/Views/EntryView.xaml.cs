/*
 * Shows one entry, chosen by the entryid query value, through an EntryViewModel bound as the data
 * context. On navigation it loads the entry and returns to the main page when the id is missing or
 * loading throws ArgumentNullException. It then hides the application bar for completed entries
 * and adds an email reminder menu item once. The handlers mark the entry paid, delete it after
 * confirmation, compose a reminder email from the entry's fields, or go back to the main page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using metrOWE.ViewModels;
using Microsoft.Phone.Tasks;
using AppEvents;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Shell;
using metrOWE.Helpers;

namespace metrOWE.Views
{
    public partial class EntryView : PhoneApplicationPage
    {
        EntryViewModel _model;
        /// <summary>
        /// Set once the email reminder menu item has been added, so later navigations to this page
        /// instance do not add a second one.
        /// </summary>
        bool _emailSet;

        public EntryView()
        {
            InitializeComponent();

            _model = new EntryViewModel(this);
            DataContext = _model;
        }

        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            int entryId;
            if (NavigationContext.QueryString.ContainsKey("entryid"))
            {
                // For example, entryid=12 loads entry 12.
                entryId = Convert.ToInt32(NavigationContext.QueryString["entryid"]);
                try
                {
                    await _model.LoadData(entryId);
                }
                catch (ArgumentNullException)
                {
                    // An ArgumentNullException from loading sends the user back to the main page,
                    // with no entry to show here.
                    NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                    return;
                }

                // A completed entry gets no application bar at all, so none of its buttons or menu
                // items are shown.
                this.ApplicationBar.IsVisible = !_model.EntryInfo.IsCompleted;
                if (!_model.EntryInfo.IsCompleted && !_emailSet)
                {
                    ApplicationBarMenuItem emailMenuItem = new ApplicationBarMenuItem("email reminder");
                    emailMenuItem.Click += email_Click;
                    this.ApplicationBar.MenuItems.Add(emailMenuItem);
                    _emailSet = true;
                }



            }
            else
            {
                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }

        }

        async private void complete_Click(object sender, EventArgs e)
        {
            await _model.MarkEntryAsPaid();
            // Fired after the model update completes, as in the main page's paid handler.
            AppEventsClient.Current.Fire("paid", false, true);
            ToastPrompt toast = new ToastPrompt();
            toast.Title = "Entry Paid";
            toast.Message = "Well done!";
            toast.Show();
        }

        private async void deleteEntry_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("", "Delete Entry?", MessageBoxButton.OKCancel) ==
                MessageBoxResult.OK)
            {
               // Awaited so the main page does not load the entry before it is gone.
               await _model.Delete();
                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
        }

        private void email_Click(object sender, EventArgs e)
        {
            // When CanEmail is false, a message box is shown instead of the compose task.
            if (_model.CanEmail)
            {
                EmailComposeTask emailComposeTask = new EmailComposeTask();

                emailComposeTask.To = _model.EmailAddress;
                // Minus signs are stripped from the amount text; for example, AmountDisplay
                // "-$5.00" with description "lunch" gives the subject "$5.00 for lunch".
                emailComposeTask.Subject = string.Format("{0} for {1}",
                    _model.EntryInfo.AmountDisplay.Replace("-", ""),
                    _model.EntryInfo.Description);
                // The body comes from EmailTemplater, which also receives IsOwed; the amount
                // passed to it keeps any minus sign.
                emailComposeTask.Body = Email.EmailTemplater.ReminderTemplate(
                    _model.EntryInfo.PersonDisplay,
                    _model.EntryInfo.AmountDisplay,
                    _model.EntryInfo.Description,
                    _model.EntryInfo.CreatedRelativeDate,
                    _model.EntryInfo.IsOwed
                    );
                emailComposeTask.Show();
            }
            else
            {
                MessageBox.Show("Unable to send reminder email");
            }
        }


        private void cancel_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }
    }
}
