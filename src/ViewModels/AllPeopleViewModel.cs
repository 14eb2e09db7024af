using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Resources;
using System.IO;
using System.Data.Linq;
using Microsoft.Phone.Controls;
using metrOWE.Data;
using metrOWE.Data.Model;
using System.Windows.Media.Imaging;

namespace metrOWE.ViewModels
{
    /// <summary>
    /// Read-only wrapper around a Person for binding, exposing the name, id and a bitmap made from
    /// the stored picture bytes.
    /// </summary>
    public class PersonWithImage
    {
        private Person _person;

        public string DisplayName
        {
            get
            {
                return _person.DisplayName;
            }
        }

        public int PersonID
        {
            get
            {
                return _person.PersonID;
            }
        }

        public BitmapImage Image
        {
            get
            {
                // With no stored bytes the binding gets no image.
                if (this._person.Image == null)
                    return null;

                // Each read decodes the bytes into a new BitmapImage.
                var ms = new MemoryStream(this._person.Image);
                var bmp = new BitmapImage();
                bmp.SetSource(ms);
                return bmp;
            }
        }

        public PersonWithImage(Person person)
        {
            _person = person;
        }
    }

    /// <summary>
    /// Loads every person on a background task, groups them under a lowercase letter or '#' header
    /// and publishes the grouped list through People, which raises a property change.
    /// </summary>
    public class AllPeopleViewModel : BaseViewModel
    {
        List<Group<PersonWithImage>> _people;
        private List<Group<PersonWithImage>> _emptyGroups;

        public List<Group<PersonWithImage>> People
        {
            get
            {
                return this._people;
            }
            set
            {
                this._people = value;

                this.NotifyPropertyChanged("People");
            }
        }

        static string _alphabet = "#abcdefghijklmnopqrstuvwxyz";

        public AllPeopleViewModel(PhoneApplicationPage page) : base(page) 
        {
            // One empty group per character of the alphabet string, '#' first, built once and
            // added to every load so empty letters still have a group.
            this._emptyGroups = _alphabet.Select(c => new Group<PersonWithImage>(c.ToString(), new List<PersonWithImage>())).ToList();
        }

        public async void LoadData()
        {
            // The loader stays up until the background load finishes.
            this.StartLoader("loading people");
            await TaskEx.Run(() => loadFromDB());

            this.EndLoader();
        }

        private void loadFromDB()
        {
            using (DBContext db = State.GetDB())
            {
                var people = db.People.ToList();
                var groups = from p in people
                             group p by convertToGroupHeader(p.DisplayName) into g
                             select new Group<PersonWithImage>(g.Key.ToString(), (from c in g
                                                                                  select new PersonWithImage(c)).ToList());

                // Adds the empty letter groups to the ones built from people, then orders all
                // groups by title.
                this.People = groups.Union(this._emptyGroups).OrderBy(t => t.Title).ToList();
            }
        }

        /// <summary>
        /// Expects a non-empty name; a first letter outside a to z after lowercasing, such as a
        /// digit or accented letter, falls under '#', while "Bob" gives 'b'.
        /// </summary>
        private char convertToGroupHeader(string displayName)
        {
            char first = displayName.ToLower()[0];
            return first >= 'a' && first <= 'z' ? 
                first: '#';
        }
    }
}
