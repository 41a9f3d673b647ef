/*
 * Describes a request to delete an employee's employment vars at one effective date, and Accept
 * converts it into the deleted event.
 */
using Talredex.Security;
using Yummy;
using Yummy.Employees;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Command to delete employment vars
/// </summary>
[CommandPermission("people.payroll", false)]
public record DeleteEmploymentVarsCommand(
    Guid Id,
    int EmployeeId,
    DateTime EffectiveDate):IYummyCommand
{

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<DeleteEmploymentVarsCommand>.Create(this, orgCode, username,stationName);
    }
    
    public EmploymentVarsDeletedEvent Accept()
    {
        // Id, employee and date pass through unchanged, and EventStream takes its default of 10.
        return new EmploymentVarsDeletedEvent(Id, EmployeeId, EffectiveDate);
    }
}
