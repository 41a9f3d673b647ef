/*
 * Setup sections for the performance screen load their controls from a
 * PerformanceScreenConfiguration and write them back. They report each real change through a
 * callback supplied at construction. Setters go through SetOption, which raises the property
 * change and then calls the callback, but only when the value differs. The Base section maps seven
 * flags to and from configuration.Base. Each component toggle forwards its descriptor's text and
 * reports checkbox changes the same way.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Talredex.Client;
using Prism.Commands;
using Prism.Events;
using Yummy.Types;
using Yummy.App;
using Yummy.Client;
using Yummy.Client.UI;
using Yummy.Payroll;
using ZensaRix.Performance;

namespace ZensaRix.Setup;

/// <summary>
/// Common state and persistence notification for a Setup section.
/// </summary>
public abstract class PerformanceScreenSetupSectionBase : BindableBase, IPerformanceScreenSetupSection
{
    /// <summary>
    /// Invoked after each property change that actually alters a value. It may be null, and then
    /// nothing is reported.
    /// </summary>
    private readonly Action changed;

    protected PerformanceScreenSetupSectionBase(string title, string description, Action changed)
    {
        Title = title;
        Description = description;
        this.changed = changed;
    }

    /// <summary>Section title.</summary>
    public string Title { get; }

    /// <summary>Section description.</summary>
    public string Description { get; }

    /// <summary>Populates the section's controls from persisted settings.</summary>
    public abstract void Load(PerformanceScreenConfiguration configuration);

    /// <summary>Writes the current control values to persisted settings.</summary>
    public abstract void ApplyTo(PerformanceScreenConfiguration configuration);

    /// <summary>
    /// Returns false and skips the callback when the value equals the stored one, so setting the
    /// same value twice reports only once. The property name defaults to the calling setter.
    /// </summary>
    protected bool SetOption<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
        if (!SetProperty(ref storage, value, propertyName))
        {
            return false;
        }

        changed?.Invoke();
        return true;
    }
}

/// <summary>
/// Common PerfPage options that apply to all PerfPage-based performance screens.
/// </summary>
public sealed class BasePerformanceScreenSetupSection : PerformanceScreenSetupSectionBase
{
    private bool showTimeline;
    private bool showReports;
    private bool showEmployerFilter;
    private bool showUnitPanel;
    private bool showSessionActions;
    private bool showMiniActions;
    private bool startWithOverview;

    public BasePerformanceScreenSetupSection(Action changed)
        : base("Base", "Options shared by all PerfPage-based screens.", changed)
    {
    }

    /// <summary>
    /// Each setter passes its field by ref, so SetOption can compare and store it in one step.
    /// </summary>
    public bool ShowTimeline { get => showTimeline; set => SetOption(ref showTimeline, value); }
    public bool ShowReports { get => showReports; set => SetOption(ref showReports, value); }
    public bool ShowEmployerFilter
    {
        get => showEmployerFilter;
        set => SetOption(ref showEmployerFilter, value);
    }
    public bool ShowUnitPanel { get => showUnitPanel; set => SetOption(ref showUnitPanel, value); }
    public bool ShowSessionActions
    {
        get => showSessionActions;
        set => SetOption(ref showSessionActions, value);
    }
    public bool ShowMiniActions { get => showMiniActions; set => SetOption(ref showMiniActions, value); }
    public bool StartWithOverview
    {
        get => startWithOverview;
        set => SetOption(ref startWithOverview, value);
    }

    /// <summary>
    /// Goes through the public setters, so each option that differs from the current control value
    /// also fires the changed callback while loading.
    /// </summary>
    public override void Load(PerformanceScreenConfiguration configuration)
    {
        var options = configuration.Base;
        ShowTimeline = options.ShowTimeline;
        ShowReports = options.ShowReports;
        ShowEmployerFilter = options.ShowEmployerFilter;
        ShowUnitPanel = options.ShowUnitPanel;
        ShowSessionActions = options.ShowSessionActions;
        ShowMiniActions = options.ShowMiniActions;
        StartWithOverview = options.StartWithOverview;
    }

    public override void ApplyTo(PerformanceScreenConfiguration configuration)
    {
        // Replaces configuration.Base with a new object holding all seven flags, rather than
        // editing the existing one.
        configuration.Base = new PerformanceBaseConfiguration
        {
            ShowTimeline = ShowTimeline,
            ShowReports = ShowReports,
            ShowEmployerFilter = ShowEmployerFilter,
            ShowUnitPanel = ShowUnitPanel,
            ShowSessionActions = ShowSessionActions,
            ShowMiniActions = ShowMiniActions,
            StartWithOverview = StartWithOverview,
        };
    }
}

/// <summary>
/// Display-ready option for a performance screen component.
/// </summary>
public sealed record PerformanceComponentOption(string Key, string Title, string Description);

/// <summary>
/// Checkbox state wrapper for a performance screen component.
/// </summary>
public sealed class PerformanceComponentToggle : BindableBase
{
    private readonly Action changed;
    private bool isSelected;

    /// <summary>
    /// The descriptor is kept as given, and Key, Title and Description are read from it on each
    /// access.
    /// </summary>
    public PerformanceComponentToggle(PerformanceComponentDescriptor component, Action changed)
    {
        Component = component;
        this.changed = changed;
    }

    public PerformanceComponentDescriptor Component { get; }
    public string Key => Component.Key;
    public string Title => Component.Title;
    public string Description => Component.Description;

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            // Same rule as SetOption: the callback fires only when the selection actually flips.
            if (SetProperty(ref isSelected, value))
            {
                changed?.Invoke();
            }
        }
    }
}
