/*
 * Backs the main page with the open (not completed) entries, shown both as one newest-first list
 * and grouped under each person, plus visibility flags for the empty-state placeholders. Database
 * reads and writes run on background tasks between StartLoader and EndLoader calls. loadFromDB
 * replaces both collections wholesale, and the setters raise change notifications for each
 * collection and its matching visibility flag. Each change method writes to the database, updates
 * the balance, then starts a reload that it does not await.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Phone.Controls;
using metrOWE.Data;
using metrOWE.Data.Model;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using metrOWE.Helpers;

namespace metrOWE.ViewModels
{
	public partial class MainViewModel:BaseViewModel
	{
		private ObservableCollection<PersonGroupedEntriesViewModel> _groupedEntries;
		private ObservableCollection<EntryInfoViewModel> _entries;

		public ObservableCollection<PersonGroupedEntriesViewModel> GroupedEntries
		{
			get
			{
				return _groupedEntries;
			}
			set
			{
				_groupedEntries = value;
				NotifyPropertyChanged("GroupedEntries");
				// NoPeopleVisibility is computed from GroupedEntries and has no setter, so it must
				// be notified here or the placeholder would keep its old state.
				NotifyPropertyChanged("NoPeopleVisibility");
			}
		}

		public Visibility NoPeopleVisibility
		{
			get
			{
				// Null and empty are treated alike, so with zero people the placeholder is
				// Visible.
				if (GroupedEntries != null && GroupedEntries.Any())
					return Visibility.Collapsed;
				else
					return Visibility.Visible;
			}
		}

		public ObservableCollection<EntryInfoViewModel> Entries
		{
			get
			{
				return _entries;
			}
			set
			{
				_entries = value;
				NotifyPropertyChanged("Entries");
				NotifyPropertyChanged("NoEntriesVisibility");
			}
		}

		public Visibility NoEntriesVisibility
		{
			get
			{
				if (Entries != null && Entries.Any())
					return Visibility.Collapsed;
				else
					return Visibility.Visible;
			}
		}

		public MainViewModel(PhoneApplicationPage page)
            : base(page)
		{
			// Entries stays null until the first load, so NoEntriesVisibility reports Visible
			// until then.
			_groupedEntries = new ObservableCollection<PersonGroupedEntriesViewModel>();
		}

		public async Task LoadData()
		{
			StartLoader("retrieving entries");
			await TaskEx.Run(()=>this.loadFromDB());
			EndLoader ();
		}

		/// <summary>
		/// Entries holds the open entries, newest first; GroupedEntries holds every person, by
		/// display name, with that person's open entries.
		/// </summary>
		private void loadFromDB()
		{
			using (var db = State.GetDB())
			{
				// The query is materialized once, so the flat list and every per-person filter
				// below reuse it instead of querying again. A person with no open entries still
				// gets a group, with an empty list.
				var open = (from e in db.Entries
				            where !e.IsCompleted
				            orderby e.CreatedDate descending
				            select e).ToList();

				Entries = open.Select(e => new EntryInfoViewModel(e, PositiveBrush, NegativeBrush)).ToObservableCollection();
				GroupedEntries = (from p in db.People
				                  orderby p.DisplayName
				                  select new PersonGroupedEntriesViewModel(p, open.Where(e => e.PersonID == p.PersonID).ToList(), PositiveBrush, NegativeBrush)).ToObservableCollection();
			}
		}

		public async Task MarkEntryAsPaid(int entryId)
		{
			StartLoader ("paying debt");

			await TaskEx.Run(()=>
			    {
					using (var db=State.GetDB())
					{
					    // An unknown id gives null, so nothing is written, though the balance is
					    // still updated below.
					    var entry = db.Entries.SingleOrDefault(e => e.EntryID == entryId);

						if (entry != null)
					    {
                            entry.IsCompleted = true;
                            entry.CompletedDate = DateTime.Now;
                            db.SubmitChanges();
					    }
					}

                    State.UpdateBalance(true);
			    });

			EndLoader ();
			// The reload is not awaited, so the returned task completes before the lists refresh.
			TaskEx.Run(()=>this.loadFromDB());
		}

		public async Task DeleteEntry(int entryId)
		{
			StartLoader ("deleting");

            await TaskEx.Run(() =>
            {
                using (var db = State.GetDB())
                {
                    var entry = db.Entries.SingleOrDefault(e => e.EntryID == entryId);

                    if (entry != null)
                    {
                        db.Delete(entry);
                        db.SubmitChanges();
                    }
                }

                State.UpdateBalance(true);
            });

			EndLoader ();
			TaskEx.Run(()=>this.loadFromDB());
		}

		public async Task MarkPersonAsPaid(int personId)
		{
			StartLoader ("paying debt");

		    await TaskEx.Run(() =>
		        {
		            using (var db = State.GetDB())
		            {
		                // Only open entries, so entries paid earlier keep their CompletedDate.
		                var entries = from e in db.Entries where e.PersonID == personId && !e.IsCompleted select e;

		                // The query runs when enumerated here; if it matches no entries,
		                // SubmitChanges has nothing to write.
		                foreach (var entry in entries)
		                {
		                    entry.IsCompleted = true;
		                    entry.CompletedDate = DateTime.Now;
		                }
		                
                        db.SubmitChanges();
                        // Unlike the other change methods, the balance update here runs while the
                        // database context is still open.
                        State.UpdateBalance(true);
		            }
		        });

			EndLoader ();
			TaskEx.Run(()=>this.loadFromDB());
		}
	}
}
