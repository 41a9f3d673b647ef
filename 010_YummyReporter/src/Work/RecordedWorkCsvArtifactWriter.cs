using System.Globalization;

namespace Yummy.Reporter.Work;

/// <summary>
/// The shared field forms of the recorded-work CSV artifacts: invariant culture throughout, so the
/// bytes of a file do not depend on the machine that wrote it.
/// </summary>
internal static partial class RecordedWorkCsvArtifactWriter
{
    /// <summary>Writes one CSV record of the given values, each quoted when it needs it.</summary>
    public static async Task WriteRecord(TextWriter writer, CancellationToken cancellationToken, params string?[] values)
    {
        cancellationToken.ThrowIfCancellationRequested();
        await writer.WriteLineAsync(string.Join(",", values.Select(Csv)).AsMemory(), cancellationToken);
    }

    /// <summary>A value as one CSV field: null is empty, and a value holding a comma, quote or line
    /// break is quoted with its quotes doubled.</summary>
    public static string Csv(string? value)
    {
        if (value is null) return string.Empty;
        return value.IndexOfAny([',', '"', '\r', '\n']) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
    }

    public static string Date(DateTime value) => value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    public static string Date(DateTime? value) => value is DateTime d ? Date(d) : string.Empty;

    public static string Integer(long? value) => value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

    public static string Decimal(decimal? value) => value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

    public static string Boolean(bool value) => value ? "true" : "false";
}
