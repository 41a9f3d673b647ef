/*
 * Payroll-info report tile: it looks up employee DTOs for the ids stored by FeedMe and writes them
 * through EmployeesReporter.EmployeesWithImportantNumbers into the output folder. It then opens
 * the file with its associated application. A failed or null query returns Fail before any file is
 * written, and an error while opening returns Fail after it.
 */
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.App;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Types;

namespace ZensaRix.People.Tiles;

public class ImportantNumbersReportTile : IPeopleReportTile
{
    private readonly FarmAppSettings farmApp;
    private readonly IEmployeeQuery _employeeQuery;
    private readonly ILoggerFacade logger;
    private int[] _employeeIds;
    private Subject<IPeopleReportTile> _tileClickedSubject = new();

    public ImportantNumbersReportTile(FarmAppSettings farmApp, IEmployeeQuery employeeQuery, ILoggerFacade logger)
    {
        this.farmApp = farmApp;
        _employeeQuery = employeeQuery;
        this.logger = logger;
    }

    public IObservable<IPeopleReportTile> TileClicked
    {
        get => _tileClickedSubject.AsObservable();
    }

    public string Name => "Payroll info";
    public string Icon => "money";

    public async Task FeedMe(int[] employeeIds)
    {
        _employeeIds = employeeIds;
    }

    public async Task<ResultMessage> GenerateReport()
    {
        // Uses the stored ids as given, so FeedMe must have run before this call.
        ResultMessage<IEnumerable<OrgEmployeeDto>> result = await _employeeQuery.GetEmployeeDtos(_employeeIds);
        if (result.FailedOrNull)
        {
            return ResultMessage.Fail(result.Message);
        }
            
        EmployeesReporter reporter = await EmployeesReporter.Create(farmApp.OutputFolder, logger);
        var filePath = await reporter.EmployeesWithImportantNumbers(result.Result);
            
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
