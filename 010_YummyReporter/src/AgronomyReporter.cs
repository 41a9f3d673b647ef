using Punfai.Report.Fillers;
using Yummy.Agronomy;
using Yummy.Logging;

namespace Yummy.Reporter;

/// <summary>
/// Writes the agronomy screens' production reports to the output folder.
/// </summary>
public class AgronomyReporter
{
    private readonly string outfolder;
    private readonly ILoggerFacade logger;

    private AgronomyReporter(string outputFolder, ILoggerFacade logger)
    {
        outfolder = outputFolder;
        this.logger = logger;
    }

    public static Task<AgronomyReporter> Create(string outputFolder, ILoggerFacade logger) => Task.FromResult(new AgronomyReporter(outputFolder, logger));

    /// <summary>
    /// A CSV of the kgs picked: a row per day (or week) and a column per field, in the order of
    /// the first day's fields, with the day's total last. Null when there is nothing to write.
    /// </summary>
    public async Task<string?> FieldKgs(IEnumerable<PickedFieldsDay> data, string fileName)
    {
        var days = data?.ToArray() ?? [];
        if (days.Length == 0) return null;

        var fields = days[0].PickFields.Select(a => a.Field).ToArray();
        var rows = new List<object?> { new object?[] { "Date" }.Concat(fields.Select(f => (object?)f.DisplayName)).Append("Total").ToArray() };
        foreach (var day in days)
            rows.Add(new object?[] { day.WorkDate.ToString("yyyy-MM-dd") }
                .Concat(fields.Select(f => (object?)day.PickFields.Where(a => a.Field.Equals(f)).Sum(a => a.PickedKgs)))
                .Append(day.PickedKgs).ToArray());

        var path = FileTool.PrepareOutputFilePath(fileName, outfolder);
        using var output = new FileStream(path, FileMode.Create, FileAccess.Write);
        var ok = await new CsvFiller().FillAsync(null, new Dictionary<string, object?> { ["rows"] = rows }, output);
        if (!ok) logger.Log($"Field kgs report {fileName} was not written", Category.Warn);
        return ok ? path : null;
    }
}
