/*
 * Event carrying employee, contractor, entitlement type and accrual ids for a deleted zero
 * entitlement; Envelop wraps it with org, user and station.
 */
using Yummy.Types;

namespace Yummy.Employees;

public record EmployeeEntitlementZeroDeletedEvent(Guid Id, int EmployeeId, int ContractorId, int EntitlementTypeId, int AccrualId, int EventStream = 10): IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) 
        => Envelope<EmployeeEntitlementZeroDeletedEvent>.Create(this, orgCode, username, stationName);
}
