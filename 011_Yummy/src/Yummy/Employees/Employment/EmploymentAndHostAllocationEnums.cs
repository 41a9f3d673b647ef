
/*
 * Enums for employment attention actions and for host allocation gap kinds, identity sources, and
 * forward and reverse resolutions. Several members are aliases that share another member's value,
 * so both names compare equal and ToString may give either name.
 */
namespace Yummy.Employees.Employment;

public enum EmploymentAttentionAction
{
	None = 0,
	SetInitialConditions = 1,
	AdjustEmploymentStart = 2,
	ExtendEmployment = 3,
	RemoveRedundantPayTransition = 4,
	ReviewEmploymentHistory = 5,
	BeginEmployment = 6,
	CorrectEmploymentAssignment = 7,
	RepairInitialPayAnchor = 8,
	MaterializeLegacyEmployment = 9
}

/// <summary>
/// Values step by 10. HomeEmployeeRequired, IdentityReviewRequired and WorkerLinkConflict each
/// alias the member just above them.
/// </summary>
public enum HostAllocationHomeGapKind
{
	MissingCentralLink = 10,
	MissingHomeEmployee = 20,
	HomeEmployeeRequired = MissingHomeEmployee,
	MissingWorkerId = 30,
	AmbiguousIdentity = 40,
	InsufficientIdentity = 50,
	IdentityReviewRequired = InsufficientIdentity,
	ConflictingWorkerLink = 60,
	WorkerLinkConflict = ConflictingWorkerLink
}

public enum HostAllocationIdentityCandidateSource
{
	HomeEmployee = 10,
	Worker = 20,
	HomeEmployeeAndWorker = 30,
	HomeAndWorker = HomeEmployeeAndWorker
}

public enum HostAllocationResolution
{
	Automatic = 0,
	SwitchExistingHostEmployeeToSelectedContractor = 1,
	CreateHostEmploymentRecord = 2,
	AddAsNewHostEmployee = 3,
	UpdateExistingHostEmployeeAndCreateEmployment = 4
}

/// <summary>
/// LinkByIdentity aliases 10 and CreateIdentityAndLink aliases 20, while Automatic stays at 0 and
/// so is the default.
/// </summary>
public enum HostAllocationReverseResolution
{
	Automatic = 0,
	LinkExistingWorker = 10,
	LinkByIdentity = LinkExistingWorker,
	CreateWorkerAndHomeEmployee = 20,
	CreateIdentityAndLink = CreateWorkerAndHomeEmployee,
	CreateSeparateWorkerAndHomeEmployee = 30,
	CreateHomeEmployeeForExistingWorker = 40
}
