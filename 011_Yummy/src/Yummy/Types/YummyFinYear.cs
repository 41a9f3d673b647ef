/*
 * Models a July-to-June financial year identified by its starting calendar year. StartDate,
 * EndDate, From and To are computed from that year on each call, and the int conversion, equality
 * and hash use that year alone.
 */
using System;

namespace Yummy.Types;

public class YummyFinYear : IDateRange
{
    private readonly int startYear;

    public YummyFinYear(int startYear)
    {
        if (!IsValid(startYear))
        {
            throw new ArgumentException("Invalid value.", nameof(startYear));
        }

        this.startYear = startYear;
    }

    public YummyFinYear GetNextYear()
    {
        return new YummyFinYear(this.startYear + 1);
    }

    public YummyFinYear GetLastYear()
    {
        return new YummyFinYear(this.startYear - 1);
    }

    public static bool IsValid(int candidate)
    {
        if (candidate < 1700)
        {
            return false;
        }

        // Years from 2100 on throw rather than return false, so the constructor and GetNextYear
        // from 2099 raise ArgumentOutOfRangeException.
        if (candidate >= 2100)
        {
            throw new ArgumentOutOfRangeException("is this really the 22nd century? good luck. - Y21C bug");
        }

        return true;
    }

    /// <summary>
    /// After two-digit values are mapped, only 2000 to 2099 are accepted, so this returns false
    /// before the throw in IsValid can be reached. For example, "23" gives 2023, while "1999" and
    /// "-5" give false.
    /// </summary>
    public static bool TryParse(string candidate, out YummyFinYear year)
    {
        year = null;

        if (!int.TryParse(candidate, out int y))
        {
            return false;
        }

        // 2-digit year interp: 00 => 2000, 01 -> 2001, 99 -> 2099.
        if (y >= 0 && y < 100)
        {
            y = y + 2000;
        }

        // don't allow years before 2000
        if (y < 2000)
        {
            return false;
        }

        // A year of 2100 or later is rejected by returning false.
        if (y >= 2100)
        {
            return false;
        }

        year = new YummyFinYear(y);
        return true;
    }

    public DateTime StartDate
    {
        get { return new DateTime(this.startYear, 7, 1); }
    }

    public DateTime EndDate
    {
        get { return new DateTime(this.startYear + 1, 6, 30); }
    }

    public DateTime From => StartDate.Date;

    /// <summary>
    /// For start year 2023 the range is 2023-07-01 through 2024-06-30, and To is the exclusive
    /// 2024-07-01.
    /// </summary>
    public DateTime To => EndDate.AddDays(1);

    public static implicit operator int(YummyFinYear year)
    {
        return year.startYear;
    }

    public override string ToString()
    {
        // The second part is the end year mod 100 without padding: 2023 gives "2023/24" and 2008
        // gives "2008/9".
        return string.Format("{0}/{1}", this.startYear, (this.startYear + 1) % 100);
    }

    public override bool Equals(object obj)
    {
        // If parameter is null return false.
        if (!(obj is YummyFinYear year))
        {
            return base.Equals(obj);
        }

        // Return true if the fields match:
        return object.Equals(this.startYear, year.startYear);
    }

    public override int GetHashCode()
    {
        return this.startYear.GetHashCode();
    }

    public static YummyFinYear CreateFrom(DateTime day)
    {
        // January to June belong to the year that began the previous July: 2024-03-15 gives 2023,
        // and 2024-07-01 gives 2024.
        if (day.Month < 7)
        {
            return new YummyFinYear(day.Year - 1);
        }

        return new YummyFinYear(day.Year);
    }
}
