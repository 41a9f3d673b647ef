/*
 * Immutable report filter of a date range, employee ids and a contractor name that defaults to
 * null.
 */
using System;
using System.Collections.Generic;

namespace NorraRel.Farm.Contracts
{
    public sealed record PickingHistoryReportFilter(
        DateOnly StartDate,
        DateOnly EndDate,
        IReadOnlyList<int> EmployeeIds,
        string? ContractorName = null);
}
