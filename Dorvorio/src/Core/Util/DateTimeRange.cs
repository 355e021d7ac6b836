/*
 * Represents a span between two DateTime values, stored so that From is never later than To.
 */
using System;

namespace Dorvorio.Core.Util
{
    public class DateTimeRange
    {
        public DateTime From { get; }
        public DateTime To { get; }

        public DateTimeRange(DateTime from, DateTime to)
        {
            // Swaps arguments given in reverse order, so (10:00, 09:00) yields From 09:00 and To
            // 10:00.
            var fromAfterTo = from > to;
            From = fromAfterTo ? to : from;
            To = fromAfterTo ? from : to;
        }

        /// <summary>
        /// Both ends count as inside the range.
        /// </summary>
        public bool Includes(DateTime dateTime) => From <= dateTime && dateTime <= To;
    }
}
