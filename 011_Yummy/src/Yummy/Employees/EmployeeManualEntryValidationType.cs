/*
 * Identifier kinds for manual entry validation, numbered 0 to 2.
 */
namespace Yummy.Employees;

public enum EmployeeManualEntryValidationType
{
	EmployeeId = 0,
	WorkerCode = 1,
	TagNumber = 2
}
