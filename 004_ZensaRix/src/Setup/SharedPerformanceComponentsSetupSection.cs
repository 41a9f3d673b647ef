/*
 * Hosts every shared component settings editor from the catalog in one setup section, with one
 * editor selected at a time for display. Load and ApplyTo fan out to all the editors, and each one
 * reads or writes its own part of the shared component configuration.
 */
using System.Collections.ObjectModel;

namespace ZensaRix.Setup;

public sealed class SharedPerformanceComponentsSetupSection : PerformanceScreenSetupSectionBase
{
    private IPerformanceSharedComponentSettingsEditor? selectedComponent;

    public SharedPerformanceComponentsSetupSection(
        Action changed)
        : base(
            "Shared components",
            "Configure a shared component once; page sections control where it is used.",
            changed)
    {
        Components = new ObservableCollection<IPerformanceSharedComponentSettingsEditor>(
            PerformanceSharedComponentSettingsCatalog.CreateEditors(changed));
        // Selects the first editor, or null when the catalog is empty.
        SelectedComponent = Components.FirstOrDefault();
    }

    public ObservableCollection<IPerformanceSharedComponentSettingsEditor> Components { get; }

    public bool HasComponents => Components.Count > 0;

    public IPerformanceSharedComponentSettingsEditor? SelectedComponent
    {
        get => selectedComponent;
        set => SetProperty(ref selectedComponent, value);
    }

    public override void Load(Yummy.App.PerformanceScreenConfiguration configuration)
    {
        foreach (IPerformanceSharedComponentSettingsEditor component in Components)
        {
            // configuration.Components is passed even when it is null; the ranking and snap/time
            // editors then load their defaults.
            component.Load(configuration.Components);
        }
    }

    public override void ApplyTo(Yummy.App.PerformanceScreenConfiguration configuration)
    {
        // Creates the shared component configuration when it is missing, so each editor's ApplyTo
        // gets a non-null target.
        configuration.Components ??= new Yummy.App.PerformanceSharedComponentConfiguration();

        foreach (IPerformanceSharedComponentSettingsEditor component in Components)
        {
            component.ApplyTo(configuration.Components);
        }
    }
}
