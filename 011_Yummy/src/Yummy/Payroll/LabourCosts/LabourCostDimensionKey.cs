namespace Yummy.Payroll.LabourCosts;

/// <summary>
/// Complete comparison-safe labour-cost dimensions. Names are snapshots, not join keys.
/// </summary>
public sealed record LabourCostDimensionKey(
    string DivisionCode,
    string? DivisionName,
    string DivisionCostCentreCode,
    int? LocationId,
    string? State,
    string? Region,
    string? LocationName,
    string LocationCostCentreCode,
    string OrgCode,
    string Category,
    string GlCode,
    int? ActivityId,
    string? ActivityName,
    int CostTypeId,
    string CostTypeName);
