using System;
using System.Linq;
using Microsoft.Phone.UserData;

namespace metrOWE.Helpers
{
    public static class NameFormatter
    {
        /// <summary>
        /// "Ann Marie Lee" gives "Ann L.". A single word comes back unchanged. Empty parts from extra
        /// spaces are skipped, and name must not be null.
        /// </summary>
        public static String ShortName(this String name)
        {
            var nameParts = name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (nameParts == null || nameParts.Count() <= 1)
            {
                return name;
            }
            return String.Format("{0} {1}.", nameParts.First(), nameParts.Last().ToUpper()[0]);
        }

        /// <summary>
        /// Tries the display name, then the nickname, then first plus last name, then "na". The
        /// contact must not be null.
        /// </summary>
        public static string GetNameFromContact(Contact contact)
        {
            if (!String.IsNullOrWhiteSpace(contact.DisplayName))
            {
                return contact.DisplayName;
            }
            else if (contact.CompleteName != null)
            {
                if (!String.IsNullOrWhiteSpace(contact.CompleteName.Nickname))
                {
                    return contact.CompleteName.Nickname;
                }
                else
                {
                    return contact.CompleteName.FirstName + " " + contact.CompleteName.LastName;
                }
            }
            else
            {
                return "na";
            }
        }
    }
}
