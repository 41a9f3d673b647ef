/*
 * Validates a pay setup for one employee at an effective date.
 */
namespace Talredex.Workplace.Employment;

public interface IEmploymentPaySetupPolicy
{
	IReadOnlyList<EmploymentTimelineIssue> Validate(
		EmploymentPaySetup setup,
		int employeeId,
		DateTime effectiveDate);
}
