/*
 * A view model for one row of a fast ID intake list. It wraps a CreateFastIdLocalEmployeeCommand
 * and tracks the row's save state, worker identity readiness, host placements, photo upload and
 * printing, and from these it derives display text and whether each command is enabled. Callers
 * drive the row through its Mark methods: MarkSaving and MarkSaved around the employee save,
 * MarkWorkerReadiness or MarkWorkerOutcome for worker results, SetHostTargets and the preflight
 * methods for hosts, and the photo methods for uploads. The printing, worker upgrade and host
 * placement work itself is done by the constructor's callbacks, and each receives this row.
 * Derived properties store nothing, so every state change raises notifications for the values that
 * depend on it.
 */
using System.Collections.ObjectModel;
using Talredex.Worker;
using Talredex.Workplace;
using Prism.Commands;
using Yummy.Types;
using Yummy.Employees;

namespace ZensaRix.People;

public class FastIdsRowVM : BindableBase
{
	private readonly CreateFastIdLocalEmployeeCommand command;
	/// <summary>
	/// Returns true when printing succeeded, and only then does ExecutePrint set Printed.
	/// </summary>
	private readonly Func<FastIdsRowVM, Task<bool>> print;
	private readonly Func<FastIdsRowVM, Task> upgradeWorker;
	private readonly Func<FastIdsRowVM, FastIdsHostPlacementVM, FastIdsHostPlacementAction, Task> placeOnHost;
	/// <summary>
	/// Stays null until MarkSaved runs, and while null both PrintCommand and WorkerActionCommand
	/// stay disabled.
	/// </summary>
	private int? employeeId;
	private long? workerId;
	private bool isWaitingForId;
	private bool isWorkingOnWorker;
	private bool isPrinting;
	private bool photoIsUploading;
	private bool photoIsUploaded;
	/// <summary>
	/// Defaults to true, so printing needs an uploaded photo unless a caller clears PhotoRequired.
	/// </summary>
	private bool photoRequired = true;
	private bool printed;
	private WorkerIdentityCandidate? workerCandidate;
	private bool isCheckingHosts;
	/// <summary>
	/// Replaced on every worker readiness or outcome, with a null array turned into an empty one so
	/// that HasWorkerNextAction never searches null.
	/// </summary>
	private WorkerIntakeNextActionCode[] workerNextActions = [];

	public FastIdsRowVM(CreateFastIdLocalEmployeeCommand command, string contractorName, string recruiterName,
		FastIdReadinessCode readiness, string? message, bool requiresUniversalId, int? employerId,
		Func<FastIdsRowVM, Task<bool>> print, Func<FastIdsRowVM, Task> upgradeWorker,
		Func<FastIdsRowVM, FastIdsHostPlacementVM, FastIdsHostPlacementAction, Task> placeOnHost)
	{
		this.command = command;
		this.print = print;
		this.upgradeWorker = upgradeWorker;
		this.placeOnHost = placeOnHost;
		ContractorName = contractorName;
		RecruiterName = recruiterName;
		RequiresUniversalId = requiresUniversalId;
		EmployerId = employerId;
		Readiness = readiness;
		// Stays null until a worker result arrives, so the badge and messages fall back to
		// Readiness until then.
		WorkerReadinessCode = null;
		Message = message;
		PrintCommand = new DelegateCommand(ExecutePrint, CanPrint);
		WorkerActionCommand = new DelegateCommand(ExecuteWorkerAction, CanUseWorkerAction);
		HostPlacements = new ObservableCollection<FastIdsHostPlacementVM>();
	}

	public Guid CreationGuid => command.MessageGuid;

	public CreateFastIdLocalEmployeeCommand Command => command;

	/// <summary>
	/// The setter goes through Raise, which also refreshes Status, ListMessage, HasWorkerAction and
	/// both commands, because all of them read EmployeeId.
	/// </summary>
	public int? EmployeeId
	{
		get => employeeId;
		private set
		{
			employeeId = value;
			Raise();
		}
	}

	/// <summary>
	/// A change of WorkerId can flip the badge, SafeToPrint and the worker action, so each of these
	/// is re-raised here.
	/// </summary>
	public long? WorkerId
	{
		get => workerId;
		private set
		{
			workerId = value;
			RaisePropertyChanged(nameof(WorkerId));
			RaisePropertyChanged(nameof(IdentityBadge));
			RaisePropertyChanged(nameof(SafeToPrint));
			RaisePropertyChanged(nameof(HasWorkerAction));
			PrintCommand.RaiseCanExecuteChanged();
			WorkerActionCommand.RaiseCanExecuteChanged();
		}
	}

	public string? FirstName => command.FirstName;
	public string? LastName => command.LastName;
	public string? KnownAs => command.KnownAs;
	public DateTime? DateOfBirth => command.DateOfBirth;
	public string? Email => command.Email;
	public string? PassportNumber => command.PassportNumber;
	public int ContractorId => command.ContractorId;
	public int? EmployerId { get; }
	public string ContractorName { get; }
	public string RecruiterName { get; }
	public bool RequiresUniversalId { get; }
	public FastIdReadinessCode Readiness { get; private set; }
	public WorkerIntakeOutcomeCode? WorkerReadinessCode { get; private set; }
	/// <summary>
	/// True only when the latest readiness or outcome listed CreateAnyway among its next actions.
	/// </summary>
	public bool ShouldCreateWorkerAnyway => HasWorkerNextAction(WorkerIntakeNextActionCode.CreateAnyway);
	public WorkerIdentityCandidate? WorkerCandidate
	{
		get => workerCandidate;
		private set
		{
			workerCandidate = value;
			RaisePropertyChanged(nameof(WorkerCandidate));
			RaisePropertyChanged(nameof(HasWorkerCandidate));
			RaisePropertyChanged(nameof(WorkerCandidateDateOfBirth));
		}
	}
	public bool HasWorkerCandidate => WorkerCandidate is not null;
	/// <summary>
	/// Formats the candidate's birth date as yyyy-MM-dd, and gives an empty string when there is no
	/// candidate or no date.
	/// </summary>
	public string WorkerCandidateDateOfBirth => WorkerCandidate?.DateOfBirth?.ToString("yyyy-MM-dd") ?? "";
	public string? Message { get; private set; }
	public ObservableCollection<FastIdsHostPlacementVM> HostPlacements { get; }

	/// <summary>
	/// Collection changes do not raise this by themselves, so RaiseHostPlacementProperties
	/// refreshes it after each change.
	/// </summary>
	public bool HasHostPlacements => HostPlacements.Count > 0;
	public bool IsCheckingHosts
	{
		get => isCheckingHosts;
		private set
		{
			isCheckingHosts = value;
			RaisePropertyChanged(nameof(IsCheckingHosts));
			RaisePropertyChanged(nameof(ListMessage));
		}
	}

	/// <summary>
	/// Counts are listed in the fixed order ready, need decision, failed, waiting. With 2 ready and
	/// 1 waiting the result is "Hosts: 2 ready, 1 waiting". Placements that match none of the four
	/// flags are not counted, and if no placement matches any flag the result is an empty string.
	/// </summary>
	public string HostPlacementSummary
	{
		get
		{
			if (IsCheckingHosts)
			{
				return "Hosts checking";
			}

			if (HostPlacements.Count == 0)
			{
				return "";
			}

			int waiting = HostPlacements.Count(a => a.IsWaiting);
			int ready = HostPlacements.Count(a => a.IsReady);
			int decision = HostPlacements.Count(a => a.NeedsDecision);
			int failed = HostPlacements.Count(a => a.IsFailed);
			var parts = new List<string>();
			if (ready > 0) parts.Add($"{ready} ready");
			if (decision > 0) parts.Add($"{decision} need decision");
			if (failed > 0) parts.Add($"{failed} failed");
			if (waiting > 0) parts.Add($"{waiting} waiting");
			return parts.Count == 0 ? "" : "Hosts: " + string.Join(", ", parts);
		}
	}

	/// <summary>
	/// Precedence runs from a linked worker at ReadyToPrint, to the worker code, to Readiness.
	/// RejectedByValidation has no worker branch, so it falls through to Readiness, which
	/// MarkWorkerReadiness has already set to Blocked.
	/// </summary>
	public string IdentityBadge
	{
		get
		{
			if (WorkerId is not null && Readiness == FastIdReadinessCode.ReadyToPrint) return "Universal ID";
			if (WorkerReadinessCode == WorkerIntakeOutcomeCode.WorkerReady) return "Worker ready";
			if (WorkerReadinessCode == WorkerIntakeOutcomeCode.WorkerCandidate) return "Worker candidate";
			if (WorkerReadinessCode == WorkerIntakeOutcomeCode.NeedsHumanDecision) return "Needs decision";
			if (WorkerReadinessCode == WorkerIntakeOutcomeCode.UniversalIdReady) return "Universal ID";

			return Readiness switch
			{
				FastIdReadinessCode.ReadyToPrint => "Identity captured",
				FastIdReadinessCode.TemporaryIdentity => "Local ID",
				FastIdReadinessCode.NeedsDecision => "Needs decision",
				FastIdReadinessCode.Blocked => "Blocked",
				_ => "Local ID"
			};
		}
	}

	/// <summary>
	/// The first three chips exclude each other through else-if, while the rest are independent. A
	/// row with a birth date and an email gets both "Universal-ready details" and "Email captured".
	/// </summary>
	public string[] CapabilityChips
	{
		get
		{
			var chips = new List<string>();
			if (WorkerId is not null && Readiness == FastIdReadinessCode.ReadyToPrint) chips.Add("WorkerId linked");
			else if (WorkerReadinessCode == WorkerIntakeOutcomeCode.WorkerReady) chips.Add("Create Worker next");
			else if (WorkerReadinessCode == WorkerIntakeOutcomeCode.WorkerCandidate) chips.Add("Link Worker next");
			if (WorkerReadinessCode == WorkerIntakeOutcomeCode.NeedsHumanDecision) chips.Add("Worker match needs review");
			if (DateOfBirth is not null && (!string.IsNullOrWhiteSpace(PassportNumber) || !string.IsNullOrWhiteSpace(Email))) chips.Add("Universal-ready details");
			if (DateOfBirth is not null && !string.IsNullOrWhiteSpace(Email)) chips.Add("Email captured");
			if (Readiness == FastIdReadinessCode.TemporaryIdentity) chips.Add("Needs details");
			return chips.ToArray();
		}
	}

	/// <summary>
	/// When a universal ID is required or a worker is already linked, printing needs the worker,
	/// ReadyToPrint and completed host placements. Otherwise a local ReadyToPrint or
	/// TemporaryIdentity is enough. For example, TemporaryIdentity with no worker is true when
	/// RequiresUniversalId is false and false when it is true.
	/// </summary>
	public bool SafeToPrint
	{
		get
		{
			if (RequiresUniversalId || WorkerId is not null)
			{
				return WorkerId is not null && Readiness == FastIdReadinessCode.ReadyToPrint && HostPlacementsCompleteForPrint;
			}

			return Readiness is FastIdReadinessCode.ReadyToPrint or FastIdReadinessCode.TemporaryIdentity;
		}
	}

	/// <summary>
	/// A row with no host placements counts as complete.
	/// </summary>
	public bool HostPlacementsCompleteForPrint => HostPlacements.Count == 0 || HostPlacements.All(a => a.IsCompleteForPrint);

	/// <summary>
	/// Shows "Saving..." while waiting for the ID, "Queued" before an EmployeeId exists, and
	/// otherwise the ID, for example "#42".
	/// </summary>
	public string Status => IsWaitingForId ? "Saving..." : EmployeeId is null ? "Queued" : $"#{EmployeeId}";
	public string DisplayName => EmployeeSummary.GetDisplayName(FirstName, LastName, KnownAs);
	public string EmployerName => EmployeeSummary.GetEmployerName(ContractorName, RecruiterName);
	/// <summary>
	/// Returns null when no worker action applies. NeedsHumanDecision gets a label only when
	/// CreateAnyway was offered.
	/// </summary>
	public string? WorkerActionLabel
	{
		get
		{
			if (WorkerReadinessCode is WorkerIntakeOutcomeCode.WorkerReady) return "Create Worker";
			if (WorkerReadinessCode is WorkerIntakeOutcomeCode.WorkerCandidate) return "Link Worker";
			if (WorkerReadinessCode is WorkerIntakeOutcomeCode.NeedsHumanDecision && ShouldCreateWorkerAnyway) return "Create Worker anyway";
			return null;
		}
	}

	/// <summary>
	/// Busy states win first, then a linked, printable worker (showing any host summary), then the
	/// worker code, and last Readiness.
	/// </summary>
	public string ListMessage
	{
		get
		{
			if (IsWaitingForId) return "Saving";
			if (IsWorkingOnWorker) return "Updating Worker";
			if (WorkerId is not null && Readiness == FastIdReadinessCode.ReadyToPrint)
			{
				return string.IsNullOrWhiteSpace(HostPlacementSummary) ? "Ready to print" : HostPlacementSummary;
			}
			if (WorkerReadinessCode == WorkerIntakeOutcomeCode.WorkerReady) return "Ready to create Worker";
			if (WorkerReadinessCode == WorkerIntakeOutcomeCode.WorkerCandidate) return "Ready to link Worker";
			if (WorkerReadinessCode == WorkerIntakeOutcomeCode.NeedsHumanDecision) return "Review Worker match";
			if (WorkerReadinessCode == WorkerIntakeOutcomeCode.RejectedByValidation) return "Identity fields needed";
			if (WorkerReadinessCode == WorkerIntakeOutcomeCode.UniversalIdReady) return "Ready to print";

			return Readiness switch
			{
				FastIdReadinessCode.ReadyToPrint => "Identity captured",
				FastIdReadinessCode.TemporaryIdentity => "Local ID only",
				FastIdReadinessCode.NeedsDecision => "Needs decision",
				FastIdReadinessCode.Blocked => "Blocked",
				_ => "Queued"
			};
		}
	}

	/// <summary>
	/// Mirrors CanUseWorkerAction for binding, so it must be re-raised wherever an input of that
	/// method changes.
	/// </summary>
	public bool HasWorkerAction => CanUseWorkerAction();

	public bool IsWaitingForId
	{
		get => isWaitingForId;
		private set
		{
			isWaitingForId = value;
			RaisePropertyChanged(nameof(IsWaitingForId));
			RaisePropertyChanged(nameof(Status));
			RaisePropertyChanged(nameof(ListMessage));
			RaisePropertyChanged(nameof(HasWorkerAction));
			PrintCommand.RaiseCanExecuteChanged();
			WorkerActionCommand.RaiseCanExecuteChanged();
		}
	}

	public bool IsWorkingOnWorker
	{
		get => isWorkingOnWorker;
		private set
		{
			isWorkingOnWorker = value;
			RaisePropertyChanged(nameof(IsWorkingOnWorker));
			RaisePropertyChanged(nameof(HasWorkerAction));
			RaisePropertyChanged(nameof(ListMessage));
			WorkerActionCommand.RaiseCanExecuteChanged();
		}
	}

	public bool IsPrinting
	{
		get => isPrinting;
		private set
		{
			isPrinting = value;
			RaisePropertyChanged(nameof(IsPrinting));
			PrintCommand.RaiseCanExecuteChanged();
		}
	}

	public bool PhotoIsUploading
	{
		get => photoIsUploading;
		private set
		{
			photoIsUploading = value;
			RaisePropertyChanged(nameof(PhotoIsUploading));
			PrintCommand.RaiseCanExecuteChanged();
		}
	}

	public bool PhotoIsUploaded
	{
		get => photoIsUploaded;
		private set
		{
			photoIsUploaded = value;
			RaisePropertyChanged(nameof(PhotoIsUploaded));
			RaisePropertyChanged(nameof(HasSavedPhoto));
			PrintCommand.RaiseCanExecuteChanged();
		}
	}

	public bool HasSavedPhoto => PhotoIsUploaded;

	/// <summary>
	/// PhotoRequired is the only state flag with a public setter, and a change re-evaluates
	/// PrintCommand.
	/// </summary>
	public bool PhotoRequired
	{
		get => photoRequired;
		set
		{
			photoRequired = value;
			RaisePropertyChanged(nameof(PhotoRequired));
			PrintCommand.RaiseCanExecuteChanged();
		}
	}

	public bool Printed
	{
		get => printed;
		private set
		{
			printed = value;
			RaisePropertyChanged(nameof(Printed));
			PrintCommand.RaiseCanExecuteChanged();
		}
	}

	public DelegateCommand PrintCommand { get; }
	public DelegateCommand WorkerActionCommand { get; }

	public void MarkSaving()
	{
		IsWaitingForId = true;
	}

	/// <summary>
	/// EmployeeId is set before the waiting flag clears, so Status goes straight from "Saving..."
	/// to the ID without showing "Queued".
	/// </summary>
	public void MarkSaved(int employeeId)
	{
		EmployeeId = employeeId;
		IsWaitingForId = false;
	}

	/// <summary>
	/// Drops blank codes and removes duplicates ignoring case, keeping the first spelling; a null
	/// input just clears the list. For example, ["A1", "a1", " ", null] yields one placement, "A1".
	/// Each placement gets three callbacks that pass this row and a fixed action to placeOnHost.
	/// </summary>
	public void SetHostTargets(IEnumerable<string?>? orgCodes)
	{
		HostPlacements.Clear();
		foreach (var orgCode in orgCodes?
			.Where(a => !string.IsNullOrWhiteSpace(a))
			.Distinct(StringComparer.OrdinalIgnoreCase) ?? [])
		{
			HostPlacements.Add(new FastIdsHostPlacementVM(
				orgCode!,
				placement => placeOnHost?.Invoke(this, placement, FastIdsHostPlacementAction.AddToHost)!,
				placement => placeOnHost?.Invoke(this, placement, FastIdsHostPlacementAction.AddEmployment)!,
				placement => placeOnHost?.Invoke(this, placement, FastIdsHostPlacementAction.AddAsNewEmployee)!));
		}

		RaiseHostPlacementProperties();
	}

	/// <summary>
	/// Readiness changes only for NeedsHumanDecision, RejectedByValidation and UniversalIdReady, so
	/// WorkerReady and WorkerCandidate keep the earlier Readiness. Only the first candidate is
	/// kept. WorkerId and WorkerCandidate raise their own notifications through their setters, and
	/// the notifications after that cover the plain auto-properties set here.
	/// </summary>
	public void MarkWorkerReadiness(WorkerIntakeReadiness readiness)
	{
		WorkerReadinessCode = readiness.Code;
		WorkerId = readiness.WorkerId;
		workerNextActions = readiness.NextActions ?? [];
		WorkerCandidate = readiness.WorkerCandidates is { Length: > 0 } ? readiness.WorkerCandidates[0] : null;
		if (readiness.Code == WorkerIntakeOutcomeCode.NeedsHumanDecision)
		{
			Readiness = FastIdReadinessCode.NeedsDecision;
		}
		else if (readiness.Code == WorkerIntakeOutcomeCode.RejectedByValidation)
		{
			Readiness = FastIdReadinessCode.Blocked;
		}
		else if (readiness.Code == WorkerIntakeOutcomeCode.UniversalIdReady)
		{
			Readiness = FastIdReadinessCode.ReadyToPrint;
		}

		Message = readiness.Message;
		RaisePropertyChanged(nameof(WorkerReadinessCode));
		RaisePropertyChanged(nameof(ShouldCreateWorkerAnyway));
		RaisePropertyChanged(nameof(Readiness));
		RaisePropertyChanged(nameof(IdentityBadge));
		RaisePropertyChanged(nameof(CapabilityChips));
		RaisePropertyChanged(nameof(SafeToPrint));
		RaisePropertyChanged(nameof(Message));
		RaisePropertyChanged(nameof(ListMessage));
		RaisePropertyChanged(nameof(WorkerActionLabel));
		RaisePropertyChanged(nameof(HasWorkerAction));
		PrintCommand.RaiseCanExecuteChanged();
		WorkerActionCommand.RaiseCanExecuteChanged();
	}

	/// <summary>
	/// Every placement is set to waiting while the check runs, and IsCheckingHosts makes the
	/// summary read "Hosts checking".
	/// </summary>
	public void MarkHostPreflightStarted()
	{
		IsCheckingHosts = true;
		foreach (var placement in HostPlacements)
		{
			placement.MarkWaiting();
		}

		RaiseHostPlacementProperties();
	}

	public void MarkHostPreflightComplete()
	{
		IsCheckingHosts = false;
		RaiseHostPlacementProperties();
	}

	public void RefreshHostPlacementStatus()
	{
		RaiseHostPlacementProperties();
	}

	private void RaiseHostPlacementProperties()
	{
		RaisePropertyChanged(nameof(HasHostPlacements));
		RaisePropertyChanged(nameof(HostPlacementSummary));
		RaisePropertyChanged(nameof(ListMessage));
		RaisePropertyChanged(nameof(HostPlacementsCompleteForPrint));
		RaisePropertyChanged(nameof(SafeToPrint));
		PrintCommand.RaiseCanExecuteChanged();
	}

	public void MarkWorkerSaving()
	{
		Message = "Updating Worker...";
		IsWorkingOnWorker = true;
		RaisePropertyChanged(nameof(Message));
	}

	/// <summary>
	/// Unlike MarkWorkerReadiness, SafeToPrintIdCard takes priority over the code here, and a
	/// UniversalIdReady code alone does not set ReadyToPrint. The busy flag clears after the state
	/// is updated, so the worker command is re-evaluated against the new state.
	/// </summary>
	public void MarkWorkerOutcome(WorkerIntakeCommandOutcome outcome)
	{
		WorkerReadinessCode = outcome.Code;
		WorkerId = outcome.WorkerId;
		workerNextActions = outcome.NextActions ?? [];
		WorkerCandidate = outcome.WorkerCandidates is { Length: > 0 } ? outcome.WorkerCandidates[0] : null;
		if (outcome.SafeToPrintIdCard)
		{
			Readiness = FastIdReadinessCode.ReadyToPrint;
		}
		else if (outcome.Code == WorkerIntakeOutcomeCode.NeedsHumanDecision)
		{
			Readiness = FastIdReadinessCode.NeedsDecision;
		}
		else if (outcome.Code == WorkerIntakeOutcomeCode.RejectedByValidation)
		{
			Readiness = FastIdReadinessCode.Blocked;
		}

		Message = outcome.Message;
		IsWorkingOnWorker = false;
		RaisePropertyChanged(nameof(WorkerReadinessCode));
		RaisePropertyChanged(nameof(ShouldCreateWorkerAnyway));
		RaisePropertyChanged(nameof(Readiness));
		RaisePropertyChanged(nameof(IdentityBadge));
		RaisePropertyChanged(nameof(CapabilityChips));
		RaisePropertyChanged(nameof(SafeToPrint));
		RaisePropertyChanged(nameof(Message));
		RaisePropertyChanged(nameof(ListMessage));
		RaisePropertyChanged(nameof(WorkerActionLabel));
		RaisePropertyChanged(nameof(HasWorkerAction));
		PrintCommand.RaiseCanExecuteChanged();
		WorkerActionCommand.RaiseCanExecuteChanged();
	}

	/// <summary>
	/// Keeps the employee and worker state but clears both busy flags, which re-enables the
	/// commands wherever their other conditions still hold.
	/// </summary>
	public void MarkFailed(string? message)
	{
		Message = message;
		IsWaitingForId = false;
		IsWorkingOnWorker = false;
		RaisePropertyChanged(nameof(Message));
		RaisePropertyChanged(nameof(ListMessage));
	}

	/// <summary>
	/// The uploaded flag clears before the upload starts, so an old photo cannot satisfy CanPrint
	/// during a new upload.
	/// </summary>
	public void MarkPhotoUploadStarted()
	{
		PhotoIsUploaded = false;
		PhotoIsUploading = true;
	}

	public void MarkPhotoUploaded(bool uploaded)
	{
		PhotoIsUploading = false;
		PhotoIsUploaded = uploaded;
	}

	public void MarkPhotoMissing()
	{
		PhotoIsUploading = false;
		PhotoIsUploaded = false;
	}

	/// <summary>
	/// CanPrint is checked again because Execute can be called without the command's check.
	/// IsPrinting is set before the await so the command is disabled while printing, which blocks a
	/// second print, and finally clears it even if the callback throws. Printed is never reset in
	/// this class, so a successful print disables printing for good.
	/// </summary>
	private async void ExecutePrint()
	{
		if (!CanPrint())
		{
			return;
		}

		IsPrinting = true;
		try
		{
			if (print != null && await print(this))
			{
				Printed = true;
			}
		}
		finally
		{
			IsPrinting = false;
		}
	}

	/// <summary>
	/// Printing needs a saved employee, SafeToPrint, a saved photo when one is required, no upload
	/// or print in progress, and no earlier successful print.
	/// </summary>
	private bool CanPrint() => EmployeeId is not null && SafeToPrint && (!PhotoRequired || HasSavedPhoto) && !PhotoIsUploading && !IsPrinting && !Printed;

	/// <summary>
	/// Only awaits the callback with this row. IsWorkingOnWorker changes through MarkWorkerSaving,
	/// MarkWorkerOutcome and MarkFailed, not here.
	/// </summary>
	private async void ExecuteWorkerAction()
	{
		await upgradeWorker!(this);
	}

	/// <summary>
	/// Disabled before the save completes or while busy, and disabled once a worker is linked at
	/// ReadyToPrint. Otherwise it is enabled for WorkerReady, for WorkerCandidate, or when
	/// CreateAnyway was offered.
	/// </summary>
	private bool CanUseWorkerAction()
	{
		if (EmployeeId is null || IsWaitingForId || IsWorkingOnWorker)
		{
			return false;
		}

		if (WorkerId is not null && Readiness is FastIdReadinessCode.ReadyToPrint)
		{
			return false;
		}

		return WorkerReadinessCode is WorkerIntakeOutcomeCode.WorkerReady or WorkerIntakeOutcomeCode.WorkerCandidate ||
			ShouldCreateWorkerAnyway;
	}

	/// <summary>
	/// A linear search of the latest next actions, so an empty array gives false.
	/// </summary>
	private bool HasWorkerNextAction(WorkerIntakeNextActionCode action)
	{
		return Array.IndexOf(workerNextActions, action) >= 0;
	}

	/// <summary>
	/// The EmployeeId setter calls this to refresh everything that reads EmployeeId.
	/// </summary>
	private void Raise()
	{
		RaisePropertyChanged(nameof(EmployeeId));
		RaisePropertyChanged(nameof(Status));
		RaisePropertyChanged(nameof(ListMessage));
		PrintCommand.RaiseCanExecuteChanged();
		WorkerActionCommand.RaiseCanExecuteChanged();
		RaisePropertyChanged(nameof(HasWorkerAction));
	}
}
