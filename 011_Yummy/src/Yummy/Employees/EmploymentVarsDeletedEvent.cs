/*
 * Records that an employee's employment vars at one effective date were deleted, on event stream
 * 10 unless another is given, and Envelop wraps it with org, user and station details.
 */
using Yummy;
using Yummy.Employees;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Event fired when employment vars deleted
/// </summary>
public record EmploymentVarsDeletedEvent(
    Guid Id,
    int EmployeeId,
    DateTime EffectiveDate,
    int EventStream = 10):IYummyEvent
{

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<EmploymentVarsDeletedEvent>.Create(this, orgCode, username,stationName);
    }
}
