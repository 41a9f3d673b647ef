using Yummy;
using Yummy.Employees;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Event fired when employment vars effective date is changed
/// </summary>
public record EmploymentVarsEffectiveDateChangedEvent(
    Guid Id,
    int EmployeeId,
    DateTime OldEffectiveDate,
    DateTime NewEffectiveDate,
    int EventStream = 10):IYummyEvent
{

    /// <summary>
    /// Wraps the event with the same org, user and station details a command would carry.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<EmploymentVarsEffectiveDateChangedEvent>.Create(this, orgCode, username,stationName);
    }
}
