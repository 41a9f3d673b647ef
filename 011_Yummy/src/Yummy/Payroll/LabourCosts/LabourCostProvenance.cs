using System;

namespace Yummy.Payroll.LabourCosts;

/// <summary>Describes where a labour cost value came from.</summary>
public sealed record LabourCostProvenance(
    LabourCostSourceStage Stage,
    string SourceName,
    string CalculationVersion,
    DateTimeOffset ObservedAt,
    string SourceWatermark,
    LabourCostDateBasis DateBasis,
    int? SessionId,
    int? PayslipId,
    int? PayslipItemId);
