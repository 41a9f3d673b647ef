/*
 * Report tile for employee contact details. FeedMe stores the employee ids, and GenerateReport
 * passes them straight to GetEmployeeDtos. A failed or null query result becomes a Fail message.
 * Otherwise the DTOs are written by EmployeesReporter into the output folder and the file is
 * opened in its associated application.
 */
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.App;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Types;

namespace ZensaRix.People.Tiles;

public class EmployeeContactReportTile : IPeopleReportTile
{
    private readonly FarmAppSettings farmApp;
    private readonly IEmployeeQuery _employeeQuery;
    private readonly ILoggerFacade logger;
    private int[] _employeeIds;
    private Subject<IPeopleReportTile> _tileClickedSubject = new();

    public EmployeeContactReportTile(FarmAppSettings farmApp, IEmployeeQuery employeeQuery, ILoggerFacade logger)
    {
        this.farmApp = farmApp;
        _employeeQuery = employeeQuery;
        this.logger = logger;
    }

    public IObservable<IPeopleReportTile> TileClicked
    {
        get => _tileClickedSubject.AsObservable();
    }

    public string Name => "Contact";
    public string Icon => "clock";

    public async Task FeedMe(int[] employeeIds)
    {
        _employeeIds = employeeIds;
    }

    public async Task<ResultMessage> GenerateReport()
    {
        ResultMessage<IEnumerable<OrgEmployeeDto>> result = await _employeeQuery.GetEmployeeDtos(_employeeIds);
        if (result.FailedOrNull)
        {
            return ResultMessage.Fail(result.Message);
        }
            
        EmployeesReporter reporter = await EmployeesReporter.Create(farmApp.OutputFolder, logger);
        var filePath = await reporter.EmployeesWithContact(result.Result);
            
        // Shell execute opens the file in whatever application is associated with it. An error
        // while opening is returned as Fail, but the written file stays.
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
