/*
 * Shows a contact picker as an overlay inside the current page instead of on a page of its own.
 * The control starts collapsed; Show makes it visible, hides the page's application bar and takes
 * over the hardware Back key, and Close undoes each of those steps. Contacts are loaded through
 * the bound view model only when its list is still empty. Picking a row raises OnSelected with the
 * chosen contact and then closes, while Back closes without raising anything.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.UserData;
using metrOWE.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace metrOWE.Controls
{
    public partial class ContactPickerControl : UserControl
    {
        private ContactPickerViewModel _model;

        public ContactPickerControl()
        {
            this.InitializeComponent();

            this.Visibility = System.Windows.Visibility.Collapsed;

            _model = new ContactPickerViewModel();
            LayoutRoot.DataContext = _model;
            

            
        }

        public event EventHandler<ContactPickerEventArgs> OnSelected;

        public void Show()
        {
            var root = Application.Current.RootVisual as PhoneApplicationFrame;
            var page = root.Content as PhoneApplicationPage;

            // The view model gets the page that is current at each Show, not the one present at
            // construction.
            _model.Page = page;

            if(page.ApplicationBar != null)
            {
                page.ApplicationBar.IsVisible = false;
            }

            // Added on every Show and removed only in Close, so each Show needs one matching Close
            // or the handler is attached more than once.
            root.BackKeyPress += new EventHandler<System.ComponentModel.CancelEventArgs>(root_BackKeyPress);

            this.Visibility = System.Windows.Visibility.Visible;

            // Contacts are kept across shows, and an empty list triggers another load.
            if(_model.Contacts == null || !_model.Contacts.Any())
            {
                _model.LoadContacts();
            }
        }

        private void Close()
        {
            var root = Application.Current.RootVisual as PhoneApplicationFrame;
            root.BackKeyPress -= root_BackKeyPress;
            var page = root.Content as PhoneApplicationPage;
            if (page.ApplicationBar != null)
            {
                page.ApplicationBar.IsVisible = true;
            }
            this.Visibility = System.Windows.Visibility.Collapsed;
        }

        void root_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the frame from navigating back, so Back only dismisses the overlay.
            e.Cancel = true;
            Close();
        }


        private void lstMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection below raises this handler again with no added items, and this
            // check ignores that second call.
            if(e.AddedItems.Count > 0)
            {
                var selectedItem = lstMain.SelectedItem as ContactWithImage;
                // With no subscriber, the selection is kept and the picker stays open.
                if(OnSelected != null && selectedItem != null)
                {
                    OnSelected(this, new ContactPickerEventArgs() { Contact = selectedItem.Contact });
                    Close();
                    // Cleared so the same contact can be picked again on a later show.
                    lstMain.SelectedItem = null;
                }
            }
        }
    }

    public class ContactPickerEventArgs : EventArgs
    {
        public Contact Contact { get; set; }
    }
}
