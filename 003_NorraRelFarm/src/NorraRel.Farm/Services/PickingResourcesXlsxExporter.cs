using MiniExcelLibs;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

/// <summary>
/// Writes picking resource lists to an xlsx workbook: one worksheet per list, named from its
/// title, with the headers in the first row and the rows below as text.
/// </summary>
public static class PickingResourcesXlsxExporter
{
    private const int MaxSheetNameLength = 31;

    public static byte[] Export(PickingResourceList list) => Export([list]);

    public static byte[] Export(IReadOnlyList<PickingResourceList> lists)
    {
        var sheets = new Dictionary<string, object>();
        foreach (var list in lists)
        {
            sheets[UniqueSheetName(list.Title, list.Key, sheets)] = ToSheetRows(list);
        }

        using var stream = new MemoryStream();
        stream.SaveAs(sheets, printHeader: false, excelType: ExcelType.XLSX);
        return stream.ToArray();
    }

    /// <summary>
    /// Rows are keyed by column position, not by header, so repeated or blank headers still each
    /// get their own column and a list without rows still writes its header row.
    /// </summary>
    private static List<Dictionary<string, object?>> ToSheetRows(PickingResourceList list)
    {
        var width = Math.Max(list.Headers.Count, list.Rows.Count == 0 ? 0 : list.Rows.Max(row => row.Count));
        var rows = new List<Dictionary<string, object?>> { ToSheetRow(list.Headers, width) };
        rows.AddRange(list.Rows.Select(row => ToSheetRow(row, width)));
        return rows;
    }

    private static Dictionary<string, object?> ToSheetRow(IReadOnlyList<string> values, int width)
    {
        var row = new Dictionary<string, object?>();
        for (var index = 0; index < width; index++)
        {
            row["C" + index] = index < values.Count ? values[index] : null;
        }

        return row;
    }

    /// <summary>
    /// Excel sheet names hold at most 31 characters, none of : \ / ? * [ ], and must differ from
    /// each other; a clash gets a numbered suffix.
    /// </summary>
    private static string UniqueSheetName(string? title, string? key, IReadOnlyDictionary<string, object> taken)
    {
        var invalid = new[] { ':', '\\', '/', '?', '*', '[', ']' };
        var raw = string.IsNullOrWhiteSpace(title) ? key : title;
        var name = new string((raw ?? string.Empty).Select(ch => invalid.Contains(ch) ? '-' : ch).ToArray()).Trim().Trim('\'');
        if (name.Length == 0)
        {
            name = "Sheet";
        }

        name = name.Length > MaxSheetNameLength ? name[..MaxSheetNameLength] : name;
        var candidate = name;
        for (var number = 2; taken.Keys.Any(existing => string.Equals(existing, candidate, StringComparison.OrdinalIgnoreCase)); number++)
        {
            var suffix = $" ({number})";
            candidate = name[..Math.Min(name.Length, MaxSheetNameLength - suffix.Length)] + suffix;
        }

        return candidate;
    }
}
