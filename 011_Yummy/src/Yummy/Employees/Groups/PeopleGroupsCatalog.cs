/*
 * Defines the member shape used by people groups and the string ids of those groups; an
 * organisation-scoped member adds an organisation code.
 */
namespace Yummy.Employees.Groups;

using Yummy.Types.Attributes;

public interface IPeopleGroupMember
{
	int EmployeeId { get; }
	string DisplayName { get; }
	string? EmployerName { get; }
	/// <summary>
	/// Employer name and worker id are nullable, so a member need not have either.
	/// </summary>
	long? WorkerId { get; }
}

public interface IOrganisationScopedPeopleGroupMember : IPeopleGroupMember
{
	string OrganisationCode { get; }
}

/// <summary>
/// Ids are kebab-case strings; code comparing against an old value stops matching once a value is
/// changed.
/// </summary>
public static class PeopleGroupIds
{
	public const string CreatedOn = "created-on";
	public const string MissingTfn = "missing-tfn";
	public const string MissingEmail = "missing-email";
	public const string MissingDob = "missing-dob";
	public const string MissingMemberNumber = "missing-member-number";
	public const string MissingSuperFund = "missing-super-fund";
	public const string EmploymentTimelineIssues = "employment-timeline-issues";
	public const string HostPayDiscrepancies = "host-pay-discrepancies";
}
