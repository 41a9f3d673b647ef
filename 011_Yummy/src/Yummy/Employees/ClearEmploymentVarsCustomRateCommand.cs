/*
 * Describes a request to clear an employee's custom rates as of one effective date, and Accept
 * converts it into the cleared event.
 */
using Talredex.Security;
using Yummy;
using Yummy.Employees;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Command to clear custom rates, reverting to default rates
/// </summary>
[CommandPermission("people.payroll", false)]
public record ClearEmploymentVarsCustomRateCommand(
    Guid Id,
    int EmployeeId,
    DateTime EffectiveDate):IYummyCommand
{

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // Wraps this command with the org code, username and station name supplied by the caller.
        return Envelope<ClearEmploymentVarsCustomRateCommand>.Create(this, orgCode, username,stationName);
    }
    
    public EmploymentVarsCustomRateClearedEvent Accept()
    {
        return new EmploymentVarsCustomRateClearedEvent(Id, EmployeeId, EffectiveDate);
    }
}
