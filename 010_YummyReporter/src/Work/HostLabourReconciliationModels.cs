/*
 * Holds the result of comparing host work, imported work and payslip amounts: a comparison source
 * paired with per-day rows, and a check that both are present.
 */
using System;
using System.Collections.Generic;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

public sealed record HostLabourReconciliationReport(
    HostLabourCostReconciliationSource Source,
    IReadOnlyList<HostLabourReconciliationRow> Rows)
{
    public void Validate()
    {
        // The source's own checks run first; a null source skips them and is caught by the test
        // below.
        Source?.Validate();
        // An empty row list passes; only a missing part throws.
        if (Source is null || Rows is null)
            throw new InvalidOperationException("A complete Host Work, imported Work and Payslips comparison is required.");
    }
}

/// <summary>
/// Among the amount columns, PayslipDifference alone is non-nullable.
/// </summary>
public sealed record HostLabourReconciliationRow(
    DateTime WorkDate,
    string OrgCode,
    string HostOrgCode,
    int? ContractorId,
    string ContractorName,
    int? EmployerId,
    string ComparisonKey,
    string DivisionCode,
    int? ActivityId,
    string ActivityName,
    int? LocationId,
    string LocationName,
    string PayOutcome,
    string HostRates,
    string ImportedRates,
    string PayslipRates,
    decimal? HostWorkAmount,
    decimal? ImportedWorkAmount,
    decimal? ImportDifference,
    decimal? PayslipAmount,
    decimal PayslipDifference,
    string Status,
    int HostWorkLineCount,
    int ImportedWorkLineCount,
    int PayslipLineCount);
