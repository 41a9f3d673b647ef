/*
 * Provides the editors for two shared component settings: the worker snap/time session context
 * with its prefill sources, and the default sort of the detailed Picking ranking. Each editor
 * exposes fixed option lists, loads a shared component configuration into selected options, and
 * writes the selection back through ApplyTo as a new sub-configuration. The loading flag stays
 * raised for the duration of Load. Setters still raise change notifications then, but the changed
 * callback runs only for edits made afterwards.
 */
using System.Runtime.CompilerServices;
using Yummy.Types;

namespace ZensaRix.Setup;

/// <summary>
/// Pairs a stored value with display text. Because this is a record, two options compare equal when
/// Value, Title and Description all match.
/// </summary>
public sealed record PerformanceSettingOption<T>(T Value, string Title, string? Description = null);

public sealed class WorkerSnapTimeSettingsEditor
    : BindableBase, IPerformanceSharedComponentSettingsEditor
{
    /// <summary>
    /// Invoked after user edits; when it is null, edits go unreported.
    /// </summary>
    private readonly Action? changed;
    /// <summary>
    /// True only inside Load, so restoring saved values does not report the editor as changed.
    /// </summary>
    private bool loading;
    private bool showSessionInfo;
    private bool showFirstAndLastEvents;
    private PerformanceSettingOption<Yummy.App.MiniPieceRateTimeSource>? startSource;
    private PerformanceSettingOption<Yummy.App.MiniPieceRateTimeAggregation>? startAggregation;
    private PerformanceSettingOption<Yummy.App.MiniPieceRateTimeSource>? finishSource;
    private PerformanceSettingOption<Yummy.App.MiniPieceRateTimeAggregation>? finishAggregation;

    public WorkerSnapTimeSettingsEditor(Action? changed)
    {
        this.changed = changed;
        // Find matches configuration values against these lists, so every enum value a
        // configuration may hold must have an entry here or Load throws.
        TimeSources =
        [
            new(Yummy.App.MiniPieceRateTimeSource.Manual, "Blank / manual"),
            new(Yummy.App.MiniPieceRateTimeSource.DeclaredSession, "Declared session time"),
            new(Yummy.App.MiniPieceRateTimeSource.WorkerTimes, "Worker times"),
            new(Yummy.App.MiniPieceRateTimeSource.PerformanceEvents, "Performance events")
        ];
        Aggregations =
        [
            new(Yummy.App.MiniPieceRateTimeAggregation.Median, "Median"),
            new(Yummy.App.MiniPieceRateTimeAggregation.Average, "Average"),
            new(Yummy.App.MiniPieceRateTimeAggregation.First, "First"),
            new(Yummy.App.MiniPieceRateTimeAggregation.Last, "Last")
        ];
    }

    public string ComponentKey => "action.worker-snap-time";
    public string Title => "Worker snap/time";
    public string Description =>
        "Choose the session context and how session Start and Finish are prefilled. Saved declared times always take precedence.";

    public IReadOnlyList<PerformanceSettingOption<Yummy.App.MiniPieceRateTimeSource>> TimeSources { get; }
    public IReadOnlyList<PerformanceSettingOption<Yummy.App.MiniPieceRateTimeAggregation>> Aggregations { get; }

    public PerformanceSettingOption<Yummy.App.MiniPieceRateTimeSource>? StartSource
    {
        get => startSource;
        set => Set(ref startSource, value);
    }

    public PerformanceSettingOption<Yummy.App.MiniPieceRateTimeAggregation>? StartAggregation
    {
        get => startAggregation;
        set => Set(ref startAggregation, value);
    }

    public PerformanceSettingOption<Yummy.App.MiniPieceRateTimeSource>? FinishSource
    {
        get => finishSource;
        set => Set(ref finishSource, value);
    }

    public PerformanceSettingOption<Yummy.App.MiniPieceRateTimeAggregation>? FinishAggregation
    {
        get => finishAggregation;
        set => Set(ref finishAggregation, value);
    }

    public bool ShowSessionInfo
    {
        get => showSessionInfo;
        set => Set(ref showSessionInfo, value);
    }

    public bool ShowFirstAndLastEvents
    {
        get => showFirstAndLastEvents;
        set => Set(ref showFirstAndLastEvents, value);
    }

    public void Load(Yummy.App.PerformanceSharedComponentConfiguration? configuration)
    {
        loading = true;
        // When the configuration or its WorkerSnapTime section is missing, a new
        // WorkerSnapTimeConfiguration supplies the default values.
        Yummy.App.WorkerSnapTimeConfiguration worker = configuration?.WorkerSnapTime
                                                      ?? new Yummy.App.WorkerSnapTimeConfiguration();
        ShowSessionInfo = worker.ShowSessionInfo;
        ShowFirstAndLastEvents = worker.ShowFirstAndLastEvents;
        // For example, a saved StartTimeSource of PerformanceEvents selects the fourth TimeSources
        // entry, titled "Performance events".
        StartSource = Find(TimeSources, worker.StartTimeSource);
        StartAggregation = Find(Aggregations, worker.StartTimeAggregation);
        FinishSource = Find(TimeSources, worker.FinishTimeSource);
        FinishAggregation = Find(Aggregations, worker.FinishTimeAggregation);
        loading = false;
    }

    /// <summary>
    /// Replaces WorkerSnapTime with a fresh object. Any selection that is still null is written as
    /// WorkerTimes with Average, so ApplyTo before Load yields those values.
    /// </summary>
    public void ApplyTo(Yummy.App.PerformanceSharedComponentConfiguration configuration) =>
        configuration.WorkerSnapTime = new Yummy.App.WorkerSnapTimeConfiguration
        {
            ShowSessionInfo = ShowSessionInfo,
            ShowFirstAndLastEvents = ShowFirstAndLastEvents,
            StartTimeSource = StartSource?.Value ?? Yummy.App.MiniPieceRateTimeSource.WorkerTimes,
            StartTimeAggregation = StartAggregation?.Value ?? Yummy.App.MiniPieceRateTimeAggregation.Average,
            FinishTimeSource = FinishSource?.Value ?? Yummy.App.MiniPieceRateTimeSource.WorkerTimes,
            FinishTimeAggregation = FinishAggregation?.Value ?? Yummy.App.MiniPieceRateTimeAggregation.Average
        };

    /// <summary>
    /// Sets a flag property and calls changed only when SetProperty reports a new value and Load is
    /// not running. CallerMemberName supplies the property name for the notification.
    /// </summary>
    private void Set(ref bool storage, bool value, [CallerMemberName] string? propertyName = null)
    {
        if (SetProperty(ref storage, value, propertyName) && !loading)
        {
            changed?.Invoke();
        }
    }

    /// <summary>
    /// Follows the same rule as the bool overload, for the option-valued properties.
    /// </summary>
    private void Set<T>(
        ref PerformanceSettingOption<T>? storage,
        PerformanceSettingOption<T>? value,
        [CallerMemberName] string? propertyName = null)
    {
        if (SetProperty(ref storage, value, propertyName) && !loading)
        {
            changed?.Invoke();
        }
    }

    /// <summary>
    /// Uses EqualityComparer&lt;T&gt;.Default because == is not available on an unconstrained T.
    /// First throws InvalidOperationException when no option holds the value.
    /// </summary>
    private static PerformanceSettingOption<T> Find<T>(
        IEnumerable<PerformanceSettingOption<T>> options,
        T value)
        => options.First(option => EqualityComparer<T>.Default.Equals(option.Value, value));
}

public sealed class DetailedPickingRankingSettingsEditor
    : BindableBase, IPerformanceSharedComponentSettingsEditor
{
    private readonly Action? changed;
    private bool loading;
    private PerformanceSettingOption<Yummy.App.PickingRankingDefaultSort>? defaultSort;

    /// <summary>
    /// Only two sort values are offered, and Load requires the configured sort to be one of them.
    /// </summary>
    public DetailedPickingRankingSettingsEditor(Action? changed)
    {
        this.changed = changed;
        SortOptions =
        [
            new(
                Yummy.App.PickingRankingDefaultSort.ProductivityScore,
                "Productivity score (highest first)"),
            new(
                Yummy.App.PickingRankingDefaultSort.TotalKilograms,
                "Total kilograms (highest first)")
        ];
    }

    public string ComponentKey => "ranking.picking-detailed";
    public string Title => "Detailed Picking ranking";
    public string Description =>
        "This sets the initial order. Users can still sort a visible column during the session. " +
        "Simplified Picking always starts with total kilograms.";
    public IReadOnlyList<PerformanceSettingOption<Yummy.App.PickingRankingDefaultSort>> SortOptions { get; }

    public PerformanceSettingOption<Yummy.App.PickingRankingDefaultSort>? DefaultSort
    {
        get => defaultSort;
        set
        {
            // The change callback fires only for edits made outside Load, and only when
            // SetProperty reports a change.
            if (SetProperty(ref defaultSort, value) && !loading)
            {
                changed?.Invoke();
            }
        }
    }

    public void Load(Yummy.App.PerformanceSharedComponentConfiguration? configuration)
    {
        loading = true;
        // A null configuration, a null DetailedPickingRanking section or a null DefaultSort all
        // resolve to ProductivityScore, which selects the first option.
        Yummy.App.PickingRankingDefaultSort value =
            configuration?.DetailedPickingRanking?.DefaultSort
            ?? Yummy.App.PickingRankingDefaultSort.ProductivityScore;
        // First throws if the configured value is not in SortOptions.
        DefaultSort = SortOptions.First(option => option.Value == value);
        loading = false;
    }

    /// <summary>
    /// Writes a new DetailedPickingRanking section. An unset selection is stored as
    /// ProductivityScore, matching Load's fallback.
    /// </summary>
    public void ApplyTo(Yummy.App.PerformanceSharedComponentConfiguration configuration) =>
        configuration.DetailedPickingRanking = new Yummy.App.DetailedPickingRankingConfiguration
        {
            DefaultSort = DefaultSort?.Value ?? Yummy.App.PickingRankingDefaultSort.ProductivityScore
        };
}
