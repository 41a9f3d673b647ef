
/*
 * Enumerations for employment timeline changes, issue severities, issue codes and repair kinds.
 * Every member's value is 1 or higher, so the default value 0 of any of these enums matches no
 * named member.
 */
namespace Talredex.Workplace.Employment;

public enum EmploymentTimelineChangeKind
{
	AddEmployment = 1,
	UpdateEmployment = 2,
	RemoveEmployment = 3,
	AddPayTransition = 4,
	UpdatePayTransition = 5,
	RemovePayTransition = 6,
}

public enum EmploymentTimelineIssueSeverity
{
	/// <summary>
	/// Error (2) is numerically above Warning (1), so severities can be ordered by their values.
	/// </summary>
	Warning = 1,
	Error = 2,
}

public enum EmploymentTimelineIssueCode
{
	InvalidEmployee = 1,
	InvalidContractor = 2,
	InvalidEmployer = 3,
	InvalidEmploymentDates = 4,
	EmploymentOverlap = 5,
	EmploymentNotFound = 6,
	EmploymentAmbiguous = 7,
	MissingPayAnchor = 8,
	PayTransitionOutsideEmployment = 9,
	PayTransitionCollision = 10,
	InvalidTaxType = 11,
	InvalidEmploymentBasis = 12,
	InvalidClassificationLevel = 13,
	InvalidHourlyRateBase = 14,
	InvalidCorrectionPeriod = 15,
	RedundantPayTransition = 16,
	PayTransitionsWouldFallOutsideEmployment = 17,
	PayTransitionNotFound = 18,
	PayAnchorRequiresEmploymentCommand = 19,
	RecordedWorkOutsideEmployment = 20,
}

public enum EmploymentTimelineRepairKind
{
	InitializePayAnchor = 1,
	RepairInitialPayAnchor = 2,
	MaterializeLegacyEmployment = 3,
	ExpandEmploymentToRecordedWork = 4,
	ExtendEmploymentToRecordedWork = 5,
	RemoveRedundantPayTransition = 6,
	// Names the planner's proposals and the employment screens use for the kinds above.
	CreateInitialPayAnchor = InitializePayAnchor,
	/// <summary>
	/// Each alias has the same value as its target. ToString may therefore return either name, and
	/// a switch that lists an alias and its target as separate cases fails to compile because they
	/// are duplicate case labels.
	/// </summary>
	MissingInitialPayAnchor = InitializePayAnchor,
	InitialPayAnchorNeedsCorrection = RepairInitialPayAnchor,
	ConstructInitialEmployment = MaterializeLegacyEmployment,
	MissingExplicitEmployment = MaterializeLegacyEmployment,
	CreateFirstPeriodWithAnchor = MaterializeLegacyEmployment,
	WorkPrecedesEmployment = ExpandEmploymentToRecordedWork,
	WorkFollowsTerminiation = ExtendEmploymentToRecordedWork,
	ExactRedundantPayTransition = RemoveRedundantPayTransition,
}
