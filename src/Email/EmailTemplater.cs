using System;
using System.Collections.Generic;
using System.Linq;
using metrOWE.Helpers;
using metrOWE.ViewModels;

namespace metrOWE.Email
{
    public static class EmailTemplater
    {
        public static string ReminderTemplate(string name, string amount, string description, string created, bool isOwed)
        {
            string body = "";

            // The direction already comes from isOwed, so the sign is dropped and a negative
            // amount such as "-5" is shown as "5".
            amount = amount.Replace("-", "");

            var names = name.Split(' ');
            // String.Split always yields at least one element, so the greeting uses only the first
            // word: "Ann Lee" becomes "Ann".
            name = names.Any() ? names.First() : name;

            if (isOwed)
            {
                body = string.Format("Just a quick reminder I owe you {0} for {1} from {2}. I haven't forgotten and will get it to you soon!", amount, description, created);
            }
            else
            {
                body = string.Format("Just a quick reminder you owe me {0} for {1} from {2}", amount, description, created);
            }

            var template = "Hey {0},\r\n\r\n{1}\r\n\r\nSent from METROWE app for Windows Phone.";

            return string.Format(template, name, body);
        }

        public static string PersonReminderTemplate(string name, double total, List<EntryInfoViewModel> entries)
        {
            // A negative total means the user owes this person; zero or above gets the "you owe
            // me" wording.
            var isOwed = total < 0;

            string body = "";

            if (isOwed)
            {
                body = string.Format("Just a quick reminder I owe you {0} these things. I haven't forgotten and will get it to you soon!", MoneyFormatter.Format(total).Replace("-", ""));
            }
            else
            {
                body = string.Format("Just a quick reminder you owe me {0} these things.", MoneyFormatter.Format(total));
            }

            var entryTxt = "";

            foreach (var entry in entries)
            {
                var line = " • {0} for {1} ({2})\r\n";

                entryTxt += string.Format(line, entry.AmountDisplay, entry.Description, entry.CreatedRelativeDate);
            }

            var template = "Hey {0},\r\n\r\n{1}\r\n\r\n{2}\r\nSent from METROWE app for Windows Phone.";

            return string.Format(template, name, body, entryTxt);
        }
    }
}
