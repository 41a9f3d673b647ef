/*
 * Lists the shared Performance components that have settings editors. Each entry pairs a component
 * key, title and description with a factory that builds the editor around a change callback, and
 * CreateEditors runs every factory with one shared callback.
 */
namespace ZensaRix.Setup;

public sealed record PerformanceSharedComponentSettingsDescriptor(
    string ComponentKey,
    string Title,
    string Description,
    Func<Action, IPerformanceSharedComponentSettingsEditor> CreateEditor);

public static class PerformanceSharedComponentSettingsCatalog
{
    /// <summary>
    /// The order of this list sets the order in which CreateEditors yields the editors.
    /// </summary>
    public static IReadOnlyList<PerformanceSharedComponentSettingsDescriptor> All { get; } =
    [
        new(
            ComponentKey: "ranking.picking-detailed",
            Title: "Detailed Picking ranking",
            Description: "Choose the initial ordering for the detailed Picking worker list.",
            CreateEditor: changed => new DetailedPickingRankingSettingsEditor(changed)),
        new(
            ComponentKey: "action.worker-snap-time",
            Title: "Worker snap/time",
            Description: "Choose which session context appears above the worker clock tools.",
            CreateEditor: changed => new WorkerSnapTimeSettingsEditor(changed)),
        new(
            ComponentKey: "action.mini-piece-rate-calculator",
            Title: "Calculator",
            Description: "Choose how the mini piece-rate calculator prefills its working inputs.",
            CreateEditor: changed => new MiniPieceRateCalculatorSettingsEditor(changed))
    ];

    /// <summary>
    /// The result is deferred: each enumeration runs the factories again and builds new editor
    /// instances, all of which invoke the same changed action.
    /// </summary>
    public static IEnumerable<IPerformanceSharedComponentSettingsEditor> CreateEditors(Action changed)
        => All.Select(descriptor => descriptor.CreateEditor(changed));
}
