/*
 * Immutable command record holding one contractor's payday super run inputs; the anchor pay-period
 * dates may be null, while the other dates are required.
 */
using System;

namespace Talredex.Super;

public record BuildPaydaySuperRunCommand(
    Guid MessageGuid,
    int ContractorId,
    PaydaySuperRunType RunType,
    DateOnly? AnchorPayPeriodStart,
    DateOnly? AnchorPayPeriodEnd,
    DateOnly LiabilityStartDate,
    DateOnly LiabilityEndDate,
    DateOnly PaymentDate) : ICommand;
