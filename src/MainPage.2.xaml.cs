using System;
using System.Data.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using metrOWE.Resources;
using metrOWE.Data;
using metrOWE.Data.Model;
using System.Linq;
using metrOWE.Helpers;
using metrOWE.ViewModels;
using AppEvents;

namespace metrOWE
{
	public partial class MainPage : PhoneApplicationPage
	{
        private MainPageViewModel _model;

		public MainPage()
		{
			InitializeComponent();

            this.Loaded += MainPage_Loaded;


            _model = new MainPageViewModel(this);

		    DataContext = _model;



            // Each handler reloads only the part of the page the event affects.
            AppEvents.AppEventsClient.Current.On("person-updated", updatePerson);
            AppEvents.AppEventsClient.Current.On("entry-added", updatePendingEntryList);
            AppEvents.AppEventsClient.Current.On("entry-marked-as-complete", updatePendingEntryList);
            AppEvents.AppEventsClient.Current.On("person-image-changed", updatePersonImage);
            // The upgrade panel starts from the trial state and is hidden once the license is
            // approved.
            AppEvents.AppEventsClient.Current.On("license-approved", (data) => ShowUpgradePanel = false);

            ShowUpgradePanel = AppLicenseInformation.IsTrial();
		}



        #region helper methods

        private void updatePendingEntryList(AppEventData data)
        {
            _model.LoadPendingEntries();
        }

        /// <summary>
        /// data.Data carries the person ID. Only a person with a pending entry shown here is
        /// refreshed, with image bytes reloaded from the database.
        /// </summary>
        private void updatePersonImage(AppEventData data)
        {
            int personId = Convert.ToInt32(data.Data);

            var vmItem = _model.PendingEntries.SingleOrDefault(e => e.Person.PersonID == personId);

            if (vmItem != null)
            {
                using (DBContext db = State.GetDB())
                {
                    // Single throws if no stored person has this ID.
                    var person = db.People.Single(p => p.PersonID == personId);

                    if (person.HasImage)
                    {
                        vmItem.HasPersonImage = true;
                        vmItem.Image = PhotoHelper.LoadImage(person.Image);
                    }
                    else
                    {
                        vmItem.Image = null;
                        vmItem.HasPersonImage = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads only the lists that currently contain this person, leaving the others untouched.
        /// </summary>
        private void updatePerson(AppEventData data)
        {
            using (DBContext db = State.GetDB())
            {
                int personId = Convert.ToInt32(data.Data);

                var person = db.People.Single(p => p.PersonID == personId);


                bool inPendingEntires = _model.PendingEntries.Any(e => e.Person.PersonID == personId);

                if (inPendingEntires)
                {
                    _model.LoadPendingEntries();
                }

                bool inOweMoney = _model.OweMoney.Any(op => op.PersonID == personId);

                if (inOweMoney)
                {
                    _model.LoadOweMoney();
                }

                bool inOwedMoney = _model.OwedMoney.Any(op => op.PersonID == personId);

                if (inOwedMoney)
                {
                    _model.LoadOwedMoney();
                }
            }
        }

        #endregion

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
		{
           
		}
    }
}
