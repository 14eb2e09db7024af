/*
 * Gathers a new debt entry for the add-entry page and writes it to the database: its direction,
 * amount and description, plus the contacts it applies to. Contacts arrive either from the page's
 * picker through AddContact or from a stored person through AddPerson. AddPerson searches the
 * phone's contacts by that person's display name and passes the first match to AddContact. Save
 * validates the input, then stores one entry per chosen contact on a background task and
 * afterwards asks State to refresh the balance. The base class's loader is started and ended
 * around each slow step.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using metrOWE.Data;
using metrOWE.Data.Model;
using metrOWE.Helpers;
using Microsoft.Phone.UserData;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows;
using System.Data.Linq;

namespace metrOWE.ViewModels
{
    public class AddEntryViewModel : BaseViewModel
    {
        private bool _isBorrow;
        /// <summary>
        /// IsLend is the negation of this same field, so both setters raise changes for both flags
        /// and both brushes. This keeps exactly one side highlighted.
        /// </summary>
        public bool IsBorrow { get { return _isBorrow; } set { _isBorrow = value; NotifyPropertyChanged("IsBorrow"); NotifyPropertyChanged("IsLend"); NotifyPropertyChanged("BorrowBrush"); NotifyPropertyChanged("LendBrush"); } }
        public bool IsLend { get { return !_isBorrow; } set { _isBorrow = !value; NotifyPropertyChanged("IsBorrow"); NotifyPropertyChanged("IsLend"); NotifyPropertyChanged("BorrowBrush"); NotifyPropertyChanged("LendBrush"); } }

        /// <summary>
        /// Each brush is coloured only while its own side is selected and falls back to
        /// DefaultBrush otherwise.
        /// </summary>
        public SolidColorBrush BorrowBrush { get { return IsBorrow ? NegativeBrush : DefaultBrush; } }
        public SolidColorBrush LendBrush { get { return IsLend ? PositiveBrush : DefaultBrush; } }

        private double _amount;
        public double Amount { get { return _amount; } set { _amount = value; NotifyPropertyChanged("Amount"); } }

        private string _entryDescription;
        public string EntryDescription { get { return _entryDescription; } set { _entryDescription = value; NotifyPropertyChanged("EntryDescription"); } }

        private ObservableCollection<ContactWithImage> _contacts;
        public ObservableCollection<ContactWithImage> Contacts { get { return _contacts; } set { _contacts = value; NotifyPropertyChanged("Contacts"); NotifyPropertyChanged("ContactsListVisibility"); NotifyPropertyChanged("NoContactsVisibility"); } }
        /// <summary>
        /// A null collection counts as empty, so these two visibilities are always opposite.
        /// </summary>
        public Visibility NoContactsVisibility { get { return _contacts != null && _contacts.Any() ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility ContactsListVisibility { get { return _contacts != null && _contacts.Any() ? Visibility.Visible : Visibility.Collapsed; } }

        public AddEntryViewModel(PhoneApplicationPage page)
            : base(page)
        {
            IsBorrow = true;
            // Assigned through the field, so no change notifications are raised during
            // construction.
            _contacts = new ObservableCollection<ContactWithImage>();
        }



        public async Task<Entry> Save()
        {
            // Holds only the entry for the last contact the loop handles. With three contacts
            // chosen, three entries are written and just the third is returned.
            Entry entry = null;

            // Both checks run before the loader starts, so a rejected save leaves no loader
            // running. The page shows the exception message.
            if (Amount <= 0)
                throw new Exception("Amount must be greater than zero");

            if (!Contacts.Any())
                throw new Exception("Must select at least one person");

            StartLoader("saving entry");

            try
            {
                // Every contact is saved with its own SubmitChanges. If one throws, entries
                // already submitted stay saved and the exception reaches the caller through the
                // await.
                await TaskEx.Run(() =>
                {
                    foreach (Contact contact in Contacts.Select(c => c.Contact))
                    {
                        entry = trySaveEntry(contact);
                        
                    }
                });
            }
            finally
            {
                EndLoader();
            }

            // Reached only when every contact saved without an exception.
            State.UpdateBalance(true);
            return entry;
        }

        private Entry trySaveEntry(Contact c)
        {
            // A fresh context is used per contact and disposed after its submit.
            using (DBContext db = State.GetDB())
            {
                // The contact's hash code serves as the key for the stored person. A contact saved
                // before is found again instead of being added a second time.
                int contactHash = c.GetHashCode();

                var person = db.People.FirstOrDefault(p => p.HashID == contactHash);

                if (person == null)
                {
                    var email = c.EmailAddresses.FirstOrDefault();

                    person = new Person
                                {
                                    DisplayName = c.DisplayName ?? c.CompleteName.FirstName + " " + c.CompleteName.LastName,
                                    Email = email == null ? null : email.EmailAddress,
                                    HashID = contactHash
                                };

                    // The picture stream is copied into a byte array and disposed. The stored
                    // person then carries the image without keeping the stream open.
                    var picture = c.GetPicture();

                    if (picture != null)
                    {
                        MemoryStream ms = new MemoryStream();
                        picture.CopyTo(ms);
                        picture.Dispose();

                        person.HasImage = true;
                        person.Image = ms.ToArray();
                    }

                    db.Add(person);
                }

                // IsOwed takes the borrow flag, so borrowing marks the amount as owed. A newly
                // created person is written by the same SubmitChanges as this entry.
                var entry = new Entry
                {
                    Amount = Math.Abs(Amount),
                    CreatedDate = DateTime.Now,
                    IsOwed = IsBorrow,
                    Person = person,
                    IsCompleted = false,
                    EntryDescription = _entryDescription
                };

                db.Add(entry);
           
                db.SubmitChanges();

                return entry;
            }
          
        }

        /// <summary>
        /// The duplicate check compares hash codes, so picking the same contact twice leaves one
        /// item in the list. The add itself is dispatched to the UI thread because the collection
        /// is bound to the page.
        /// </summary>
        public async void AddContact(Contact contact)
        {
            StartLoader("adding contact");

            await TaskEx.Run(() =>
                               {
                                   if (!Contacts.Any(c => c.Contact.GetHashCode() == contact.GetHashCode()))
                                   {
                                       DispatcherHelper.SafeDispatch(() =>
                                                                         {
                                                                             Contacts.Add(
                                                                                 new ContactWithImage(contact));
                                                                             NotifyPropertyChanged("Contacts");
                                                                             NotifyPropertyChanged(
                                                                                 "ContactsListVisibility");
                                                                             NotifyPropertyChanged(
                                                                                 "NoContactsVisibility");
                                                                         });
                                   }
                               });

            // Runs once the background check finishes.
            EndLoader();
        }

        /// <summary>
        /// When the person exists, the contact search completion handler ends the loader started
        /// here; otherwise it ends at once.
        /// </summary>
        public void AddPerson(int personId)
        {
            StartLoader("loading");

            using (var db = State.GetDB())
            {
                var person = db.People.SingleOrDefault(p => p.PersonID == personId);

                if (person != null)
                {
                    // The handler is attached before SearchAsync so that the completion event is
                    // not missed.
                    Contacts contacts = new Contacts();
                    contacts.SearchCompleted += contacts_SearchCompleted;
                    contacts.SearchAsync(person.DisplayName, FilterKind.DisplayName, null);
                }
                else
                {
                    EndLoader();
                }
            }
        }

        private void contacts_SearchCompleted(object sender, ContactsSearchEventArgs e)
        {
            // With no matches nothing is added. EndLoader still closes the loader opened in
            // AddPerson, while AddContact opens and closes its own.
            if (e.Results.Any())
            {
                AddContact(e.Results.First());
            }

            EndLoader();
        }

        /// <summary>
        /// Raising the visibility changes swaps the list for the no-contacts view once the last
        /// contact is removed.
        /// </summary>
        public void RemoveContact(ContactWithImage contact)
        {
            Contacts.Remove(contact);
            NotifyPropertyChanged("Contacts");
            NotifyPropertyChanged("ContactsListVisibility");
            NotifyPropertyChanged("NoContactsVisibility");
        }
    }
}
