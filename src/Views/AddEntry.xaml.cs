/*
 * Code-behind for the add-entry page, which hands user input to an AddEntryViewModel that is also
 * its data context. A "personid" query value preloads that stored person. Picker selections add
 * contacts, and the borrow and lend buttons switch direction. Save copies the text boxes into the
 * model, awaits its save, fires an "entry-added" app event and returns to the main page. Any
 * exception on that path, whether from number parsing or the model's validation, is shown in a
 * message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using metrOWE.ViewModels;
using Microsoft.Phone.UserData;
using System.Linq;
using metrOWE.Controls;

namespace metrOWE
{
    public partial class AddEntry : PhoneApplicationPage
    {
        private AddEntryViewModel _model;
        private int _selectedPersonId;

        public AddEntry()
        {
            InitializeComponent();

            _model = new AddEntryViewModel(this);
            DataContext = _model;

            // Subscribed once, in the constructor, so every picker selection reaches the model.
            ContactPicker.OnSelected += contactSelected;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (NavigationContext.QueryString.ContainsKey("personid"))
            {
                _selectedPersonId = Convert.ToInt32(NavigationContext.QueryString["personid"]);
                _model.AddPerson(_selectedPersonId);
            }

            // The amount box is emptied on every arrival at the page, including back navigation.
            txtAmount.Text = "";
        }



        private void AddSomeone_Click(object sender, EventArgs e)
        {
            ContactPicker.Show();
        }

        private void contactSelected(object sender, ContactPickerEventArgs e)
        {
            _model.AddContact(e.Contact);
        }

        private async void Save_Click(object sender, EventArgs e)
        {
            try
            {
                _model.EntryDescription = txtDescription.Text;

                _model.Amount = Convert.ToDouble(txtAmount.Text);

                var entry = await _model.Save();

                AppEvents.AppEventsClient.Current.Fire("entry-added", false, true);

                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }



        private void Cancel_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        private void btnBorrow_Click(object sender, RoutedEventArgs e)
        {
            _model.IsBorrow = true;
        }

        private void btnLend_Click(object sender, RoutedEventArgs e)
        {
            _model.IsLend = true;
        }

        private void Amount_GotFocus(object sender, RoutedEventArgs e)
        {
            var t = sender as TextBox;

            // Clears a bare "0" when the box gains focus, so typed digits replace it rather than
            // follow it.
            if (t != null && t.Text == "0")
                t.Text = "";
        }

        private void ctxRemovePerson_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is the list row it belongs to, which is the
            // ContactWithImage to remove.
            MenuItem item = sender as MenuItem;

            // Get the ContactWithImage that corresponds to this MenuItem
            ContactWithImage contact = item.DataContext as ContactWithImage;

            // Remove the contact from the view model collection
            if (contact != null)
                _model.RemoveContact(contact);
        }
    }
}
