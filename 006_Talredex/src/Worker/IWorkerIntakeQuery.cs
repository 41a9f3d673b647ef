namespace Talredex.Worker;

public interface IWorkerIntakeQuery
{
	/// <summary>
	/// Both host arguments are optional and default to null, so readiness can be requested for the
	/// home employee alone.
	/// </summary>
	Task<Result<WorkerIntakeReadiness>> GetReadinessAsync(
		string homeOrgCode,
		int homeEmployeeId,
		string? hostOrgCode = null,
		int? hostContractorId = null);
}

/// <summary>
/// Explicit numeric values are spaced by ten, so a new kind can sit between two existing ones
/// without renumbering; zero is the default for an unset field.
/// </summary>
public enum WorkerIdentityMatchKind
{
	Unknown = 0,
	Exact = 10,
	Strong = 15,
	Similar = 20,
	Probable = 25,
	Weak = 30,
	Conflict = 40,
	None = 50,
}

/// <summary>
/// Values rise with seriousness from Info to Error, so an ordered comparison of the numbers follows
/// that order.
/// </summary>
public enum WorkerIntakeSeverity
{
	Info = 0,
	Success = 10,
	Warning = 20,
	Blocked = 30,
	Error = 40,
	// Names callers use for the values above, and values they need beside them.
	OK = Success,
}

/// <summary>
/// Unknown is zero, so an outcome that was never assigned reads as Unknown rather than as a real
/// result.
/// </summary>
public enum WorkerIntakeOutcomeCode
{
	Unknown = 0,
	WorkerCreated = 10,
	ExistingWorkerLinked = 20,
	DuplicateFound = 30,
	MultiplePossibleMatches = 40,
	DestinationContractorRequired = 50,
	HostEmployeeConflict = 60,
	IdentityCorrectionRequired = 70,
	ReadyToPrintIdCard = 80,
	NoActionRequired = 90,
	Failed = 100,
	// Names callers use for the values above, and values they need beside them.
	WorkerReady = 5,
	WorkerCandidate = DuplicateFound,
	NeedsHumanDecision = MultiplePossibleMatches,
	ContractorSelectionRequired = DestinationContractorRequired,
	RejectedByValidation = IdentityCorrectionRequired,
	UniversalIdReady = ReadyToPrintIdCard,
}

public enum WorkerIntakeNextActionCode
{
	None = 0,
	CorrectIdentityFields = 10,
	ChooseWorkerCandidate = 20,
	ChooseDestinationContractor = 30,
	ConfirmExistingWorkerLink = 40,
	CreateWorker = 50,
	LinkExistingWorker = 60,
	CreateHostEmploymentRecord = 70,
	LinkHostEmployee = 80,
	SwitchHostEmploymentContractor = 90,
	PrintIdCard = 100,
	Reload = 110,
	AddAsNewHostEmployee = 120,
	CreateWorkerAnyway = 130,
	// Names callers use for the values above, and values they need beside them.
	OpenContractorMatch = ChooseDestinationContractor,
	UpgradeToWorker = CreateWorker,
	BeginEmploymentUnderSelectedContractor = CreateHostEmploymentRecord,
	LinkToSelectedEmployeeAndBeginEmployment = LinkHostEmployee,
	SwitchHostContractor = SwitchHostEmploymentContractor,
	CreateAnyway = CreateWorkerAnyway,
	Retry = 140,
	UpgradeToWorkerWithNewIdentityDetails = 150,
}
