/*
 * Scope values for a suppression rule: Contractor 0, Worker 1, Employee 2.
 */
namespace Yummy.Dashboard;

public enum AwolSuppressionRuleScope
{
	Contractor = 0,
	Worker = 1,
	Employee = 2
}
