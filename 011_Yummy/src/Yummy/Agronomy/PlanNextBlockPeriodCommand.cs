/*
 * Records that describe planned values for a block's next period, each tied to a source block and
 * a field number.
 */
namespace Yummy.Agronomy;

public sealed record PlannedBlockPeriodValues(
    string Name,
    int LocationId,
    Guid CultivarGuid,
    int? PlantCount,
    DateTime? PlantedAt,
    Guid? GrowerId,
    float? Area
);

public sealed record PlanNextBlockPeriodItem(
    int SourceBlockId,
    int FieldNumber,
    PlannedBlockPeriodValues Values
);
