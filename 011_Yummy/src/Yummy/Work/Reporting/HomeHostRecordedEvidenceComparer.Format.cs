using System.Globalization;

namespace Yummy.Work.Reporting;

public static partial class HomeHostRecordedEvidenceComparer
{
    /// <summary>
    /// Values are shown culture-free; a null value shows as an empty field.
    /// </summary>
    private static string Format<T>(T value) =>
        value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? string.Empty;
}

/// <summary>
/// The measure a unit rate is paid by, as stored in RatePayBy: 0 kilograms, 1 outer containers,
/// 2 inner containers.
/// </summary>
public static class RateUnitPayBy
{
    public const int Kg = 0;
    public const int OuterCount = 1;
    public const int InnerCount = 2;
}
