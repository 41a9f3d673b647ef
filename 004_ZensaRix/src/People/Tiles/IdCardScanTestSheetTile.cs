/*
 * Builds a PDF test sheet of ID cards for the fed employees and opens it. FeedMe must run first.
 * GenerateReport loads at most the first 60 ids concurrently and drops any that come back null.
 * For each employee it picks the WorkerId encoding when a WorkerId exists, otherwise the
 * EmployeeId encoding. It lays the cards out on an A4 grid, renders the file into the output
 * folder and reports how many cards used each encoding.
 */
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.App;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Reporter;
using Yummy.Types;

namespace ZensaRix.People.Tiles;

public class IdCardScanTestSheetTile : IPeopleReportTile
{
    private readonly FarmAppSettings farmApp;
    private readonly IEmployeeQuery employeeQuery;
    private readonly ILoggerFacade logger;
    private int[]? employeeIds;
    private readonly Subject<IPeopleReportTile> tileClickedSubject = new();

    public IdCardScanTestSheetTile(FarmAppSettings farmApp,
        IEmployeeQuery employeeQuery,
        ILoggerFacade logger)
    {
        this.farmApp = farmApp;
        this.employeeQuery = employeeQuery;
        this.logger = logger;
    }

    public IObservable<IPeopleReportTile> TileClicked => tileClickedSubject.AsObservable();
    public string Name => "ID scan test PDF";
    public string Icon => "barcode";

    public Task FeedMe(int[] employeeIds)
    {
        // A null array is stored as empty, so GenerateReport reports "No employees loaded" instead
        // of failing on null.
        this.employeeIds = employeeIds ?? Array.Empty<int>();
        return Task.CompletedTask;
    }

    public async Task<ResultMessage> GenerateReport()
    {
        if (employeeIds == null || employeeIds.Length == 0)
        {
            return ResultMessage.Fail("No employees loaded for ID scan test sheet.");
        }

        // All lookups start at once and are awaited together. Take(60) caps both the work and the
        // sheet size.
        var loadedEmployees = await Task.WhenAll(employeeIds
                .Take(60)
                .Select(id => employeeQuery.GetAsync(id)));
        var employees = loadedEmployees
            .Where(a => a != null)
            .ToArray();

        if (employees.Length == 0)
        {
            return ResultMessage.Fail("No employees found for ID scan test sheet.");
        }

        var scanItems = employees.Select(employee =>
        {
            // The encoding decides both the card's encoding argument and its caption text, so the
            // two always agree.
            var encoding = employee.WorkerId.HasValue ? IdCardEncoding.WorkerId : IdCardEncoding.EmployeeId;
            return new IdCardPrintItem(new EmployeeCardVM(
                employee.EmployeeId,
                employee.WorkerId,
                employee.FirstName,
                employee.LastName,
                employee.KnownAs,
                encoding == IdCardEncoding.WorkerId ? "Universal ID scan test" : "Employee ID scan test",
                null,
                farmApp.Org.Name), encoding);
        });
        var job = new IdCardPrintJob(IdCardLayout.A4Grid, scanItems);
        var filePath = FileTool.PrepareOutputFilePath($"ID scan test sheet {DateTime.Now:yyyy-MM-dd HH-mm}.pdf", farmApp.OutputFolder, "ID Cards");
        // Two columns by five rows gives ten cards per grid, so the 60-employee cap fills six such
        // grids.
        var renderResult = IdCardA4GridPdfRenderer.RenderToFile(job, filePath, new IdCardA4GridOptions
        {
            Columns = 2,
            Rows = 5,
            MarginMm = 8,
            GapMm = 2
        });
        // A failed render is passed back unchanged, and the file is not opened.
        if (!renderResult.Success)
        {
            return renderResult;
        }

        try
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
            // Example: 60 cards with 45 WorkerIds give "15 EmployeeId, 45 WorkerId".
            var workerIdCount = employees.Count(a => a.WorkerId.HasValue);
            var employeeIdCount = employees.Length - workerIdCount;
            return ResultMessage.Succeed($"Created ID scan test sheet: {employeeIdCount} EmployeeId, {workerIdCount} WorkerId.");
        }
        catch (Exception e)
        {
            logger.Error("Error opening ID scan test sheet: " + e.Message);
            return ResultMessage.Fail(e.Message);
        }
    }
}
