using System;

namespace Yummy.Types
{
    /// <summary>
    /// Calendar year from 1700 to 2099 that acts as a date range; the constructor rejects any value
    /// IsValid does not accept.
    /// </summary>
    public class YummyYear : IDateRange
    {
        readonly int value;

        public YummyYear(int value)
        {
            if (!IsValid(value))
                throw new ArgumentException("Invalid value.", nameof(value));

            this.value = value;
        }

        /// <summary>
        /// Goes through the constructor, so calling this on 2099 throws from IsValid instead of
        /// returning null.
        /// </summary>
        public YummyYear GetNextYear()
        {
            return new YummyYear(value + 1);
        }

        public YummyYear GetLastYear()
        {
            return new YummyYear(value - 1);
        }

        /// <summary>
        /// Years below 1700 return false, but 2100 and above throw instead of returning false, so
        /// callers must be ready for an exception.
        /// </summary>
        public static bool IsValid(int candidate)
        {
            if (candidate < 1700)
                return false;

            if (candidate >= 2100)
                throw new ArgumentOutOfRangeException("is this really the 22nd century?");

            return true;
        }
        /// <summary>
        /// Two-digit input maps into this century, e.g. "24" becomes 2024; four-digit years before
        /// 2000 return false, even though the constructor accepts them from 1700.
        /// </summary>
        public static bool TryParse(string candidate, out YummyYear year)
        {
            year = null;
            int parsedYear;

            // Attempt to parse the string as an integer
            if (!int.TryParse(candidate, out parsedYear))
                return false;

            // If the number is valid and small, calculate the full year
            if (parsedYear >= 0 && parsedYear < 100)
                parsedYear = parsedYear + 2000;

            // Validate the full year
            if (parsedYear < 2000)
                return false;

            if (parsedYear >= 2100)
                return false;

            // Set the valid year and return true
            year = new YummyYear(parsedYear);
            return true;
        }


        /// <summary>
        /// Quarter containing the date, e.g. 17 May gives 1 April to 30 June; End is the last day
        /// at midnight, not an exclusive bound.
        /// </summary>
        public static (DateTime Start, DateTime End) GetQuarter(DateTime date)
        {
            // Determine the first day of the quarter
            int firstMonthOfQuarter = ((date.Month - 1) / 3) * 3 + 1;
            DateTime startOfQuarter = new DateTime(date.Year, firstMonthOfQuarter, 1);

            // Determine the last day of the quarter
            DateTime endOfQuarter = startOfQuarter.AddMonths(3).AddDays(-1);

            // Return the start and end dates as a tuple
            return (startOfQuarter, endOfQuarter);
        }


        public DateTime StartDate
        {
            get
            {
                return new DateTime(value, 1, 1);
            }
        }

        public DateTime EndDate
        {
            get
            {
                return new DateTime(value, 12, 31);
            }
        }

        public DateTime From
        {
            get
            {
                return StartDate.Date;
            }
        }

        /// <summary>
        /// Exclusive upper bound: midnight on 1 January of the following year.
        /// </summary>
        public DateTime To
        {
            get
            {
                // The end of the year strictly precedes the start of the next.
                return EndDate.AddDays(1);
            }
        }

        /// <summary>
        /// Throws NullReferenceException when year is null.
        /// </summary>
        public static implicit operator int(YummyYear year)
        {
            return year.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }

        public override bool Equals(object obj)
        {
            // A non-YummyYear argument falls back to reference equality, so comparing with a plain
            // int is false.
            if (!(obj is YummyYear other)) return base.Equals(obj);

            return value.Equals(other.value);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }
}
