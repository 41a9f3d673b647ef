/*
 * Edits the mini piece-rate calculator's shared defaults by offering fixed option lists for time
 * sources, aggregations, break sources and pay basis, and holding one selected option for each.
 * Load turns stored enum values into option objects through Find, which falls back to the first
 * entry of a list when nothing matches. ApplyTo goes the other way and replaces the calculator
 * block with one built from the current selections. Each property setter goes through Set, which
 * raises binding notifications and calls the changed callback for real edits only, because the
 * loading flag silences the callback while Load is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Yummy.Types;
using Yummy.App;

namespace ZensaRix.Setup;

public sealed class MiniPieceRateCalculatorSettingsEditor : BindableBase, IPerformanceSharedComponentSettingsEditor
{
    /// <summary>
    /// Callback run after a selection really changes outside Load; it may be null, because Set
    /// invokes it with a null-conditional call.
    /// </summary>
    private readonly Action changed;
    /// <summary>
    /// True only while Load assigns the properties, so that filling the editor from stored
    /// configuration is not reported as a user change.
    /// </summary>
    private bool loading;
    private PerformanceSettingOption<MiniPieceRateTimeSource> startSource;
    private PerformanceSettingOption<MiniPieceRateTimeAggregation> startAggregation;
    private PerformanceSettingOption<MiniPieceRateTimeSource> finishSource;
    private PerformanceSettingOption<MiniPieceRateTimeAggregation> finishAggregation;
    private PerformanceSettingOption<MiniPieceRateBreakSource> breakSource;
    private PerformanceSettingOption<MiniPieceRatePayBy> payBy;

    public MiniPieceRateCalculatorSettingsEditor(Action changed)
    {
        this.changed = changed;
        // Order matters here: Find falls back to the first entry, so Manual, Median, Manual and
        // Kilograms are picked when a stored value is absent from its list.
        TimeSources = [
            new PerformanceSettingOption<MiniPieceRateTimeSource>(MiniPieceRateTimeSource.Manual, "Blank / manual"),
            new PerformanceSettingOption<MiniPieceRateTimeSource>(MiniPieceRateTimeSource.DeclaredSession, "Declared session time"),
            new PerformanceSettingOption<MiniPieceRateTimeSource>(MiniPieceRateTimeSource.WorkerTimes, "Worker times"),
            new PerformanceSettingOption<MiniPieceRateTimeSource>(MiniPieceRateTimeSource.PerformanceEvents, "Performance events")];
        Aggregations = [
            new PerformanceSettingOption<MiniPieceRateTimeAggregation>(MiniPieceRateTimeAggregation.Median, "Median"),
            new PerformanceSettingOption<MiniPieceRateTimeAggregation>(MiniPieceRateTimeAggregation.Average, "Average"),
            new PerformanceSettingOption<MiniPieceRateTimeAggregation>(MiniPieceRateTimeAggregation.First, "First"),
            new PerformanceSettingOption<MiniPieceRateTimeAggregation>(MiniPieceRateTimeAggregation.Last, "Last")];
        BreakSources = [
            new PerformanceSettingOption<MiniPieceRateBreakSource>(MiniPieceRateBreakSource.Manual, "Blank / manual"),
            new PerformanceSettingOption<MiniPieceRateBreakSource>(MiniPieceRateBreakSource.WorkerTimesMedian, "Median worker break")];
        PayByOptions = [
            new PerformanceSettingOption<MiniPieceRatePayBy>(MiniPieceRatePayBy.Kilograms, "Kilograms"),
            new PerformanceSettingOption<MiniPieceRatePayBy>(MiniPieceRatePayBy.Outer, "Outer container"),
            new PerformanceSettingOption<MiniPieceRatePayBy>(MiniPieceRatePayBy.Inner, "Inner container")];
    }

    public string ComponentKey => "action.mini-piece-rate-calculator";
    public string Title => "Calculator";
    public string Description => "Defaults for session-derived inputs. Inputs remain editable in the calculator.";
    public System.Collections.Generic.IReadOnlyList<PerformanceSettingOption<MiniPieceRateTimeSource>> TimeSources { get; }
    public System.Collections.Generic.IReadOnlyList<PerformanceSettingOption<MiniPieceRateTimeAggregation>> Aggregations { get; }
    public System.Collections.Generic.IReadOnlyList<PerformanceSettingOption<MiniPieceRateBreakSource>> BreakSources { get; }
    public System.Collections.Generic.IReadOnlyList<PerformanceSettingOption<MiniPieceRatePayBy>> PayByOptions { get; }
    /// <summary>
    /// Each setter goes through Set, so a differing value raises PropertyChanged and, outside Load,
    /// the changed callback.
    /// </summary>
    public PerformanceSettingOption<MiniPieceRateTimeSource> StartSource { get => startSource; set => Set(ref startSource, value); }
    public PerformanceSettingOption<MiniPieceRateTimeAggregation> StartAggregation { get => startAggregation; set => Set(ref startAggregation, value); }
    public PerformanceSettingOption<MiniPieceRateTimeSource> FinishSource { get => finishSource; set => Set(ref finishSource, value); }
    public PerformanceSettingOption<MiniPieceRateTimeAggregation> FinishAggregation { get => finishAggregation; set => Set(ref finishAggregation, value); }
    public PerformanceSettingOption<MiniPieceRateBreakSource> BreakSource { get => breakSource; set => Set(ref breakSource, value); }
    public PerformanceSettingOption<MiniPieceRatePayBy> PayBy { get => payBy; set => Set(ref payBy, value); }

    public void Load(PerformanceSharedComponentConfiguration configuration)
    {
        loading = true;
        // A null configuration, or a null calculator block, falls back to a freshly constructed
        // block, so the selections then reflect that type's own defaults.
        var calculator = configuration?.MiniPieceRateCalculator ?? new();
        StartSource = Find(TimeSources, calculator.StartTimeSource);
        StartAggregation = Find(Aggregations, calculator.StartTimeAggregation);
        FinishSource = Find(TimeSources, calculator.FinishTimeSource);
        FinishAggregation = Find(Aggregations, calculator.FinishTimeAggregation);
        BreakSource = Find(BreakSources, calculator.BreakTimeSource);
        PayBy = Find(PayByOptions, calculator.PayBy);
        loading = false;
    }

    /// <summary>
    /// Replaces the whole calculator block instead of mutating it, and a null configuration throws
    /// NullReferenceException. A null selection falls back per field; for example, a null
    /// StartAggregation is stored as Average.
    /// </summary>
    public void ApplyTo(PerformanceSharedComponentConfiguration configuration) =>
        configuration.MiniPieceRateCalculator = new()
        {
            StartTimeSource = StartSource?.Value ?? MiniPieceRateTimeSource.Manual,
            StartTimeAggregation = StartAggregation?.Value ?? MiniPieceRateTimeAggregation.Average,
            FinishTimeSource = FinishSource?.Value ?? MiniPieceRateTimeSource.Manual,
            FinishTimeAggregation = FinishAggregation?.Value ?? MiniPieceRateTimeAggregation.Average,
            BreakTimeSource = BreakSource?.Value ?? MiniPieceRateBreakSource.Manual,
            PayBy = PayBy?.Value ?? MiniPieceRatePayBy.Kilograms
        };

    /// <summary>
    /// The callback runs only when SetProperty returns true and the flag is clear, so assigning the
    /// same option again, or any assignment during Load, stays silent.
    /// </summary>
    private void Set<T>(ref PerformanceSettingOption<T> storage, PerformanceSettingOption<T> value, [CallerMemberName] string propertyName = null)
    {
        if (SetProperty(ref storage, value, propertyName) && !loading)
            changed?.Invoke();
    }

    /// <summary>
    /// Matches on Value with T's default equality. A stored Last aggregation returns the "Last"
    /// option, and an unmatched value returns the first option. First throws on an empty sequence,
    /// but every list built here is non-empty.
    /// </summary>
    private static PerformanceSettingOption<T> Find<T>(IEnumerable<PerformanceSettingOption<T>> options, T value) =>
        options.FirstOrDefault(option => EqualityComparer<T>.Default.Equals(option.Value, value))
        ?? options.First();
}
