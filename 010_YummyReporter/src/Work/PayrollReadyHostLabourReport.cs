/*
 * Defines the row shape for payroll-ready host-labour output and a report that pairs those rows
 * with their source result. Validate first runs the source's own validation, then requires both
 * parts to be present and every row's org code and contractor id to lie within the source scope.
 */
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

public sealed record PayrollReadyHostLabourRow(
    string SourceStage,
    string OrgCode,
    string HostOrgCode,
    DateTime WorkDate,
    int ContractorId,
    string ContractorName,
    string DivisionCode,
    int? ActivityId,
    string ActivityName,
    int? LocationId,
    string LocationName,
    string PayOutcome,
    int PayItemTypeId,
    string PayItemTypeName,
    string UnitName,
    string QuantityBasis,
    decimal? Rate,
    int WorkerCount,
    int SessionCount,
    int SourceLineCount,
    decimal? Quantity,
    decimal? PayableHours,
    decimal CalculatedAmount,
    decimal RoundingAdjustment,
    bool IsFloored)
{
    /// <summary>
    /// Declared outside the positional list, so it is not a constructor argument and is set through
    /// an object initializer or a with-expression.
    /// </summary>
    public int? EmployerId { get; init; }
}

/// <summary>
/// Blueprint-owned final output shape for contractor pay calculation and payroll bridge export.
/// </summary>
public sealed record PayrollReadyHostLabourReport(
    HostLabourCostSourceResult Source,
    IReadOnlyList<PayrollReadyHostLabourRow> Rows)
{
    public void Validate()
    {
        Source?.Validate();
        // A null Source skips the conditional Validate call above and then throws here.
        if (Source is null || Rows is null)
            throw new InvalidOperationException(
                "A complete payroll-ready host-labour report is required.");

        // An empty Rows list passes. Only OrgCode is compared, not HostOrgCode, so a row for
        // contractor 7 fails when the scope holds only 5 and 6.
        if (Rows.Any(row =>
                row.OrgCode != Source.Scope.OrgCode
                || !Source.Scope.ContractorIds.Contains(row.ContractorId)))
            throw new InvalidOperationException(
                "Host-labour rows must remain inside the requested scope.");
    }
}
