/*
 * Turns DateTime values into text and calendar positions: TimeAgo buckets the distance from the
 * local current time into relative phrases, with one wording set for past dates and another for
 * future dates, while the other helpers format nullable dates, find a week's first day and test
 * inclusive range membership.
 */
using System;
namespace metrOWE.Helpers
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Thresholds are checked from smallest to largest, so each branch only sees spans that
        /// failed every earlier test.
        /// </summary>
        public static string TimeAgo(this DateTime date)
        {
            var dt = DateTime.Now;
            TimeSpan span;
            if (date <= dt) // past date
            {
                span = DateTime.Now.Subtract(date);
                // Spans under one millisecond, including zero, return "not yet".
                if (span.TotalMilliseconds < 1)
                    return "not yet";

                if (span.TotalMinutes < 1)
                    return "just now";

                if (span.TotalMinutes < 2)
                    return "1 minute ago";

                // Below 60 total minutes the Minutes component equals the whole count, so 45
                // minutes gives "45 minutes ago".
                if (span.TotalMinutes < 60)
                    return string.Format("{0} minutes ago", span.Minutes);

                if (span.TotalMinutes < 120)
                    return "1 hour ago";

                if (span.TotalHours < 24)
                    return string.Format("{0} hours ago", span.Hours);

                // Truncating total days makes 24 to just under 48 hours read as yesterday; for
                // example, 30 hours gives "yesterday".
                if ((int)span.TotalDays == 1)
                    return "yesterday";

                if (span.TotalDays < 7)
                    return string.Format("{0} days ago", span.Days);

                if (span.TotalDays < 14)
                    return "last week";

                if (span.TotalDays < 21)
                    return "2 weeks ago";

                if (span.TotalDays < 28)
                    return "3 weeks ago";

                if (span.TotalDays < 60)
                    return "last month";

                // Math.Round uses banker's rounding by default, so 75 days (2.5) gives "2 months
                // ago" while 100 days (3.33) gives 3.
                if (span.TotalDays < 365)
                    return string.Format("{0} months ago", Math.Round(span.TotalDays / 30));

                if (span.TotalDays < 365 * 2)
                    return "last year";

                return string.Format("{0} years ago", Math.Round(span.TotalDays / 365));
            }
            
            // Future dates reuse the same thresholds with forward wording instead of "ago".
            span = date.Subtract(DateTime.Now);
            if (span.TotalMilliseconds < 1)
                return "not yet";

            if (span.TotalMinutes < 1)
                return "just now";

            if (span.TotalMinutes < 2)
                return "1 minute";

            if (span.TotalMinutes < 60)
                return string.Format("{0} minutes", span.Minutes);

            if (span.TotalMinutes < 120)
                return "1 hour";

            if (span.TotalHours < 24)
                return string.Format("{0} hours", span.Hours);

            if ((int)span.TotalDays == 1)
                return "tomorrow";

            if (span.TotalDays < 7)
                return string.Format("{0} days", span.Days);

            if (span.TotalDays < 14)
                return "next week";

            if (span.TotalDays < 21)
                return "in 2 weeks";

            if (span.TotalDays < 28)
                return "in 3 weeks";

            if (span.TotalDays < 60)
                return "next month";

            if (span.TotalDays < 365)
                return string.Format("{0} months", Math.Round(span.TotalDays / 30));

            if (span.TotalDays < 365 * 2)
                return "next year";

            return string.Format("in {0} years", Math.Round(span.TotalDays / 365));
        }

        public static string ToString(this DateTime? date, string nullText, string format = "")
        {
            // A null date yields nullText; an empty or null format falls back to the default
            // ToString.
            return date.HasValue ? (string.IsNullOrEmpty(format) ? date.Value.ToString() : date.Value.ToString(format)) : nullText;
        }

        /// <returns>The first day (at midnight) of the week this DateTime falls in.</returns>
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // This is the number of days to step back: from Sunday (0) with a Monday (1) start,
            // diff is -1, wrapped to 6.
            var diff = (int)dt.DayOfWeek - (int)startOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }
            return dt.AddDays(-1 * diff).Date;
        }

        public static bool IsBetween(this DateTime date, DateTime firstDate, DateTime secondDate)
        {
            // Both bounds are inclusive and may be given in either order.
            return date >= firstDate && date <= secondDate || date <= firstDate && date >= secondDate;
        }
    }
}
