namespace Yummy.Reporter.Shed;

/// <summary>
/// The Julian date printed on pallet labels.
/// </summary>
public static class JulianDate
{
    /// <summary>
    /// The day of the year as three digits: 1 February gives "032".
    /// </summary>
    public static string ToJulianDDD(this DateTime date) => date.DayOfYear.ToString("000");
}
