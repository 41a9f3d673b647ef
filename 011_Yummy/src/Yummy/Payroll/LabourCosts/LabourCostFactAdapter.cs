/*
 * Turns one PayItemFlat into a LabourCostItemFact by checking its context, reducing the lineage
 * identifiers to positive-or-null values, and collecting warnings for a missing work date or
 * stage-specific lineage. It then pairs a provenance record built from the context with the item's
 * descriptive and cost fields, copied as they are.
 */
namespace Yummy.Payroll.LabourCosts;

using System;
using System.Collections.Generic;

/// <summary>
/// Adapts an existing <see cref="PayItemFlat" /> to the explicit
/// stage-neutral cost fact required by labour-cost estimation.
/// </summary>
public static class LabourCostFactAdapter
{
    /// <summary>
    /// Adapts a <see cref="PayItemFlat" /> without changing its cost value.
    /// Missing optional data produces quality warnings.
    /// </summary>
    public static LabourCostItemFact FromPayItemFlat(
        PayItemFlat item,
        LabourCostFactContext context)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentNullException.ThrowIfNull(context);
        context.Validate();

        // Zero and negative identifiers count as absent, so a SessionId of 0 becomes null and can
        // trigger the live lineage warning below.
        int? sessionId = PositiveOrNull(item.SessionId);
        int? payslipId = PositiveOrNull(item.PayslipId);
        int? payslipItemId = PositiveOrNull(item.PayslipItemId);
        List<LabourCostFactWarning> warnings = [];

        if (item.WorkDate is null)
        {
            warnings.Add(new LabourCostFactWarning(
                LabourCostFactWarningCode.MissingWorkDate,
                "The source item has no declared work date."));
        }

        // Each stage checks only its own lineage key: live estimates need a session identifier,
        // and committed payroll needs a payslip-item identifier. Any other stage raises neither
        // warning.
        if (context.Stage == LabourCostSourceStage.LivePayableEstimate
            && sessionId is null)
        {
            warnings.Add(new LabourCostFactWarning(
                LabourCostFactWarningCode.MissingLiveSessionLineage,
                "The live payable item has no session identifier for later payroll matching."));
        }

        if (context.Stage == LabourCostSourceStage.CommittedPayroll
            && payslipItemId is null)
        {
            warnings.Add(new LabourCostFactWarning(
                LabourCostFactWarningCode.MissingCommittedItemLineage,
                "The committed payroll item has no persisted payslip-item identifier."));
        }

        // Provenance stores the normalised identifiers, never the raw non-positive values from the
        // item.
        LabourCostProvenance provenance = new(
            context.Stage,
            context.SourceName,
            context.CalculationVersion,
            context.ObservedAt,
            context.SourceWatermark,
            context.DateBasis,
            sessionId,
            payslipId,
            payslipItemId);

        // The employer identifier prefers SourceContractorId and falls back to ContractorId. The
        // recruiter identifier is always null here.
        return new LabourCostItemFact(
            provenance,
            item.EmployeeId,
            item.EmployeeName,
            item.SourceContractorId ?? item.ContractorId,
            item.EmployerName,
            null,
            item.WorkDate,
            item.CostTypeId,
            item.CostTypeName,
            item.SourceDescription,
            item.ActivityId,
            item.ActivityName,
            item.DivisionCode,
            item.DivisionName,
            item.DivisionCostCentreCode,
            item.LocationId,
            item.State,
            item.Region,
            item.LocationName,
            item.LocationCostCentreCode,
            item.OrgCode,
            item.Category,
            item.GlCode,
            item.Quantity,
            item.Rate,
            item.Cost,
            item.UnitName,
            item.UnitMeasure,
            item.HoursWorked,
            item.EmployeeBasis,
            item.EmployeeLevel,
            warnings.ToArray());
    }

    private static int? PositiveOrNull(int? value)
    {
        // Null fails the pattern, so it stays null. For example, 7 returns 7, while 0 and -3
        // return null.
        return value is > 0 ? value : null;
    }
}
