/*
 * Page listing people through an AllPeopleViewModel. Each visit clears the selection and reloads
 * the data. Selecting a person navigates to PersonView with that person's id in the query string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using metrOWE.ViewModels;

namespace metrOWE.Views
{
    public partial class AllPeople : PhoneApplicationPage
    {
        private readonly AllPeopleViewModel _model;

        public AllPeople()
        {
            InitializeComponent();


            _model = new AllPeopleViewModel(this);
            DataContext = _model;

        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            
            // Clearing the selection lets the same person be tapped again after returning. The
            // clear raises SelectionChanged with no added items, and the handler ignores that
            // event.
            lstMain.SelectedItem = null;

            _model.LoadData();
        }

        private void lstMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PersonWithImage person = lstMain.SelectedItem as PersonWithImage;

                if (person != null)
                {
                    NavigationService.Navigate(new Uri("/Views/PersonView.xaml?personid=" + person.PersonID, UriKind.Relative));
                }

            }
        }
    }
}
