/*
 * Defines two punnet events, an allocation and its confirmation as packed, each able to wrap
 * itself in an envelope with org, user and station details.
 */
using Yummy.Types;

namespace Yummy.Packing;
public record PunnetsAllocatedEvent(Guid Id, int SequenceNumber, int EmployeeId, int PunnetTypeId, int LocationId, DateTime AllocatedAt, int QuantityAllocated, int EventStream = 50)
	: IYummyEvent
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) =>
		Envelope<PunnetsAllocatedEvent>.Create(this, orgCode, username, stationName, null);
}

/// <summary>
/// Points back to the allocation through AllocationGuid and to the packing record through
/// PackingPunnetsId.
/// </summary>
public record PunnetAllocationPackedEvent(Guid Id, Guid AllocationGuid, int EmployeeId, int PunnetTypeId, int LocationId, int SequenceNumber, DateTime ConfirmedAt, int QuantityConfirmed, Guid PackingPunnetsId, int EventStream = 50)
	: IYummyEvent
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) =>
		Envelope<PunnetAllocationPackedEvent>.Create(this, orgCode, username, stationName, null);
}
