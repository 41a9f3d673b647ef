/*
 * Builds the picking overview for one work date. Load clears input mode and fetches the division,
 * location and activity lists once. It then queries the sessions of the week holding that date and
 * keeps only those whose activity has system code "PICKING": sessions on the work date go to
 * TodaySessions, and every kept session goes to WeekSessions. InputModeCommand opens manual entry
 * for the division and location currently selected in DivisionCV and LocationCV.
 * ViewSessionCommand forwards a clicked session to SessionSelected subscribers. Load must complete
 * before input mode is requested, because the collection views are only created there.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using Prism.Commands;
using Yummy.List;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.Performance.Pick;

public class PickOverviewModel : ObservableObject, IPerfOverview
{
    private ILightSessionQuery sessionQuery;
    private ManualEntryVM manualEntryVM;
    private readonly IDivisionQuery divisionQuery;
    private readonly ILocationQuery locationQuery;
    private readonly IActivityQuery activityQuery;
    private List<Division> divisions;
    private List<Location> locations;
    private List<TimesheetActivity> activities;
    private bool isInputMode;

    #region IPerfOverview Interface
    public DateTime WorkDate { get; private set; }
    public decimal? TotalQty { get; private set; }

    public ObservableCollection<LightSession> TodaySessions { get; private set; } = new();
    public ObservableCollection<LightSession> WeekSessions { get; private set; } = new();
    public bool HasSessionsToday => TodaySessions.Count > 0;
    #endregion

    #region Picking Overiew

    /// <summary>
    /// CanInput reads this flag, so each change re-evaluates InputModeCommand; the command is
    /// disabled while input mode is on.
    /// </summary>
    public bool IsInputMode
    {
        get => isInputMode;
        set
        {
            isInputMode = value;
            OnPropertyChanged(nameof(IsInputMode));
            InputModeCommand.RaiseCanExecuteChanged();
        }
    }

    public ManualEntryVM ManualEntryVM => manualEntryVM;

    // For Input mode
    public ListCollectionView DivisionCV { get; private set; }
    public ListCollectionView LocationCV { get; private set; }

    #endregion

    private Subject<ISessionStats> sessionSelectedSubject = new Subject<ISessionStats>();

    public PickOverviewModel(ILightSessionQuery sessionQuery,ManualEntryVM manualEntryVM,
        IDivisionQuery divisionQuery,
        ILocationQuery locationQuery,
        IActivityQuery activityQuery )
    {
        this.sessionQuery = sessionQuery;
        this.manualEntryVM = manualEntryVM;
        this.divisionQuery = divisionQuery;
        this.locationQuery = locationQuery;
        this.activityQuery = activityQuery;
        ViewSessionCommand=new DelegateCommand<object>(ExecuteViewSession);
        InputModeCommand = new DelegateCommand(ExecuteDataInput,CanInput);
    }
    /// <summary>
    /// Emits if the user click on a liveSession
    /// </summary>
    public IObservable<ISessionStats> SessionSelected =>sessionSelectedSubject.AsObservable();

    #region Picking Command
    public DelegateCommand InputModeCommand { get; private set; }
    public DelegateCommand<object> ViewSessionCommand { get; private set; }

    private async void ExecuteDataInput()
    {
        // CurrentItem is the item at each view's current position; with no selection the method
        // returns without entering input mode.
        var division=DivisionCV.CurrentItem as Division;
        var location=LocationCV.CurrentItem as Location;
        if(division==null || location == null)
            return ;

        await manualEntryVM.Load(WorkDate,division, location);
        manualEntryVM.Clear();
        IsInputMode = true;
        InputModeCommand.RaiseCanExecuteChanged();
    }
    private bool CanInput()
    {
        return IsInputMode == false;
    }
    private void ExecuteViewSession(object obj)
    {
        // Parameters that are not ISessionStats are ignored.
        if (obj is ISessionStats s)
        {
            sessionSelectedSubject.OnNext(s);
        }
    }

    #endregion
    async Task loadLists()
    {
        // The lists are fetched once per instance; later loads reuse them and only refresh the
        // sessions.
        if (divisions != null)
            return;
        // All three queries start before any await, so they run concurrently.
        var tD = divisionQuery.GetAllAsync();
        var tL = locationQuery.GetAllAsync();
        var tAct = activityQuery.GetAllAsync();

        var ds = await tD;
        // Divisions coded "GENERAL" are removed; Except also drops duplicate divisions.
        var generalDivisions=ds.Where(d => d.DivisionCode == "GENERAL");
        divisions = new(ds.Except(generalDivisions));

        var ls = await tL;
        locations = new(ls);

        var acts = await tAct;
        activities = new(acts);

        // The views are replaced here without notification; raise announces them once Load
        // finishes.
        DivisionCV=new(divisions);
        LocationCV=new(locations);
    }

    public async Task Load(DateTime workDate)
    {
        Clear();
        WorkDate = workDate;

        await loadLists();

        await LoadSessions();

        raise();
    }

    private async Task LoadSessions()
    {
        // Sessions are fetched for the whole week returned by YummyWeek.FromDate, so WeekSessions
        // covers more than the work date.
        var week = YummyWeek.FromDate(WorkDate);
        var resultMessage = await sessionQuery.GetSessionsAsync(week.StartDate, week.EndDate);

        // The lists are emptied first, so a failed query does not leave the previous date's sessions listed.
        TodaySessions.Clear();
        WeekSessions.Clear();
        if (resultMessage.Success)
        {
            var pickActs = activities.Where(a => a.SystemCode == "PICKING").Select(a => a.Id);
            foreach (var ss in resultMessage.Result.Where(s => pickActs.Contains(s.ActivityId)))
            {
                // Equality compares the full DateTime, so a session counts as today's only if its
                // WorkDate matches including any time part; today's sessions are also added to
                // WeekSessions.
                if (ss.WorkDate == WorkDate)
                    TodaySessions.Add(ss);
                WeekSessions.Add(ss);
            }
        }

    }

    public void Clear()
    {
        // Setting IsInputMode here also re-enables InputModeCommand.
        IsInputMode = false;
        raise();
    }
    private void raise()
    {
        // WorkDate, TotalQty and the two views have setters that do not notify, and
        // HasSessionsToday is computed, so their changes are announced here.
        OnPropertyChanged(nameof(WorkDate));
        OnPropertyChanged(nameof(TotalQty));
        OnPropertyChanged(nameof(HasSessionsToday));
        OnPropertyChanged(nameof(DivisionCV));
        OnPropertyChanged(nameof(LocationCV));
    }
}
