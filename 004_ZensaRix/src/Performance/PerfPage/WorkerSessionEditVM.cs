using Prism.Commands;
using Yummy.List;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Work;

namespace ZensaRix.Performance.PerfPage;

/// <summary>
/// The single-worker editor of the clock panel: the selected worker's start, finish and lunch in
/// the session. Save sends a change only for the values that differ from the worker's time, on the
/// worker's earliest time record, and applies it to the worker.
/// </summary>
public class WorkerSessionEditVM : BindableBase
{
    private readonly IMessageStream messageStream;
    private PerfWorkerPay? worker;
    private WorkerTime? time;
    private DateTime workDay;
    private string? startText;
    private string? finishText;
    private string? lunchText;
    private string? message;

    /// <summary>
    /// The activity, location and work queries are accepted but not kept: only times are edited.
    /// </summary>
    public WorkerSessionEditVM(IMessageStream messageStream, IActivityQuery activityQuery, ILocationQuery locationQuery, IWorkQuery workQuery)
    {
        this.messageStream = messageStream;
        SaveCommand = new DelegateCommand(ExecuteSave, () => time?.TimesheetConsolidatedId != null);
    }

    public string? EmployeeName => worker?.Perf.EmployeeName;
    public int? EmployeeId => worker?.Perf.EmployeeId;
    public string? StartText { get => startText; set { startText = value; RaisePropertyChanged(nameof(StartText)); } }
    public string? FinishText { get => finishText; set { finishText = value; RaisePropertyChanged(nameof(FinishText)); } }
    /// <summary>
    /// Lunch in hours, e.g. "0.5".
    /// </summary>
    public string? LunchText { get => lunchText; set { lunchText = value; RaisePropertyChanged(nameof(LunchText)); } }
    public string? Message { get => message; set { message = value; RaisePropertyChanged(nameof(Message)); } }
    public DelegateCommand SaveCommand { get; }

    public void Load(ISessionStats session, PerfWorkerPay worker)
    {
        this.worker = worker;
        workDay = session.WorkDate.Date;
        time = worker.Perf.Times.OrderBy(a => a.StartedAt).FirstOrDefault();
        StartText = time == null ? null : $"{time.StartedAt:HH:mm}";
        FinishText = time == null ? null : $"{time.FinishedAt:HH:mm}";
        LunchText = time == null ? null : $"{time.LunchTime:0.##}";
        Message = time == null ? "no time record" : null;
        raise();
    }

    public void Clear()
    {
        worker = null;
        time = null;
        StartText = null;
        FinishText = null;
        LunchText = null;
        Message = null;
        raise();
    }

    private async void ExecuteSave()
    {
        if (worker == null || time?.TimesheetConsolidatedId is not int recordId) return;
        if (!DateTime.TryParse($"{workDay:yyyy-MM-dd} {StartText}", out var start)) { Message = "don't understand the start"; return; }
        if (!DateTime.TryParse($"{workDay:yyyy-MM-dd} {FinishText}", out var finish)) { Message = "don't understand the finish"; return; }
        if (!float.TryParse(LunchText, out var lunch) || lunch < 0) { Message = "don't understand the lunch"; return; }
        int[] ids = [recordId];

        // Each change is sent on its own; the first failure stops the rest.
        if (start != time.StartedAt)
        {
            var cmd = new SnapOnCommand(Guid.NewGuid(), start, ids);
            if (!await send(cmd)) return;
            worker.Apply(cmd.Accept());
        }
        if (finish != time.FinishedAt)
        {
            var cmd = new SnapOffCommand(Guid.NewGuid(), finish, ids);
            if (!await send(cmd)) return;
            worker.Apply(cmd.Accept());
        }
        if ((decimal)lunch != time.LunchTime)
        {
            var cmd = new SetLunchTimeCommand(Guid.NewGuid(), lunch, ids);
            if (!await send(cmd)) return;
            worker.Apply(cmd.Accept());
        }
        Message = "saved";
        time = worker.Perf.Times.OrderBy(a => a.StartedAt).FirstOrDefault();
    }

    private async Task<bool> send<T>(T command) where T : IYummyCommand
    {
        var res = await messageStream.SendAsync(command);
        if (!res.Success) Message = "error: " + res.Message;
        return res.Success;
    }

    private void raise()
    {
        RaisePropertyChanged(nameof(EmployeeName));
        RaisePropertyChanged(nameof(EmployeeId));
        SaveCommand.RaiseCanExecuteChanged();
    }
}
