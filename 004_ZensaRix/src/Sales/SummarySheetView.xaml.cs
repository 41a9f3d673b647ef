/*
 * Loads one season's sales, builds per-customer totals, filters the sales list by a chosen
 * customer, passes sales on for editing and writes CSV reports. A change of season in the
 * navigator, or navigating to the sheet, runs Load. Load clears everything, fetches lookup lists
 * and the season's sales, then fills seasonSales, Sales and the customer totals. seasonSales keeps
 * the whole season, while Sales holds the filtered copy shown through SalesCV. The current item of
 * CustomerTotalsList picks the filter, and EditSale is how the parent screen learns of edit
 * requests.
 */
using Prism.Commands;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Sales;
using Yummy.Types;
using ZensaRix.CommonViews;

namespace ZensaRix.Sales;

/// <summary>
/// Interaction logic for SummarySheetView.xaml
/// </summary>
public partial class SummarySheetView : UserControl
{
    public SummarySheetView()
    {
        InitializeComponent();
    }

}


public class SummarySheetViewModel : NavigationViewModelBase, IDisposable
{
    private readonly IMessageStream? mediator;
    private readonly ISaleQuery saleQuery;
    private readonly IPunnetTypeQuery punnetQuery;
    private readonly ICultivarQuery cultivarQuery;
    private readonly ObservableCollection<PunnetType> punnetTypeList;
    private readonly ObservableCollection<Cultivar> cultivarList;
    private readonly SeasonNavigatorViewModel seasonNavigator;
    private readonly List<Sale> seasonSales;
    private readonly FarmAppSettings farmApp;
    /// <summary>
    /// ExecuteEdit pushes sales here. Dispose completes the subject, so subscribers get no further
    /// edits.
    /// </summary>
    private readonly Subject<Sale> editSubject = new Subject<Sale>();
    private string saleType;
    /// <summary>
    /// Taken from the organisation and passed to the season navigator; the parameterless
    /// constructor uses 7.
    /// </summary>
    private readonly int seasonStartMonth;
    private YummySeason? season;
    private bool isDisposed = false;
    /// <summary>
    /// Incremented by each Load; a Load whose number is no longer current after its await drops its
    /// results.
    /// </summary>
    private int loadVersion;

    /// <summary>
    /// Sets up only the navigator and Sales; SalesCV, CustomerTotalsList, the lists and the
    /// commands stay null.
    /// </summary>
    public SummarySheetViewModel()
    {
        seasonStartMonth = 7;
        seasonNavigator = new(seasonStartMonth);
        Sales = new();

    }
    public SummarySheetViewModel
        (ISaleQuery saleQuery,
        IMessageStream mediator,
        IPunnetTypeQuery punnetQuery,
        ICultivarQuery cultivarQuery,
        FarmAppSettings farmApp) : base()
    {
        this.saleQuery = saleQuery;
        this.mediator = mediator;
        this.punnetQuery = punnetQuery;
        this.cultivarQuery = cultivarQuery;
        seasonStartMonth = farmApp.Org.SeasonStartMonth;
        this.farmApp = farmApp;
        seasonNavigator = new(seasonStartMonth);
        seasonNavigator.PropertyChanged += SeasonNavigator_PropertyChanged;
        punnetTypeList = new();
        cultivarList = new();
        seasonSales = new();
        Sales = new();
        SalesCV = new(Sales);
        customerTotals = new();
        CustomerTotalsList = new(customerTotals);
        CustomerTotalsList.CurrentChanged += CustomerTotalsList_CurrentChanged;
        EditSaleCommand = new(ExecuteEdit);
        ShowAllCommand = new(ExecuteShowAll);
        ReportOneLineCommand = new(ExecuteReportOneLine);
        ReportLineItemsCommand = new(ExecuteReportLineItems);

    }

    /// <summary>
    /// With no customer selected, every season sale is shown. Otherwise a sale matches when it is
    /// delivered to the customer or billed to it, so a sale billed to A but delivered to B appears
    /// under both A and B.
    /// </summary>
    private void CustomerTotalsList_CurrentChanged(object? sender, EventArgs e)
    {
        var cust = CustomerTotalsList.CurrentItem as CustomerWithTotals;
        if (cust is null)
        {
            Sales.Clear();
            foreach (var s in seasonSales)
                Sales.Add(s);
        }
        else
        {
            Sales.Clear();
            foreach (var s in seasonSales.Where
                (a => (a.DeliverToCustomer != null && a.DeliverToCustomer.Value == cust.CustomerId)
                || a.CustomerId == cust.CustomerId))
                Sales.Add(s);
        }
        OnPropertyChanged("HasSelection");
    }

    public SeasonNavigatorViewModel SeasonNavigator => seasonNavigator;

    public YummySeason? Season => season;

    /// <summary>
    /// SEE SalesCV TO MOVE CURRENT
    /// </summary>
    public ObservableCollection<Sale> Sales { get; private set; }

    /// <summary>
    /// USE THE SalesCV ListCollectionView TO SET CURRENT
    /// </summary>
    public ListCollectionView SalesCV { get; private set; }

    /// <summary>
    /// SEE CustomerTotalsList TO MOVE CURRENT
    /// </summary>
    public ListCollectionView CustomerTotalsList { get; private set; }

    private ObservableCollection<CustomerWithTotals> customerTotals;

    /// <summary>
    /// Total owing all customers. Null when not loaded.
    /// </summary>
    public decimal? Owing { get; private set; }

    /// <summary>
    /// Total pickings trays not priced. Null when not loaded.
    /// </summary>
    public decimal? TraysUnpriced { get; private set; }


    /// <summary>
    /// TRUE IF ANY CUSTOMER HAS BEEN SELECTED
    /// FOR THE Sales LIST.
    /// </summary>
    public bool HasSelection
        => (CustomerTotalsList.CurrentItem is not null);


    /// <summary>
    /// A MESSAGE OF SPECIAL INTEREST.
    /// </summary>
    private string? message;
    public string? Message
    {
        get { return message; }
        set
        {
            message = value;
            OnPropertyChanged("Message");
            OnPropertyChanged("HasMessage");
        }
    }

    /// <summary>
    /// TRUE IF THE Message PROPERTY HAS A VALUE.
    /// </summary>
    public bool HasMessage
        => !(string.IsNullOrEmpty(message));


    /// <summary>
    /// AsObservable hides the subject, so subscribers can listen but cannot push sales.
    /// </summary>
    public IObservable<Sale?> EditSale
        => editSubject.AsObservable();

    private void SeasonNavigator_PropertyChanged
        (object? sender, PropertyChangedEventArgs e)
    {
        // Other navigator property changes, such as IsWorking, do not reload.
        if (e.PropertyName == "SelectedSeason")
            Load();
    }

    public DelegateCommand<Sale?> EditSaleCommand { get; private set; }
    public DelegateCommand ShowAllCommand { get; private set; }
    public DelegateCommand ReportOneLineCommand { get; private set; }
    public DelegateCommand ReportLineItemsCommand { get; private set; }

    private void ExecuteEdit(Sale? sale)
    {
        editSubject.OnNext(sale);
    }

    private void ExecuteShowAll()
    {
        // Clearing the selection fires CurrentChanged, which refills Sales with the whole season.
        CustomerTotalsList.MoveCurrentTo(null);
    }

    private async void ExecuteReportOneLine()
    {
        string? reportPath = null;
        try
        {
            ObservableCollection<SaleChargeType>
              chargeTypes = new(SaleChargeType.GetDefaultList());
            var writer = await Yummy.Reporter.SalesReporter
                .Create(farmApp.OutputFolder, farmApp.Logger);
            reportPath = await writer.SalesListCsv
                (Sales, punnetTypeList, chargeTypes);
            
            // The CSV is opened with the shell's default program only if the file was written.
            if (reportPath is not null && File.Exists(reportPath))
                Process.Start(new ProcessStartInfo
                    (reportPath){ UseShellExecute = true });
        } catch(Exception exc)
        {
            // Any failure in the report is shown through Message rather than passed on.
            Message = exc.Message;
        }

    }

    private async void ExecuteReportLineItems()
    {
        string? reportPath = null;
        try
        {
            ObservableCollection<SaleChargeType>
              chargeTypes = new(SaleChargeType.GetDefaultList());
            var writer = await Yummy.Reporter.SalesReporter.Create
                (farmApp.OutputFolder, farmApp.Logger);
            reportPath = await writer.SalesItemsCsv
               (Sales, punnetTypeList, cultivarList);
            if (reportPath is not null && File.Exists(reportPath))
                Process.Start(new ProcessStartInfo
                    (reportPath) { UseShellExecute = true });

        } catch(Exception exc)
        {
            Message = exc.Message;
        }
    }

    public async Task Load()
    {

        // The season is read before any await, so a later change in the navigator cannot alter
        // this load.
        var newSeason = seasonNavigator.SelectedSeason;
        var version = ++loadVersion;
        seasonNavigator.IsWorking = true;
        season = null;
        seasonSales.Clear();
        // Clearing the selection refills Sales from seasonSales, which is already empty, so Sales
        // stays empty.
        CustomerTotalsList.MoveCurrentTo(null);
        Sales.Clear();
        customerTotals.Clear();
        Owing = null;
        TraysUnpriced = null;
        // The view shows the cleared state and null totals while loading.
        raise();
        await LoadLists();
        var sales = await saleQuery.GetSeasonAsync(newSeason);
        // If season A is loading as version 1 and the user picks B, version becomes 2; when A's
        // query returns, 1 != 2 and it returns here. IsWorking stays true until B's load finishes.
        if (version != loadVersion)
            return;
        // Newest sale date first; sales on the same date go by GrowerSaleId, highest first.
        var ordered = sales.OrderByDescending(a => a.SaleDate)
            .ThenByDescending(a => a.GrowerSaleId)
            .ToArray();
        foreach(var s in ordered)
        {
            seasonSales.Add(s);
            Sales.Add(s);
        }
        seasonNavigator.IsWorking = false;
        season = newSeason;
        // Customer totals are built from the same ordered array that fills the lists.
        var cust = CustomerWithTotals.FromSeasonSalesEffectiveCustomer
            (ordered, newSeason);
        foreach(var c in cust)
            customerTotals.Add(c);
        // The sheet totals are the sums of the per-customer values.
        Owing = cust.Sum(a => a.Owing);
        TraysUnpriced = cust.Sum(a => a.TraysUnpriced);
        raise();
    }

    private async Task LoadLists(bool reload = false)
    {
        // Lookup lists are fetched only when reload is set or no punnet types are loaded yet.
        if (reload || punnetTypeList.Count == 0)
        {
            punnetTypeList.Clear();
            cultivarList.Clear();
            var types = await punnetQuery.GetAllAsync();
            var cultivars = await cultivarQuery.GetAllAsync();
            types.ToList().ForEach(a => punnetTypeList.Add(a));
            cultivars.ToList().ForEach(a => cultivarList.Add(a));
        }
    }

    public void Clear()
    {
        raise();
    }

    private void raise()
    {
        OnPropertyChanged("CustomerTotalsList");
        OnPropertyChanged("Sales");
        OnPropertyChanged("Season");
        OnPropertyChanged("Owing");
        OnPropertyChanged("TraysUnpriced");
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // Load is not awaited, so navigation returns while the season is still loading.
        Load();
    }

    public void Dispose()
    {
        if (isDisposed)
            return;
        isDisposed = true;
        // Removes the handlers the injecting constructor added; the null checks cover the
        // parameterless constructor, where CustomerTotalsList is never set.
        if (CustomerTotalsList is not null)
            CustomerTotalsList.CurrentChanged -= CustomerTotalsList_CurrentChanged;
        if (seasonNavigator is not null)
            seasonNavigator.PropertyChanged -= SeasonNavigator_PropertyChanged;
        // Completing first tells subscribers the edit stream has ended before the subject is
        // disposed.
        editSubject.OnCompleted();
        editSubject.Dispose();
    }
}

/// <summary>
/// Chooses the edit template when the TrayPricingVM is editing and the read template otherwise,
/// looking both up from the container's resources. Any other item or container type fails on the
/// null-forgiving dereference.
/// </summary>
public class TrayPricingTemplateSelector : DataTemplateSelector
{
    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        var t = item as TrayPricingVM;
        var o = container as FrameworkElement;
        if (t!.IsEditing)
            return o!.FindResource("editTrayPricingTemplate") as DataTemplate;
        else
            return o!.FindResource("readTrayPricingTemplate") as DataTemplate;
    }
}
