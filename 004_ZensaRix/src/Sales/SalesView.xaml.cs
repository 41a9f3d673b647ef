/*
 * Switches the sales screen between the season summary sheet and the single-sale office sheet. The
 * injecting constructor subscribes to the summary's edit requests and the office's close notices.
 * An edit request saves the current screen state, shows the single sale and loads it. A close
 * reloads the summary and restores the saved state. Dispose ends both subscriptions and disposes
 * both child sheets, once only.
 */
using System.Windows.Controls;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Sales;
using Yummy.Types;

namespace ZensaRix.Sales;

/// <summary>
/// Interaction logic for SalesView.xaml
/// </summary>
public partial class SalesView : UserControl
{
    public SalesView()
    {
        InitializeComponent();
    }

}

public class SalesViewModel : NavigationViewModelBase, IDisposable
{
    private readonly IMessageStream messageStream;
    private readonly ISaleQuery saleQuery;
    private readonly FarmAppSettings app;
    private readonly SummarySheetViewModel summarySheet;
    private readonly SaleOfficeViewModel saleOfficeSheet;
    /// <summary>
    /// Handles from the constructor's subscriptions, released in Dispose.
    /// </summary>
    private List<IDisposable> subscriptions = new();
    /// <summary>
    /// The screen shown before an edit, restored when the office sheet closes.
    /// </summary>
    private SaleScreenStates returnToState;

    /// <summary>
    /// Builds its own child sheets and makes no subscriptions; the query and message dependencies
    /// stay null.
    /// </summary>
    public SalesViewModel() {
        summarySheet = new();
        saleOfficeSheet = new();
        screenState = SaleScreenStates.SaleSummary;
    }

    public SalesViewModel
        (IMessageStream messageStream,
        ISaleQuery saleQuery,
        Yummy.App.FarmAppSettings appSettings,
        SummarySheetViewModel summarySheet,
        SaleOfficeViewModel saleOfficeSheet)
    {
        this.messageStream = messageStream;
        this.saleQuery = saleQuery;
        this.summarySheet = summarySheet;
        this.saleOfficeSheet = saleOfficeSheet;
        subscriptions.Add(this.summarySheet.EditSale.Subscribe(onEditSale));
        subscriptions.Add(this.saleOfficeSheet.OfficeClosed.Subscribe(onOfficeClosed));
        screenState = SaleScreenStates.SaleSummary;
        app = appSettings;
    }

    private bool isWorking;
    public bool IsWorking
    {
        get { return isWorking; }
        set { isWorking = value; OnPropertyChanged("IsWorking"); }
    }

    private string? numberMessage;
    public string? NumberMessage
    {
        get { return numberMessage; }
        set { numberMessage = value; OnPropertyChanged("NumberMessage"); }
    }





    public SummarySheetViewModel SummarySheet => summarySheet;

    public SaleOfficeViewModel SaleOfficeSheet => saleOfficeSheet;


    private SaleScreenStates screenState;
    public SaleScreenStates ScreenState
    {
        get
        {
            return screenState;
        }
        set
        {
            screenState = value;
            OnPropertyChanged("ScreenState");
        }
    }

    private async void onEditSale(Sale? s)
    {
        // The state is saved and the screen switched even when s is null; in that case no sale is
        // loaded.
        returnToState = ScreenState;
        ScreenState = SaleScreenStates.SingleSale;
        if (s is not null)
            await saleOfficeSheet.Load(s);

    }

    private void onOfficeClosed(Guid guid)
    {
        // The summary reloads its season from the query before the saved screen returns; the
        // closed sale's guid is not used here.
        summarySheet.OnNavigatedTo();
        ScreenState = returnToState;
    }

    /// <summary>
    /// force reloads the summary even when it is already showing.
    /// </summary>
    private void goToSummary(bool force = false)
    {
        if (ScreenState != SaleScreenStates.SaleSummary || force)
        {
            ScreenState = SaleScreenStates.SaleSummary;
            summarySheet.OnNavigatedTo();
        }
    }

    private async Task goToThisSale(Sale sale)
    {
        // A sale without a SaleGuid is not opened and the screen stays as it is.
        if (sale.SaleGuid is null) return;
        ScreenState = SaleScreenStates.SingleSale;
        await saleOfficeSheet.Load(sale);
    }

    /// <summary>
    /// Only the sheet that is showing is refreshed; the hidden one keeps its data.
    /// </summary>
    public override async void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        if (ScreenState == SaleScreenStates.SaleSummary)
        {
            summarySheet.OnNavigatedTo();
        }
        else if (ScreenState == SaleScreenStates.SingleSale)
        {
            saleOfficeSheet.OnNavigatedTo();
        }
    }

    /// <summary>
    /// The flag stops a second Dispose from disposing the child sheets again.
    /// </summary>
    private bool isDisposed = false;
    public void Dispose()
    {
        if (isDisposed) return;
        isDisposed = true;
        foreach (var d in subscriptions) d.Dispose();
        subscriptions.Clear();
        summarySheet?.Dispose();
        saleOfficeSheet?.Dispose();
    }
} // end of SalesViewModel
