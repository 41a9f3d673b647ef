/*
 * Records that an employee's pay anchor was set from a start date and contractor, wrapped in an
 * envelope with org, user and station.
 */
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// InitializeEmploymentPayAnchorCommand.Accept builds it with the start date cut to midnight.
/// </summary>
public sealed record EmploymentPayAnchorInitializedEvent(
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
        => Envelope<EmploymentPayAnchorInitializedEvent>.Create(
            this,
            orgCode,
            username,
            stationName);
}
