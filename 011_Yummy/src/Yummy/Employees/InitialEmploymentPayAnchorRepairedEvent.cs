/*
 * Records a repair of an employee's initial pay anchor from a start date and contractor, wrapped
 * in an envelope with org, user and station.
 */
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Its fields and default EventStream match EmploymentPayAnchorInitializedEvent.
/// </summary>
public sealed record InitialEmploymentPayAnchorRepairedEvent(
    Guid Id,
    int EmployeeId,
    DateTime EmploymentStartDate,
    int ContractorId,
    int EventStream = (int)StreamEvents.EmploymentPayAnchorInitialized)
        : IYummyEvent
{
    public IEnvelope Envelop(
        string orgCode,
        string username,
        string stationName)
        => Envelope<InitialEmploymentPayAnchorRepairedEvent>.Create(
            this,
            orgCode,
            username,
            stationName);
}
