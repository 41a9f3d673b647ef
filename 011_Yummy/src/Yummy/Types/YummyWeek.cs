namespace Yummy.Types;

/// Represents a week date, roughly ISO 8601 compatible.
/// The week starts on the monday and is between 1 and 52 or 53 depending on the year.
/// 
public class YummyWeek : IDateRange
{
    private readonly int year;
    private readonly int week;
    private readonly DateTime date;

    public YummyWeek(int year, int week)
    {
        if (!YummyYear.IsValid(year))
        {
            throw new ArgumentException("Invalid year.", nameof(year));
        }

        if (!IsValidWeek(year, week))
        {
            throw new ArgumentOutOfRangeException("That week is out of range for the given year.");
        }

        this.year = year;
        this.week = week;
        // The start Monday is computed once here. Every range property derives from it.
        this.date = CalcWeekStart(year, week);
    }

    public int Year => year;

    public int Week => week;

    public DateTime Date => date;

    public DateTime StartDate => Date;

    /// <summary>
    /// Next week's Monday minus one day, which is always the Sunday six days after Date.
    /// </summary>
    public DateTime EndDate => GetNextWeek().StartDate.AddDays(-1);

    public DateTime From => Date;

    public DateTime To => GetNextWeek().StartDate;

    public YummyWeek GetNextWeek()
    {
        return FromDate(this.date.AddDays(7));
    }

    public YummyWeek GetLastWeek()
    {
        return FromDate(this.date.AddDays(-7));
    }

    public IEnumerable<YummyWeek> EachWeekUpTo(YummyWeek toWeek)
    {
        var endDate = toWeek.GetNextWeek().Date;
        // Includes toWeek. If toWeek is before this week, nothing is returned.
        for (var week = this; week.Date < endDate; week = week.GetNextWeek())
        {
            yield return week;
        }
    }

    public static bool IsValidWeek(int year, int week)
    {
        var jan1 = new DateTime(year, 1, 1);

        // weeks in this case are 1-based. basically must extract 1 first.
        var weekDate = jan1.AddDays((week - 1) * 7);

        // A week is valid only if its Monday is still in the given year. For example, week 53
        // exists only when the 53rd Monday falls before 1 January of the next year.
        if (YummyWeek.GetMondayForward(weekDate.Date).Year != year)
        {
            return false;
        }

        return true;
    }

    public static YummyWeek FromDate(DateTime d)
    {
        var monday = YummyWeek.GetMondayBack(d);
        // A date before the year's first Monday belongs to the previous year's last week.
        // Recursing on that Monday resolves it within the previous year.
        if (monday.Year == d.Year - 1)
        {
            // dates in week 1 of the next year...
            return FromDate(monday);
        }

        var mondayDayOfYear = getMondayYearOffset(d.Year);

        // if the date occurs before the week 1 monday day of the year then return
        var weekNumber = 1 + (d.DayOfYear - mondayDayOfYear) / 7;

        return new YummyWeek(d.Year, weekNumber);
    }

    public static DateTime CalcWeekStart(int year, int week)
    {
        var jan1 = new DateTime(year, 1, 1);

        // weeks in this case are 1-based. basically must extract 1 first.
        var weekDate = jan1.AddDays((week - 1) * 7);

        var firstDayOfWeek = YummyWeek.GetMondayForward(weekDate.Date);

        return firstDayOfWeek;
    }

    public static DateTime GetMondayBack(DateTime d)
    {
        var adjDate = d.Date;
        while (adjDate.DayOfWeek != DayOfWeek.Monday)
        {
            adjDate = adjDate.AddDays(-1);
        }

        return adjDate;
    }

    public static DateTime GetMondayForward(DateTime d)
    {
        var adjDate = d.Date;
        while (adjDate.DayOfWeek != DayOfWeek.Monday)
        {
            adjDate = adjDate.AddDays(1);
        }

        return adjDate;
    }

    private static int getMondayYearOffset(int year)
    {
        var d = new DateTime(year, 1, 1);

        while (d.DayOfWeek != DayOfWeek.Monday)
        {
            d = d.AddDays(1);
        }

        // Day always equals the day of the year here, because the first Monday always falls
        // between 1 and 7 January.
        return d.Day;
    }

    public override string ToString()
    {
        return string.Format("{0} Week {1}", this.year, this.week);
    }

    public override bool Equals(object obj)
    {
        // If objects were reference equals or both null they are the same type
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        YummyWeek w = (YummyWeek)obj;

        // assumes unique year / week combos
        return this.year == w.year && this.week == w.week;
    }

    public override int GetHashCode()
    {
        // Hashes the year and week text, which agrees with Equals.
        return this.ToString().GetHashCode();
    }

    public static bool operator ==(YummyWeek a, YummyWeek b)
    {
        if (ReferenceEquals(a, b))
            return true;

        if (a is null || b is null)
            return false;

        return a.year == b.year && a.week == b.week;
    }

    public static bool operator !=(YummyWeek a, YummyWeek b)
    {
        return !(a == b);
    }
}
