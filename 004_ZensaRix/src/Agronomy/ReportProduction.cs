using Punfai.Report.Fillers;
using Punfai.Report.OfficeOpenXml.Fillers;
using Punfai.Report.Wpf;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Agronomy;

namespace ZensaRix.Agronomy;

/// <summary>
/// The production exports of the agronomy screens, as ReportFinancial writes the financial one.
/// </summary>
public static class ReportProduction
{
    /// <summary>
    /// A spreadsheet of grams picked per plant: a row per period and a column per field, in the
    /// order of the first period's fields, with the period's figure over all fields last. Returns
    /// the path, or null if filling failed.
    /// </summary>
    public static async Task<string?> GenerateWeeklyFields(IEnumerable<PickedFieldsDay> data, string preferredFilename, string? outputFolder)
    {
        var days = data.ToArray();
        var fields = days.Length == 0 ? [] : days[0].PickFields.Select(a => a.Field).ToArray();
        var rows = new List<object?> { new object?[] { "Week" }.Concat(fields.Select(f => (object?)f.DisplayName)).Append("All fields").ToList() };
        foreach (var day in days)
            rows.Add(new object?[] { day.WorkDate.ToString("yyyy-MM-dd") }
                .Concat(fields.Select(f => (object?)day.PickFields.FirstOrDefault(a => a.Field.Equals(f))?.GramsPerPlant))
                .Append(day.PickedGramsPerPlant).ToList());
        return await fill(new ExcelEnumerableFiller().FillAsync, rows, preferredFilename, outputFolder);
    }

    /// <summary>
    /// A CSV of block unit production, a row per day, block and unit.
    /// </summary>
    public static async Task<string?> GenerateBlockUnitCsv(IEnumerable<BlockUnitProductionDay> data, string preferredFilename, string? outputFolder)
    {
        var rows = new List<object?> { new object?[] { "Date", "Location", "Block", "Field", "Cultivar", "Division", "Unit", "Detail", "Rubbish", "Kgs", "Containers", "Trays", "Inners" } };
        foreach (var a in data)
            rows.Add(new object?[] { a.WorkDate.ToString("yyyy-MM-dd"), a.LocationName, a.BlockName, a.FieldNumber, a.CultivarName, a.DivisionCode,
                a.UnitName, a.UnitDetail, a.IsRubbish, a.Kgs, a.ContainerCount, a.FullTrayCount, a.InnerCount });
        return await fill(new CsvFiller().FillAsync, rows, preferredFilename, outputFolder);
    }

    private static async Task<string?> fill(System.Func<string?, IDictionary<string, object?>, Stream, Task<bool>> filler, List<object?> rows, string preferredFilename, string? outputFolder)
    {
        string path = WpfReportingService.PrepareOutputFilePath(preferredFilename, outputFolder);
        bool success;
        using (var output = new FileStream(path, FileMode.Create))
            success = await filler(null, new Dictionary<string, object?> { ["rows"] = rows }, output);
        return success ? path : null;
    }
}
