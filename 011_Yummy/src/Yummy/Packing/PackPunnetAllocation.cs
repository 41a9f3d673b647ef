/*
 * Immutable record pairing one punnet allocation's allocated quantity and time with its confirmed
 * quantity and time.
 */
using System;

namespace Yummy.Packing;

public record PackPunnetAllocation(
    int? Id,
    Guid AllocationGuid,
    int SequenceNumber,
    int EmployeeId,
    int PunnetTypeId,
    int LocationId,
    DateTime AllocatedAt,
    int QuantityAllocated,
    DateTime ConfirmedAt,
    int QuantityConfirmed,
    Guid PackingPunnetsId
);
