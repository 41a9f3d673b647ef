/*
 * Carries a request, gated by the people.payroll permission, to shift an employee's pay transition
 * from one effective date to another. Envelop wraps it with org, user and station context, and
 * Accept turns it into a date-changed event.
 */
using System.Runtime.CompilerServices;
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

[CommandPermission("people.payroll")]
public sealed record MoveEmploymentPayTransitionCommand(
    Guid Id,
    int EmployeeId,
    DateTime OldEffectiveDate,
    DateTime NewEffectiveDate) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<MoveEmploymentPayTransitionCommand>.Create(
            this,
            orgCode,
            username,
            stationName,
            aggregateId: null);
    }

    public EmploymentVarsEffectiveDateChangedEvent Accept()
    {
        // Both dates pass through as given, time of day included.
        return new EmploymentVarsEffectiveDateChangedEvent(
            Id,
            EmployeeId,
            OldEffectiveDate,
            NewEffectiveDate
        );
    }
}
