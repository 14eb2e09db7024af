/*
 * Presents one person and their debt entries to a page. LoadData stores the person id and runs
 * loadFromDB on a background task. That method fetches the person and their entries and assigns
 * them through setters that raise change notifications for the dependent properties. The label,
 * display, brush and balance all derive from getTotal over open entries. MarkEntryAsPaid and
 * MarkAllAsPaid update the database off the calling thread and then start a reload without
 * awaiting it. MarkAllAsPaid relies on the _personId stored by an earlier LoadData.
 */
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using metrOWE.Data;
using metrOWE.Data.Model;
using metrOWE.Helpers;
using Coding4Fun.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Linq;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Runtime.CompilerServices;
using Microsoft.Phone.Controls;
using System.IO;

namespace metrOWE.ViewModels
{
    public class PersonViewModel : BaseViewModel
    {
        private int _personId;
        private Person _person;
        public Person Person
        {
            get { return _person; }
            // Also raises notifications for Image, FirstName and PersonBalanceLabel, since each of
            // them reads _person.
            private set
            {
                _person = value;
                this.NotifyPropertyChanged("Person");
                this.NotifyPropertyChanged("Image");
                this.NotifyPropertyChanged("FirstName");
                this.NotifyPropertyChanged("PersonBalanceLabel");
            }
        }
        private ObservableCollection<EntryInfoViewModel> _entries;
        public ObservableCollection<EntryInfoViewModel> Entries
        {
            get
            {
                return _entries;
            }
            // Only this setter raises the balance and count notifications, so replacing the
            // collection, not editing it, is what refreshes them.
            set
            {
                _entries = value;
                this.NotifyPropertyChanged("Entries");
                this.NotifyPropertyChanged("PersonBalanceLabel");
                this.NotifyPropertyChanged("PersonBalanceDisplay");
                this.NotifyPropertyChanged("PersonBalanceBrush");
                this.NotifyPropertyChanged("TimesBorrowedFrom");
                this.NotifyPropertyChanged("TimesLendTo");
            }
        }
        
        public string FirstName
        {
            get 
            {
                // Split() with no arguments splits on whitespace, so "Ann Lee" gives "Ann". Before
                // any person is loaded, FirstName is an empty string.
                return _person == null ? "" : _person.DisplayName.Split()[0];
            }
        }

        public string PersonBalanceLabel
        {
            get
            {
                // A zero balance counts as positive, as in PersonBalanceBrush.
                if (getTotal(false) >= 0)
                {
                    return  FirstName + " owes you";
                }
                else
                {
                    return "you owe " + FirstName;
                }
            }
        }

        public string PersonBalanceDisplay
        {
            get
            {
                return MoneyFormatter.Format(getTotal(false));
            }
        }
        public double PersonBalance
        {
            get
            {
                return (getTotal(false));
            }
        }

        public SolidColorBrush PersonBalanceBrush
        {
            get
            {
                if (getTotal(false) < 0)
                {
                    return NegativeBrush;
                }
                else { return PositiveBrush; }
            }
        }
        /// <summary>
        /// Counts every entry with IsOwed set, completed ones included, whereas the balance ignores
        /// completed entries.
        /// </summary>
        public int TimesBorrowedFrom
        {
            get
            {
                return _entries.Count(e => e.IsOwed);
            }
        }
        public int TimesLendTo
        {
            get
            {
                return _entries.Count(e => !e.IsOwed);
            }
        }

        public PersonViewModel(PhoneApplicationPage page):base(page)
        {
            _entries = new ObservableCollection<EntryInfoViewModel>();   
        }

        public BitmapImage Image
        {
            get
            {
                // Builds a new BitmapImage from the stored bytes on every read. Returns null when
                // there is no person or no image.
                if (_person != null && _person.Image != null)
                {
                    MemoryStream ms = new MemoryStream(_person.Image);
                    BitmapImage bi = new BitmapImage();
                    bi.SetSource(ms);
                    return bi;
                }
                return null;
            }
        }

        public bool CanEmail
        {
            get
            {
                return (this.Person != null && !String.IsNullOrEmpty(this.Person.Email));
            }
        }

        public string EmailAddress
        {
            get
            {
                // Reads Person.Email directly, so it needs a loaded Person, which CanEmail checks
                // first.
                return this.Person.Email;
            }
        }

        public async Task LoadData(int personId)
        {
            // loadFromDB reads _personId instead of taking a parameter, so the id must be set
            // before the task starts.
            _personId = personId; //set property for loadFromDB
            StartLoader("loading");
            await TaskEx.Run(()=>loadFromDB()); //sets person and entries property
            EndLoader();
            
            
        }

        private void loadFromDB()
        {
            using (var db = State.GetDB())
            {
                //Load person
                var loadOptions = new DataLoadOptions();
                // LoadWith makes each Entry's Person come back with the query, instead of being
                // fetched lazily later through a context that the using block disposes.
                loadOptions.LoadWith<Entry>(e => e.Person);
                db.LoadOptions = loadOptions;

                // Single throws when no person, or more than one, has this id. The exception
                // surfaces through the awaited task in LoadData.
                Person = (from p in db.People
                          where p.PersonID == this._personId
                          select p).Single();

                // Lists newest entries first and projects each row into an EntryInfoViewModel that
                // carries the positive and negative brushes.
                var query = from e in db.Entries
                            where e.PersonID == this._personId
                            orderby e.CreatedDate descending
                            select new EntryInfoViewModel(e, PositiveBrush,NegativeBrush);

                Entries = query.ToObservableCollection();
            }
        }

        /// <summary>
        /// Sums signed amounts: owed entries count negative and all others positive. For example,
        /// an open lend of 20 and an open debt of 5 give 20 - 5 = 15, so the label reads "Ann owes
        /// you" in the positive brush. A total of 0 is shown the same way. Passing true would also
        /// add completed entries.
        /// </summary>
        private double getTotal(bool includePaid)
        {
            IEnumerable<EntryInfoViewModel> entries = null;
            if (!includePaid)
            {
                entries = _entries.Where(e => !e.IsCompleted);
            }
            else
            {
                entries = _entries;
            }
            return entries.Sum(e => e.Amount * (e.IsOwed ? -1 : 1)); 
        }


        /// <summary>
        /// When no entry has the id, the database is left unchanged but UpdateBalance still runs.
        /// The reload after EndLoader is not awaited, so the returned task completes before Entries
        /// is refreshed.
        /// </summary>
        public async Task MarkEntryAsPaid(int entryId)
        {
            ////load the entry from the database and set completed date
            StartLoader("paying debt"); //show/hide loader
            await TaskEx.Run(() =>
                            {
                                using (var db = State.GetDB())
                                {
                                    var entry = (from e in db.Entries
                                                 where e.EntryID == entryId
                                                 select e).SingleOrDefault();
                                    if (entry != null)
                                    {
                                        entry.IsCompleted = true;
                                        entry.CompletedDate = DateTime.Now;
                                        db.SubmitChanges();
                                    }
                                    State.UpdateBalance(true);
                                }
                            });
            EndLoader();
            TaskEx.Run(() => loadFromDB()); //async refeshing listings
        }

        public async Task MarkAllAsPaid()
        {
            ////mark all entries for this person as paid
            StartLoader("paying debt"); //show/hide loader
            await TaskEx.Run(() => markEntriesAsPaid());
                            
            EndLoader();
            // As in MarkEntryAsPaid, the refresh is started but not awaited.
            TaskEx.Run(() => loadFromDB()); //async refeshing listings
        }

        private void markEntriesAsPaid()
        {
            using(var db = State.GetDB())
            {
                // Only open entries, so entries paid earlier keep their CompletedDate.
                var entries = from e in db.Entries
                              where e.PersonID == this._personId && !e.IsCompleted
                              select e; //This is the query

                // Each open entry gets its own DateTime.Now stamp, and all changes go to the
                // database in the single SubmitChanges call below. With no open entries, that call
                // and UpdateBalance still run.
                foreach (var entry in entries) //executes query here
                {
                    entry.IsCompleted = true;
                    entry.CompletedDate = DateTime.Now;
                }

                db.SubmitChanges();

                State.UpdateBalance(true);                
            }
        }

    }
}
