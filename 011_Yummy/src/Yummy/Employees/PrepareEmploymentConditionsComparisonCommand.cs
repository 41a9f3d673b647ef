/*
 * A payroll command that asks for an employee's internal employment conditions to be set beside an
 * expected employer's. It holds only ids, has no event of its own, and can be wrapped for sending.
 */
using System;
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

[CommandPermission("people.payroll", Scope = false, Note = "Compute side-by-side conditions of an employee's internal employment record against an expected employer's, for review.")]
public sealed record PrepareEmploymentConditionsComparisonCommand(
	Guid Id,
	int HomeEmployeeId,
	int ExpectedEmployerId
) : IYummyCommand
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<PrepareEmploymentConditionsComparisonCommand>.Create(this, orgCode, username, stationName);
}
