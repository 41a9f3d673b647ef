/*
 * Codes start at 1, so the default value 0 matches no member.
 */
namespace Yummy.Employees;

public enum FastIdReadinessCode
{
	ReadyToPrint = 1,
	TemporaryIdentity = 2,
	NeedsDecision = 3,
	Blocked = 4
}
