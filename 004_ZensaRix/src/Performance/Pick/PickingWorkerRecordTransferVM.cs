/*
 * Moves one worker's picking and time records for a single session day to another employee.
 * LoadSession supplies the session and SelectWorkers picks the source worker. Typing a destination
 * id starts an employee lookup. PreviewCommand then loads the records that would move, and
 * ConfirmTransferCommand sends a TransferPickingWorkerDayCommand through the message stream and
 * calls ReloadSessionAsync. Changing the session, the worker or the destination text clears the
 * preview, and two version counters drop the results of a lookup or preview that was superseded
 * while it awaited. Confirm is enabled only for a non-empty preview taken for the destination that
 * is still chosen.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Prism.Commands;
using Yummy.Client.Picking;
using Yummy.Employees;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.Shell;

namespace ZensaRix.Performance.Pick;

public sealed class PickingWorkerRecordTransferVM : BindableBase, IWorkerAction, ISessionAction
{
    private readonly PickRecordWebQuery pickRecordQuery;
    private readonly IEmployeeClient employeeQuery;
    private readonly IMessageStream messageStream;
    private ISessionStats? session;
    private PerfWorkerPay? selectedWorker;
    private int? destinationEmployeeId;
    /// <summary>
    /// Incremented by each destination lookup; a lookup applies its result only if no newer lookup
    /// started while it awaited.
    /// </summary>
    private int destinationLookupVersion;
    /// <summary>
    /// Incremented by InvalidatePreview; a preview result is kept only if no invalidation happened
    /// during its request.
    /// </summary>
    private int previewVersion;
    /// <summary>
    /// Destination that was chosen when the current preview loaded; CanConfirmTransfer requires it
    /// to equal destinationEmployeeId.
    /// </summary>
    private int? previewDestinationEmployeeId;
    private bool hasPreview;
    private bool isWorking;
    private string? destinationEmployeeIdText;
    private string? destinationEmployeeName;
    private string? message;

    public PickingWorkerRecordTransferVM(
        PickRecordWebQuery pickRecordQuery,
        IEmployeeClient employeeQuery,
        IMessageStream messageStream)
    {
        this.pickRecordQuery = pickRecordQuery;
        this.employeeQuery = employeeQuery;
        this.messageStream = messageStream;

        PickRecords = [];
        TimeRecords = [];
        PreviewCommand = new DelegateCommand(ExecutePreview, CanPreview);
        ConfirmTransferCommand = new DelegateCommand(ExecuteConfirmTransfer, CanConfirmTransfer);
        // No-op default until a reload callback is assigned, so a successful transfer never calls
        // a null delegate.
        ReloadSessionAsync = () => Task.CompletedTask;
    }

    public string Title => "Transfer records";
    public Func<Task> ReloadSessionAsync { private get; set; }
    public ObservableCollection<PickRecord> PickRecords { get; }
    public ObservableCollection<TimesheetRecordDto> TimeRecords { get; }
    public DelegateCommand PreviewCommand { get; }
    public DelegateCommand ConfirmTransferCommand { get; }

    public bool HasSession => session?.SessionId != null;
    public bool HasOne => selectedWorker is not null;
    public bool HasPreview
    {
        get => hasPreview;
        private set => SetProperty(ref hasPreview, value);
    }
    /// <summary>
    /// These computed values have no backing field; RaisePreviewProperties announces them whenever
    /// the record collections change.
    /// </summary>
    public bool HasPreviewRecords => PickRecords.Count > 0 || TimeRecords.Count > 0;
    public int PickRecordCount => PickRecords.Count;
    public int TimeRecordCount => TimeRecords.Count;
    public double TotalNetWeight => PickRecords.Sum(record => record.NetWeight);
    public int TotalContainers => PickRecords.Sum(record => record.ContainerCount);
    /// <summary>
    /// Falls back to 0 when no single worker is selected.
    /// </summary>
    public int SourceEmployeeId => selectedWorker?.Perf.EmployeeId ?? 0;
    public string? SourceEmployeeName => selectedWorker?.Perf.EmployeeName;
    public int? SessionId => session?.SessionId;
    public DateTime? WorkDate => session?.WorkDate.Date;

    public string? DestinationEmployeeIdText
    {
        get => destinationEmployeeIdText;
        set
        {
            // An unchanged value stops here, so neither the preview nor the lookup is touched.
            if (!SetProperty(ref destinationEmployeeIdText, value))
                return;
            InvalidatePreview();
            // The lookup is started without awaiting; it runs synchronously up to its first await,
            // so for empty or non-numeric text it finishes before the setter returns.
            _ = ResolveDestinationEmployeeAsync(value);
        }
    }

    public string? DestinationEmployeeName
    {
        get => destinationEmployeeName;
        private set => SetProperty(ref destinationEmployeeName, value);
    }

    public bool IsWorking
    {
        get => isWorking;
        private set
        {
            if (!SetProperty(ref isWorking, value))
                return;
            RaiseCommandStates();
        }
    }

    public string? Message
    {
        get => message;
        private set
        {
            if (!SetProperty(ref message, value))
                return;
            RaisePropertyChanged(nameof(HasMessage));
        }
    }

    public bool HasMessage => !string.IsNullOrWhiteSpace(Message);

    public Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> perfRecords)
    {
        this.session = session ?? throw new ArgumentNullException(nameof(session));
        selectedWorker = null;
        // Setting the text to a value that is already empty does nothing, so InvalidatePreview is
        // called explicitly below; Message is set after this line so the lookup's own reset cannot
        // overwrite it.
        DestinationEmployeeIdText = string.Empty;
        Message = session.SessionId == null
            ? "This Picking session does not have a session ID and cannot use session-scoped transfer."
            : null;
        InvalidatePreview();
        RaiseContextProperties();
        return Task.CompletedTask;
    }

    public void SelectWorkers(IEnumerable<PerfWorkerPay> selected)
    {
        // Two items are enough to tell one selection from several. One worker becomes the source,
        // while none, a null sequence or three selected (Take yields two) leave no source.
        var workers = (selected ?? [])
            .Take(2)
            .ToArray();
        selectedWorker = workers.Length == 1 ? workers[0] : null;
        DestinationEmployeeIdText = string.Empty;
        Message = session?.SessionId == null
            ? "This Picking session does not have a session ID and cannot use session-scoped transfer."
            : null;
        InvalidatePreview();
        RaiseContextProperties();
    }

    public void Clear()
    {
        session = null;
        selectedWorker = null;
        DestinationEmployeeIdText = string.Empty;
        Message = null;
        InvalidatePreview();
        RaiseContextProperties();
    }

    private async Task ResolveDestinationEmployeeAsync(string? input)
    {
        // The destination is cleared before any check, so both commands are disabled while the
        // lookup runs and whenever it fails.
        var version = ++destinationLookupVersion;
        destinationEmployeeId = null;
        DestinationEmployeeName = null;
        Message = null;
        RaiseCommandStates();

        if (session?.SessionId == null)
        {
            Message = "This Picking session does not have a session ID and cannot use session-scoped transfer.";
            return;
        }

        // Text that is not a positive integer, such as "0" or "abc", leaves no destination and no
        // message.
        if (!int.TryParse(input, out var employeeId) || employeeId <= 0)
            return;

        EmployeeSummary? employee;
        try
        {
            employee = await employeeQuery.GetAsync(employeeId);
        }
        catch (Exception ex)
        {
            // A failure is reported only if this is still the newest lookup.
            if (version == destinationLookupVersion)
                Message = ex.Message;
            return;
        }

        if (version != destinationLookupVersion)
            return;

        if (employee is null)
        {
            Message = $"Employee {employeeId} was not found.";
            return;
        }

        // The source is compared when the lookup completes; a later worker change resets the
        // destination text anyway.
        if (employeeId == SourceEmployeeId)
        {
            Message = "Choose a different destination employee.";
            return;
        }

        destinationEmployeeId = employeeId;
        DestinationEmployeeName = employee.DisplayName;
        Message = null;
        RaiseCommandStates();
    }

    private bool CanPreview() => !IsWorking && session?.SessionId != null && selectedWorker is not null && destinationEmployeeId.HasValue;

    private async void ExecutePreview()
    {
        if (!CanPreview())
            return;

        IsWorking = true;
        Message = "Loading preview...";
        // Invalidation bumps previewVersion before it is captured, so a later invalidation while
        // the request runs, such as new destination text or Clear, causes the result to be
        // discarded.
        InvalidatePreview();
        var version = previewVersion;

        try
        {
            var result = await pickRecordQuery.GetWorkerDayTransferPreviewAsync(
                session!.SessionId!.Value,
                session.WorkDate,
                SourceEmployeeId);

            // A discarded result still passes through finally, which resets IsWorking.
            if (version != previewVersion)
                return;

            if (result.Success && result.Result is not null)
            {
                // The echoed session, date and source must match the current ones before any
                // record is shown.
                if (result.Result.SessionId != session.SessionId.Value ||
                    result.Result.WorkDate.Date != session.WorkDate.Date ||
                    result.Result.SourceEmployeeId != SourceEmployeeId)
                {
                    Message = "The transfer preview did not match the selected Picking session.";
                    return;
                }

                foreach (var record in result.Result.PickRecords ?? [])
                    PickRecords.Add(record);
                foreach (var record in result.Result.TimeRecords ?? [])
                    TimeRecords.Add(record);

                previewDestinationEmployeeId = destinationEmployeeId;
                HasPreview = true;
                // An empty preview still sets HasPreview, but HasPreviewRecords stays false, so
                // Confirm remains disabled.
                Message = HasPreviewRecords ? null : "No matching Picking or time records were found.";
                RaisePreviewProperties();
            }
            else
            {
                Message = result.Message ?? "The transfer preview could not be loaded.";
            }
        }
        catch (Exception ex)
        {
            Message = ex.Message;
        }
        finally
        {
            IsWorking = false;
        }
    }

    private bool CanConfirmTransfer() => !IsWorking &&
                                         HasPreview &&
                                         HasPreviewRecords &&
                                         destinationEmployeeId.HasValue &&
                                         previewDestinationEmployeeId == destinationEmployeeId;

    private async void ExecuteConfirmTransfer()
    {
        if (!CanConfirmTransfer())
            return;

        // The ids are captured before the first await, so the command carries the values that
        // CanConfirmTransfer checked.
        var sourceEmployeeId = SourceEmployeeId;
        var targetEmployeeId = destinationEmployeeId!.Value;
        var sessionId = session!.SessionId!.Value;
        var workDate = session.WorkDate.Date;

        IsWorking = true;
        Message = "Transferring records...";
        // A new Guid is created for each attempt.
        var command = new TransferPickingWorkerDayCommand(Guid.NewGuid(), sessionId, workDate, sourceEmployeeId,
            targetEmployeeId);

        try
        {
            var result = await messageStream.SendAsync(command);
            if (result.Success)
            {
                // The preview is cleared before the reload, which disables Confirm because
                // HasPreview becomes false; the success message is set only after the reload
                // completes.
                InvalidatePreview();
                await ReloadSessionAsync();
                Message = $"Transferred records from employee {sourceEmployeeId} to {targetEmployeeId}.";
            }
            else
            {
                Message = result.Message;
            }
        }
        catch (Exception ex)
        {
            Message = ex.Message;
        }
        finally
        {
            IsWorking = false;
        }
    }

    private void InvalidatePreview()
    {
        // Bumping the version also voids any preview request still in flight.
        previewVersion++;
        previewDestinationEmployeeId = null;
        HasPreview = false;
        PickRecords.Clear();
        TimeRecords.Clear();
        RaisePreviewProperties();
    }

    /// <summary>
    /// Called after session or worker changes, because these properties read fields that have no
    /// notification of their own.
    /// </summary>
    private void RaiseContextProperties()
    {
        RaisePropertyChanged(nameof(HasSession));
        RaisePropertyChanged(nameof(HasOne));
        RaisePropertyChanged(nameof(SourceEmployeeId));
        RaisePropertyChanged(nameof(SourceEmployeeName));
        RaisePropertyChanged(nameof(SessionId));
        RaisePropertyChanged(nameof(WorkDate));
        RaiseCommandStates();
    }

    private void RaisePreviewProperties()
    {
        RaisePropertyChanged(nameof(HasPreviewRecords));
        RaisePropertyChanged(nameof(PickRecordCount));
        RaisePropertyChanged(nameof(TimeRecordCount));
        RaisePropertyChanged(nameof(TotalNetWeight));
        RaisePropertyChanged(nameof(TotalContainers));
        RaiseCommandStates();
    }

    private void RaiseCommandStates()
    {
        PreviewCommand.RaiseCanExecuteChanged();
        ConfirmTransferCommand.RaiseCanExecuteChanged();
    }
}
