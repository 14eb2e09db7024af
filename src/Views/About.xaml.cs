/*
 * Code-behind for the about page, where two buttons open the phone's email composer with a preset
 * recipient and subject, and the marketplace review page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using metrOWE.Helpers;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace metrOWE.Views
{
    public partial class About : PhoneApplicationPage
    {
        public About()
        {
            InitializeComponent();
        }

        private void btnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            // The task only prefills the mail; the user still sends it from the composer.
            EmailComposeTask email = new EmailComposeTask();
            email.To = "feedback@metrowe.example";
            email.Subject = "Metrowe Feedback";
            email.Show();
        }

        private void btnReview_Click(object sender, RoutedEventArgs e)
        {
            // Opens the store review page for this app.
            MarketplaceReviewTask review = new MarketplaceReviewTask();
            review.Show();
        }
    }
}
