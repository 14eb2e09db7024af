// Stand-in for the Windows Phone SDK's Microsoft.Phone.Tasks, .UserData, .Marketplace and Microsoft.Devices:
// launched tasks show on the screen log; contacts come from StandIn.Phone.Contacts; the store answers trial.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications = 1
    }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            StandIn.Phone.Show(string.Format("task: e-mail to {0} | {1} | {2}", To, Subject, Body));
        }
    }

    public class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            StandIn.Phone.Show("task: store detail " + ContentType + " " + ContentIdentifier);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            StandIn.Phone.Show("task: store review");
        }
    }
}

namespace Microsoft.Phone.UserData
{
    public enum FilterKind
    {
        None,
        DisplayName
    }

    public class CompleteName
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Nickname { get; set; }
    }

    public class ContactEmailAddress
    {
        public string EmailAddress { get; set; }
    }

    public class Contact
    {
        public Contact()
        {
            EmailAddresses = new ContactEmailAddress[0];
        }

        public string DisplayName { get; set; }
        public CompleteName CompleteName { get; set; }
        public IEnumerable<ContactEmailAddress> EmailAddresses { get; set; }

        /// <summary>
        /// The host's side: the picture's bytes, or null.
        /// </summary>
        public byte[] Picture { get; set; }

        public Stream GetPicture()
        {
            return Picture == null ? null : new MemoryStream(Picture);
        }

        /// <summary>
        /// Computed from the names and e-mail addresses, so it is the same from run to run.
        /// </summary>
        public override int GetHashCode()
        {
            var text = DisplayName + "|" + (CompleteName == null ? "" : CompleteName.FirstName + " " + CompleteName.LastName)
                + "|" + string.Join(",", EmailAddresses.Select(e => e.EmailAddress));
            int hash = 17;
            foreach (char c in text)
                hash = unchecked(hash * 31 + c);
            return hash;
        }
    }

    public class ContactsSearchEventArgs : EventArgs
    {
        public ContactsSearchEventArgs(IEnumerable<Contact> results)
        {
            Results = results;
        }

        public IEnumerable<Contact> Results { get; private set; }
    }

    public class Contacts
    {
        public event EventHandler<ContactsSearchEventArgs> SearchCompleted;

        /// <summary>
        /// Searches StandIn.Phone.Contacts; the results arrive through the dispatcher.
        /// </summary>
        public void SearchAsync(string filter, FilterKind filterKind, object state)
        {
            // The state argument is dropped: the SDK's ContactsSearchEventArgs hands it back as
            // State, along with Filter and FilterKind, but this stub's event args carry only
            // Results.
            var results = StandIn.Phone.Contacts.Where(c => filterKind == FilterKind.None
                || (c.DisplayName ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (SearchCompleted != null)
                    SearchCompleted(this, new ContactsSearchEventArgs(results));
            });
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        /// <summary>
        /// The stand-in store answers trial, always.
        /// </summary>
        public bool IsTrial()
        {
            return true;
        }
    }
}

namespace Microsoft.Devices
{
    public enum DeviceType
    {
        Device,
        Emulator
    }

    public static class Environment
    {
        public static DeviceType DeviceType
        {
            // This is always Emulator in this stub, whereas the SDK's Environment.DeviceType
            // reports Device when the app runs on a handset.
            get { return DeviceType.Emulator; }
        }
    }
}
