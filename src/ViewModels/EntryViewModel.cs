/*
 * Backs the page for a single entry. LoadData must run first: it reads the entry and its Person
 * from the database on a worker task and publishes an EntryInfoViewModel for binding.
 * MarkEntryAsPaid and Delete act on the same stored id, each with a fresh database context, and
 * then ask PhoneState to recompute the balance, which reaches every BaseViewModel through its
 * update handler. Each action shows the page's progress indicator while it runs.
 */
using metrOWE.Data;
using metrOWE.Data.Model;
using metrOWE.Helpers;
using System;
using System.Data.Linq;
using System.Linq;
using System.Threading.Tasks;

namespace metrOWE.ViewModels
{
    public class EntryViewModel : BaseViewModel
    {
        private int _entryId;
        private Entry _entry;

        private EntryInfoViewModel _entryInfo;
        public EntryInfoViewModel EntryInfo
        {
            get { return _entryInfo; }
            set { 
                _entryInfo = value;
                NotifyPropertyChanged("EntryInfo");
            }
        }

        public bool CanEmail
        {
            get
            {
                return _entry != null && !_entry.IsCompleted && _entry.Person != null && !string.IsNullOrEmpty(_entry.Person.Email);
            }
        }

        public string EmailAddress
        {
            get
            {
                // Reads through _entry and Person with no checks, so it depends on the same
                // conditions that CanEmail tests.
                return _entry.Person.Email;
            }
        }

        public EntryViewModel(Microsoft.Phone.Controls.PhoneApplicationPage page)
            : base(page)
        {
        }

        public async Task LoadData(int entryId)
        {
            // Stored so that later pay and delete calls target the same row.
            _entryId = entryId;
            StartLoader();
            try
            {
                await TaskEx.Run(() =>
                {
                    loadFromDB();
                });
            }
            finally
            {
                // Being inside finally, this hides the indicator even when loading throws.
                EndLoader();
            }
        }

        private void loadFromDB()
        {
            using (var db = State.GetDB())
            {
                var ops = new DataLoadOptions();
                // Person is loaded together with the entry so the wrapper can still read it after
                // the context below is disposed.
                ops.LoadWith<Entry>(e => e.Person);
                db.LoadOptions = ops;

                _entry = db.Entries.SingleOrDefault(e => e.EntryID == _entryId);
                if(_entry == null)
                {
                    // Reaches LoadData's caller as a faulted task, after LoadData has ended the
                    // loader.
                    throw new ArgumentNullException("Entry Not Found");
                }
                this.EntryInfo = new EntryInfoViewModel(_entry, PositiveBrush, NegativeBrush);
                // CanEmail depends on _entry, which has no notifying setter, so the change is
                // raised by hand.
                NotifyPropertyChanged("CanEmail");
            }
        }

        public async Task MarkEntryAsPaid()
        {
            StartLoader("paying debt");
            await TaskEx.Run(PayOffDebt);
            EndLoader();
            // The reload is not awaited and starts after the indicator is hidden, so the caller's
            // await can finish before EntryInfo shows the completed state.
            TaskEx.Run(() => loadFromDB());
        }

        public async Task Delete()
        {
            StartLoader("deleting");
            await TaskEx.Run(DeleteEntry);
            EndLoader();
        }

        private void PayOffDebt()
        {
            using (var db = State.GetDB())
            {
                // The entry is looked up again in this context because _entry belongs to a
                // disposed one; a missing row is skipped.
                var result = db.Entries.SingleOrDefault(e => e.EntryID == _entryId);
                if (result != null)
                {
                    result.IsCompleted = true;
                    result.CompletedDate = DateTime.Now;
                    db.SubmitChanges();
                }
            }
            // Runs whether or not a row was found.
            State.UpdateBalance(true);
        }

        private void DeleteEntry()
        {
            using (var db = State.GetDB())
            {
                var result = db.Entries.SingleOrDefault(e => e.EntryID == _entryId);
                if (result != null)
                {
                    db.Delete(result);
                    db.SubmitChanges();
                }
            }
            State.UpdateBalance(true);
        }
    }
}
