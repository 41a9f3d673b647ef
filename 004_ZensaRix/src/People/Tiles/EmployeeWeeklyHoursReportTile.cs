/*
 * Weekly-hours report tile with its own period and activity filter. Load fills an activity list
 * that always begins with an "All activities" entry; ActivityCV exposes that list for selection.
 * GenerateReport takes the activity currently selected and searches employees for
 * PeriodStart–PeriodEnd. It then fetches weekly hours for the ids that search returns, rather than
 * for the ids given to FeedMe, writes the report and opens it.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;
using Yummy.App;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.People.Tiles;

public class EmployeeWeeklyHoursReportTile : IPeopleReportTile
{
    private readonly FarmAppSettings farmApp;
    private readonly IEmployeeQuery _employeeQuery;
    private readonly IEmployeeReportQuery _employeeReportQuery;
    private readonly ILoggerFacade logger;
    private int[] _employeeIds;
    private Subject<IPeopleReportTile> _tileClickedSubject = new();

    /// <summary>
    /// The default start is the week date that YummyWeek derives from the day three months before
    /// today.
    /// </summary>
    public DateTime PeriodStart { get; set; } = YummyWeek.FromDate(DateTime.Today.AddMonths(-3)).Date;
    public DateTime PeriodEnd { get; set; } = DateTime.Today;

    public EmployeeWeeklyHoursReportTile(FarmAppSettings farmApp, IEmployeeQuery employeeQuery, IEmployeeReportQuery employeeReportQuery, ILoggerFacade logger)
    {
        this.farmApp = farmApp;
        _employeeQuery = employeeQuery;
        _employeeReportQuery = employeeReportQuery;
        this.logger = logger;
        // The placeholder entry is added here as well as in Load, so the list is never empty and
        // the view has a current item even before Load runs.
        activityList = new ObservableCollection<TimesheetActivity>();
        activityList.Add(TimesheetActivity.Empty("All activities"));
        ActivityCV = new ListCollectionView(activityList);
    }
        
    public IObservable<IPeopleReportTile> TileClicked
    {
        get => _tileClickedSubject.AsObservable();
    }

    public string Name => "Weekly hours";
    public string Icon => "clock";
        
    private ObservableCollection<TimesheetActivity> activityList { get; }
    public ListCollectionView ActivityCV { get; set; }
        
    /// <summary>
    /// Replaces every activity but keeps the placeholder first. Moving to the first item resets the
    /// selection to "All activities" after each load.
    /// </summary>
    public void Load(IEnumerable<TimesheetActivity> activities)
    {
        activityList.Clear();
        activityList.Add(TimesheetActivity.Empty("All activities"));
        foreach (TimesheetActivity activity in activities)
        {
            activityList.Add(activity);
        }
        ActivityCV.Refresh();
        ActivityCV.MoveCurrentToFirst();
    }

    public async Task FeedMe(int[] employeeIds)
    {
        _employeeIds = employeeIds;
    }

    public async Task<ResultMessage> GenerateReport()
    {
        var activity = ActivityCV.CurrentItem as TimesheetActivity;
            
        // Recalculate the employees with filter
        ResultMessage<IEnumerable<int>> employeeIdsResult = await _employeeQuery.Search(PeriodStart, PeriodEnd, activity.Id == -1 ? null : activity.Id);
        if (employeeIdsResult.FailedOrNull)
        {
            return ResultMessage.Fail(employeeIdsResult.Message);
        }
            
        // The searched ids are turned into an array for the weekly-hours query. This query fails
        // separately, so either step can end the method with its own message.
        ResultMessage<IEnumerable<EmployeeWeeklyHoursRecord>> weeklyHoursResult = await _employeeReportQuery.GetWeeklyHoursAsync(PeriodStart, PeriodEnd, employeeIdsResult.Result.ToArray());
        if (weeklyHoursResult.FailedOrNull)
        {
            return ResultMessage.Fail(weeklyHoursResult.Message);
        }

        EmployeesReporter reporter = await EmployeesReporter.Create(farmApp.OutputFolder, logger);
        var filePath = await reporter.WeeklyHours(weeklyHoursResult.Result);
            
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
