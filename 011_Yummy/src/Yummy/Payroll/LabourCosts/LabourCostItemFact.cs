namespace Yummy.Payroll.LabourCosts;

using System;
using System.Collections.Generic;

/// <summary>
/// Represents one stage-neutral fact about a labour-cost item before it is
/// distributed, pivoted or converted to an estimated cost-centre rate.
/// </summary>
/// <remarks>
/// <para><see cref="Cost" /> is a cost value rather than an hourly rate.</para>
/// <para>
/// Live session items carry a positive session identifier in their
/// <see cref="Provenance" /> for matching a later committed payroll.
/// </para>
/// </remarks>
public sealed record LabourCostItemFact(
    LabourCostProvenance Provenance,
    int EmployeeId,
    string? EmployeeName,
    int EmployerId,
    string? EmployerName,
    int? RecruiterId,
    DateTime? WorkDate,
    int CostTypeId,
    string? CostTypeName,
    string? SourceDescription,
    int? ActivityId,
    string? ActivityName,
    string? DivisionCode,
    string? DivisionName,
    string? DivisionCostCentreCode,
    int? LocationId,
    string? State,
    string? Region,
    string? LocationName,
    string? LocationCostCentreCode,
    string? OrgCode,
    string? Category,
    string? GlCode,
    decimal? Quantity,
    decimal? Rate,
    decimal Cost,
    string? UnitName,
    string? UnitMeasure,
    decimal? HoursWorked,
    string? EmployeeBasis,
    string? EmployeeLevel,
    IReadOnlyList<LabourCostFactWarning> Warnings) : IPayCost;
