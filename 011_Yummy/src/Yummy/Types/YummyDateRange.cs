/*
 * Holds an inclusive span of whole days. Both ends are cut to midnight, To is the exclusive bound
 * one day past EndDate, and equality, hashing and the operators compare only the two dates.
 */
namespace Yummy.Types;

public class YummyDateRange : IDateRange
{
    private readonly DateTime startDate;
    private readonly DateTime endDate;

    public YummyDateRange(DateTime startDate, DateTime endDate)
    {
        // The check uses the untruncated values, so an end earlier on the same day than the start
        // still throws; equal dates give a one-day range.
        if (endDate < startDate)
        {
            throw new ArgumentException("start date must be before end date");
        }

        this.startDate = startDate.Date;
        this.endDate = endDate.Date;
    }

    public DateTime StartDate => startDate;

    public DateTime EndDate => endDate;

    public DateTime From => startDate;

    /// <summary>
    /// For example, 2024-03-01 to 2024-03-05 gives To = 2024-03-06 00:00.
    /// </summary>
    public DateTime To => endDate.AddDays(1);

    public override string ToString()
    {
        return $"{startDate:yyyy-MM-dd} to {endDate:yyyy-MM-dd}";
    }

    public override bool Equals(object? obj)
    {
        // If objects were reference equals or both null they are the same type
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        YummyDateRange w = (YummyDateRange)obj;

        return startDate == w.StartDate && endDate == w.EndDate;
    }

    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }

    public static bool operator ==(YummyDateRange a, YummyDateRange b)
    {
        if (ReferenceEquals(a, b))
            return true;

        if (a is null || b is null)
            return false;

        return a.startDate == b.startDate && a.endDate == b.endDate;
    }

    public static bool operator !=(YummyDateRange a, YummyDateRange b)
    {
        return !(a == b);
    }
}
