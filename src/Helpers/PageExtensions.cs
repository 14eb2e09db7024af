/*
 * Gets the system tray progress indicator, creating one and attaching it to the given page when
 * none is set yet.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace metrOWE.Helpers
{
    public static class PageExtensions
    {
        public static ProgressIndicator GetProgressIndicator(this PhoneApplicationPage page)
        {
            ProgressIndicator pi = SystemTray.ProgressIndicator;
            if (pi == null)
            {
                pi = new ProgressIndicator();
                SystemTray.SetProgressIndicator(page, pi);
            }

            return pi;
        }
    }
}
