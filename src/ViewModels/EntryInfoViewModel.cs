/*
 * Wraps one Entry for display and is read only. Each property reads the entry on every get, so
 * nothing is cached, and values change on screen only when the wrapper itself is replaced. An
 * entry the user owes counts as negative and one owed to the user as positive; that choice sets
 * the amount's sign, the wording and the brush. Completion state drives a pair of visibility
 * properties, a message and a dimming opacity.
 */
using metrOWE.Data.Model;
using metrOWE.Helpers;
using System;
using System.Windows;
using System.Windows.Media;

namespace metrOWE.ViewModels
{
    public class EntryInfoViewModel : NotifyViewModel
    {
        private Entry _entry;
        private SolidColorBrush _positiveBrush;
        private SolidColorBrush _negativeBrush;

        public int Id
        {
            get { return _entry.EntryID; }
        }

        public string Description
        {
            get { return String.IsNullOrEmpty(_entry.EntryDescription) ? "no description" : _entry.EntryDescription; }
        }

        public double Amount
        {
            get { return _entry.Amount; }
        }

        public bool IsOwed
        {
            get { return _entry.IsOwed; }
        }

        public string AmountDisplay
        {
            get
            {
                // For example, an owed entry of 12.5 is formatted as -12.5, and an entry owed to
                // the user as 12.5.
                double amount = _entry.Amount * (_entry.IsOwed ? -1 : 1);
                return MoneyFormatter.Format(amount);
            }
        }

        public string CreatedRelativeDate
        {
            get { return _entry.CreatedDate.TimeAgo(); }
        }

        public string CreatedDateDisplay
        {
            get
            {
                // Month names come from the current culture, so "d MMM" gives a day and an
                // abbreviated month such as 3 Mar.
                return _entry.CreatedDate.ToString("d MMM");
            }
        }

        public string CreatedDateDisplayLong
        {
            get
            {
                return _entry.CreatedDate.ToString("d MMM yyyy");
            }
        }

        public string PersonDisplay
        {
            get { return _entry.Person.DisplayName; }
        }

        public string PersonDisplayMessage
        {
            get
            {
                // Exactly one of the two phrases is added: an owed entry reads "You owe X", any
                // other reads "X owes you".
                return (_entry.IsOwed ? "You owe " : "") + _entry.Person.DisplayName + (!_entry.IsOwed ? " owes you" : "");
            }
        }

        public bool IsCompleted
        {
            // IsCompleted and CompletedMessage accept a null entry, while the other properties
            // read _entry directly.
            get { return _entry != null && _entry.IsCompleted; }
        }
        public string CompletedMessage
        {
            get
            {
                if(_entry == null)
                {
                    return "";
                }

                if(_entry.IsCompleted)
                {
                    // A completed entry that has no CompletedDate shows just "Completed on ".
                    return "Completed on " + (_entry.CompletedDate.HasValue ? _entry.CompletedDate.Value.ToString("d MMM yyyy") : "");
                }
                else
                {
                    // Days are rounded, so an entry created 40 hours ago reads "Waiting for 2
                    // days" and one created 11 hours ago reads "Waiting for 0 days".
                    int daysWaiting = (int)Math.Round((DateTime.Now - _entry.CreatedDate).TotalDays);
                    return string.Format("Waiting for {0} days", daysWaiting);
                }
            }
        }

        public double PaidOpacity
        {
            get
            {
                if(!_entry.IsCompleted)
                {
                    return 1;    
                } else
                {
                    // Completed entries are drawn at half opacity.
                    return 0.5;
                }
            }
        }

        public SolidColorBrush BalanceBrush
        {
            get
            {
                if (!_entry.IsOwed)
                {
                    return _positiveBrush;
                }
                else
                {
                    return _negativeBrush;
                }
            }
        }

        public Visibility CompletedVisibility
        {
            get { return IsCompleted ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility NotCompletedVisibility
        {
            get { return IsCompleted ? Visibility.Collapsed : Visibility.Visible; }
        }

        public EntryInfoViewModel(Entry entry, SolidColorBrush positiveBrush, SolidColorBrush negativeBrush)
        {
            _entry = entry;
            _positiveBrush = positiveBrush;
            _negativeBrush = negativeBrush;
        }
    }
}
