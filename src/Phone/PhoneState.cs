/*
 * Single shared state for the app: it caches the trial-license check, creates the database on
 * first use and recomputes the net balance on a background task. After computing, it hands the
 * total and the largest positive per-person balances to the tile generator, then raises
 * OnBalanceUpdate. createDbIfEmpty starts the first balance refresh once the database exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using metrOWE.Data;
using metrOWE.Tile;
using Microsoft.Phone.Marketplace;

namespace metrOWE.Phone
{
    public sealed class PhoneState
    {
        private LicenseInformation _license;
        /// <summary>
        /// Null until IsTrial is first read; the license result is then kept for the life of the
        /// instance.
        /// </summary>
        private bool? _isTrial = null;

        public double CurrentBalance { get; private set; }
        /// <summary>
        /// Invoked from the background task, not from the caller's thread.
        /// </summary>
        public EventHandler OnBalanceUpdate { get; set; }

        public static int MaxTrialEntries = 2;

        public bool IsTrial
        {
            get
            {
                if (!_isTrial.HasValue)
                {
                    if (_license == null)
                        _license = new LicenseInformation();

                    _isTrial = _license.IsTrial();
                }

                return _isTrial.Value;
            }
        }

        private static readonly PhoneState instance = new PhoneState();

        /// <summary>
        /// The first balance and tile refresh start once the database exists (createDbIfEmpty).
        /// </summary>
        private PhoneState() 
        {
        }

        /// <summary>
        /// Makes up to three tries in total: attempts 0, 1 and 2; after the third failure the
        /// exception is rethrown.
        /// </summary>
        public void createDbIfEmpty(int attempts = 0)
        {
            try
            {
                using (DBContext db = new DBContext())
                {
                    if (!db.DatabaseExists())
                        db.CreateDatabase();
                }
                UpdateBalance(true);
            }
            catch (Exception e)
            {
                if (attempts < 2)
                    createDbIfEmpty(attempts + 1);
                else
                    throw;
            }
        }

        public DBContext GetDB()
        {
            return new DBContext();
        }

        public async void UpdateBalance(bool notify = true)
        {
            await TaskEx.Run(() =>
            {
                using (DBContext db = new DBContext())
                {
                    // Completed entries are left out of both the total and the per-person ranking.
                    var entries = db.Entries.Where(entry => !entry.IsCompleted).ToList();
                    
                    // Amounts are stored positive: lent entries count positive and borrowed
                    // (IsOwed) ones negative, so the total is the net balance across everyone.
                    var sum = entries.Sum(entry => entry.Amount * (entry.IsOwed ? -1 : 1));

                    // For example, lending 10.00 and borrowing 4.00 gives 10 - 4 = 6.00.
                    this.CurrentBalance = Math.Round(sum, 2);

                    // Only people whose open entries add up to a positive total count here,
                    // ordered by their total, largest first.
                    var query = from entry in entries
                                group entry by entry.PersonID into personGroup
                                let balance = personGroup.Sum(entry => entry.Amount * (entry.IsOwed ? -1 : 1))
                                where balance > 0
                                orderby balance descending
                                select new { Person = personGroup.FirstOrDefault().Person, Balance = balance };
                    
                    var topPeople = new List<KeyValuePair<String, double>>();
                    // Limits the list to the tile generator's count of people.
                    foreach(var person in query.Take(TileGenerator.TotalPeople))
                    {
                        topPeople.Add(new KeyValuePair<String, double>(person.Person.DisplayName, person.Balance));
                    }

                    try
                    {
                        // A failure while building the tile is swallowed so the balance and the
                        // update event still go through.
                        TileGenerator.Generate(CurrentBalance, topPeople);
                    }
                    catch { }

                    if (OnBalanceUpdate != null)
                        OnBalanceUpdate(this, new EventArgs());
                }
            });
        }

        public static PhoneState Instance
        {
            get
            {
                return instance;
            }
        }
    }
}
