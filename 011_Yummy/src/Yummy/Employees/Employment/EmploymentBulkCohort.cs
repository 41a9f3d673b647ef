/*
 * Cohorts for bulk employment work, numbered 0 to 2; RecentlyActive is the default.
 */
namespace Yummy.Employees.Employment;

public enum EmploymentBulkCohort
{
	RecentlyActive = 0,
	RecentlyCreated = 1,
	SelectedWorkers = 2
}
