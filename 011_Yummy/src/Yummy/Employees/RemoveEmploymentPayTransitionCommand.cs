/*
 * Carries a people.payroll request to delete an employee's pay transition at one effective date.
 * Envelop wraps it with caller context and no aggregate id, and Accept yields the matching deleted
 * event.
 */
using System.Runtime.CompilerServices;
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

[CommandPermission("people.payroll")]
public sealed record RemoveEmploymentPayTransitionCommand(
    Guid Id,
    int EmployeeId,
    DateTime EffectiveDate) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<RemoveEmploymentPayTransitionCommand>.Create(
            this,
            orgCode,
            username,
            stationName,
            aggregateId: null);
    }

    public EmploymentVarsDeletedEvent Accept()
    {
        // EffectiveDate is copied unchanged, so any time component stays on the event.
        return new EmploymentVarsDeletedEvent(
            Id,
            EmployeeId,
            EffectiveDate
        );
    }
}
