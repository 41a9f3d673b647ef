/*
 * Tracks one worker's placement onto a host contractor as a bindable row, and handles keyboard
 * focus for the entry view. The row moves between waiting, working and settled states through the
 * Mark methods. Each state setter re-raises every derived flag and the three commands' can-execute
 * state, so bindings recompute from the current Resolution. Commands pass the row itself to
 * callbacks supplied at construction, and those callbacks can report progress and results back
 * through MarkWorking, MarkOutcome or MarkFailed. The view code moves focus to the next field on
 * Enter and returns it to the first box after a create click.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZensaRix.People;

public class FastIdsHostPlacementVM : Yummy.Types.BindableBase
{
    private string? status;
    private string? message;
    private bool isWaiting;
    private bool isWorking;
    private bool isPlaced;
    private Employees.WorkerHostPlacementResolution? resolution;
    /// <summary>
    /// Each callback receives this row. A null callback makes its command do nothing when executed,
    /// but the command's can-execute still follows its Can* flag.
    /// </summary>
    private readonly Func<FastIdsHostPlacementVM, Task>? addToHost;
    private readonly Func<FastIdsHostPlacementVM, Task>? addEmployment;
    private readonly Func<FastIdsHostPlacementVM, Task>? addAsNewEmployee;

    public FastIdsHostPlacementVM(
        string orgCode,
        Func<FastIdsHostPlacementVM, Task>? addToHost,
        Func<FastIdsHostPlacementVM, Task>? addEmployment,
        Func<FastIdsHostPlacementVM, Task>? addAsNewEmployee)
    {
        OrgCode = orgCode;
        this.addToHost = addToHost;
        this.addEmployment = addEmployment;
        this.addAsNewEmployee = addAsNewEmployee;

        // These setters call RaiseActionProperties before the commands below are assigned, which
        // is why that method null-checks the commands.
        Status = "Waiting";
        IsWaiting = true;

        AddToHostCommand = new Prism.Commands.DelegateCommand(
            async () => await ExecutePlacementAction(addToHost),
            () => CanAddToHost);

        AddEmploymentCommand = new Prism.Commands.DelegateCommand(
            async () => await ExecutePlacementAction(addEmployment),
            () => CanAddEmployment);

        AddAsNewEmployeeCommand = new Prism.Commands.DelegateCommand(
            async () => await ExecutePlacementAction(addAsNewEmployee),
            () => CanAddAsNewEmployee);
    }

    public string OrgCode { get; }

    public string? Status
    {
        get => status;
        private set
        {
            status = value;
            RaisePropertyChanged();
        }
    }

    public string? Message
    {
        get => message;
        private set
        {
            message = value;
            RaisePropertyChanged();
        }
    }

    public bool IsWaiting
    {
        get => isWaiting;
        private set
        {
            isWaiting = value;
            RaisePropertyChanged();
            RaiseActionProperties();
        }
    }

    public bool IsWorking
    {
        get => isWorking;
        private set
        {
            isWorking = value;
            RaisePropertyChanged();
            RaiseActionProperties();
        }
    }

    public bool IsPlaced
    {
        get => isPlaced;
        private set
        {
            isPlaced = value;
            RaisePropertyChanged();
            RaiseActionProperties();
        }
    }

    public Employees.WorkerHostPlacementResolution? Resolution
    {
        get => resolution;
        private set
        {
            resolution = value;
            RaisePropertyChanged();
            RaiseActionProperties();
        }
    }

    public bool HasResolution => Resolution != null;

    public bool HasCandidateDetails => Resolution?.HasCandidate == true;

    public string? CandidateLine => Resolution?.CandidateLine;

    public string? MatchLine => Resolution?.MatchLine;

    /// <summary>
    /// True only once the row has settled with an OK severity. A Warning or Blocked result counts
    /// toward NeedsDecision instead, and a null Resolution is neither ready nor needing a decision.
    /// </summary>
    public bool IsReady => !IsWaiting && Resolution?.Severity == Talredex.Worker.WorkerIntakeSeverity.OK;

    public bool NeedsDecision =>
        !IsWaiting &&
        (Resolution?.Severity == Talredex.Worker.WorkerIntakeSeverity.Warning ||
         Resolution?.Severity == Talredex.Worker.WorkerIntakeSeverity.Blocked);

    /// <summary>
    /// Failure is a missing resolution once the row has settled. MarkReadiness(null) also counts as
    /// failed, matching its "Failed" status.
    /// </summary>
    public bool IsFailed => !IsWaiting && Resolution == null;

    /// <summary>
    /// Example: a settled OK result with HostContractorId set and CanLinkHostEmployee true makes
    /// CanAddToHost true, so HasActions holds and the row is not yet complete. The same result with
    /// no HostContractorId offers no actions and counts as complete.
    /// </summary>
    public bool IsCompleteForPrint =>
        IsPlaced ||
        (!IsWaiting && !IsWorking && !IsFailed && !NeedsDecision && !HasActions);

    /// <summary>
    /// The HostContractorId check also proves Resolution is non-null for the member accesses after
    /// it. This action needs IsReady, while CanAddEmployment needs !IsReady, so the two never hold
    /// together.
    /// </summary>
    public bool CanAddToHost =>
        !IsPlaced &&
        !IsWorking &&
        Resolution?.HostContractorId != null &&
        IsReady &&
        (Resolution.CanCreateHostEmploymentRecord || Resolution.CanLinkHostEmployee);

    /// <summary>
    /// Offered when a record can be created but the row isn't ready. For example, a Warning
    /// severity with CanCreateHostEmploymentRecord set enables this command and disables AddToHost.
    /// </summary>
    public bool CanAddEmployment =>
        !IsPlaced &&
        !IsWorking &&
        Resolution?.HostContractorId != null &&
        Resolution.CanCreateHostEmploymentRecord &&
        !IsReady;

    public bool CanAddAsNewEmployee =>
        !IsPlaced &&
        !IsWorking &&
        Resolution?.HostContractorId != null &&
        Resolution.CanAddAsNewHostEmployee;

    public bool HasActions =>
        CanAddToHost || CanAddEmployment || CanAddAsNewEmployee;

    public Prism.Commands.DelegateCommand AddToHostCommand { get; }

    public Prism.Commands.DelegateCommand AddEmploymentCommand { get; }

    public Prism.Commands.DelegateCommand AddAsNewEmployeeCommand { get; }

    public void MarkWaiting()
    {
        Resolution = null;
        Message = null;
        Status = "Checking";
        IsPlaced = false;
        IsWaiting = true;
    }

    /// <summary>
    /// Leaves Resolution and IsWaiting unchanged. While IsWorking is set, all three Can* flags are
    /// false and repeated executions are ignored until a later Mark call clears it.
    /// </summary>
    public void MarkWorking(string? message)
    {
        Message = message;
        Status = "Working";
        IsPlaced = false;
        IsWorking = true;
    }

    public void MarkReadiness(Employees.WorkerHostPlacementResolution? resolution)
    {
        Resolution = resolution;
        Message = resolution?.Message;
        Status = GetStatus(resolution);
        IsPlaced = false;
        IsWorking = false;
        IsWaiting = false;
    }

    /// <summary>
    /// An OK severity marks the row placed and shows "Placed". Any other result takes the readiness
    /// status, and a null result ends as "Failed" with IsFailed true.
    /// </summary>
    public void MarkOutcome(Employees.WorkerHostPlacementResolution? resolution)
    {
        Resolution = resolution;
        Message = resolution?.Message;
        Status = resolution?.Severity == Talredex.Worker.WorkerIntakeSeverity.OK
            ? "Placed"
            : GetStatus(resolution);
        IsPlaced = resolution?.Severity == Talredex.Worker.WorkerIntakeSeverity.OK;
        IsWorking = false;
        IsWaiting = false;
    }

    public void MarkFailed(string message)
    {
        Resolution = null;
        Message = message;
        Status = "Failed";
        IsPlaced = false;
        IsWorking = false;
        IsWaiting = false;
    }

    /// <summary>
    /// Ignores a second run while IsWorking is set. Only the Mark methods clear that flag, not this
    /// method.
    /// </summary>
    private async Task ExecutePlacementAction(Func<FastIdsHostPlacementVM, Task>? action)
    {
        if (action == null || IsWorking)
            return;

        await action(this);
    }

    /// <summary>
    /// Every derived property is computed from the stored fields, so each state setter calls this
    /// method to refresh all of them at once.
    /// </summary>
    private void RaiseActionProperties()
    {
        RaisePropertyChanged(nameof(HasResolution));
        RaisePropertyChanged(nameof(HasCandidateDetails));
        RaisePropertyChanged(nameof(CandidateLine));
        RaisePropertyChanged(nameof(MatchLine));
        RaisePropertyChanged(nameof(IsReady));
        RaisePropertyChanged(nameof(NeedsDecision));
        RaisePropertyChanged(nameof(IsFailed));
        RaisePropertyChanged(nameof(IsCompleteForPrint));
        RaisePropertyChanged(nameof(CanAddToHost));
        RaisePropertyChanged(nameof(CanAddEmployment));
        RaisePropertyChanged(nameof(CanAddAsNewEmployee));
        RaisePropertyChanged(nameof(HasActions));
        AddToHostCommand?.RaiseCanExecuteChanged();
        AddEmploymentCommand?.RaiseCanExecuteChanged();
        AddAsNewEmployeeCommand?.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Checks run in priority order, so a resolution that can both link and create reports
    /// "Existing employee". When no capability flag is set, severity alone decides: non-OK gives
    /// "Needs decision" and OK gives "Ready".
    /// </summary>
    private static string GetStatus(Employees.WorkerHostPlacementResolution? resolution)
    {
        if (resolution == null)
            return "Failed";

        if (resolution.CanChooseDestinationContractor)
            return "Choose contractor";

        if (resolution.CanLinkHostEmployee)
            return "Existing employee";

        if (resolution.CanCreateHostEmploymentRecord)
            return "Ready";

        if (resolution.CanAddAsNewHostEmployee)
            return "Needs decision";

        if (resolution.Severity != Talredex.Worker.WorkerIntakeSeverity.OK)
            return "Needs decision";

        return "Ready";
    }
}

public partial class FastIdsView : UserControl
{
    public FastIdsView()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Focuses the sender only when it is a TextBox; other senders are ignored.
    /// </summary>
    private void FocusFirstBox(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox textBox)
            textBox.Focus();
    }

    private void EntryMoveNextOnEnter(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
            return;

        // While a DatePicker's drop-down is open, Enter is left to the picker so it commits the
        // date instead of moving focus on.
        if (sender is DatePicker datePicker && datePicker.IsDropDownOpen)
            return;

        if (sender is not UIElement element)
            return;

        // Marking the key handled stops Enter from reaching other handlers further along the
        // route.
        e.Handled = true;
        element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }

    private void CreateButtonClick(object sender, RoutedEventArgs e)
    {
        // ContextIdle priority defers the focus until higher-priority dispatcher work queued by
        // the click has run. The first box then keeps focus, with its text selected for the next
        // entry.
        Dispatcher.BeginInvoke(new Action(() =>
        {
            firstBox.Focus();
            firstBox.SelectAll();
        }), System.Windows.Threading.DispatcherPriority.ContextIdle);
    }
}
