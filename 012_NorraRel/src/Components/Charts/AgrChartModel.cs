/*
 * Immutable chart description: a type string, its datasets and optional options.
 */
namespace NorraRel.Components.Charts;

public sealed record AgrChartModel(
    string Type,
    IReadOnlyList<AgrChartDataset> Datasets,
    AgrChartOptions? Options = null);
