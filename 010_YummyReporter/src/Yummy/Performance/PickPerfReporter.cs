/*
 * Turns per-worker picking performance and pay records into CSV report files. RunReport checks the
 * requested name against ReportNames, which the constructor fills according to the detail level,
 * and then dispatches to one of the Perf* methods. Each Perf* method returns null for empty input,
 * builds a dictionary whose "rows" entry is a list of row lists with a static ToCsv* builder, and
 * creates the file under the output folder. It then hands that dictionary to the reporting
 * service's "csv" report and returns the file path. The block and history reports also load blocks
 * and cultivars to place each pick in a block.
 */
using Yummy.Logging;
using Yummy.Picking;
using Punfai.Report;
using Punfai.Report.ReportTypes;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Yummy.List;
using Yummy.Types;
using Yummy.Agronomy;
using Yummy.Reporter;

namespace Yummy.Performance;

public class PickPerfReporter : IPerfReporter
{
    /// <summary>
    /// Display names of the reports. RunReport's switch matches on these same constants, so
    /// changing a value changes which names callers must pass.
    /// </summary>
    private const string REPORTNAME_Totals = "Totals";
    private const string REPORTNAME_TotalsClassic = "Totals - classic";
    private const string REPORTNAME_TotalsAndPay = "Totals & Pay";
    private const string REPORTNAME_Containers = "Containers";
    private const string REPORTNAME_Kgs = "Kgs";
    private const string REPORTNAME_BlockKgs = "Block Kgs";
    private const string REPORTNAME_BlockContainers = "Block Containers";
    private const string REPORTNAME_BlockContainerDetails = "Block Container Details";
    private const string REPORTNAME_UnitDetails = "Unit Details";
    private const string REPORTNAME_Items = "Items";
    private const string REPORTNAME_History = "History";
    private const string REPORTNAME_TrayNumbers = "TrayNumbers";

    

    /// <summary>
    /// Folder handed to FileTool.PrepareOutputFilePath by every Perf* method to build the output
    /// file path.
    /// </summary>
    protected string outfolder;
    /// <summary>
    /// Renders the row dictionaries; every generator here asks it for the report registered as
    /// "csv".
    /// </summary>
    protected readonly IReportingService reportingService;
    protected readonly ILoggerFacade logger;
    private readonly IBasicQuery<Block, int> blockQuery;
    private readonly ICultivarQuery cultQuery;
    /// <summary>
    /// Decides which names go into ReportNames, and at Basic level RunReport drops the hour columns
    /// from the totals reports.
    /// </summary>
    private readonly PerformanceReportDetailLevel detailLevel;

    /// <summary>
    /// Maps the older flag onto a detail level: true gives Full, which adds the pay and items
    /// reports, and false gives Standard.
    /// </summary>
    public PickPerfReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger, ICultivarQuery cultQuery, IBasicQuery<Block, int> blockQuery, bool showPayReports = true)
        : this(outputFolder, reportingService, logger, cultQuery, blockQuery, showPayReports ? PerformanceReportDetailLevel.Full : PerformanceReportDetailLevel.Standard)
    {
    }
    /// <summary>
    /// The second constructor, which every construction path reaches, assigns this again from the
    /// detail level, and RunReport accepts only names in that resulting list.
    /// </summary>
    public IEnumerable<string> ReportNames { get; } = [REPORTNAME_Totals, REPORTNAME_TotalsClassic, REPORTNAME_TotalsAndPay, REPORTNAME_Kgs, REPORTNAME_Containers, REPORTNAME_UnitDetails, REPORTNAME_Items, REPORTNAME_History, REPORTNAME_TrayNumbers];
    public PickPerfReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger, ICultivarQuery cultQuery, IBasicQuery<Block, int> blockQuery, PerformanceReportDetailLevel detailLevel)

    {
        this.outfolder = outputFolder;
        this.reportingService = reportingService;
        this.logger = logger;
        
        this.blockQuery = blockQuery;
        this.cultQuery = cultQuery;
        this.detailLevel = detailLevel;

        // Full is the only level that adds "Totals & Pay" and "Items"; Standard and Basic both get
        // the shorter list of nine names.
        ReportNames = detailLevel == PerformanceReportDetailLevel.Full
            ? [REPORTNAME_Totals, REPORTNAME_TotalsClassic, REPORTNAME_TotalsAndPay, REPORTNAME_Kgs, REPORTNAME_Containers, REPORTNAME_BlockKgs, REPORTNAME_BlockContainers, REPORTNAME_BlockContainerDetails, REPORTNAME_UnitDetails, REPORTNAME_Items, REPORTNAME_History]
            : [REPORTNAME_Totals, REPORTNAME_TotalsClassic, REPORTNAME_Kgs, REPORTNAME_Containers, REPORTNAME_BlockKgs, REPORTNAME_BlockContainers, REPORTNAME_BlockContainerDetails, REPORTNAME_UnitDetails, REPORTNAME_History];
    }

    /// <summary>
    /// Builds the reporting service with XML, CSV and text report types and one report, built by
    /// NoScriptCsv under the name "csv", loaded against the executing assembly. The generators'
    /// calls to GenerateReportAsync("csv", ...) refer to that name.
    /// </summary>
    public static async Task<IReportingService> CreateService()
    {
        var reportTypes = new List<IReportType> { new XmlReportType(), new CsvReportType(), new TextReportType() };

        var reports = new[]
        {
            new ReportInfo.Builder()
                .NoScriptCsv("csv")
                .Build(),
        };

        return await ReportingService.CreateAssemblyEmbedded(reportTypes: reportTypes, assembly: Assembly.GetExecutingAssembly(), rpts: reports);
    }

    /// <summary>
    /// Full-detail reporter, with pay and item reports available, created on top of a freshly built
    /// reporting service.
    /// </summary>
    public static async Task<IPerfReporter> Create(string outputFolder, ILoggerFacade logger, ICultivarQuery cultQuery, IBasicQuery<Block, int> blockQuery) => new PickPerfReporter(outputFolder, await CreateService(), logger, cultQuery, blockQuery);

    /// <summary>
    /// Standard detail: every Full report except the pay and item reports; the hour columns are
    /// kept.
    /// </summary>
    public static async Task<IPerfReporter> CreateNoPay(string outputFolder, ILoggerFacade logger, ICultivarQuery cultQuery, IBasicQuery<Block, int> blockQuery) => new PickPerfReporter(outputFolder, await CreateService(), logger, cultQuery, blockQuery, PerformanceReportDetailLevel.Standard);
    /// <summary>
    /// Basic detail has the same report list as Standard, but the flat and classic totals reports
    /// leave out the hour columns.
    /// </summary>
    public static async Task<IPerfReporter> CreateBasic(string outputFolder, ILoggerFacade logger, ICultivarQuery cultQuery, IBasicQuery<Block, int> blockQuery) => new PickPerfReporter(outputFolder, await CreateService(), logger, cultQuery, blockQuery, PerformanceReportDetailLevel.Basic);

	public Task<string> RunReport(string reportName, IEnumerable<PerfWorkerPay> records, string fileName)
    {
        // A name outside ReportNames, for example "Items" on a Standard reporter, fails here with
        // ArgumentException before any data is read.
        if (!ReportNames.Contains(reportName))
        {
            throw new ArgumentException($"Report '{reportName}' is not available at the {detailLevel} detail level.", nameof(reportName));
        }

        // Only the flat and classic totals take this flag; the block, unit detail, item and
        // history reports ignore the detail level beyond the name check.
        var includeHours = detailLevel != PerformanceReportDetailLevel.Basic;

        // The flat totals report is one builder with switches: Totals gives kgs and containers,
        // Kgs gives kgs only, Containers gives containers only, and "Totals & Pay" adds the pay
        // columns. The block reports vary by kgs versus containers and by per-unit-detail columns.
        return reportName switch
        {
            REPORTNAME_Totals => PerfWorkerPayFlat(records, fileName, true, true, false, includeHours),
            REPORTNAME_TotalsClassic => PerfWorkerPayClassic(records, fileName, includeHours),
            REPORTNAME_TotalsAndPay => PerfWorkerPayFlat(records, fileName, true, true, true, includeHours),
            REPORTNAME_Kgs => PerfWorkerPayFlat(records, fileName, true, false, false, includeHours),
            REPORTNAME_Containers => PerfWorkerPayFlat(records, fileName, false, true, false, includeHours),
            REPORTNAME_BlockKgs => PerfWorkerBlock(records, fileName, true, false),
            REPORTNAME_BlockContainers => PerfWorkerBlock(records, fileName, false, false),
            REPORTNAME_BlockContainerDetails => PerfWorkerBlock(records, fileName, false, true),
            REPORTNAME_UnitDetails => PerfWorkerUnitDetails(records, fileName),
            REPORTNAME_Items => PerfWorkerPayItems(records, fileName),
            REPORTNAME_History => PerfWorkerPayHistory(records, fileName),
            _ => throw new NotImplementedException()
        };
	}

    public async Task<string?> PerfWorkerPayFlat(IEnumerable<PerfWorkerPay> records, string fileName, bool doKgs, bool doContainers, bool doPay, bool includeHours = true)
    {
        // Count() enumerates the sequence; an empty or null input yields null and no file is
        // created.
        if (records == null || records.Count() == 0) return null;

        var csvObject = ToCsvTotals(records: records, doKgs: doKgs, doContainers: doContainers, doPay: doPay, includeHours: includeHours);

        var path = FileTool.PrepareOutputFilePath(fileName, outfolder);
        // FileMode.Create replaces any existing file at the path, and the using declaration closes
        // the stream once the report has been written.
        using var output = new FileStream(path, FileMode.Create, FileAccess.Write);

        await reportingService.GenerateReportAsync("csv", csvObject, output);
        return path;
    }

    public async Task<string?> PerfWorkerPayItems(IEnumerable<PerfWorkerPay> records, string fileName)
    {
        if (records == null || records.Count() == 0) return null;

        var csvObject = ToCsvItems(records: records);

        var path = FileTool.PrepareOutputFilePath(fileName, outfolder);
        using var output = new FileStream(path, FileMode.Create, FileAccess.Write);

        await reportingService.GenerateReportAsync("csv", csvObject, output);
        return path;
    }

    public async Task<string?> PerfWorkerPayHistory(IEnumerable<PerfWorkerPay> records, string fileName)
    {
        if (records == null || records.Count() == 0) return null;

        // The first record's session stands for the whole set; its units supply the outer and
        // inner container names for history rows.
        var session = records.First().Perf.GetSession();

        // The block fetch is started before the cultivar fetch is awaited, so the two can overlap;
        // the task is awaited inside the FindActiveOnDate call below.
        var allBlocks = blockQuery.GetAllAsync();

        var cultivars = new List<Cultivar>(await cultQuery.GetAllAsync());
        // Only blocks active on the first record's start time are matched to picks. The
        // null-forgiving .Value throws InvalidOperationException if that start time is missing.
        var blocks = Block.FindActiveOnDate(await allBlocks, records.First().Perf.GetStartTime()!.Value)
                          .Select(a => BlockDisplayVM.FromBlock(a, cultivars))
                          .ToList();

        // Only records whose Perf is a PerfPicker produce history rows, and those rows are sorted
        // by pick time before the CSV is built.
        var csvObject = ToCsvHistory(
            HistoryRecordDisplay.FromPerformance(
            records.Where(a => a.Perf is PerfPicker).Select(a => a.Perf as PerfPicker), blocks, session.GetUnits())
            .OrderBy(h => h.PickedAt).ToList());

        var path = FileTool.PrepareOutputFilePath(fileName, outfolder);
        using var output = new FileStream(path, FileMode.Create, FileAccess.Write);

        await reportingService.GenerateReportAsync("csv", csvObject, output);

        return path;
    }

    public async Task<string?> PerfWorkerPayClassic(IEnumerable<PerfWorkerPay> records, string fileName, bool includeHours = true)
    {
        // Unlike the other generators, this one accepts a null sequence and skips null records or
        // records without Perf before deciding whether anything is left to report.
        var totalRecords = (records ?? []).Where(record => record?.Perf is not null).ToArray();
        if (totalRecords.Length == 0)
            return null;

        var csvObject = ToCsvClassicTotals(totalRecords, includeHours);

        var path = FileTool.PrepareOutputFilePath(fileName, outfolder);
        using var output = new FileStream(path, FileMode.Create, FileAccess.Write);

        await reportingService.GenerateReportAsync("csv", csvObject, output);
        return path;
    }

    public async Task<string?> PerfWorkerUnitDetails(IEnumerable<PerfWorkerPay> records, string fileName)
    {
        if (records == null || records.Count() == 0) return null;

        var csvObject = ToCsvUnitDetails(records);

        var path = FileTool.PrepareOutputFilePath(fileName, outfolder);
        using var output = new FileStream(path, FileMode.Create, FileAccess.Write);

        await reportingService.GenerateReportAsync("csv", csvObject, output);
        return path;
    }

    /// <summary>
    /// Per-block report of what each employee picked. The kgs flag picks kilograms over containers;
    /// the details flag splits each block into one column per unit detail.
    /// </summary>
    public async Task<string?> PerfWorkerBlock(IEnumerable<PerfWorkerPay> records, string fileName, bool kgs, bool details)
    {
        if (records == null || records.Count() == 0) return null;

        var session = records.First().Perf.GetSession();
        // The unit with the highest Cost supplies the outer and inner container names; First
        // throws if the session has no units.
        var outerName = session.GetUnits().OrderByDescending(u => u.Cost).First().OuterVariantName;
        var innerName = session.GetUnits().OrderByDescending(u => u.Cost).First().InnerVariantName;

        var allBlocks = blockQuery.GetAllAsync();

        var cultivars = new List<Cultivar>(await cultQuery.GetAllAsync());
        var blocks = Block.FindActiveOnDate(await allBlocks, records.First().Perf.GetStartTime()!.Value).Select(a => BlockDisplayVM.FromBlock(a, cultivars)).ToList();

        var unitDetails = HistoryRecordDisplay.FromPerformance(records.Where(a => a.Perf is PerfPicker).Select(a => a.Perf as PerfPicker)!, blocks, session.GetUnits()).OrderBy(h => h.PickedAt).ToList();

        // Inner counts are reported only when the top unit names an inner container and the picks
        // contain a positive inner total. Example: kgs false, inner name "punnet", inner total 12
        // gives mode 2 and measure "punnet"; with an inner total of 0 it gives mode 1 and the
        // outer name. With kgs true the mode is 0 and the measure is "kgs".
        var doInners = (innerName != null && unitDetails.Sum(h => h.InnerCount) > 0m);
        var doKgsOutersInners = kgs ? 0 : (doInners ? 2 : 1);
        var measure = doKgsOutersInners switch
        {
            0 => "kgs",
            1 => outerName,
            2 => innerName,
            _ => "kilos"
        };

        // The details layout picks its measure per column and labels it itself, so only the plain
        // block report takes the measure string.
        var csvObject = details
            ? ToCsvBlockUnitReport(unitDetails, doKgsOutersInners)
            : ToCsvBlockReport(unitDetails, doKgsOutersInners, measure);

        var path = FileTool.PrepareOutputFilePath(fileName, outfolder);
        using var output = new FileStream(path, FileMode.Create, FileAccess.Write);

        await reportingService.GenerateReportAsync("csv", csvObject, output);

        return path;
    }

    /// <summary>
    /// Builds the flat totals CSV, one row per worker, with optional hour, pay, kgs, outer, inner
    /// and rubbish columns. The records must all be pickers from a single daily pick session.
    /// </summary>
    public static IDictionary<string, object> ToCsvTotals(IEnumerable<PerfWorkerPay> records, bool doKgs, bool doContainers, bool doPay, bool includeHours = true)
    {
        // Pay implies hours, because the pay columns sit alongside hours: asking for pay with
        // includeHours false still gives the Hours column and the per-hour columns.
        includeHours |= doPay;
        // Any record that is not a PerfPicker aborts the whole report rather than producing
        // partial rows.
        if (!records.All(r => r.Perf is PerfPicker)) throw new Exception("the pickers have been corrupted");

        var session = records.First().Perf.GetSession();

        // The session must be a WorkSessionVM whose contractor sessions are PickSessions that
        // collapse to exactly one daily session; Single throws otherwise.
        var pSessions = PickSession.GetDailySessions((session as WorkSessionVM)!.ContractorSessions.Cast<PickSession>());
        var singlePickSession = pSessions.Single();

        // Container names come from the unit with the highest Cost, the same rule the block report
        // uses.
        var outerName = session.GetUnits().OrderByDescending(u => u.Cost).First().OuterVariantName;
        var innerName = session.GetUnits().OrderByDescending(u => u.Cost).First().InnerVariantName;
        // The rubbish column label uses the outer container name of the first rubbish unit stat,
        // falling back to the main outer name when there is none.
        var rubbishName = singlePickSession?.UnitStats?.FirstOrDefault(u => u.IsRubbish)?.OuterContainerName ?? outerName;

        // Rubbish columns appear only when the single session recorded more than zero rubbish
        // kilograms.
        var doRubbish = (singlePickSession?.RubbishKgs ?? decimal.Zero) > decimal.Zero;

        var dailySessions = records.Select(r => r.Perf).GroupBy(p => { var s = p.GetSession(); return (s.DivisionCode, s.DivisionName, s.LocationId, s.LocationName, s.ActivityId, s.ActivityName); })
                            .Select(a => new TimelessHighLevelSession(a.Key.DivisionCode, a.Key.DivisionName, a.Key.LocationId, a.Key.LocationName, a.Key.ActivityId,a.Key.ActivityName, a)).ToList();

        var allUnits = dailySessions.SelectMany(s => s.PerfWorkers.SelectMany(p => p.WorkUnits).GroupBy(u => new UnitRecord(s.DivisionCode, s.DivisionName, s.ActivityId, s.ActivityName, u.UnitName, u.PayableVariantName))).Select(a => a.Key);

        // Inner columns need three things: containers were requested, the top unit has an inner
        // name, and the pickers' inner counts add up to more than zero.
        var doContainersMaybe = doContainers & innerName != null && records.Select(r => (r.Perf as PerfPicker)!).Sum(p => p.InnerCount) > 0;

        // the return type
        var ret = new Dictionary<string, object>();

        // headings
        var headingRows = new List<object>();
        // Each heading condition below must stay paired, in the same order, with the matching cell
        // condition in the row loop, or values shift under the wrong headings.
        headingRows.Add("Date");
        headingRows.Add("ID");
        headingRows.Add("Name");
        if (includeHours) headingRows.Add("Hours");
        if (doPay) headingRows.Add("Pay");
        if (doPay) headingRows.Add("Pay/hr");
        if (doPay) headingRows.Add("Value/hr");
        if (doKgs) headingRows.Add("Kgs Total");
        if (doKgs & includeHours) headingRows.Add("Kgs/hr");
        if (doRubbish & doKgs) headingRows.Add("Kgs Good");
        if (doContainers) headingRows.Add(outerName.Pluralise() + " Total");
        if (doContainers & includeHours) headingRows.Add(outerName.Pluralise() + "/hr");
        if (doRubbish & doContainers) headingRows.Add(outerName.Pluralise() + " Good");
        if (doContainersMaybe) headingRows.Add(innerName.Pluralise());
        if (doContainersMaybe & includeHours) headingRows.Add(innerName.Pluralise() + "/hr");
        if (doRubbish) headingRows.Add("Rubbish Kgs");
        if (doRubbish & doContainers) headingRows.Add("Rubbish " + rubbishName.Pluralise());
        if (doPay) headingRows.Add("Top Up");
        if (doPay) headingRows.Add("Score");
        if (doPay) headingRows.Add("Experience");
        headingRows.Add("Warnings");
        headingRows.Add("Employer");
        // The heading list is the first row; the reporting service receives every row as a list
        // under the "rows" key.
        var rows = new List<object>() { headingRows };
        foreach (var record in records)
        {
            var picker = record.Perf as PerfPicker;
            var perf = record.Perf;

            // Outer containers flagged as rubbish across all of the picker's performance events;
            // these are taken off the outer total for the "Good" column and shown in their own
            // rubbish column.
            var rubbishOuterCount = picker.GetPerformanceEvents().SelectMany(e => e.Units).Where(u => u.IsRubbish).Sum(ru => ru.OuterCount);

            List<object> conts = [];
            conts.Add(picker?.GetSession()?.WorkDate.ToString("dd/MM/yyyy"));
            conts.Add(picker.EmployeeId);
            conts.Add(picker.EmployeeName);
            if (includeHours) conts.Add(Math.Round(perf!.HoursWorked, 2));
            if (doPay) conts.Add(Math.Round(record.Pay, 2));
            if (doPay) conts.Add(record.PayPerHour == null ? null : Math.Round(record.PayPerHour.Value, 2));
            if (doPay) conts.Add(perf.PieceValuePerHour == null ? null : Math.Round(perf.PieceValuePerHour.Value, 2));
            if (doKgs) conts.Add(Math.Round(picker.Kgs, 2));
            if (doKgs & includeHours) conts.Add(Math.Round(picker.KgsPerHour, 2));
            // Good kilograms are total kilograms minus rubbish, where missing rubbish counts as
            // zero: 50 kg with 5 rubbish kg gives 45.
            if (doRubbish & doKgs) conts.Add(Math.Round(picker.Kgs - (picker.RubbishKgs ?? 0), 2));
            if (doContainers) conts.Add(Math.Round(picker.OuterCount, 2));
            if (doContainers & includeHours) conts.Add(Math.Round(picker.OutersPerHour, 2));
            // Example: 20 outers with 2 of them rubbish gives 18 good outers.
            if (doRubbish & doContainers) conts.Add(Math.Round(picker.OuterCount - rubbishOuterCount, 2));
            if (doContainersMaybe) conts.Add(Math.Round(picker.InnerCount, 2));
            if (doContainersMaybe & includeHours) conts.Add(Math.Round(picker.InnersPerHour, 2));
            if (doRubbish) conts.Add(Math.Round(picker.RubbishKgs??0, 2));
            if (doRubbish & doContainers) conts.Add(Math.Round(rubbishOuterCount, 2));
            if (doPay) conts.Add(Math.Round(record.TopUp, 2));
            if (doPay) conts.Add(perf.ProductivityScore == null ? null : Math.Round(perf.ProductivityScore.Value, 2));
            if (doPay) conts.Add(picker.Experience);
            conts.Add(picker.NumWarnings);
            conts.Add(picker.EmployerName);
            rows.Add(conts);
        }

        ret["rows"] = rows;

        return ret;
    }

    /// <summary>
    /// Produces one column pair per distinct unit name, compared case-insensitively and keeping the
    /// first spelling seen. Each unit name also gets the pay-by type and display name of its
    /// container.
    /// </summary>
    private static ClassicUnitColumn[] ClassicUnitColumns(
        IEnumerable<PerfWorkerPay> records)
    {
        return records
            .SelectMany(record => record.Perf.WorkUnits ?? [])
            .Where(unit => unit != null && !string.IsNullOrWhiteSpace(unit.UnitName))
            .GroupBy(unit => unit.UnitName, StringComparer.OrdinalIgnoreCase)
            .Select(group =>
            {
                var unitName = group.First().UnitName;

                // The container pay type is the Tray or Punnet value most often set as PayBy among
                // the unit's records, with ties going to the lower value. Example: three Tray rows
                // and one Punnet row give Tray. When no record has either, a Tray variant with
                // positive quantity wins, then a Punnet one, and Tray is the default.
                int containerPayBy = group
                       .Where(unit => unit.PayBy is PayUnitId.Tray or PayUnitId.Punnet)
                        .GroupBy(unit => unit.PayBy!.Value)
                        .Select(payByGroup => new
                        {
                            PayBy = payByGroup.Key,
                            RowCount = payByGroup.Count()
                        })
                        .OrderByDescending(group => group.RowCount)
                        .ThenBy(group => group.PayBy)
                        .Select(group => group.PayBy as int?)
                        .FirstOrDefault()
                    ?? (group.SelectMany(unit => unit.PayVariants ?? [])
                        .Any(variant => variant?.PayById == PayUnitId.Tray && variant.Quantity > 0)
                        ? PayUnitId.Tray
                        : group.SelectMany(unit => unit.PayVariants ?? [])
                            .Any(variant => variant?.PayById == PayUnitId.Punnet && variant.Quantity > 0)
                        ? PayUnitId.Punnet
                        : PayUnitId.Tray);

                // The container name is the variant name of that pay type with the largest summed
                // quantity, then the most rows. Without one it defaults to "punnet" for Punnet and
                // "tray" otherwise.
                string? containerName = group.SelectMany(unit => unit.PayVariants ?? [])
                    .Where(variant => variant != null
                        && variant.PayById == containerPayBy
                        && !string.IsNullOrWhiteSpace(variant.Name))
                    .GroupBy(variant => variant.Name!, StringComparer.OrdinalIgnoreCase)
                    .Select(nameGroup => new
                    {
                        Name = nameGroup.First().Name!,
                        Quantity = nameGroup.Sum(variant => variant.Quantity),
                        RowCount = nameGroup.Count()
                    })
                    .OrderByDescending(group => group.Quantity)
                    .ThenByDescending(group => group.RowCount)
                    .Select(group => group.Name)
                    .FirstOrDefault()
                    ?? (containerPayBy == PayUnitId.Punnet ? "punnet" : "tray");

                return new ClassicUnitColumn(unitName, containerPayBy, containerName);
            })
            .ToArray();
    }

    /// <summary>
    /// Classic layout: date, ID and name, then a kilograms column and a container column for every
    /// unit name found across all records. Optional clock, lunch and worked hours follow, then
    /// rubbish ratio, warnings and contractor.
    /// </summary>
    public static IDictionary<string, object> ToCsvClassicTotals(IEnumerable<PerfWorkerPay> records, bool includeHours = true)
    {
        var totalRecords = (records ?? []).Where(record => record?.Perf is not null).ToArray();
        var unitColumns = ClassicUnitColumns(totalRecords);

        // The heading list is built column by column from unitColumns, and each data row walks the
        // same array in the same order, which keeps the values lined up.
        List<object> headingRows = ["WorkDate", "Id", "Name"];
        foreach (var column in unitColumns)
        {
            headingRows.Add(column.UnitName + " Kgs");
            headingRows.Add(ClassicContainerHeader(column.UnitName, column.ContainerName));
        }
        if (includeHours)
            headingRows.AddRange(["ClockHrs", "Lunch", "WorkHrs"]);
        headingRows.AddRange(["RubbishRatio", "Warnings", "Contractor"]);

        List<object> rows = [headingRows];
        foreach (var totalRecord in totalRecords)
        {
            var perf = totalRecord.Perf;
            var session = perf.GetSession();
            // Falls back to the date part of the start time when the worker has no session; the
            // date is written as yyyy-MM-dd, unlike the dd/MM/yyyy used by the other reports.
            var workDate = session?.WorkDate ?? perf.GetStartTime()?.Date;
            List<object> row = [workDate?.ToString("yyyy-MM-dd"), perf.EmployeeId, perf.EmployeeName];

            // Every worker gets every unit column, so units the worker never touched show 0 rather
            // than an empty cell.
            foreach (ClassicUnitColumn column in unitColumns)
            {
                var kgs = ClassicQuantity(perf, column.UnitName, PayUnitId.Kilos);
                var containerCount = ClassicQuantity(perf, column.UnitName, column.ContainerPayBy);
                row.Add(Math.Round(kgs, 2));
                row.Add(Math.Round(containerCount, 2));
            }

            if (includeHours)
            {
                row.Add(Math.Round(perf.HoursClocked, 2));
                row.Add(Math.Round(perf.LunchTime, 2));
                row.Add(Math.Round(perf.HoursWorked, 2));
            }

            // Only pickers that have a rubbish ratio get a value; every other worker gets a null
            // cell, so the column count stays the same.
            row.Add(perf is PerfPicker picker && picker.RubbishRatio.HasValue
                ? Math.Round(picker.RubbishRatio.Value, 2)
                : null);
            row.Add(perf.NumWarnings);
            row.Add(perf.EmployerName);
            rows.Add(row);
        }

        return new Dictionary<string, object> { ["rows"] = rows };
    }

    /// <summary>
    /// Sums the Quantity of every pay variant with the given pay type across the worker's units
    /// with the given name (case-insensitive); with no matches the result is 0.
    /// </summary>
    private static decimal ClassicQuantity(IPerfWorker perf, string unitName, int payBy)
    {
        var units = perf?.WorkUnits ?? [];
        return units
            .Where(unit => unit is not null && string.Equals(unit.UnitName, unitName, StringComparison.OrdinalIgnoreCase))
            .SelectMany(unit => unit.PayVariants ?? [])
            .Where(variant => variant?.PayById == payBy)
            .Sum(variant => variant.Quantity);
    }

    /// <summary>
    /// Avoids repeating the container word in the header. With container "tray", unit "Strawberry
    /// tray" ends with it and gives the pluralised unit name, while "Tray large" contains it and
    /// stays as it is. Unit "Strawberry" with "punnet" gives the pluralised "Strawberry punnet". A
    /// blank container name becomes "container".
    /// </summary>
    private static string ClassicContainerHeader(string unitName, string containerName)
    {
        containerName = string.IsNullOrWhiteSpace(containerName) ? "container" : containerName;
        if (unitName.EndsWith(containerName, StringComparison.OrdinalIgnoreCase)) return unitName.Pluralise();
        if (unitName.Contains(containerName, StringComparison.OrdinalIgnoreCase)) return unitName;
        return (unitName + " " + containerName).Pluralise();
    }

    /// <summary>
    /// Rate-level pay export. Each distinct combination of division, location, activity, unit,
    /// payable variant and rate across all workers becomes a quantity column followed by a "$"
    /// column.
    /// </summary>
    public static IDictionary<string, object> ToCsvFlatByRate(IEnumerable<PerfWorkerPay> records, DateTime startDate, DateTime endDate)
    {
        var dailySessions = records.Select(r => r.Perf).GroupBy(p => { var s = p.GetSession(); return (s.DivisionCode, s.DivisionName, s.LocationId, s.LocationName, s.ActivityId, s.ActivityName); })
                                   .Select(a => new TimelessHighLevelSession(a.Key.DivisionCode, a.Key.DivisionName, a.Key.LocationId, a.Key.LocationName, a.Key.ActivityId, a.Key.ActivityName, a)).ToList();

        var allUnits = dailySessions
            .SelectMany(s => s.PerfWorkers.SelectMany(p => p.WorkUnits)
            .GroupBy(u => new FullPayRateRecord(s.DivisionCode, s.DivisionName, s.LocationId, s.LocationName, s.ActivityId, s.ActivityName, u.UnitName, u.PayableVariantName, u.Rate)))
            .Select(a => a.Key);

        // Headings row
        var ret = new Dictionary<string, object>();
        var headingRows = new List<object>();
        headingRows.Add("Period start");
        // A single-day period gets one date column; the "Period end" heading and cell appear only
        // when the two dates differ.
        if (startDate != endDate) headingRows.Add("Period end");
        headingRows.Add("ID");
        headingRows.Add("Employee Name");
        headingRows.Add("Pay");
        headingRows.Add("Hours");
        headingRows.Add("$/hr");
        headingRows.Add("Items/hr");
        headingRows.Add("Score");
        headingRows.Add("Experience");
        // The Rubbish column exists only if at least one record is a picker; non-pickers then get
        // an empty string in it.
        if (records.Any(a => a.Perf is PerfPicker)) headingRows.Add("Rubbish");
        foreach (var u in allUnits)
        {
            headingRows.Add($"{u.DivisionCode}-{u.LocationName}-{u.ActivityName}-{u.UnitName}-{u.PayableVariantName}-{u.Rate}");
            headingRows.Add("$");
        }

        var rows = new List<object>() { headingRows };

        foreach (var record in records)
        {

            List<object> conts = new();
            conts.Add(startDate.ToString("dd/MM/yyyy"));
            if (startDate != endDate) conts.Add(endDate.ToString("dd/MM/yyyy"));
            conts.Add(record.Perf.EmployeeId);
            conts.Add(record.Perf.EmployeeName);
            conts.Add(record.Pay);
            conts.Add(record.Perf.HoursWorked);
            conts.Add(record.PayPerHour);
            conts.Add(record.Perf.UnitsPerHour);
            conts.Add(record.Perf.ProductivityScore);
            conts.Add(record.Perf.Experience);
            var perf = record.Perf;

            if (records.Any(a => a.Perf is PerfPicker))
            {
                if (perf is PerfPicker pp) conts.Add(pp.RubbishRatio);
                else conts.Add("");
            }

            foreach (var u in allUnits)
            {
                var ps = perf.GetSession();
                // A worker's units count toward a column only when the worker's own session
                // matches the column's division, location and activity and the unit matches its
                // name, variant and rate exactly. Otherwise both sums are 0.
                var paidUnits = perf.WorkUnits.Where(pu => ps.DivisionCode == u.DivisionCode && ps.LocationId == u.LocationId && ps.ActivityId == u.ActivityId && pu.UnitName == u.UnitName && pu.PayableVariantName == u.PayableVariantName && pu.Rate == u.Rate);
                conts.Add(paidUnits.Sum(f => f.PayableQty));
                conts.Add(paidUnits.Sum(f => f.Pay));
            }

            rows.Add(conts);

        }


        ret["rows"] = rows;

        return ret;
    }

    /// <summary>
    /// One row per work unit, giving each unit's quantity, rate and pay; a worker with no work
    /// units produces no rows.
    /// </summary>
    public static IDictionary<string, object> ToCsvItems(IEnumerable<PerfWorkerPay> records)
    {
        var ret = new Dictionary<string, object>();

        List<object> headingRows = [];
        headingRows.Add("WorkDate");
        headingRows.Add("ID");
        headingRows.Add("Employee Name");
        headingRows.Add("Crop");
        headingRows.Add("Location");
        headingRows.Add("Activity");
        headingRows.Add("Unit");
        headingRows.Add("Qty");
        headingRows.Add("Measurement");
        headingRows.Add("Rate");
        headingRows.Add("Pay");
        headingRows.Add("Hours");
        headingRows.Add("$/hr");
        headingRows.Add("Qty/hr");
        headingRows.Add("Score");
        headingRows.Add("Experience");

        var rows = new List<object> { headingRows };

        foreach (var record in records)
        {
            var perf = record.Perf;
            var session = perf.GetSession();
            var first = true;

            foreach (var unit in perf.WorkUnits)
            {

                List<object> contents = new();
                contents.Add(session.WorkDate.ToString("dd/MM/yyyy"));
                contents.Add(record.Perf.EmployeeId);
                contents.Add(record.Perf.EmployeeName);
                contents.Add(session.DivisionCode);
                contents.Add(session.LocationName);
                contents.Add(session.ActivityName);
                contents.Add(unit.UnitName);
                contents.Add(unit.PayableQty);
                contents.Add(unit.PayableVariantName);
                contents.Add(unit.Rate);
                contents.Add(unit.Pay);
                // Per-worker figures (hours, pay per hour, units per hour, score, experience) are
                // filled only on that worker's first unit row and left blank after it, so summing
                // a column counts them once per worker.
                contents.Add(first ? Math.Round(perf.HoursWorked, 2) : "");
                contents.Add(first ? (record.PayPerHour == null ? null : Math.Round(record.PayPerHour.Value, 2)) : "");
                contents.Add(first ? Math.Round(perf.UnitsPerHour, 2) : "");
                contents.Add(first ? (perf.ProductivityScore == null ? null : Math.Round(perf.ProductivityScore.Value, 2)) : "");
                contents.Add(first ? perf.Experience : "");

                rows.Add(contents);

                first = false;
            }
        }

        ret["rows"] = rows;

        return ret;
    }

    /// <summary>
    /// One CSV row per pick event, in the order given; the callers here pass them sorted by pick
    /// time.
    /// </summary>
    public static IDictionary<string, object> ToCsvHistory(IEnumerable<HistoryRecordDisplay> results)
    {
        var ret = new Dictionary<string, object>();

        var headingRows = new List<object>();
        // The two blank headings sit above the pluralised outer and inner container names that
        // follow each count.
        List<string> headingRow = new() { "Date", "Time", "Block", "Station", "ID", "Name", "Unit", "Unit Detail", "Kgs Picked", "Outer", "", "Inner", "", "Avg container", "Employer", }; // no phone, too much GDPR-bothering
        headingRows.Add(headingRow);

        foreach (var result in results)
        {

            List<object> cells = new();
            cells.Add(result.PickedAt.ToString("yyyy-MM-dd"));
            cells.Add(result.PickedAt.ToString("HH:mm:ss"));
            cells.Add(result.BlockName);
            cells.Add(result.StationName);
            cells.Add(result.EmployeeId);
            cells.Add(result.EmployeeName);
            cells.Add(result.UnitName);
            cells.Add(result.UnitDetail);
            cells.Add(Math.Round(result.KgsPicked, 2));
            cells.Add(Math.Round(result.OuterCount, 2));
            cells.Add(result.OuterName.Pluralise());
            cells.Add(Math.Round(result.InnerCount, 2));
            cells.Add(result.InnerName.Pluralise());
            // Average kilograms per outer container, left empty when there are no outers: 30 kg
            // over 12 outers gives 2.5.
            cells.Add(result.OuterCount == 0 ? null : Math.Round(result.KgsPicked / result.OuterCount, 2));
            cells.Add(result.ContractorName);
            headingRows.Add(cells);
        }


        ret.Add("rows", headingRows);

        return ret;
    }

    /// <summary>
    /// Two sections separated by an empty row: totals per date, unit and unit detail with the
    /// employee fields shown as "TOTAL", then the same figures per employee. Only picker records
    /// contribute.
    /// </summary>
    public static IDictionary<string, object> ToCsvUnitDetails(IEnumerable<PerfWorkerPay> records)
    {
        var ret = new Dictionary<string, object>();

        var headingRows = new List<object>();
        var headingRow = new List<string> { "Date", "ID", "Employee", "Employer", "Unit", "Unit Detail", "Is Rubbish", REPORTNAME_Kgs, "Outer", "Outer Name", "Inner", "Inner Name", "Records" }; // no phone, too much GDPR-bothering
        headingRows.Add(headingRow);

        // First throws on an empty sequence; PerfWorkerUnitDetails returns before reaching here
        // when there are no records.
        var perfSample = records.First().Perf;
        var session = perfSample.GetSession();
        var units = session?.GetUnits()?.ToArray() ?? [];

        var rawRows = records.Where(r => r.Perf is PerfPicker)
            .SelectMany(r => {
                var picker = (PerfPicker)r.Perf;
                return picker.Events.Select(e =>
                {
                    var pickerSession = picker.GetSession();
                    // Each event counts as one record, so the summed RecordCount in a group is the
                    // number of events behind that row. Container names come from the session's
                    // units for the event's unit name.
                    return new PickUnitDetailReportItem(
                        WorkDate: pickerSession?.WorkDate ?? e.RecordedAt.Date, EmployeeId: picker.EmployeeId, EmployeeName: picker.EmployeeName, EmployerName: picker.EmployerName,
                        UnitName: e.UnitName, UnitDetail: e.UnitDetail, IsRubbish: e.IsRubbish, Kgs: e.KgsPicked,
                        OuterCount: e.OuterCount, OuterName: GetVariantName(units, e.UnitName, PayUnitId.Tray),
                        InnerCount: e.InnerCount, InnerName: GetVariantName(units, e.UnitName, PayUnitId.Punnet),
                        RecordCount: 1);
                });
            }).ToList();

        // Section 1: Totals — group by Date, UnitName, UnitDetail, IsRubbish
        foreach (var group in rawRows
            .GroupBy(d => new { d.WorkDate, d.UnitName, d.UnitDetail, d.IsRubbish, d.OuterName, d.InnerName })
            .OrderBy(g => g.Key.UnitName).ThenBy(g => g.Key.UnitDetail))
        {
            // Outer and inner names are part of the key, but they depend only on the unit name, so
            // they do not split a unit into extra groups.
            headingRows.Add(UnitDetailRow(group.Key.WorkDate, "", "TOTAL", "", group.Key.UnitName, group.Key.UnitDetail, group.Key.IsRubbish,
                group.Sum(a => a.Kgs), group.Sum(a => a.OuterCount), group.Key.OuterName, group.Sum(a => a.InnerCount), group.Key.InnerName, group.Sum(a => a.RecordCount)));
        }
        // An empty row separates the totals section from the per-employee section.
        headingRows.Add(new List<string>());

        // Section 2: Details — group by Date, EmployeeId, EmployeeName, EmployerName, UnitName, UnitDetail, IsRubbish
        foreach (var group in rawRows
            .GroupBy(d => new { d.WorkDate, d.EmployeeId, d.EmployeeName, d.EmployerName, d.UnitName, d.UnitDetail, d.IsRubbish, d.OuterName, d.InnerName })
            .OrderBy(g => g.Key.EmployerName).ThenBy(g => g.Key.EmployeeId).ThenBy(g => g.Key.UnitName).ThenBy(g => g.Key.UnitDetail))
        {
            // Employee rows are ordered by employer, then employee ID, unit name and unit detail.
            headingRows.Add(UnitDetailRow(group.Key.WorkDate, group.Key.EmployeeId, group.Key.EmployeeName, group.Key.EmployerName,
                group.Key.UnitName, group.Key.UnitDetail, group.Key.IsRubbish,
                group.Sum(a => a.Kgs), group.Sum(a => a.OuterCount), group.Key.OuterName, group.Sum(a => a.InnerCount), group.Key.InnerName, group.Sum(a => a.RecordCount)));
        }

        ret.Add("rows", headingRows);
        return ret;
    }

    /// <summary>
    /// Builds a 13-cell row in the same order as the unit detail headings; rubbish shows as "Yes"
    /// or an empty cell, and counts are rounded to two places.
    /// </summary>
    private static List<object> UnitDetailRow(DateTime workDate, object employeeId, string employeeName, string employerName,
        string unitName, string unitDetail, bool isRubbish, decimal kgs, decimal outerCount, string outerName, decimal innerCount, string innerName, int recordCount)
    {
        List<object> cells = new(13);
        cells.Add(workDate.ToString("dd/MM/yyyy"));
        cells.Add(employeeId);
        cells.Add(employeeName);
        cells.Add(employerName);
        cells.Add(unitName);
        cells.Add(unitDetail);
        cells.Add(isRubbish ? "Yes" : "");
        cells.Add(Math.Round(kgs, 2));
        cells.Add(Math.Round(outerCount, 2));
        cells.Add(outerName.Pluralise());
        cells.Add(Math.Round(innerCount, 2));
        cells.Add(innerName.Pluralise());
        cells.Add(recordCount);
        return cells;
    }

    /// <summary>
    /// Takes the first session unit whose name matches case-insensitively, then the first of its
    /// pay variants with the requested pay type. It returns null when either is missing.
    /// </summary>
    private static string? GetVariantName(ISessionStatsUnit[] units, string unitName, int payById)
    {
        var unit = units.FirstOrDefault(u => string.Equals(u.UnitName, unitName, StringComparison.OrdinalIgnoreCase));
        return unit?.PayVariants?.FirstOrDefault(v => v.PayById == payById)?.Name;
    }

    /// <summary>
    /// Block grid: a block-name header row and a cultivar row, then a totals row, an empty row and
    /// one row per employee. Rows hold the chosen measure for each block, and zero sums become
    /// empty cells.
    /// </summary>
    public static IDictionary<string, object> ToCsvBlockReport(IEnumerable<HistoryRecordDisplay> records, int doKgsOutersInners, string measure)
    {
        var ret = new Dictionary<string, object>();

        var headingRows = new List<object>();
        List<string> headingRow = new();
        List<string> headingRow2 = new();
        // The grouping is deferred and recomputed at each foreach. Columns follow the order in
        // which blocks first appear in the records, which is pick-time order from PerfWorkerBlock.
        var groupingsByBlockId = records.GroupBy(r => (r.BlockId, r.BlockName, r.CultivarName)).Select(g => g);
        headingRow.AddRange(["Date", "ID", "Employee", "Employer"]); // no phone, too much GDPR-bothering
        headingRow2.AddRange(["", "", "", ""]);
        foreach (var group_ in groupingsByBlockId)
        {
            headingRow.Add(group_.Key.BlockName);
            headingRow2.Add(group_.Key.CultivarName);
        }
        headingRows.Add(headingRow);
        headingRows.Add(headingRow2);
        List<object> totalsRow = new();

        {

            // The totals row takes its date from the first record; First throws on an empty
            // sequence, which the caller rules out.
            totalsRow.Add(records.First(r => true).PickedAt.ToString("yyyy-MM-dd"));
            totalsRow.Add("");
            totalsRow.Add("TOTALS");
            totalsRow.Add("(" + measure + ")");
            foreach (var group_ in groupingsByBlockId)
            {
                // Column sums match records by block name only, so every record with the same
                // block name adds to the column.
                var matching = records.Where(a => a.BlockName == group_.Key.BlockName);
                var toAdd = doKgsOutersInners switch
                {
                    0 => matching.Sum(a => a.KgsPicked),
                    1 => matching.Sum(a => a.OuterCount),
                    2 => matching.Sum(a => a.InnerCount),
                    _ => matching.Sum(a => a.KgsPicked),
                };
                totalsRow.Add(toAdd == 0 ? null : toAdd);
            }
            headingRows.Add(totalsRow);

            headingRows.Add(new List<string>());

            // Employees are keyed by ID, name and contractor, ordered by contractor and then ID;
            // their first cell is null because the date appears only in the totals row.
            foreach (var group in records.GroupBy(r => (r.EmployeeId, r.EmployeeName, r.ContractorName)).OrderBy(a => a.Key.ContractorName).ThenBy(a => a.Key.EmployeeId))
            {
                var employeeRow = new List<object>();
                employeeRow.Add(null);
                employeeRow.Add(group.Key.EmployeeId);
                employeeRow.Add(group.Key.EmployeeName);
                employeeRow.Add(group.Key.ContractorName);
                foreach (var group_ in groupingsByBlockId)
                {
                    var matching = group.Where(a => a.BlockName == group_.Key.BlockName);
                    var toAdd = doKgsOutersInners switch
                    {
                        0 => matching.Sum(a => a.KgsPicked),
                        1 => matching.Sum(a => a.OuterCount),
                        2 => matching.Sum(a => a.InnerCount),
                        _ => matching.Sum(a => a.KgsPicked),
                    };
                    employeeRow.Add(toAdd == 0 ? null : toAdd);
                }
                headingRows.Add(employeeRow);
            }
        }

        ret.Add("rows", headingRows);

        return ret;
    }

    /// <summary>
    /// Like the block grid, but each block is split into one column per unit detail. A third header
    /// row names the detail, and a row of measure names follows the totals.
    /// </summary>
    public static IDictionary<string, object> ToCsvBlockUnitReport(IEnumerable<HistoryRecordDisplay> records, int doKgsOutersInners)
    {
        var ret = new Dictionary<string, object>();

        var headingRows = new List<object>();
        List<string> headingRow = new();
        List<string> headingRow2 = new();
        List<string> headingRow3 = new();
        // Headers and value cells are both ordered by block name and then unit detail, which keeps
        // each header above the values it describes.
        var groupingsByBlockId = records.GroupBy(r => (r.BlockId, r.BlockName, r.CultivarName)).OrderBy(g => g.Key.BlockName);
        var groupings = records.GroupBy(r => (r.BlockId, r.BlockName, r.CultivarName, r.UnitDetail)).OrderBy(g => g.Key.BlockName).ThenBy(g => g.Key.UnitDetail);
        headingRow.AddRange(["Date", "ID", "Employee", "Employer"]); // no phone, too much GDPR-bothering
        headingRow2.AddRange(["", "", "", ""]);
        headingRow3.AddRange(["", "", "", ""]);

        foreach (var group in groupingsByBlockId)
        {
            var groupings2 = groupings.Where(g => g.Key.BlockId == group.Key.BlockId).ToList();
            for (int i = 0; i < groupings2.Count(); i++)
            {
                // The block name and cultivar are printed only above a block's first detail
                // column; its other detail columns get blank header cells.
                if (i == 0) headingRow.Add(group.Key.BlockName);
                else headingRow.Add("");
                if (i == 0) headingRow2.Add(group.Key.CultivarName);
                else headingRow2.Add("");
                headingRow3.Add(groupings2[i].Key.UnitDetail);
            }

        }

        headingRows.Add(headingRow);
        headingRows.Add(headingRow2);
        headingRows.Add(headingRow3);
        List<object> totalsRow = new();

        {

            // The date again comes from the first record; the fourth cell is blank because
            // measures are named per column in the row below.
            totalsRow.Add(records.First(r => true).PickedAt.ToString("yyyy-MM-dd"));
            totalsRow.Add("");
            totalsRow.Add("TOTALS");
            totalsRow.Add("");
            List<object> totalNames = new();
            totalNames.AddRange(["", "", "", ""]);
            foreach (var group in groupings)
            {
                // Inners are requested per grid, but a column with no inner count falls back to
                // outers. Example: a column of picks with 0 inners and 8 outers shows 8 under the
                // pluralised outer name.
                var doKgsOutersInners_ = doKgsOutersInners switch
                {
                    0 => 0, // if specified as kgs then do kgs
                    1 => 1, // if specified as outers then outers
                    2 => group.Sum(a => a.InnerCount)==0m?1:2, // if specified as inners then inners if there were any; otherwise outers
                    _ => 0, // if specified as anything else (null) then do kgs
                };
                var toAdd = doKgsOutersInners_ switch
                {
                    0 => group.Sum(a => a.KgsPicked),
                    1 => group.Sum(a => a.OuterCount),
                    2 => group.Sum(a => a.InnerCount),
                    _ => group.Sum(a => a.KgsPicked),
                };
                // The label for each column goes into the names row, directly under its total.
                var outerOrInnerName = doKgsOutersInners_ switch
                {
                    0 => "kgs",
                    1 => group.First().OuterName.Pluralise(),
                    2 => group.First().InnerName.Pluralise(),
                    _ => "kilos"
                };
                totalsRow.Add(toAdd == 0 ? null : toAdd);
                totalNames.Add(outerOrInnerName);
            }
            headingRows.Add(totalsRow);
            headingRows.Add(totalNames);

            headingRows.Add(new List<string>());

            foreach (var group in records.GroupBy(r => (r.EmployeeId, r.EmployeeName, r.ContractorName)).OrderBy(a => a.Key.ContractorName).ThenBy(a => a.Key.EmployeeId))
            {
                var employeeRow = new List<object>();
                employeeRow.Add(null);
                employeeRow.Add(group.Key.EmployeeId);
                employeeRow.Add(group.Key.EmployeeName);
                employeeRow.Add(group.Key.ContractorName);
                foreach (var group_ in groupings)
                {
                    var matching = group.Where(a => a.BlockName == group_.Key.BlockName && a.UnitDetail == group_.Key.UnitDetail);
                    // The measure is chosen from the column's overall total, not from this
                    // employee's share, so every cell in a column uses the same measure as its
                    // header.
                    var doKgsOutersInners_ = doKgsOutersInners switch
                    {
                        0 => 0,// if specified as kgs then do kgs
                        1 => 1,// if specified as outers then outers
                        2 => group_.Sum(a => a.InnerCount)==0m?1:2,// if specified as inners then inners if there were any; otherwise outers
                        _ => 0,// if specified as anything else (null) then do kgs
                    };
                    var toAdd = doKgsOutersInners_ switch
                    {
                        0 => matching.Sum(a => a.KgsPicked),
                        1 => matching.Sum(a => a.OuterCount),
                        2 => matching.Sum(a => a.InnerCount),
                        _ => matching.Sum(a => a.KgsPicked),
                    };
                    employeeRow.Add(toAdd == 0 ? null : toAdd);
                }
                headingRows.Add(employeeRow);
            }
        }

        ret.Add("rows", headingRows);

        return ret;
    }

    /// <summary>
    /// Column descriptor for the classic totals: the unit name as first seen, the pay type counted
    /// in its container column, and the display name used in that column's header.
    /// </summary>
    private sealed record ClassicUnitColumn(string UnitName, int ContainerPayBy, string ContainerName);
}
