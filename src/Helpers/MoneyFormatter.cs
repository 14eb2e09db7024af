/*
 * Formats the absolute amount as current-culture currency and adds a plain leading minus when it
 * is negative. For example, -12.5 gives "-$12.50" under en-US, and zero gets no sign.
 */
using System;

namespace metrOWE.Helpers
{
    public static class MoneyFormatter
    {
        public static string Format(double amount)
        {
            string balance;
            balance = Math.Abs(amount).ToString("C");
            if (amount < 0)
            {
                balance = "-" + balance;
            }
            return balance;
        }
    }
}
