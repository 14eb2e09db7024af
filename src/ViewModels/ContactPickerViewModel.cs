using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.UserData;
using metrOWE.Helpers;

namespace metrOWE.ViewModels
{
    /// <summary>
    /// Backs the contact picker: every phone contact, by display name.
    /// </summary>
    public class ContactPickerViewModel : NotifyViewModel
    {
        private ObservableCollection<ContactWithImage> _contacts;

        public ObservableCollection<ContactWithImage> Contacts
        {
            get { return _contacts; }
            set
            {
                _contacts = value;
                NotifyPropertyChanged("Contacts");
            }
        }

        /// <summary>
        /// The page the picker shows on; its progress indicator shows while the search runs.
        /// </summary>
        public PhoneApplicationPage Page { get; set; }

        public void LoadContacts()
        {
            var progress = Page.GetProgressIndicator();
            progress.IsIndeterminate = true;
            progress.IsVisible = true;
            progress.Text = "loading contacts";

            Contacts contacts = new Contacts();
            contacts.SearchCompleted += (sender, e) =>
            {
                Contacts = e.Results.Select(c => new ContactWithImage(c)).OrderBy(c => c.DisplayName).ToObservableCollection();
                progress.IsIndeterminate = false;
                progress.IsVisible = false;
            };
            contacts.SearchAsync(String.Empty, FilterKind.None, null);
        }
    }
}
