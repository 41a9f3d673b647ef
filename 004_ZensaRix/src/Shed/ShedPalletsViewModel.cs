/*
 * Summarises the current season's pallets into counts for the shed dashboard. The season is fixed
 * at construction from today's date and the season start month. On each navigation the punnet,
 * cultivar and grade lists are loaded if not already cached, then all season pallets are fetched
 * and counted, and every count is announced at once; Clear sets all counts back to null.
 * StartNewBuild exposes the build subject to subscribers as a read-only stream.
 */
using Prism.Commands;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.List;
using Yummy.Client.UI;
using Yummy.Packing;
using Yummy.Types;

namespace ZensaRix.Shed;

public class ShedPalletsViewModel : NavigationViewModelBase
{
    private readonly IPalletQuery palletQuery;
    private readonly IPunnetTypeQuery punnetQuery;
    private readonly ICultivarQuery cultivarQuery;
    private readonly IFruitGradeQuery gradeQuery;
    private IEnumerable<PunnetType>? punnetTypes;
    private IEnumerable<Cultivar>? cultivars;
    private IEnumerable<FruitGrade>? grades;
    private readonly YummySeason season;
    private readonly int cutOffDays = 2;
    private readonly double tooOldDays = 1.5;

    /// <summary>
    /// Source of StartNewBuild; AsObservable keeps subscribers from calling OnNext on it.
    /// </summary>
    private readonly Subject<StartPalletBuildCommand> newBuildSubject = new();

    public ShedPalletsViewModel()
    {

    }

    public ShedPalletsViewModel(IPalletQuery palletQuery,
        IPunnetTypeQuery punnetQuery,
        ICultivarQuery cultivarQuery,
        IFruitGradeQuery gradeQuery,
        int seasonStartMonth)
    {
        this.palletQuery = palletQuery;
        this.punnetQuery = punnetQuery;
        this.cultivarQuery = cultivarQuery;
        this.gradeQuery = gradeQuery;
        TryToSyncCommand = new DelegateCommand(ExecuteTryToSync);

        // Computed once, so an instance kept past the season's start month goes on querying the
        // earlier season.
        season = YummySeason.FromDate(DateTime.Today, seasonStartMonth);
    }


    // properties

    public int? Unsynced { get; private set; }
    public int? InStock { get; private set; }
    public int? TraysPackedToday { get; private set; }
    public int? PalletsPackedToday { get; private set; }
    public int? ShippedToday { get; private set; }
    public int? Unallocated { get; private set; }
    public int? Forgotten { get; private set; }

    public IObservable<StartPalletBuildCommand> StartNewBuild => newBuildSubject.AsObservable();

    public DelegateCommand TryToSyncCommand { get; private set; }

    private void ExecuteTryToSync()
    {

    }

    private void ExecuteNewBuild()
    {

    }

    async Task LoadLists(bool reload = false)
    {
        // The cache test looks only at punnetTypes; passing reload true refetches all three lists,
        // one after another.
        if (reload || punnetTypes == null)
        {
            punnetTypes = await punnetQuery.GetAllAsync();
            cultivars = await cultivarQuery.GetAllAsync();
            grades = await gradeQuery.GetAllAsync();
        }
    }

    public async override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        await LoadLists();
        await runQuery();
    }

    private async Task runQuery()
    {
        // Measured from the current time, not midnight: at 14:00 on the 10th the cutoff is 14:00
        // on the 7th.
        var threeDaysAgo = DateTime.Now.AddDays(-3);
        var pallets = await palletQuery.GetSeasonAsync(season);
        var packedToday = pallets.Where(a => a.CentralNumber.HasValue && a.PackedAt >= DateTime.Today);
        var unsold = pallets.Where(a => !a.SaleId.HasValue && a.CentralNumber.HasValue);
        // In stock means no ship date, a central number, and packed after the cutoff.
        var inStock = pallets.Where(a => !a.DateShipped.HasValue && a.CentralNumber.HasValue && a.PackedAt > threeDaysAgo);
        // Counted over all season pallets, whether or not they have a central number.
        Unsynced = pallets.Where(a => !a.GrowerPalletId.HasValue).Count();
        InStock = inStock.Count();
        // Sums TrayCount across every tray of today's numbered pallets: one pallet with a 40 tray
        // and one with two 20 trays give 80.
        TraysPackedToday = packedToday.SelectMany(a => a.Trays).Sum(b => b.TrayCount);
        PalletsPackedToday = packedToday.Count();
        ShippedToday = pallets.Where(a => a.CentralNumber.HasValue && a.DateShipped.HasValue && a.DateShipped >= DateTime.Today).Count();
        Unallocated = unsold.Where(a => a.PackedAt > threeDaysAgo).Count();
        // Both comparisons are strict, so an unsold pallet packed exactly at the cutoff counts in
        // neither Unallocated nor Forgotten.
        Forgotten = unsold.Where(a => a.PackedAt < threeDaysAgo).Count();
        raise();

    }


    /// <summary>
    /// Null counts let the view tell values not yet loaded apart from real zeros.
    /// </summary>
    public void Clear()
    {
        Unsynced = null;
        InStock = null;
        TraysPackedToday = null;
        PalletsPackedToday = null;
        ShippedToday = null;
        Unallocated = null;
        Forgotten = null;
        raise();
    }

    private void raise()
    {
        OnPropertyChanged(nameof(Unsynced));
        OnPropertyChanged(nameof(InStock));
        OnPropertyChanged(nameof(TraysPackedToday));
        OnPropertyChanged(nameof(PalletsPackedToday));
        OnPropertyChanged(nameof(ShippedToday));
        OnPropertyChanged(nameof(Unallocated));
        OnPropertyChanged(nameof(Forgotten));

    }


}
