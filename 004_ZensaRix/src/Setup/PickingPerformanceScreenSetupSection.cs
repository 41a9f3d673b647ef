/*
 * Builds the setup section for the Picking page. Each single-choice slot gets an option list from
 * the performance component catalog, and each action slot gets a list of toggles. Load maps the
 * saved Picking composition onto selected options and toggle states, and ApplyTo rebuilds that
 * composition from the current choices. Saved keys that the catalog no longer offers do not
 * survive a Load followed by ApplyTo.
 */
using System.Collections.ObjectModel;

namespace ZensaRix.Setup;

public sealed class PickingPerformanceScreenSetupSection : PerformanceScreenSetupSectionBase
{
    private PerformanceComponentOption? selectedOverview;
    private PerformanceComponentOption? selectedHeader;
    private PerformanceComponentOption? selectedUnitPresenter;
    private PerformanceComponentOption? selectedRanking;
    private PerformanceComponentOption? selectedReporter;

    public PickingPerformanceScreenSetupSection(Action changed)
        : base("Picking", "Choose the components that make up the Picking Performance page.", changed)
    {
        // Only the overview slot gets a None entry, so it is the only slot whose key can be saved
        // as null.
        OverviewOptions = Options(ZensaRix.Performance.PerformanceComponentSlot.Overview, includeNone: true);
        HeaderOptions = Options(ZensaRix.Performance.PerformanceComponentSlot.Header);
        UnitPresenterOptions = Options(ZensaRix.Performance.PerformanceComponentSlot.UnitPresenter);
        RankingOptions = Options(ZensaRix.Performance.PerformanceComponentSlot.Ranking);
        ReporterOptions = Options(ZensaRix.Performance.PerformanceComponentSlot.Reporter);
        // Toggles are built from the catalog once, so their order is catalog order, which ApplyTo
        // also uses for the saved key lists.
        SessionActions = Toggles(ZensaRix.Performance.PerformanceComponentSlot.SessionAction, changed);
        MiniActions = Toggles(ZensaRix.Performance.PerformanceComponentSlot.MiniAction, changed);
    }

    public ObservableCollection<PerformanceComponentOption> OverviewOptions { get; }
    public ObservableCollection<PerformanceComponentOption> HeaderOptions { get; }
    public ObservableCollection<PerformanceComponentOption> UnitPresenterOptions { get; }
    public ObservableCollection<PerformanceComponentOption> RankingOptions { get; }
    public ObservableCollection<PerformanceComponentOption> ReporterOptions { get; }
    public ObservableCollection<PerformanceComponentToggle> SessionActions { get; }
    public ObservableCollection<PerformanceComponentToggle> MiniActions { get; }

    public PerformanceComponentOption? SelectedOverview { get => selectedOverview; set => SetOption(ref selectedOverview, value); }
    public PerformanceComponentOption? SelectedHeader { get => selectedHeader; set => SetOption(ref selectedHeader, value); }
    public PerformanceComponentOption? SelectedUnitPresenter { get => selectedUnitPresenter; set => SetOption(ref selectedUnitPresenter, value); }
    public PerformanceComponentOption? SelectedRanking { get => selectedRanking; set => SetOption(ref selectedRanking, value); }
    public PerformanceComponentOption? SelectedReporter { get => selectedReporter; set => SetOption(ref selectedReporter, value); }

    public override void Load(Yummy.App.PerformanceScreenConfiguration configuration)
    {
        // Reads configuration.Picking without a null check, so a composition must already exist.
        Yummy.App.PerformancePageCompositionConfiguration source = configuration.Picking;
        // The overview's null key matches the None entry. For the other slots, an unknown or null
        // key selects the first catalog component instead.
        SelectedOverview = Find(OverviewOptions, source.OverviewComponentKey);
        SelectedHeader = Find(HeaderOptions, source.HeaderComponentKey);
        SelectedUnitPresenter = Find(UnitPresenterOptions, source.UnitPresenterComponentKey);
        SelectedRanking = Find(RankingOptions, source.RankingComponentKey);
        SelectedReporter = Find(ReporterOptions, source.ReporterComponentKey);
        // Toggles whose keys are absent from the saved list are switched off, so Load resets every
        // toggle rather than adding to earlier state.
        Select(SessionActions, source.SessionActionComponentKeys);
        Select(MiniActions, source.MiniActionComponentKeys);
    }

    public override void ApplyTo(Yummy.App.PerformanceScreenConfiguration configuration)
    {
        // Assigns a new composition rather than editing the existing one, so only the properties
        // set here carry over.
        configuration.Picking = new Yummy.App.PerformancePageCompositionConfiguration()
        {
            OverviewComponentKey = SelectedOverview?.Key,
            SessionSelectorComponentKey = "sessions.picking",
            HeaderComponentKey = SelectedHeader?.Key,
            UnitPresenterComponentKey = SelectedUnitPresenter?.Key,
            RankingComponentKey = SelectedRanking?.Key,
            ReporterComponentKey = SelectedReporter?.Key,
            SessionActionComponentKeys = SessionActions.Where(option => option.IsSelected).Select(option => option.Key).ToList(),
            MiniActionComponentKeys = MiniActions.Where(option => option.IsSelected).Select(option => option.Key).ToList()
        };
    }

    private static ObservableCollection<PerformanceComponentOption> Options(
        ZensaRix.Performance.PerformanceComponentSlot slot,
        bool includeNone = false)
    {
        List<PerformanceComponentOption> options =
            ZensaRix.Performance.PerformanceComponentCatalog
                .ForSlot(slot)
                .Select(component => new PerformanceComponentOption(
                    component.Key,
                    component.Title,
                    component.Description))
                .ToList();

        // None is inserted at index 0, which also makes it the fallback Find picks when no
        // overview key matches.
        if (includeNone)
        {
            options.Insert(0, new PerformanceComponentOption(
                Key: null,
                Title: "None",
                Description: "Do not show an overview component."));
        }

        return new ObservableCollection<PerformanceComponentOption>(options);
    }

    private static ObservableCollection<PerformanceComponentToggle> Toggles(
        ZensaRix.Performance.PerformanceComponentSlot slot,
        Action changed)
        => new(ZensaRix.Performance.PerformanceComponentCatalog.ForSlot(slot)
            .Select(component => new PerformanceComponentToggle(component, changed)));

    /// <summary>
    /// Returns the option whose Key equals key, or else the list's first option. First throws on an
    /// empty list, so every slot needs at least one catalog component. For example, a saved header
    /// key that is missing from the catalog selects the first header, whose key ApplyTo then saves.
    /// </summary>
    private static PerformanceComponentOption? Find(
        IEnumerable<PerformanceComponentOption> options,
        string? key)
        => options.FirstOrDefault(option => option.Key == key) ?? options.First();

    private static void Select(
        IEnumerable<PerformanceComponentToggle> options,
        IEnumerable<string>? selected)
    {
        // A null saved list counts as empty and turns every toggle off; duplicate keys collapse in
        // the set.
        HashSet<string> set = (selected ?? Array.Empty<string>()).ToHashSet();

        foreach (PerformanceComponentToggle option in options)
        {
            option.IsSelected = set.Contains(option.Key);
        }
    }
}
