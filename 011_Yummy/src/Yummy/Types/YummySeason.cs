// say fin years were not enough. here's another layer of fun!

namespace Yummy.Types;

/// <summary>
/// A twelve-month span starting on the first of startMonth in the given year. It ends the day
/// before the same month in the following year.
/// </summary>
public class YummySeason : IDateRange
{
    private readonly YummyYear year;
    private readonly int startMonth;

    public YummySeason(YummyYear year, int startMonth)
    {
        if (year == null)
        {
            throw new ArgumentNullException(nameof(year));
        }

        if (!IsValidStartMonth(startMonth))
        {
            throw new ArgumentException("Invalid start month.", nameof(startMonth));
        }

        this.year = year;
        this.startMonth = startMonth;
    }

    public YummySeason GetNextSeason()
    {
        return new YummySeason(this.year.GetNextYear(), this.startMonth);
    }

    public YummySeason GetLastSeason()
    {
        return new YummySeason(this.year.GetLastYear(), this.startMonth);
    }

    /// <summary>
    /// i.e. day 0 is the day that the season starts...
    /// </summary>
    public DateTime GetDateFromDayNumber(int dayOfSeason)
    {
        return SeasonStartDate.AddDays(dayOfSeason);
    }

    public static bool IsValidStartMonth(int candidate)
    {
        if (candidate < 1)
        {
            return false;
        }

        if (candidate > 12)
        {
            return false;
        }

        return true;
    }

    public static YummySeason FromDate(DateTime asOfDate, int seasonStartMonth)
    {
        if (!YummySeason.IsValidStartMonth(seasonStartMonth))
        {
            throw new ArgumentOutOfRangeException("invalid start month");
        }

        // Shifting back by startMonth - 1 months maps every date in the season onto the season's
        // starting year. For example, with start month 7, 2024-03-10 becomes 2023-09-10, giving
        // the 2023 season.
        var monthOffset = 1 - seasonStartMonth; // adjust to the start of the season

        // adjust to the start of the season, with a null date
        var adjustedDate = asOfDate.AddMonths(monthOffset);

        // create a YummyYear from the year of the adjusted date
        var yummyYear = new YummyYear(adjustedDate.Year);

        // create and return the YummySeason
        return new YummySeason(yummyYear, seasonStartMonth);
    }

    public static YummySeason FromDate(DateOnly asOfDate, int seasonStartMonth)
    {
        return FromDate(asOfDate.ToDateTime(TimeOnly.MinValue), seasonStartMonth);
    }

    public DateTime SeasonStartDate
    {
        // Depends on YummyYear converting to its year number.
        get { return new DateTime((int)this.year, this.startMonth, 1); }
    }

    public DateTime StartDate => SeasonStartDate;

    public DateTime EndDate => GetNextSeason().SeasonStartDate.AddDays(-1);

    public DateTime From => SeasonStartDate;

    /// <summary>
    /// Exclusive end: the first day of the same month in the next year.
    /// </summary>
    public DateTime To => GetNextSeason().SeasonStartDate;

    public override string ToString()
    {
        // A season starting in January lies within one calendar year, so it shows as a single
        // year.
        if (this.startMonth == 1)
        {
            return this.year.ToString();
        }
        else
        {
            var endYear = (int)(this.year) + 1;
            return this.year.ToString() + "/" + endYear.ToString();
        }
    }

    public override bool Equals(object obj)
    {
        // If parameter is null return false.
        if (!(obj is YummySeason season))
        {
            return base.Equals(obj);
        }

        // Return true if the fields match:
        return ((int)this.year == (int)season.year) && (this.startMonth == season.startMonth);
    }

    public override int GetHashCode()
    {
        // Seasons that are equal always share a start date, so this hash agrees with Equals.
        return this.SeasonStartDate.GetHashCode();
    }
}
