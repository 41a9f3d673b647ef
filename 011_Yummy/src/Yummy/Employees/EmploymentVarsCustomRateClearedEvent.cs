using Yummy;
using Yummy.Employees;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Event fired when custom rates are cleared (reverted to defaults)
/// </summary>
public record EmploymentVarsCustomRateClearedEvent(
    Guid Id,
    int EmployeeId,
    DateTime EffectiveDate,
    int EventStream = 10):IYummyEvent
{

    /// <summary>
    /// EventStream defaults to 10 like the other employment vars events unless a caller passes
    /// another value.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<EmploymentVarsCustomRateClearedEvent>.Create(this, orgCode, username,stationName);
    }
}
