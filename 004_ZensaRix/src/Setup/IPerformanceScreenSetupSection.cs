namespace ZensaRix.Setup;

/// <summary>
/// A tab of the performance screen setup page: loads its controls from the saved configuration and
/// writes them back to it.
/// </summary>
public interface IPerformanceScreenSetupSection
{
    string Title { get; }

    string Description { get; }

    void Load(Yummy.App.PerformanceScreenConfiguration configuration);

    void ApplyTo(Yummy.App.PerformanceScreenConfiguration configuration);
}

/// <summary>
/// The settings editor of one shared performance component, configured once for all pages.
/// </summary>
public interface IPerformanceSharedComponentSettingsEditor
{
    string ComponentKey { get; }

    string Title { get; }

    string Description { get; }

    void Load(Yummy.App.PerformanceSharedComponentConfiguration? configuration);

    void ApplyTo(Yummy.App.PerformanceSharedComponentConfiguration configuration);
}
