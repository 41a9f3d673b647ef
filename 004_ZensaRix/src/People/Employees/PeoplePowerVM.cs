/*
 * Backs the people power screen. It holds the current employee list, feeds its ids to every report
 * and action tile, and exposes commands that export employee and accumulated-hours reports.
 * Exports build a report through EmployeesReporter into the configured output folder and open the
 * resulting path through the shell. Pay variables load through the nested PowerRatesViewModel, and
 * Load(acts) also passes timesheet activities to the weekly hours tile.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.People.Tiles;

namespace ZensaRix.People.Employees;

public class PeoplePowerVM : BindableBase
{
    private readonly IMessageStream mediator;
    private readonly IEmployeeQuery employeeQuery;
    private readonly IEmployeeReportQuery reportQuery;
    private readonly ILoggerFacade logger;
    private readonly FarmAppSettings farmApp;


    /// <summary>
    /// Filled only by LoadEmployees and read by the employee export, so until it is loaded the
    /// export queries an empty id array.
    /// </summary>
    private readonly ObservableCollection<EmployeeSummary> employeeList;

    private string message;

    public string Message
    {
        get { return message; }
        set
        {
            message = value;
            RaisePropertyChanged(nameof(Message));
        }
    }

    /// <summary>
    /// Not change-notifying; the accumulated-hours export reads its Date part when it runs.
    /// </summary>
    public DateTime AccumulatedAsOfDate { get; set; }

    public PowerRatesViewModel PowerRatesViewModel { get; private set; }
    public ObservableCollection<IPeopleReportTile> ReportTiles { get; private set; }
    public ObservableCollection<IPeopleActionTile> ActionTiles { get; private set; }

    public  DelegateCommand<string> ExportEmployeesCommand { get; private set; }
    public DelegateCommand ExportAccumulatedHoursCommand { get; private set; }
    public DelegateCommand<IPeopleReportTile> RunReportCommand { get; private set; }
    /// <summary>
    /// "important" selects the important-numbers layout, and any other value, including null,
    /// selects the contact layout. A failed or valueless employee query ends the command without a
    /// message.
    /// </summary>
    private async void ExecuteExportEmployees(string arg)
    {
        string tpath;
        // But first we gather the data from the summaries.
        var employeesResult = await employeeQuery.GetEmployeeDtos(employeeList.Select((a) => a.EmployeeId).ToArray());
        if (!employeesResult.SuccessWithValue)
            return;

        var er = await EmployeesReporter.Create(farmApp.OutputFolder, farmApp.Logger);
        if (arg == "important")
            tpath = await er.EmployeesWithImportantNumbers(employeesResult.Result);
        else
            tpath = await er.EmployeesWithContact(employeesResult.Result);

        try
        {
            // UseShellExecute lets the operating system open the file with its associated
            // application.
            ProcessStartInfo info = new ProcessStartInfo(tpath)
            {
                UseShellExecute = true
            };
            Process.Start(info);
        }
        catch (Exception e) { }//ignore if there's no software

    }
    private async void ExecuteExportAccumulatedHours()
    {
        var result = await reportQuery.GetAccumulatedHoursAsync(AccumulatedAsOfDate.Date, 304, 56);
        // A failed query shows its message and returns before any reporter is created.
        if (!result.SuccessWithValue)
        { Message = result.Message; return; }
        var er = await EmployeesReporter.Create(farmApp.OutputFolder, farmApp.Logger);
        var tpath = await er.AccumulatedHours(result.Result);
        try
        {
            ProcessStartInfo info = new ProcessStartInfo(tpath)
            {
                UseShellExecute = true
            };
            Process.Start(info);
            // The explanation is set only after the process starts, so if Process.Start throws,
            // Message keeps its previous value.
            Message = "Accumulated hours give you the number of HOURLY work hours worked in an 8 week period.\r\n                    Each person has their own independent 8 week period that begins from the first day of their first pay period.";

        }
        catch (Exception e)
        {
        }//ignore if there's no software
    }
    private async void ExecuteRunReport(IPeopleReportTile report)
    {
        // Whatever message the tile returns, success or failure, becomes the screen message.
        Message = (await report.GenerateReport()).Message;
    }
    /// <summary>
    /// The IEmployeeClient is stored as the IEmployeeQuery field and also passed to
    /// PowerRatesViewModel and the tiles, so they all share one instance.
    /// </summary>
    public PeoplePowerVM(IMessageStream mediator, IEmployeeClient employeeQuery, IEmployeeReportQuery reportQuery, FarmAppSettings farmApp, ILoggerFacade logger)
    {
        this.mediator = mediator;
        this.employeeQuery = employeeQuery;
        this.reportQuery = reportQuery;
        this.farmApp = farmApp;
        this.logger = logger;
        employeeList = new ObservableCollection<EmployeeSummary>();

        PowerRatesViewModel = new PowerRatesViewModel(mediator, employeeQuery, reportQuery, farmApp, logger);

        ExportEmployeesCommand = new DelegateCommand<string>(ExecuteExportEmployees);

        ExportAccumulatedHoursCommand = new DelegateCommand(ExecuteExportAccumulatedHours);
        AccumulatedAsOfDate = DateTime.Today;

        RunReportCommand = new DelegateCommand<IPeopleReportTile>(ExecuteRunReport);

        // Five fixed report tiles, while ActionTiles starts empty.
        ReportTiles = new ObservableCollection<IPeopleReportTile>()
        {
                        new EmployeeContactReportTile(farmApp, employeeQuery, logger),
            new ImportantNumbersReportTile(farmApp, employeeQuery, logger),
            new IdCardScanTestSheetTile(farmApp, employeeQuery, logger),
            new AccumulatedHoursReportTile(farmApp, reportQuery, logger),
            new EmployeeWeeklyHoursReportTile(farmApp, employeeQuery, reportQuery, logger)
                    };
        ActionTiles = new ObservableCollection<IPeopleActionTile>();

    }
    /// <summary>
    /// Replaces the list instead of merging into it, keeps duplicates, and hands the same id array
    /// to every tile.
    /// </summary>
    public void LoadEmployees(IEnumerable<EmployeeSummary> summaries)
    {
        employeeList.Clear();
        foreach (var emp in summaries)
            employeeList.Add(emp);
        var ids = employeeList.Select((a) => a.EmployeeId).ToArray();
        foreach (var tile in ReportTiles)
            tile.FeedMe(ids);
        foreach (var tile in ActionTiles)
            tile.FeedMe(ids);
    }
    /// <summary>
    /// Feeds the activities into the tiles for their use. this is because it's already being pulled
    /// and we don't want to do two pulls of the same data.
    /// </summary>
    /// <param name="acts"></param>
    /// <returns></returns>
    public async Task Load(IEnumerable<TimesheetActivity> acts)
    {
        // Only the weekly hours tile takes activities; the other tiles are skipped.
        foreach (var tile in ReportTiles)
        {
            if (tile is EmployeeWeeklyHoursReportTile whrt)
                whrt.Load(acts);
        }
        await PowerRatesViewModel.LoadPayVars();
    }
    /// <summary>
    /// Does the same as Load(acts) without touching any tile.
    /// </summary>
    public async Task Load()
    {
        await PowerRatesViewModel.LoadPayVars();
    }
}
