/*
 * A payroll command that carries the desired pay transitions for the employment identified by
 * employee, expected employer and start date. It only holds this data and wraps itself in an
 * envelope for sending.
 */
using Talredex.Workplace.Employment;

namespace Yummy.Employees;

using Talredex.Security;
using System;
using Yummy.Types;

[CommandPermission("people.payroll", Scope = false, Note = "Reconcile a payment timeline (transitions) for an employment record, adding/editing/removing pay-span boundaries.")]
public sealed record ReconcileEmploymentPayTimelineCommand(
	Guid Id,
	int EmployeeId, 
	int ExpectedEmployerId, 
	DateTime EmploymentStartDate, 
	EmploymentPayTransition[] DesiredTransitions
) : IYummyCommand
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<ReconcileEmploymentPayTimelineCommand>.Create(this, orgCode, username, stationName);
}
