/*
 * Describes a request to move an employee's employment vars from one effective date to another,
 * and Accept turns it into the matching date-changed event.
 */
using Talredex.Security;
using Yummy;
using Yummy.Employees;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Command to change the effective date of employment vars
/// </summary>
[CommandPermission("people.payroll", false)]
public record ChangeEmploymentVarsEffectiveDateCommand(
    Guid Id,
    int EmployeeId,
    DateTime OldEffectiveDate,
    DateTime NewEffectiveDate):IYummyCommand
{

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<ChangeEmploymentVarsEffectiveDateCommand>.Create(this, orgCode, username,stationName);
    }
    
    public EmploymentVarsEffectiveDateChangedEvent Accept()
    {
        // The event keeps the command's Id and both dates, and since EventStream is not passed it
        // takes its default of 10.
        return new EmploymentVarsEffectiveDateChangedEvent(Id, EmployeeId, OldEffectiveDate, NewEffectiveDate);
    }
}
