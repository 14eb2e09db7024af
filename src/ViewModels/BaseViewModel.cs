/*
 * Serves as the base for page view models. It follows the app-wide balance held by PhoneState and
 * derives display text, a label and a brush from it. The constructor copies the current balance
 * and subscribes to the state's balance updates, so derived classes get a Balance that refreshes
 * itself. StartLoader and EndLoader show and hide the progress indicator of the page passed in,
 * around long work.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using metrOWE.Data;
using metrOWE.Data.Model;
using metrOWE.Helpers;
using metrOWE.Phone;
using System;
using System.Windows;
using System.Windows.Media;

namespace metrOWE.ViewModels
{
    public class BaseViewModel : NotifyViewModel
    {

        /// <summary>
        /// These static brushes are shared by all view models, and EntryViewModel also passes them
        /// on to each EntryInfoViewModel it creates.
        /// </summary>
        public static SolidColorBrush PositiveBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0x33, 0x99, 0x33));
        public static SolidColorBrush NegativeBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xE5, 0x14, 0x00));
        /// <summary>
        /// Read from the theme resources when the class is first used, so Application.Current must
        /// be set up by then.
        /// </summary>
        public static SolidColorBrush DefaultBrush = Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush;

        private double _balance;

        private ProgressIndicator _prog;

        public double Balance
        {
            get { return _balance; }
            set
            {
                _balance = value;
                // The derived properties have no backing fields, so they are raised here to make
                // bindings read them again.
                NotifyPropertyChanged("Balance");
                NotifyPropertyChanged("BalanceDisplay");
                NotifyPropertyChanged("BalanceLabel");
                NotifyPropertyChanged("BalanceBrush");
            }
        }

        public string BalanceDisplay
        {
            get
            {
                return MoneyFormatter.Format(Balance);
            }
        }

        public string BalanceLabel
        {
            get
            {
                // An even balance counts as positive, as in BalanceBrush.
                if (Balance >= 0)
                {
                    return "owed to you:";
                }
                else
                {
                    return "you owe:";
                }
            }
        }

        public SolidColorBrush BalanceBrush
        {
            get
            {
                if (Balance < 0)
                {
                    return NegativeBrush;
                }
                else
                {
                    return PositiveBrush;
                }
            }
        }

        protected PhoneApplicationPage Page
        {
            get;
            private set;
        }

        protected PhoneState State
        {
            get;
            private set;
        }

        public BaseViewModel(PhoneApplicationPage page)
        {
            State = PhoneState.Instance;
            Page = page;
            this.Balance = State.CurrentBalance;
            // Keeps Balance in step with every later balance update. The handler holds this view
            // model weakly and removes itself once the view model is gone, so the shared state does
            // not keep every page alive.
            var model = new WeakReference(this);
            EventHandler update = null;
            update = (s, e)=>{
                var target = model.Target as BaseViewModel;
                // The handler removes itself at the first update after the view model has been
                // collected, not at the moment of collection.
                if (target == null)
                    DispatcherHelper.SafeDispatch(() => PhoneState.Instance.OnBalanceUpdate -= update);
                else
                    target.Balance = target.State.CurrentBalance;
            };
            State.OnBalanceUpdate += update;
        }

        public void StartLoader(string text = "loading")
        {
            // The indicator is fetched once and then reused; if fetching throws, the error is
            // ignored and _prog stays null.
            if(_prog == null)
            {
                try
                {
                    _prog = Page.GetProgressIndicator();
                }
                catch
                {
                }
            }

            // The indicator is changed through DispatcherHelper.SafeDispatch here, while EndLoader
            // sets it directly on the calling thread.
            DispatcherHelper.SafeDispatch(() =>
            {
                _prog.IsIndeterminate = true;
                _prog.IsVisible = true;
                _prog.Text = text;
            });
        }

        public void EndLoader()
        {
            if(_prog != null)
            {
                // The text is left as it was, and the next StartLoader overwrites it.
                _prog.IsIndeterminate = false;
                _prog.IsVisible = false;
            }
        }
    }
}
