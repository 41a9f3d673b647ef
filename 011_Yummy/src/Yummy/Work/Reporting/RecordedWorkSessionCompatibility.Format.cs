using System.Globalization;

namespace Yummy.Work.Reporting;

public static partial class RecordedWorkSessionCompatibility
{
    /// <summary>
    /// Values are shown culture-free; a null value shows as an empty field.
    /// </summary>
    private static string Format<T>(T value) =>
        value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? string.Empty;
}
