/*
 * Summarises the current season's sales into counts for the shed dashboard and lets the view ask
 * to open a new sale. Each navigation works out the season from today and the organisation's start
 * month, fetches that season's sales, sets the counts and announces them together; Clear sets them
 * back to null. OpenNewCommand pushes a fresh StartOpenSaleCommand to subscribers of
 * StartOpenSale.
 */
using Prism.Commands;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.Sales;
using Yummy.Types;

namespace ZensaRix.Shed;

public class ShedSalesViewModel : NavigationViewModelBase
{
    private readonly ISaleQuery saleQuery;
    private readonly Organisation org;
    private readonly int cutOffDays = 70;
    private readonly double tooOldDays = 1.5;

    private readonly Subject<StartOpenSaleCommand> openNewSubject = new();

    public ShedSalesViewModel()
    {

    }

    public ShedSalesViewModel(ISaleQuery saleQuery, Organisation org)
    {
        this.org = org;
        this.saleQuery = saleQuery;
        TryToSyncCommand = new DelegateCommand(ExecuteTryToSync);
        OpenNewCommand = new DelegateCommand(ExecuteOpenNew);
    }

    // properties

    public int? Unsynced { get; private set; }
    public int? InStock { get; private set; }
    public int? ShippedToday { get; private set; }
    public int? CreatedToday { get; private set; }

    public IObservable<StartOpenSaleCommand> StartOpenSale => openNewSubject.AsObservable();

    public DelegateCommand TryToSyncCommand { get; private set; }

    public DelegateCommand OpenNewCommand { get; private set; }

    private void ExecuteTryToSync()
    {

    }

    private void ExecuteOpenNew()
    {
        StartOpenSaleCommand command = new();
        // Subject.OnNext delivers synchronously, so subscribers handle the request before this
        // method returns.
        openNewSubject.OnNext(command);
    }

    async Task LoadLists(bool reload = false)
    {
    }

    public async override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        await LoadLists();
        await runQuery();
    }

    private async Task runQuery()
    {
        // Built from the local DateTime.Today, so it is midnight today with the local offset.
        DateTimeOffset startOfToday = new(DateTime.Today);
        var threeDaysAgo = DateTime.Now.AddDays(-3);
        // Recomputed on every query, so a view left open rolls into a new season when the date
        // passes the start month.
        var season = YummySeason.FromDate(DateTime.Today, org.SeasonStartMonth);
        var sales = await saleQuery.GetSeasonAsync(season);
        var createdToday = sales.Where(a => a.CreatedAt >= startOfToday);
        // Fixed at 0 after a query rather than computed from the sales.
        Unsynced = 0;
        // Counts unshipped sales whose SaleDate falls after a cutoff taken from the current time
        // three days back, not from midnight.
        InStock = sales.Where(a => a.DateShipped == null && a.SaleDate > threeDaysAgo).Count();
        // Sales shipped today are counted whenever they were created.
        ShippedToday = sales.Where(a => a.DateShipped >= startOfToday).Count();
        CreatedToday = createdToday.Count();

        raise();

    }


    /// <summary>
    /// Null counts let the view tell values not yet loaded apart from real zeros.
    /// </summary>
    public void Clear()
    {
        Unsynced = null;
        InStock = null;
        ShippedToday = null;
        CreatedToday = null;
        raise();
    }

    private void raise()
    {
        OnPropertyChanged(nameof(Unsynced));
        OnPropertyChanged(nameof(InStock));
        OnPropertyChanged(nameof(ShippedToday));
        OnPropertyChanged(nameof(CreatedToday));

    }


}
