using Talredex.Workplace.Employment;

namespace Yummy.Employees.Groups;

/// <summary>
/// People-group row describing an employee's employment timeline issues and any proposed repair.
/// </summary>
public sealed record EmploymentTimelineIssueRow(
	string OrganisationCode,
	int EmployeeId,
	string FirstName,
	string LastName,
	string KnownAs,
	string ContractorName,
	string RecruiterName,
	long? WorkerId,
	string IssueSummary,
	DateTime? FirstAffectedDate,
	DateTime? EmploymentStartDate,
	DateTime? CurrentPayEffectiveDate,
	int IssueCount,
	int? EmployerId = null,
	DateTime? WorkDate = null,
	bool CanRepairMissingHostEmployment = false,
	string? IssueCodes = null,
	DateTime? ProposedEmploymentStartDate = null,
	string? RepairSummary = null,
	bool CanRepairLocalMissingEmployment = false,
	bool CanExpandEmploymentToRecordedWork = false,
	int? EmploymentContractorId = null,
	LocalEmploymentRepairAction RepairAction = LocalEmploymentRepairAction.None,
	DateTime? ProposedEmploymentTerminationDate = null,
	DateTime? ProposedPayTransitionDate = null)
	: PeopleGroupRowBase(EmployeeId, FirstName, LastName, KnownAs, ContractorName, RecruiterName, WorkerId),
		IOrganisationScopedPeopleGroupMember;
