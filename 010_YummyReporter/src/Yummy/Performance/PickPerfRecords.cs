using Yummy.List;

namespace Yummy.Performance
{
    /// <summary>
    /// A work unit, the name it is paid by and its rate, within one division, location and
    /// activity; the key that gives the flat by-rate report one column pair per rate.
    /// </summary>
    public record FullPayRateRecord(string DivisionCode, string DivisionName, int LocationId, string LocationName, int ActivityId, string ActivityName, string UnitName, string? PayableVariantName, decimal? Rate);

    /// <summary>
    /// One picked unit's weight and container counts for the unit detail report; rows are
    /// grouped and their values and record counts summed.
    /// </summary>
    public record PickUnitDetailReportItem(DateTime WorkDate, int EmployeeId, string EmployeeName, string EmployerName,
        string UnitName, string UnitDetail, bool IsRubbish, decimal Kgs,
        decimal OuterCount, string? OuterName, decimal InnerCount, string? InnerName, int RecordCount);

    /// <summary>
    /// The pay-by values of a unit's containers: the outer (tray) and the inner (punnet); 0 is kgs.
    /// </summary>
    public static class PayUnitId
    {
        public const int Kilos = 0;
        public const int Tray = 1;
        public const int Punnet = 2;
    }

    public static class PluraliseExtensions
    {
        /// <summary>The English plural of a container or unit name, as PunnetType gives it.</summary>
        public static string Pluralise(this string name) => PunnetType.Pluralise(name);
    }
}
