/*
 * Backs a clock-editing panel for one loaded work session. Text inputs for start, finish and lunch
 * are parsed each time they are set. Commands built from those inputs go through the message
 * stream and, on success, are applied locally to the session or to the selected worker records.
 * LoadSession must run before any command, because the handlers read the session without a null
 * check. An empty selection means the whole session, handled with session-level commands followed
 * by ReloadSessionAsync; a non-empty selection targets chosen timesheet ids per worker, then
 * recomputes stats and the list of lowest-scored workers that one command deactivates.
 */
using Talredex.Work.Sessions;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Yummy.App;
using Yummy.Client;
using Yummy.Employees;
using Yummy.List;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.Shell;

namespace ZensaRix.Performance.PerfPage;

public class WorkerSnapTimeVM : BindableBase, IWorkerAction, ISessionAction
{
    private readonly IMessageStream messageStream;
    private readonly WorkerSessionEditVM workerVM;
    private readonly IAppSettingsQuery settingsQuery;
    private readonly WorkerSnapTimeConfiguration configuration;
    /// <summary>
    /// Called after whole-session start, finish or lunch changes so the owner can re-read the
    /// session.
    /// </summary>
    public Func<Task>? ReloadSessionAsync { private get; set; }

    /// <summary>
    /// Null until LoadSession. processStats treats null as nothing loaded, but the command handlers
    /// dereference it directly.
    /// </summary>
    private ISessionStats session;
    /// <summary>
    /// All worker rows of the session. Used as the scope when nothing is selected and as the pool
    /// for slowpoke picks.
    /// </summary>
    private IEnumerable<PerfWorkerPay> sessionRecords;
    private SessionEvidenceSnapshot? sessionEvidence;

    /// <summary>
    /// Empty means whole-session scope; the handlers branch on its count.
    /// </summary>
    private ObservableCollection<PerfWorkerPay> selectedRecords;

    /// <summary>
    /// Only its date part is used, as the day on which typed clock times are placed.
    /// </summary>
    private DateTime workDay;
    /// <summary>
    /// The parsed values are refreshed by the input setters, so they match the last text given, and
    /// fall back to default when parsing failed.
    /// </summary>
    private DateTime clockOnParsed;
    private string clockOnInput;
    private DateTime clockOffParsed;
    private string clockOffInput;
    private float lunchParsed;
    private string lunchInput;

    private bool hasSession;
    private bool hasOne;

    private string messageSnap;

    private ObservableCollection<PerfWorkerPay> slowpokes = new ObservableCollection<PerfWorkerPay>();
    /// <summary>
    /// How many of the lowest-scored workers reloadSlowpokes keeps. PokeUpDown moves it between 1
    /// and the session's worker count.
    /// </summary>
    private int slowpokeCount = 4;
    private bool canDisable = false;
    /// <summary>
    /// Counts calls of the deactivate command on a past work date: the first call only warns, the
    /// next one runs.
    /// </summary>
    private int confirmCount = 0;

    public WorkerSnapTimeVM(
        IMessageStream messageStream,
        IActivityQuery activityQuery,
        ILocationQuery locationQuery,
        IWorkQuery workQuery,
        IAppSettingsQuery settingsQuery,
        WorkerSnapTimeConfiguration? configuration = null)
    {
        // Missing configuration falls back to defaults, so the get-only Show flags and the
        // time-source settings read by processStats are always set.
        configuration ??= new WorkerSnapTimeConfiguration();
        this.configuration = configuration;

        this.messageStream = messageStream;
        this.settingsQuery = settingsQuery;
        ShowSessionInfo = configuration.ShowSessionInfo;
        ShowFirstAndLastEvents = configuration.ShowFirstAndLastEvents;
        this.Title = "Clock";

        this.ConvertToHourlyCommand = new DelegateCommand<string>(ExecuteConvertToHourly);
        this.SetSessionTimeCommand = new DelegateCommand(ExecuteSetSessionTime);
        this.SetClockOnCommand = new DelegateCommand(ExecuteSnapOn);
        this.SetClockOffCommand = new DelegateCommand(ExecuteSnapOff);
        this.ConfirmLunchCommand = new DelegateCommand(ExecuteConfirmLunch);
        this.DisableSlowpokesCommand = new DelegateCommand(ExecuteDisableSlowpokes);
        this.ReactivateCommand = new DelegateCommand(ExecuteReactivate);
        this.PokeUpDownCommand = new DelegateCommand<string>(ExecutePokeUpDown);
        selectedRecords = new ObservableCollection<PerfWorkerPay>();
        workerVM = new WorkerSessionEditVM(messageStream, activityQuery, locationQuery, workQuery);
        // A no-op default, so the awaited callback in the whole-session handlers is not null
        // before an owner assigns one.
        this.ReloadSessionAsync = () => Task.CompletedTask;
        this.HasOne = false; // this is to set the proper visibility of tabs in the ui.
    }

    public string Title { get; private set; }

    public string ClockOnInput
    {
        get => clockOnInput;
        set
        {
            clockOnInput = value;
            // Parsing happens in the setter, so ClockOnOk and clockOnParsed change together with
            // the text. processStats relies on this when it writes the input and then reads
            // ClockOnOk.
            ClockOnOk = parseTime(value, out clockOnParsed);
            RaisePropertyChanged("ClockOnInput");
            RaisePropertyChanged("ClockOnOk");
        }
    }

    public bool ClockOnOk { get; private set; }

    public string ClockOffInput
    {
        get => clockOffInput;
        set
        {
            clockOffInput = value;
            ClockOffOk = parseTime(value, out clockOffParsed);
            RaisePropertyChanged("ClockOffInput");
            RaisePropertyChanged("ClockOffOk");
        }
    }

    public bool ClockOffOk { get; private set; }

    public string LunchInput
    {
        get => lunchInput;
        set
        {
            lunchInput = value;
            // Whatever YummyLunch.TryParse yields is kept unchanged in lunchParsed; the lunch
            // handler compares it directly against hours worked.
            LunchOk = parseLunch(value, out lunchParsed);
            RaisePropertyChanged("LunchInput");
            RaisePropertyChanged("LunchOk");
        }
    }

    public bool LunchOk { get; private set; }

    public string SessionHoursWorked { get; private set; }
    public string FirstEventTime { get; private set; }
    public string LastEventTime { get; private set; }
    public bool HasEventEvidence { get; private set; }
    public bool ShowSessionInfo { get; }
    public bool ShowFirstAndLastEvents { get; }
    /// <summary>
    /// Evidence times are shown only when the configuration allows them and processStats found at
    /// least one of them.
    /// </summary>
    public bool ShowEventEvidence => ShowFirstAndLastEvents && HasEventEvidence;
    public bool ShowSessionSummary => ShowSessionInfo || ShowEventEvidence;

    /// <summary>
    /// Example: two selected rows give "2 selected workers" and one gives "1 selected worker"; a
    /// count of zero falls back to the whole session.
    /// </summary>
    public string WorkerScope =>
        selectedRecords.Count <= 0
            ? "whole session"
            : $"{selectedRecords.Count} selected worker{(selectedRecords.Count == 1 ? "" : "s")}";

    public bool HasSession
    {
        get => hasSession;
        set
        {
            hasSession = value;
            RaisePropertyChanged("HasSession");
        }
    }

    public bool HasOne
    {
        get => hasOne;
        set
        {
            hasOne = value;
            RaisePropertyChanged("HasOne");
            // SingleWorker is raised too, so the single-worker editor rebinds whenever this flag
            // flips.
            RaisePropertyChanged("SingleWorker");
        }
    }

    public WorkerSessionEditVM SingleWorker => workerVM;

    public string MessageSnap
    {
        get => messageSnap;
        set
        {
            messageSnap = value;
            RaisePropertyChanged("MessageSnap");
            RaisePropertyChanged("HasMessageSnap");
        }
    }

    /// <summary>
    /// False for null, empty or whitespace-only text, so setting MessageSnap to null, as
    /// LoadSession does, hides the message.
    /// </summary>
    public bool HasMessageSnap => !string.IsNullOrWhiteSpace(messageSnap);


    public int SlowpokeCount
    {
        get => slowpokeCount;
        set
        {
            slowpokeCount = value;
            RaisePropertyChanged("SlowpokeCount");
        }
    }
    public ObservableCollection<PerfWorkerPay> Slowpokes => slowpokes;

    public bool CanDisable
    {
        get => canDisable;
        set
        {
            canDisable = value;
            RaisePropertyChanged("CanDisable");
        }
    }

    /* Commands */

    public DelegateCommand<string> ConvertToHourlyCommand { get; private set; }
    public DelegateCommand SetSessionTimeCommand { get; private set; }
    public DelegateCommand SetClockOnCommand { get; private set; }
    public DelegateCommand SetClockOffCommand { get; private set; }
    public DelegateCommand ConfirmLunchCommand { get; private set; }
    public DelegateCommand DisableSlowpokesCommand { get; private set; }
    public DelegateCommand ReactivateCommand { get; private set; }
    public DelegateCommand<string> PokeUpDownCommand { get; private set; }

    /// <summary>
    /// Flips the piecework flag on every timesheet record of the selected workers, or of the whole
    /// session when none are selected. The argument "1" means hourly and any other non-null text
    /// means piecework; the command carries the inverse of hourly as its flag. Records without a
    /// consolidated id are skipped, and on success the accepted event is applied to each worker in
    /// scope.
    /// </summary>
    private async void ExecuteConvertToHourly(string? arg)
    {
        if (arg == null)
        {
            MessageSnap = "broken argument";
            return;
        }

        var hourly = arg == "1"; // otherwise it's set to piecework

        if (!session.SessionId.HasValue)
        {
            MessageSnap = "this session is old and / or broken.";
            return;
        }

        // selectedRecords is set in the constructor and never reassigned, so in practice the count
        // decides the scope.
        var workers =
            selectedRecords == null || selectedRecords.Count <= 0
            ? sessionRecords
            : selectedRecords;

        var ids = workers
            .SelectMany(a => a.Perf.Times)
            .Where(a => a.TimesheetConsolidatedId.HasValue)
            .Select(a => a.TimesheetConsolidatedId.Value)
            .ToArray();

        if (ids.Length == 0)
        {
            MessageSnap = "no time records to change";
            return;
        }

        var cmd = new FlipTimesheetPieceworkFlagCommand(Guid.NewGuid(), !hourly, ids);
        var res = await messageStream.SendAsync(cmd);

        if (res.Success)
        {
            MessageSnap = hourly ? $"hourly mode" : $"piece rate mode";
            foreach (var w in workers)
                w.Apply(cmd.Accept());
        }
        else
        {
            MessageSnap = "error: " + res.Message;
        }

        return;
    }

    /// <summary>
    /// Sends start, finish and lunch as one session-wide update. The checks run in order: start,
    /// finish, finish after start, lunch, then session id, and the first one that fails sets the
    /// message. Both times sit on the work date, so a finish earlier on the clock than the start is
    /// rejected: start "7:00" with finish "3:30" gives 03:30 before 07:00 and shows the 'pm' hint.
    /// </summary>
    private async void ExecuteSetSessionTime()
    {
        if (!ClockOnOk)
        {
            MessageSnap = "invalid start time";
            return;
        }

        if (ClockOffOk)
        {
            if (clockOffParsed < clockOnParsed)
            {
                MessageSnap = "finish time must be after start time. maybe add 'pm'.";
                return;
            }
        }
        else
        {
            MessageSnap = "invalid finish time";
            return;
        }

        if (!LunchOk)
        {
            MessageSnap = "invalid lunch. use minutes.";
            return;
        }

        if (!session.SessionId.HasValue)
        {
            MessageSnap = "this session is old and / or broken.";
            return;
        }

        var cmd = new SetSessionTimeCommand(
            Guid.NewGuid(),
            session.SessionId.Value,
            clockOnParsed,
            clockOffParsed,
            lunchParsed);
        var res = await messageStream.SendAsync(cmd);

        if (res.Success)
        {
            MessageSnap = "updated session times";
            // The loaded session is updated locally from the accepted event; unlike the snap
            // handlers, no reload callback is called here.
            session.Apply(cmd.Accept());
        }
        else
        {
            MessageSnap = "error: " + res.Message;
        }

        return;

    }

    /// <summary>
    /// Sets a new start time. With no selection it sends a session-level command; otherwise it
    /// picks one timesheet record per selected worker and sends all their ids in one command.
    /// </summary>
    private async void ExecuteSnapOn()
    {
        if (session.SessionId == null)
        {
            this.MessageSnap = "this session is old and / or broken.";
            return;
        }

        if (!ClockOnOk)
        {
            this.MessageSnap = "invalid start time";
            return;
        }

        if (selectedRecords.Count == 0)
        {
            var sessionCommand = new SnapSessionOnCommand(
                Guid.NewGuid(),
                session.SessionId.Value,
                clockOnParsed);
            var sessionResult = await messageStream.SendAsync(sessionCommand);
            if (sessionResult.Success)
            {
                // Rewrite the currently loaded session immediately, without waiting for any async projection.
                session.Apply(new SetSessionTimeCommand(
                    sessionCommand.Id,
                    sessionCommand.SessionId,
                    sessionCommand.StartTime).Accept());
                // The owner reloads only after the local rewrite, and the message is set after the
                // reload finishes.
                await ReloadSessionAsync!();
                MessageSnap = "updated start time for whole session";
            }
            else
            {
                MessageSnap = "error: " + sessionResult.Message;
            }

            return;
        }

        var wts = new List<int>();

        var selectedWorkerCount = selectedRecords.Count;
        var workers = selectedRecords;
        foreach (var w in workers)
        {
            var ts = w.Perf.Times;
            // Picks the earliest-started record that has worked hours, so a zero-hour record at
            // the start of the day is passed over; if none has hours, the earliest-started record
            // of any kind is used. Example: records starting at 06:00 with 0 hours and at 07:00
            // with 4 hours give the 07:00 record's id.
            var rec =
                 ts.Where(a => a.GetHoursWorked() > 0)
                .OrderBy(a => a.StartedAt)
                .FirstOrDefault()
                ?.TimesheetConsolidatedId ??
                ts
                .OrderBy(a => a.StartedAt)
                .FirstOrDefault()
                ?.TimesheetConsolidatedId;

            // A worker with no records, or whose chosen record has no consolidated id, adds
            // nothing, so there can be fewer ids than workers.
            if (rec.HasValue)
                wts.Add(rec.Value);
        }

        if (wts.Count == 0)
        {
            this.MessageSnap = "no selected worker time records to change";
            return;
        }

        var cmd = new SnapOnCommand(
            Guid.NewGuid(),
            clockOnParsed,
            wts.ToArray());

        var res = await messageStream.SendAsync(cmd);

        if (res.Success)
        {
            var evt = cmd.Accept();
            // One accepted event carries all the ids and is applied to every selected worker.
            foreach (var w in workers)
                w.Apply(evt);

            // Stats and the slowpoke list are recomputed from the updated rows so that the inputs
            // and the list reflect the new times.
            processStats(selectedRecords);
            reloadSlowpokes();
            this.MessageSnap = $"updated start time for {selectedWorkerCount} selected worker{(selectedWorkerCount == 1 ? "" : "s")}";
        }
        else
        {
            this.MessageSnap = "error: " + res.Message;
        }

        return;
    }

    private async void ExecuteSnapOff()
    {
        if (session.SessionId == null)
        {
            this.MessageSnap = "this session is old and / or broken.";
            return;
        }

        // Finish is compared with clockOnParsed as it stands. If the start text is invalid, that
        // value is default, so the comparison passes.
        if (ClockOffOk)
        {
            if (clockOffParsed < clockOnParsed)
            {
                MessageSnap = "finish time must be after start time. maybe add 'pm'.";
                return;
            }
        }
        else
        {
            MessageSnap = "invalid time";
            return;
        }

        if (selectedRecords.Count == 0)
        {
            var sessionCommand = new SnapSessionOffCommand(
                Guid.NewGuid(),
                session.SessionId.Value,
                clockOffParsed);
            var sessionResult = await messageStream.SendAsync(sessionCommand);
            if (sessionResult.Success)
            {
                // Rewrite the currently loaded session immediately, without waiting for any async projection.
                session.Apply(new SetSessionTimeCommand(
                    sessionCommand.Id,
                    sessionCommand.SessionId,
                    null,
                    sessionCommand.FinishTime).Accept());
                await ReloadSessionAsync!();
                MessageSnap = "updated finish time for whole session";
            }
            else
            {
                MessageSnap = "error: " + sessionResult.Message;
            }

            return;
        }

        var wts = new List<int>();

        var selectedWorkerCount = selectedRecords.Count;
        var workers = selectedRecords;
        foreach (var w in workers)
        {
            var ts = w.Perf.Times;
            // Chooses the latest-finishing record that has worked hours and started before the new
            // finish, so the finish is not put on a record that starts after it; otherwise it
            // takes the latest-finishing record of any kind. Example: with a new finish of 15:00,
            // a record starting at 15:30 is excluded even if it finishes last.
            var rec =
                 ts.Where(a => a.GetHoursWorked() > 0 && a.StartedAt < clockOffParsed)
                .OrderBy(a => a.FinishedAt)
                .LastOrDefault()
                ?.TimesheetConsolidatedId ??
                ts
                .OrderBy(a => a.FinishedAt)
                .LastOrDefault()
                ?.TimesheetConsolidatedId;
            if (rec.HasValue)
                wts.Add(rec.Value);
        }

        if (wts.Count == 0)
        {
            this.MessageSnap = "no selected worker time records to change";
            return;
        }

        var cmd = new SnapOffCommand(
            Guid.NewGuid(),
            clockOffParsed,
            wts.ToArray());

        var res = await messageStream.SendAsync(cmd);

        if (res.Success)
        {
            var evt = cmd.Accept();
            foreach (var w in workers)
                w.Apply(evt);

            processStats(selectedRecords);
            reloadSlowpokes();
            this.MessageSnap = $"updated finish time for {selectedWorkerCount} selected worker{(selectedWorkerCount == 1 ? "" : "s")}";
        }
        else
        {
            this.MessageSnap = "error: " + res.Message;
        }

        return;
    }

    /// <summary>
    /// Sets lunch for the whole session, or for one record per selected worker. Unlike the snap
    /// handlers, the whole-session path applies nothing locally and relies on ReloadSessionAsync to
    /// refresh the view.
    /// </summary>
    private async void ExecuteConfirmLunch()
    {
        if (session.SessionId == null)
        {
            this.MessageSnap = "this session is old and / or broken.";
            return;
        }

        if (!LunchOk)
        {
            MessageSnap = "invalid lunch. use minutes.";
            return;
        }

        if (selectedRecords.Count == 0)
        {
            var sessionCommand = new SetSessionLunchCommand(
                Guid.NewGuid(),
                session.SessionId.Value,
                lunchParsed);
            var sessionResult = await messageStream.SendAsync(sessionCommand);
            if (sessionResult.Success)
            {
                await ReloadSessionAsync!();
                MessageSnap = "updated lunch time for whole session";
            }
            else
            {
                MessageSnap = "error: " + sessionResult.Message;
            }

            return;
        }

        var wts = new List<int>();

        var selectedWorkerCount = selectedRecords.Count;
        var workers = selectedRecords;
        foreach (var w in workers)
        {
            // Takes the worker's longest record among those whose hours exceed the lunch value, so
            // lunch lands on a record long enough to hold it. There is no fallback, so a worker
            // with no such record is skipped.
            var rec = w.Perf.Times
                .Where(a => a.GetHoursWorked() > (decimal)lunchParsed)
                .OrderByDescending(a => a.GetHoursWorked())
                .FirstOrDefault()
                ?.TimesheetConsolidatedId;

            if (rec.HasValue)
                wts.Add(rec.Value);
        }

        if (wts.Count == 0)
        {
            this.MessageSnap = "no selected worker time records to change";
            return;
        }

        var cmd = new SetLunchTimeCommand(
            Guid.NewGuid(),
            lunchParsed,
            wts.ToArray());

        var res = await messageStream.SendAsync(cmd);

        if (res.Success)
        {
            var evt = cmd.Accept();
            foreach (var w in workers)
                w.Apply(evt);

            processStats(selectedRecords);
            reloadSlowpokes();
            this.MessageSnap = $"updated lunch time for {selectedWorkerCount} selected worker{(selectedWorkerCount == 1 ? "" : "s")}";
        }
        else
        {
            this.MessageSnap = "error: " + res.Message;
        }

        return;
    }

    private bool CanExecuteConfirmLunch()
    {
        return true;
    }

    /// <summary>
    /// Deactivates every worker in the slowpoke list with the reason "slowpoke". Each worker's
    /// accepted event is applied locally right after its send starts, before any result is known.
    /// On a past work date the first call only warns; confirmCount is reset only after a run or an
    /// empty list, so the next call goes ahead.
    /// </summary>
    private async void ExecuteDisableSlowpokes()
    {
        if (session.SessionId == null)
        {
            this.MessageSnap = "this session is old and / or broken.";
            return;
        }

        // Only the date parts are compared, so a session dated today or later skips the
        // confirmation step.
        if (session.WorkDate.Date < DateTime.Today.Date)
        {
            if (confirmCount == 0)
            {
                this.MessageSnap = "This is not today! Click again to confirm";
                confirmCount++; // how to call the button twice when not today silly.
                return;
            }
        }

        List<Task<ResultMessage>> tasks = new();
        foreach (var s in slowpokes)
        {
            var cmd = new DeactivateEmployeeCommand(
                Guid.NewGuid(),
                s.Perf.EmployeeId,
                "slowpoke");
            var task = messageStream.SendAsync(cmd);
            tasks.Add(task);
            s.Apply(cmd.Accept());
        }

        if (tasks.Count == 0)
        {
            MessageSnap = "no slowpokes to deactivate";
            confirmCount = 0;
            return;
        }

        await Task.WhenAll(tasks);

        // The message is built from the first send's result alone; the others are awaited above
        // only so that all of them have finished.
        var res = await tasks.First();

        if (res.Success)
        {
            MessageSnap = "deactivated";
        }
        else
        {
            MessageSnap = "error: " + res.Message;
        }

        // Reset so that the next call on a past date asks for confirmation again.
        confirmCount = 0;
        return;
    }

    /// <summary>
    /// Sends an activation event for every inactive worker in the whole session, whatever the
    /// selection, and applies each one locally before its send completes. The message again follows
    /// the first send's result.
    /// </summary>
    private async void ExecuteReactivate()
    {
        List<Task<ResultMessage>> tasks = new();
        foreach (var s in sessionRecords.Where(a => a.IsActive == false).ToList()) // cast to list to avoid enumeration problems
        {
            var cmd = new EmployeeActivatedEvent(
                Guid.NewGuid(),
                s.Perf.EmployeeId);
            var task = messageStream.SendAsync(cmd);
            tasks.Add(task);
            s.Apply(cmd);
        }

        if (tasks.Count == 0)
        {
            MessageSnap = "no inactive workers";
            return;
        }

        await Task.WhenAll(tasks);
        var res = await tasks.First();

        if (res.Success)
        {
            MessageSnap = "activated";
        }
        else
        {
            MessageSnap = "error: " + res.Message;
        }

        return;
    }

    /// <summary>
    /// "1" grows the slowpoke list by one, "0" shrinks it, and any other argument does nothing.
    /// Growing picks by UnitsPerHour rather than the ProductivityScore used by reloadSlowpokes:
    /// when the count rises from 4 to 5, the worker with the fifth-lowest UnitsPerHour is inserted
    /// at the front. Shrinking removes the front item, which after a reload is the highest-scored
    /// of the kept workers, and the count never drops below 1.
    /// </summary>
    private void ExecutePokeUpDown(string? c)
    {
        if (c == "1" && SlowpokeCount < sessionRecords.Count())
        {
            this.SlowpokeCount++;
            var pickone = sessionRecords.OrderBy(a => a.Perf.UnitsPerHour).Skip(SlowpokeCount - 1).First();
            slowpokes.Insert(0, pickone);
        }
        if (c == "0" && SlowpokeCount > 1)
        {
            this.SlowpokeCount--;
            if (slowpokes.Count > SlowpokeCount)
                slowpokes.RemoveAt(0);
        }

        return;
    }


    /* Processes */

    public async Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> sessionRecords)
    {
        // A null session is rejected before any state changes; sessionRecords is not checked.
        this.session = session ?? throw new ArgumentNullException(nameof(session));

        // The work date must be stored before processStats sets the inputs, because parsing places
        // times on this date.
        workDay = session.WorkDate;

        this.sessionRecords = sessionRecords;
        // The selection is cleared first, so stats and slowpokes are computed for the new session
        // as a whole.
        selectedRecords.Clear();
        processStats(sessionRecords);
        reloadSlowpokes();
        MessageSnap = null;

        HasSession = true;
        HasOne = false;
    }

    /// <summary>
    /// Adds the parsed time of day to the session's date. Example: a work date stamped at noon with
    /// input parsed as 7:30 gives 07:30 on that date, because only the date part is used.
    /// </summary>
    bool parseTime(string? timestr, out DateTime time)
    {
        if (ClockTimeParser.TryParse(timestr, out var timeSpan))
        {
            time = workDay.Date.Add(timeSpan);
            return true;
        }

        time = default;
        return false;
    }

    bool parseLunch(string? lunchstr, out float lunch)
    {
        return YummyLunch.TryParse(lunchstr, out lunch);
    }

    /// <summary>
    /// The inputs that processStats fills use this 24-hour form and are parsed back by the setters.
    /// </summary>
    private string toTimeStr(DateTime time)
    {
        return $"{time:HH:mm}";
    }

    /// <summary>
    /// Needs to be called for a potentially new set of workers.
    /// </summary>
    /// <param name="selected"></param>
    public void SelectWorkers(IEnumerable<PerfWorkerPay> selected)
    {
        // The single-worker editor is cleared before each selection and reloaded only when exactly
        // one worker ends up selected.
        selectedRecords.Clear();
        workerVM.Clear();

        foreach (var w in selected)
        {
            selectedRecords.Add(w);
        }

        RaisePropertyChanged(nameof(WorkerScope));

        // An empty selection falls back to all session rows. processStats takes start and finish
        // from the whole session anyway, so only the lunch median follows the selection.
        processStats(selectedRecords.Count == 0 ? sessionRecords : selectedRecords);

        HasOne = selectedRecords.Count == 1;
        if (HasOne)
        {
            this.workerVM.Load(session, selectedRecords.Single());
        }

        // Deactivating slowpokes is offered only in whole-session scope; this overrides the true
        // value that processStats sets when a session is loaded.
        if (selectedRecords.Count == 0)
        {
            this.CanDisable = true;
        }
        else
        {
            this.CanDisable = false;
        }
    }

    /// <summary>
    /// Hides the session and drops the selection and evidence, but keeps session and
    /// sessionRecords, so processStats still refills the inputs from the previous session.
    /// </summary>
    public void Clear()
    {
        selectedRecords.Clear();
        RaisePropertyChanged(nameof(WorkerScope));
        HasSession = false;
        HasOne = false;
        workerVM.Clear();
        sessionEvidence = null;
        processStats(sessionRecords);
    }

    /// <summary>
    /// Only stores the snapshot; its times appear after the next processStats run, such as from
    /// LoadSession or SelectWorkers.
    /// </summary>
    public void LoadEvidence(SessionEvidenceSnapshot? evidence)
    {
        sessionEvidence = evidence;
    }

    /// <summary>
    /// Refills the three inputs, the hours-worked text and the event-evidence fields. Start and
    /// finish come from PerformanceTimeInputResolver over the whole session, using the configured
    /// source and aggregation, whatever workers holds; workers only feeds the lunch median.
    /// </summary>
    public void processStats(IEnumerable<PerfWorkerPay> workers)
    {
        if (session == null)
        {
            this.ClockOnInput = "";
            this.ClockOffInput = "";
            this.LunchInput = "";
            this.SessionHoursWorked = "";
            this.CanDisable = false;
        }
        else
        {
            var startTime = PerformanceTimeInputResolver.Resolve(
                session,
                sessionRecords,
                configuration.StartTimeSource,
                configuration.StartTimeAggregation,
                start: true,
                out _);
            var finishTime = PerformanceTimeInputResolver.Resolve(
                session,
                sessionRecords,
                configuration.FinishTimeSource,
                configuration.FinishTimeAggregation,
                start: false,
                out _);

            this.ClockOnInput = startTime.HasValue ? toTimeStr(startTime.Value) : "";
            this.ClockOffInput = finishTime.HasValue ? toTimeStr(finishTime.Value) : "";

            // The median is scaled by 60 and rounded to whole minutes for the input, so a median
            // of 0.5 gives "30".
            var lunch = YummyLunch.GetMedian(workers.Select(a => (float)a.Perf.LunchTime));
            var lunchMinutes = lunch * 60;
            this.LunchInput = lunchMinutes.ToString("0");
            // Reads the parsed values that the input setters just refreshed, so it must stay after
            // them. Example: start 07:00 and finish 15:30 give "8:30". The h format shows only the
            // hours within a day, so spans of 24 hours or more lose whole days.
            this.SessionHoursWorked = ClockOnOk && ClockOffOk ? (clockOffParsed - clockOnParsed).ToString(@"h\:mm") : "";
            this.CanDisable = true;
        }

        // Evidence times are read even when no session is loaded, so they can show on their own.
        var firstEvent = sessionEvidence?.FirstWorkEventAt?.DateTime;
        var lastEvent = sessionEvidence?.LastWorkEventAt?.DateTime;
        this.HasEventEvidence = firstEvent.HasValue || lastEvent.HasValue;
        this.FirstEventTime = firstEvent.HasValue ? toTimeStr(firstEvent.Value) : "";
        this.LastEventTime = lastEvent.HasValue ? toTimeStr(lastEvent.Value) : "";
        // These properties have plain private setters, so change notices are raised by hand here.
        RaisePropertyChanged(nameof(HasEventEvidence));
        RaisePropertyChanged(nameof(ShowEventEvidence));
        RaisePropertyChanged(nameof(ShowSessionSummary));
        RaisePropertyChanged(nameof(FirstEventTime));
        RaisePropertyChanged(nameof(LastEventTime));
        RaisePropertyChanged(nameof(SessionHoursWorked));
    }

    /// <summary>
    /// Keeps the SlowpokeCount workers with the lowest ProductivityScore, and rows with a null
    /// score are never listed. The list stays in descending score order, so the lowest scorer is
    /// last and index 0 holds the highest-scored kept worker.
    /// </summary>
    private void reloadSlowpokes()
    {
        slowpokes.Clear();
        var list = sessionRecords
            .Where(a => a.ProductivityScore != null)
            .OrderByDescending(a => a.ProductivityScore);
        foreach (var p in list.TakeLast(SlowpokeCount))
        {
            slowpokes.Add(p);
        }
    }
}
