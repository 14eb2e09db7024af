/*
 * Wraps a phone Contact for binding. DisplayName is recomputed through NameFormatter on every
 * read. Image opens the contact's picture and builds a new BitmapImage each time, returning null
 * when the contact has no picture.
 */
using System;
using Microsoft.Phone.UserData;
using System.Windows.Media.Imaging;
using metrOWE.Helpers;
namespace metrOWE.ViewModels
{
    public class ContactWithImage
    {
        public Contact Contact { get; private set; }
        public String DisplayName { get { return NameFormatter.GetNameFromContact(Contact); } }
        public BitmapImage Image
        {
            get
            {
                BitmapImage bi = new BitmapImage();
                var img = Contact.GetPicture();
                if (img == null) return null;
                bi.SetSource(img);
                return bi;
            }
        }

        public ContactWithImage(Contact contact)
        {
            Contact = contact;
        }
    }
}
