/*
 * Backs the pallet number setup screen: it reads the organisation's reserved central number range,
 * whether that range is maxing out, and this user's claimed but unused numbers through the pallet
 * query, and sends reserve and claim commands through the message stream. Reserve and claim can
 * run only while the station is pallet master, and make-me-master only while it is not. Becoming
 * master writes a local config flag, then re-queries the three commands' CanExecute states. Each
 * navigation to the view reloads the range, the maxed-out flag and the claimed numbers in that
 * order.
 */
using Prism.Commands;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.Packing;
using Yummy.Types;

namespace ZensaRix.Shed;

public class ShedConfigViewModel : NavigationViewModelBase
{
	
    readonly IPalletQuery palletQuery;
    readonly IMessageStream messageStream;
    readonly FarmAppSettings farmApp;
    int palletNumberRangeLimitForOrg;
    int palletNumberClaimLimitForUser;
    string orgCode;
    ReservedCentralNumberRange orgRange;
    /// <summary>
    /// Placeholder for this org with start and end both 0, put in orgRange whenever the query
    /// returns null so OrgRange stays non-null once the full constructor has run.
    /// </summary>
    ReservedCentralNumberRange orgRangeNull;
    bool isPalletMaster;
	
    /// <summary>
    /// Fills only the two display names with fixed text; services, limits and commands stay unset,
    /// and only the other constructor wires them.
    /// </summary>
    public ShedConfigViewModel()
    {
        Username = "JackPack";
        StationName = "PalletPack-PC";
    }


    public ShedConfigViewModel(IMessageStream ms, IPalletQuery palletQuery, FarmAppSettings farmApp, int palletNumberRangeLimitForOrg,
        int palletNumberClaimLimitForUser, bool isPalletMaster)
    {
        messageStream = ms;
        this.palletQuery = palletQuery;
        this.farmApp = farmApp;
        this.palletNumberRangeLimitForOrg = palletNumberRangeLimitForOrg;
        this.palletNumberClaimLimitForUser = palletNumberClaimLimitForUser;

        orgCode = farmApp.Org.Code;
        orgRangeNull = new ReservedCentralNumberRange { OrgCode = orgCode, RangeEnd = 0, RangeStart = 0 };
        orgRange = orgRangeNull;
        Username = farmApp.YummyUser.Username;
        StationName = farmApp.StationName;
        this.isPalletMaster = isPalletMaster;


        // These CanExecute lambdas read the field each time they are asked, so the buttons change
        // only when RaiseCanExecuteChanged is called, as ExecuteMakeMeMaster does.
        ReserveOrgRangeCommand = new DelegateCommand(ExecuteReserve, () => this.isPalletMaster);
        CheckIsMaxedOutCommand = new DelegateCommand(ExecuteCheckIsMaxed);
        GetClaimedUnusedCommand = new DelegateCommand(ExecuteGetClaimed);
        ClaimUserRangeCommand = new DelegateCommand(ExecuteClaim, () => this.isPalletMaster);
        MakeMeMasterCommand = new DelegateCommand(ExecuteMakeMeMaster, () => !this.isPalletMaster);
    }

    public ReservedCentralNumberRange OrgRange => orgRange;

    public bool? IsMaxedOut 
    { 
	    get; 
	    private set; 
    }

    public IEnumerable<int> ClaimedPalletNumbers 
    { 
	    get; 
	    private set; 
    }

    public string Username 
    { 
	    get; 
	    private set; 
    }

    public string StationName 
    { 
	    get; 
	    private set; 
    }

    public bool IsPalletMaster => isPalletMaster;

    public DelegateCommand GetClaimedUnusedCommand { get; private set; }

    public DelegateCommand CheckIsMaxedOutCommand { get; private set; }

    public DelegateCommand ReserveOrgRangeCommand { get; private set; }

    public DelegateCommand ClaimUserRangeCommand { get; private set; }

    public DelegateCommand MakeMeMasterCommand { get; private set; }

    async void ExecuteGetClaimed()
    {
        var claimed = await palletQuery.GetClaimedUnusedAsync(orgCode, farmApp.YummyUser.Username, farmApp.StationName);
        // Sorted ascending here, so claims returned as 105, 101, 103 show as 101, 103, 105;
        // runQuery assigns the query result unsorted.
        ClaimedPalletNumbers = claimed.OrderBy(a => a);
        OnPropertyChanged(nameof(ClaimedPalletNumbers));
    }
    async void ExecuteCheckIsMaxed()
    {
        // The flag is fetched and announced before the range, so the view updates in two separate
        // steps.
        bool state = await palletQuery.IsCurrentRangeMaxingOutAsync(orgCode);
        IsMaxedOut = state;
        OnPropertyChanged(nameof(IsMaxedOut));

        var res = await palletQuery.GetCurrentReservedRangeAsync(orgCode);
        // A null result falls back to the 0 to 0 placeholder.
        orgRange = res ?? orgRangeNull;
        OnPropertyChanged(nameof(OrgRange));
    }
    async void ExecuteReserve()
    {
        ReserveCentralPalletNumbersForOrgCommand command = new(Guid.NewGuid(), farmApp.Org.Code,
            palletNumberRangeLimitForOrg);
        await messageStream.SendAsync(command);
        // Runs only after the send completes; being async void it is not awaited, so this method
        // returns before the refreshed flag and range arrive.
        ExecuteCheckIsMaxed();
    }
    async void ExecuteClaim()
    {
        // Claims are keyed by the user and configured station name, the same names queries for
        // claimed numbers use.
        ClaimCentralPalletNumbersForClientAppCommand command = new(Guid.NewGuid(), farmApp.Org.Code, farmApp.YummyUser.Username,
            farmApp.StationName, palletNumberClaimLimitForUser);
        // No refresh follows, so ClaimedPalletNumbers changes only when GetClaimedUnusedCommand
        // runs or the view is shown again.
        await messageStream.SendAsync(command);
    }

    async void ExecuteMakeMeMaster()
    {
        farmApp.LocalConfig.Set("palletmaster", true);
        await farmApp.LocalConfig.Save();
        // Set only after Save completes, so if saving throws, the field and the command states
        // keep their non-master values.
        isPalletMaster = true;
        // The command CanExecute states are re-queried here so buttons reflect the new flag.
        ReserveOrgRangeCommand.RaiseCanExecuteChanged();
        ClaimUserRangeCommand.RaiseCanExecuteChanged();
        MakeMeMasterCommand.RaiseCanExecuteChanged();
        OnPropertyChanged(nameof(IsPalletMaster));
    }

    public async override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // Loads range, flag and claimed numbers one after another, each followed by its own change
        // notification.
        await runQuery();
    }

    async Task runQuery()
    {
        var res = await palletQuery.GetCurrentReservedRangeAsync(orgCode);
        orgRange = res ?? orgRangeNull;
        OnPropertyChanged(nameof(OrgRange));
        bool state = await palletQuery.IsCurrentRangeMaxingOutAsync(orgCode);
        IsMaxedOut = state;
        OnPropertyChanged(nameof(IsMaxedOut));
        ClaimedPalletNumbers = await palletQuery.GetClaimedUnusedAsync(orgCode, farmApp.YummyUser.Username, farmApp.StationName);
        OnPropertyChanged(nameof(ClaimedPalletNumbers));
    }
}
