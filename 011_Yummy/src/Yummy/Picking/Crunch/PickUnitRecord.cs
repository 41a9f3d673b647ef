/*
 * Immutable record of one pick unit's weights, container counts and container names.
 */
namespace Yummy.Picking.Crunch;

public record PickUnitRecord(
    string UnitName,
    string UnitDetail,
    decimal Kgs,
    decimal RubbishKgs,
    decimal OuterCount,
    decimal InnerCount,
    string OuterContainerName,
    string InnerContainerName
);
