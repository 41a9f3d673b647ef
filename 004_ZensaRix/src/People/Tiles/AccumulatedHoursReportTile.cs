/*
 * Report tile for accumulated hours. FeedMe stores the selected employee ids, and GenerateReport
 * must run after it. GenerateReport fetches accumulated-hours records for everyone as of AsOfDate
 * and keeps only the stored ids. It then writes the report to the output folder through
 * EmployeesReporter and opens the file with its associated application.
 */
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.App;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Types;

namespace ZensaRix.People.Tiles;

public class AccumulatedHoursReportTile : IPeopleReportTile
{
    private readonly FarmAppSettings farmApp;
    private readonly IEmployeeReportQuery _employeeReportQuery;
    private readonly ILoggerFacade logger;
    private int[] _employeeIds;
    private Subject<IPeopleReportTile> _tileClickedSubject = new();

    /// <summary>
    /// The as-of date sent to the query; the as-of template picked by ReportTileTemplateSelector
    /// can edit it.
    /// </summary>
    public DateTime AsOfDate { get; set; } = DateTime.Today;

    public AccumulatedHoursReportTile(FarmAppSettings farmApp, IEmployeeReportQuery employeeReportQuery, ILoggerFacade logger)
    {
        this.farmApp = farmApp;
        _employeeReportQuery = employeeReportQuery;
        this.logger = logger;
    }

    public IObservable<IPeopleReportTile> TileClicked
    {
        get => _tileClickedSubject.AsObservable();
    }

    public string Name => "Accumulated hours";
    public string Icon => "clock";

    public async Task FeedMe(int[] employeeIds)
    {
        _employeeIds = employeeIds;
    }

    public async Task<ResultMessage> GenerateReport()
    {
        ResultMessage<IEnumerable<AccumulatedHoursRecord>> atResult = await _employeeReportQuery.GetAccumulatedHoursAsync(AsOfDate);
        if (atResult.FailedOrNull)
        {
            return ResultMessage.Fail(atResult.Message);
        }
            
        // The query is not limited to the selected employees, so filtering happens here. Example:
        // stored ids [3, 7] and records for 3, 5 and 7 leave the records for 3 and 7.
        IEnumerable<AccumulatedHoursRecord> records = atResult.Result.Where(r => _employeeIds.Contains(r.EmployeeId));
        EmployeesReporter reporter = await EmployeesReporter.Create(farmApp.OutputFolder, logger);
        var filePath = await reporter.AccumulatedHours(records);
            
        // Only opening the file is guarded. By this point the report has already been written, so
        // a Fail result here still leaves the file on disk.
        try
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
            return ResultMessage.Succeed("ok");
        }
        catch (Exception e)
        {
            return ResultMessage.Fail(e.Message);
        }
    }
}
