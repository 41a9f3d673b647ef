/*
 * Preserve and SetCustom alias NoChange and SetCustomRate, sharing values 0 and 2.
 */
namespace Yummy.Employees.Employment;

public enum EmploymentConditionRateAction
{
	NoChange = 0,
	Preserve = NoChange,
	UseConfiguredRate = 1,
	SetCustomRate = 2,
	SetCustom = SetCustomRate
}
