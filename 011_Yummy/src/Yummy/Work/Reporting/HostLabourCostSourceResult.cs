using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Payroll.LabourCosts;

namespace Yummy.Work.Reporting;

/// <summary>
/// Payroll source result produced from an authoritative host-schema projection.
/// It carries payroll-ready bridge items only; no accounting identifiers or totals are emitted here.
/// </summary>
public sealed record HostLabourCostSourceResult(
    RecordedWorkReportScope Scope,
    string SourceStage,
    string CalculationVersion,
    DateTimeOffset ObservedAt,
    IReadOnlyList<HostLabourCostPayItem> Items)
{
    /// <summary>Payroll always consumes either a reconciled Work result or a committed Payslip result.</summary>
    public WorkerSessionPayCalculationStage CalculationStage { get; init; } = WorkerSessionPayCalculationStage.PayrollReady;

    /// <summary>Validates the source is complete enough for the stable pay-item bridge.</summary>
    public void Validate()
    {
        // Validating the scope first lets a scope problem surface before the general completeness
        // message.
        Scope?.Validate();
        if (Scope is null || string.IsNullOrWhiteSpace(SourceStage) || string.IsNullOrWhiteSpace(CalculationVersion) || Items is null)
            throw new InvalidOperationException("A complete payroll-ready host-labour source result is required.");
        // A null row and a row without a pay item are both rejected.
        if (Items.Any(item => item?.PayItem is null))
            throw new InvalidOperationException("Every host-labour source row requires a generated pay item.");
        if (!Enum.IsDefined(CalculationStage))
            throw new InvalidOperationException("A recognised host-labour calculation stage is required.");
    }
}

/// <summary>Host-owned Work and Payslip sources. Payroll does not query either collection.</summary>
public sealed record HostLabourCostReconciliationSource(
    RecordedWorkReportScope Scope,
    HostLabourCostSourceResult Work,
    HostLabourCostSourceResult Payslips)
{
    public IReadOnlyList<HostLabourCostSourceResult> HostWork { get; init; } = Array.Empty<HostLabourCostSourceResult>();
    public bool IncludesOriginalHostWork { get; init; }

    /// <summary>Validates both sources use the same scope and preserved boundary representation.</summary>
    public void Validate()
    {
        Scope?.Validate();
        Work?.Validate();
        Payslips?.Validate();
        // The null and scope checks run after the sub-validations, so a malformed Work or Payslips
        // result throws its own message first.
        if (Scope is null || Work is null || Payslips is null || !SameScope(Scope, Work.Scope) || !SameScope(Scope, Payslips.Scope))
            throw new InvalidOperationException("Work and Payslips must use the same host-labour scope.");
        // Work must be at the payroll-ready stage and Payslips at the committed stage; swapping
        // the two sources fails here even when their scopes match.
        if (Work.CalculationStage != WorkerSessionPayCalculationStage.PayrollReady || Payslips.CalculationStage != WorkerSessionPayCalculationStage.CommittedPayroll)
            throw new InvalidOperationException("Host-labour reconciliation requires Work and Payslips sources.");
        // Null HostWork entries are rejected before the loop, so each remaining source can be
        // validated without a null check.
        if (HostWork is null || HostWork.Any(source => source is null || source.CalculationStage != WorkerSessionPayCalculationStage.PayrollReady))
            throw new InvalidOperationException("Original Host Work sources must be payroll-calculated Work.");
        foreach (var source in HostWork)
            source.Validate();
    }

    private static bool SameScope(RecordedWorkReportScope expected, RecordedWorkReportScope? actual)
    {
        // SameScope compares normalized copies, so a scope that differs only in the form Normalize
        // removes still counts as the same scope.
        expected = expected.Normalize();
        actual = actual?.Normalize();
        // Org codes compare case-insensitively, but contractor ids must match element by element
        // in the same order.
        return actual is not null &&
            string.Equals(expected.OrgCode, actual.OrgCode, StringComparison.OrdinalIgnoreCase) &&
            expected.PeriodStart == actual.PeriodStart && expected.PeriodEnd == actual.PeriodEnd &&
            expected.ContractorIds.SequenceEqual(actual.ContractorIds);
    }
}
