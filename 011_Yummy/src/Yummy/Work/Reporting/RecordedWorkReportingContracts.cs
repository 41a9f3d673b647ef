/*
 * Defines the request, scope, execution policy and result records for recorded work reports.
 * Callers are expected to call Normalize before Validate: Normalize trims the code, drops time of
 * day and deduplicates contractor IDs, and Validate then rejects what remains invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Performance;

namespace Yummy.Work.Reporting;

public sealed record RecordedWorkReportScope(
    string OrgCode,
    DateTime PeriodStart,
    DateTime PeriodEnd,
    IReadOnlyList<int> ContractorIds)
{
    public const int MaximumDays = 31;
    /// <summary>
    /// A null contractor list becomes empty, which Validate then rejects. IDs are deduplicated and
    /// sorted, so [5, 2, 5] becomes [2, 5].
    /// </summary>
    public RecordedWorkReportScope Normalize() => this with { OrgCode = OrgCode?.Trim(), PeriodStart = PeriodStart.Date, PeriodEnd = PeriodEnd.Date, ContractorIds = (ContractorIds ?? []).Distinct().OrderBy(id => id).ToArray() };
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(OrgCode)) throw new InvalidOperationException("A Work-report organisation code is required.");
        // The range is inclusive. From the 1st to the 31st gives 30 + 1 = 31 days and passes,
        // while one more day gives 32 and is rejected.
        if (PeriodEnd.Date < PeriodStart.Date || (PeriodEnd.Date - PeriodStart.Date).Days + 1 > MaximumDays) throw new InvalidOperationException($"A Work-report scope must be an inclusive range of at most {MaximumDays} days.");
        // Zero counts as a valid contractor ID; only negative values are refused.
        if (ContractorIds is null || ContractorIds.Count == 0 || ContractorIds.Any(id => id < 0)) throw new InvalidOperationException("At least one non-negative historical contractor ID is required.");
    }
}

public sealed record RecordedWorkReportRequest(RecordedWorkReportScope Scope, WorkReportLens Lens)
{
    /// <summary>
    /// A null scope stays null here, so Validate reports it as missing.
    /// </summary>
    public RecordedWorkReportRequest Normalize() => this with { Scope = Scope?.Normalize() };
    public void Validate()
    {
        if (Scope is null) throw new InvalidOperationException("A Work-report scope is required.");
        Scope.Validate();
        // Rejects integers cast to the lens type that match no declared member.
        if (!Enum.IsDefined(Lens)) throw new InvalidOperationException("A recognised Work-report lens is required.");
    }
}

public sealed record RecordedWorkReportExecutionPolicy(WorkReportIntent Intent, RecordedWorkRateUsePolicy RateUsePolicy)
{
    public void Validate()
    {
        if (Intent is null || RateUsePolicy is null) throw new InvalidOperationException("Work-report intent and rate-use policy are required.");
        Intent.Validate();
    }
}

public sealed record RecordedWorkReportSourceResult(WorkReportCapabilityEnvelope Capabilities, RecordedWorkFactSet Facts);

public sealed record RecordedWorkReviewSummary(RecordedWorkFactReviewCode Code, string Message, int FactCount, int WorkerSessionCount);
