using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using metrOWE.Helpers;

namespace metrOWE.ViewModels
{
    public class NotifyViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised through SafeDispatch so that bindings get it on the UI thread even
        /// when the property is set from a background thread.
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                // The handler is read again when the delegate runs, and may have been removed by then.
                Action call = delegate { var handler = PropertyChanged; if (handler != null) handler(this, new PropertyChangedEventArgs(info)); };

                DispatcherHelper.SafeDispatch(call);
            }
        }
    }
}
