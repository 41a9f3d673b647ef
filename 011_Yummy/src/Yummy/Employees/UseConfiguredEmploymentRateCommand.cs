/*
 * Carries a people.payroll request to clear an employee's custom pay rate at an effective date.
 * Envelop adds caller context, and Accept produces the custom-rate-cleared event.
 */
using System.Runtime.CompilerServices;
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

[CommandPermission("people.payroll")]
public sealed record UseConfiguredEmploymentRateCommand(
    Guid Id,
    int EmployeeId,
    DateTime EffectiveDate) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<UseConfiguredEmploymentRateCommand>.Create(
            this,
            orgCode,
            username,
            stationName,
            aggregateId: null);
    }

    public EmploymentVarsCustomRateClearedEvent Accept()
    {
        // The event reuses the command Id and keeps EffectiveDate with its time of day intact.
        return new EmploymentVarsCustomRateClearedEvent(
            Id,
            EmployeeId,
            EffectiveDate
        );
    }
}
