/*
 * Builds the summary row for one person from that person and their entries, showing a net total, a
 * photo and a brush. The total is computed on first use and then cached, so figures do not follow
 * later changes to the entries passed in. Signs follow the same rule as the entry rows: amounts
 * the user owes count as negative.
 */
using metrOWE.Data.Model;
using metrOWE.Helpers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace metrOWE.ViewModels
{
    public class PersonGroupedEntriesViewModel : NotifyViewModel
    {
        private Person _person;
        private IEnumerable<Entry> _entries;

        private SolidColorBrush _positiveBrush;
        private SolidColorBrush _negativeBrush;

        private double? _total;

        public int PersonId
        {
            get { return _person.PersonID; }
        }

        public string DisplayName
        {
            get { return _person.DisplayName.ShortName(); }
        }

        public string AmountDisplay
        {
            get
            {
                var total = getTotal();
                return MoneyFormatter.Format(total);
            }
        }

        public BitmapImage Image
        {
            get
            {
                if(_person.Image == null)
                {
                    return null;
                }
                // A new BitmapImage is decoded from the stored bytes on every get.
                MemoryStream stream = new MemoryStream(_person.Image);
                BitmapImage bi = new BitmapImage();
                bi.SetSource(stream);
                return bi;
            }
        }

        public SolidColorBrush BalanceBrush
        {
            get
            {
                if (getTotal() < 0)
                {
                    return _negativeBrush;
                }
                else
                {
                    return _positiveBrush;
                }
            }
        }

        public int Opacity
        {
            get
            {
                // For example, 10 owed to the user and 10 the user owes net to 0, which gives 50
                // here and the positive brush.
                if (getTotal() == 0)
                {
                    return 50;
                }
                else
                {
                    return 100;
                }
            }
        }

        public PersonGroupedEntriesViewModel(Person person, IEnumerable<Entry> entries, SolidColorBrush positiveBrush, SolidColorBrush negativeBrush)
        {
            _person = person;
            _entries = entries;
            _positiveBrush = positiveBrush;
            _negativeBrush = negativeBrush;
        }

        private double getTotal()
        {
            // Cached so that a lazy sequence is enumerated only once, although three properties
            // need the total.
            if(!_total.HasValue)
            {
                // For example, 20 owed to the user and 5 the user owes give 20 - 5 = 15.
                _total = _entries.Sum(e => e.Amount * (e.IsOwed ? -1 : 1));
            }
            return _total.Value;
        }
    }
}
