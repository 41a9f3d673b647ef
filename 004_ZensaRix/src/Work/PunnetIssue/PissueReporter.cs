/*
 * Writes punnet issue data to CSV files through a reporting service whose two report definitions
 * come from resources embedded in the assembly that holds DicTool. HistorySheet turns each issue
 * record into a dictionary and fills the history template. PackerTotals builds header and data
 * rows as cell lists, with one column per punnet type found in the records. Both resolve the
 * output path in the configured folder, write to it, throw with the generator's error text on
 * failure and otherwise return the path.
 */
using Punfai.Report;
using Punfai.Report.ReportTypes;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Yummy.Logging;
using Yummy.Packing.PunnetIssue;
using Yummy.Reporter;
using Yummy.List;
using Yummy.Employees;
using System.Linq;

namespace ZensaRix.Work.PunnetIssue;
public class PissueReporter
{
    public const string REPORTNAME_PissueHistory = "Punnet Issue History";
    public const string REPORTNAME_PissuePackerTotals = "Punnet Issue Packer Totals";

    string outfolder;
    readonly IReportingService reportingService;
    readonly ILoggerFacade logger;

    public PissueReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger) 
    { 
        outfolder = outputFolder;
        this.reportingService = reportingService;
        this.logger = logger;
    }
    /// <summary>
    /// Registers both reports as CSV with the "PassThrough" setting; only the history report names
    /// an embedded template.
    /// </summary>
    public static async Task<IReportingService> CreateService()
    {
        var csvType = new CsvReportType();
        List<ReportInfo> infos = new List<ReportInfo>();
        infos.Add(new ReportInfo(REPORTNAME_PissueHistory, csvType.Name, "PassThrough", null)
        {
            TemplateFileName = "Yummy.Reporter.Pack.pissue_history_sheet.txt"
        });
        infos.Add(new ReportInfo(REPORTNAME_PissuePackerTotals, csvType.Name, "PassThrough", null)
        {
        });
        return await ReportingService.CreateAssemblyEmbedded([csvType], Assembly.GetAssembly(typeof(DicTool)),
            infos, null);
    }
    /// <summary>
    /// Builds the reporting service before the reporter, so every reporter made here gets its own
    /// service.
    /// </summary>
    public static async Task<PissueReporter> Create(string outputFolder, ILoggerFacade logger)
    {
        var service = await CreateService();
        return new PissueReporter(outputFolder, service, logger);
    }

    public async Task<string> HistorySheet(IEnumerable<PackingPunnetDisplayVM> pissues, string preferredFilename)
    {
        var dic = new Dictionary<string, object>();
        // Orders by issue time, then employee, then punnet type; Select is deferred, so ToDic runs
        // only when the generator enumerates the rows.
        var rows = pissues.OrderBy(a => a.IssuedAt).ThenBy(a => a.EmployeeId).ThenBy(a => a.PunnetType).Select(a => ToDic(a));
        dic["now"] = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        dic["rows"] = rows;
        string path = FileTool.PrepareOutputFilePath(preferredFilename, outfolder, null);
        using var output = new FileStream(path, FileMode.Create, FileAccess.Write);
        using var errors = new MemoryStream();

        // A failed generation throws with the generator's reason, so no path is returned for it.
        var result = await reportingService.GenerateReportAsync
                    (REPORTNAME_PissueHistory, dic, output, errors, true);
        if (!result)
            throw new InvalidOperationException(System.Text.Encoding.UTF8.GetString(errors.ToArray()));
        return path;
    }
    static IDictionary<string,object> ToDic(PackingPunnetDisplayVM item)
    {
        return DicTool.ToDic(item);
    }

    public async Task<string> PackerTotals(IEnumerable<PackerTotal> records, IEnumerable<PunnetType> punnetTypes, IEnumerable<EmployeeSummary> emps, string preferredFilename)
    {
        // A null or empty record set returns null without creating a file.
        if (records == null || records.Count() == 0)
            return null;

        // Collects each punnet type id that appears in any record's totals, once.
        var punIds = records.SelectMany(a => a.PunnetPackTotals.Select(b => b.Item1))
            .Distinct().ToArray();

        // Types missing from punnetTypes get no column, and the columns are ordered by
        // PayslipDesc.
        var ptypes = punnetTypes.Where(a => punIds.Contains(a.PunnetTypeId)).OrderBy(p => p.PayslipDesc).ToArray();
            
        var data = new Dictionary<string, object>();

        var rows = new List<object>();
        var headerrow = new List<object>(["ID", "Name"]);
        foreach (var pt in ptypes)
            headerrow.Add(pt.PayslipDesc);
        headerrow.Add("Last work period");
        rows.Add(headerrow);

        var dataRows = records.OrderBy(a => a.EmployeeId).Select(a => ToRow(a, ptypes, emps));
        rows.AddRange(dataRows);
        
        data.Add("rows", rows);

        string path = FileTool.PrepareOutputFilePath(preferredFilename, outfolder, null);
        using var output = new FileStream(path, FileMode.Create, FileAccess.Write);
        using var errors = new MemoryStream();

        var result = await reportingService.GenerateReportAsync
                    (REPORTNAME_PissuePackerTotals, data, output, errors, true);
        if (!result)
            throw new InvalidOperationException(System.Text.Encoding.UTF8.GetString(errors.ToArray()));
        return path;
    }

    private static List<object> ToRow(PackerTotal item, PunnetType[] puns, IEnumerable<EmployeeSummary> emps)
    {
        var row = new List<object>();

        // An employee with no matching summary still gets a row, with a null name cell.
        var match = emps.FirstOrDefault(e => e.EmployeeId == item.EmployeeId);
        
        row.Add(item.EmployeeId);
        row.Add(match?.DisplayName);
        foreach (var pun in puns)
        {
            // Fills one cell per column type, using 0 where the packer has no total. With columns
            // for ids 3 and 5 and totals [(5, 12)], the cells are 0 then 12; if a type appears
            // twice, the first total is used.
            if (item.PunnetPackTotals.Any(t => t.Item1 == pun.PunnetTypeId))
                row.Add(item.PunnetPackTotals.First(t => t.Item1 == pun.PunnetTypeId).Item2);
            else
                row.Add(0);
        }
        // Written as day/month/year.
        row.Add(item.LastWorkPeriod.ToString("dd/MM/yyyy"));
        return row;
    }
}
