/*
 * Coordinates the shed screen. It owns the pallet and sale child view models, listens to their
 * observables, and moves ScreenState between the summary, pallet, sale, build, fix and config
 * screens. Entering a sub-screen stores the current state in returnToState, so a cancelled build
 * or fix, or a deleted pallet, can go back to that screen. Pallet and sale events are forwarded to
 * the message stream. Pallet numbers come from the central number store, which RunANumberCheck
 * tops up. IsWorking and ScreenState gate the commands, and Dispose ends the child subscriptions
 * and disposes the children.
 */
using Dapplo.Microsoft.Extensions.Hosting.Wpf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.Packing;
using Yummy.Sales;
using Yummy.Types;
using ZensaRix.Sales;

namespace ZensaRix.Shed
{
    public class ShedViewModel : NavigationViewModelBase, IDisposable
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IMessageStream messageStream;
        /// <summary>
        /// Holds the subscriptions to the child view models' observables that the injected
        /// constructor creates. Dispose ends these subscriptions and clears the list.
        /// </summary>
        private readonly List<System.IDisposable> subscriptions = new List<System.IDisposable>();

        private readonly ISaleQuery saleQuery;
        private readonly IClientCentralPalletNumberStore centralNumberStore;
        private readonly PalletSearchBladeModel palletSearchBlade;
        private readonly ShedPalletsViewModel shedPalletsSheet;
        private readonly PalletBuildViewModel palletBuild;
        private readonly PalletFixViewModel palletFix;
        private readonly PalletInShedViewModel palletInShed;
        private readonly Yummy.App.FarmAppSettings app;
        private readonly SaleSearchBladeModel saleSearchBlade;
        private readonly ShedSalesViewModel shedSalesSheet;
        private readonly SaleOpenViewModel saleOpenSheet;
        private readonly SaleWorkViewModel saleWorkSheet;
        private readonly ShedConfigViewModel shedConfig;

        private bool isWorking = false;
        private bool isDisposed = false;
        /// <summary>
        /// Only a pallet master may start a build (see CanNewPallet) or top up the pallet number
        /// pool (see RunANumberCheck).
        /// </summary>
        private bool isPalletMaster = true;

        private string numberMessage;
        private ShedScreenStates screenState;
        /// <summary>
        /// The screen to go back to when a build, fix, deletion or opened sale finishes. It is
        /// written each time a sub-screen is entered or a search selection changes the screen.
        /// </summary>
        private ShedScreenStates returnToState;

        /// <summary>
        /// Creates the child view models directly. No services, subscriptions or commands are set
        /// up, so the handlers and commands below depend on the injected constructor.
        /// </summary>
        public ShedViewModel() : base()
        {
            palletSearchBlade = new PalletSearchBladeModel();
            shedPalletsSheet = new ShedPalletsViewModel();
            palletInShed = new PalletInShedViewModel();
            palletBuild = new PalletBuildViewModel();
            palletFix = new PalletFixViewModel();

            saleSearchBlade = new SaleSearchBladeModel();
            shedSalesSheet = new ShedSalesViewModel();
            saleOpenSheet = new SaleOpenViewModel();
            saleWorkSheet = new SaleWorkViewModel();

            shedConfig = new ShedConfigViewModel();

            screenState = ShedScreenStates.ShedSummary;
            isPalletMaster = true;
        }

        public ShedViewModel(IEventAggregator agg,
                             IMessageStream messageStream,
                             ISaleQuery saleQuery,
                             IClientCentralPalletNumberStore centralNumberStore,
                             PalletSearchBladeModel palletSearchBlade, ShedPalletsViewModel shedPalletsSheet,
                             PalletInShedViewModel palletInShed, PalletBuildViewModel palletBuild, PalletFixViewModel palletFix,
                             FarmAppSettings appSettings,
                             SaleSearchBladeModel saleSearchBlade, ShedSalesViewModel shedSalesSheet,
                             SaleOpenViewModel saleOpenSheet, SaleWorkViewModel saleWorkSheet,
                             ShedConfigViewModel shedConfig,
                             bool isPalletMaster) : base()
        {
            this.eventAggregator = agg;
            this.messageStream = messageStream;

            this.saleQuery = saleQuery;
            this.centralNumberStore = centralNumberStore;
            this.palletSearchBlade = palletSearchBlade;
            this.shedPalletsSheet = shedPalletsSheet;
            this.palletInShed = palletInShed;
            this.palletBuild = palletBuild;
            this.palletFix = palletFix;

            this.saleSearchBlade = saleSearchBlade;
            this.shedSalesSheet = shedSalesSheet;
            this.saleOpenSheet = saleOpenSheet;
            this.saleWorkSheet = saleWorkSheet;

            this.shedConfig = shedConfig;
            this.isPalletMaster = isPalletMaster;

            // Each child event is routed to a handler below, and most of those handlers change
            // ScreenState. The returned subscription is kept so Dispose can detach it.
            subscriptions.Add(this.palletBuild.Packed.Subscribe(onPalletPacked));
            subscriptions.Add(this.palletBuild.Done.Subscribe(onBuildDone));

            subscriptions.Add(this.palletSearchBlade.PalletSelected.Subscribe(palletSearchBlade_onPalletSelected));
            subscriptions.Add(this.palletSearchBlade.PalletChosen.Subscribe(palletSearchBlade_onPalletChosen));
            subscriptions.Add(this.palletSearchBlade.PalletAdded.Subscribe(palletSearchBlade_onTryAddPallet));

            subscriptions.Add(this.palletInShed.Deleted.Subscribe(palletInShed_onPalletDeleted));
            subscriptions.Add(this.palletInShed.Fixing.Subscribe(palletInShed_onPalletFixing));

            subscriptions.Add(this.palletFix.Fixed.Subscribe(onPalletFixed));
            subscriptions.Add(this.palletFix.Done.Subscribe(onPalletFixDone));

            subscriptions.Add(this.shedPalletsSheet.StartNewBuild.Subscribe(onStartBuild));

            subscriptions.Add(this.saleOpenSheet.Opened.Subscribe(onSaleOpened));
            subscriptions.Add(this.saleOpenSheet.Done.Subscribe(onSaleDone));

            subscriptions.Add(this.saleSearchBlade.SaleSelected.Subscribe(saleSearch_onSaleSelected));
            subscriptions.Add(this.shedSalesSheet.StartOpenSale.Subscribe(onStartOpenSale));
            subscriptions.Add(this.saleWorkSheet.Done.Subscribe(onWorkSheetDone));

            this.ShedConfigCommand = new DelegateCommand(ExecuteShedConfig);
            this.NewSaleCommand = new DelegateCommand(ExecuteNewSale, CanNewSale);
            this.NewPalletCommand = new DelegateCommand(ExecuteNewPallet, CanNewPallet);
            this.TestCommand = new DelegateCommand(ExecuteTest);
            // Refresh stays disabled while IsWorking is true.
            this.RefreshCommand = new DelegateCommand(ExecuteRefresh, () => { return !IsWorking; });
            this.screenState = ShedScreenStates.ShedSummary;

            this.shedPalletsSheet.OnNavigatedTo();
            this.shedSalesSheet.OnNavigatedTo();
            this.app = appSettings;
            // app must be assigned before this role check reads it. The flag has a private setter
            // and is set only here, so it is fixed for the life of the instance.
            IsCentralCommander = app.YummyUser.IsInRole("CentralCommander");

            //subscribe to yummy messaging here...
            messageStream.Subscribe<PullSaleChangesRequest>(pullSalesAsRequested);
        }

        public bool IsWorking
        {
            get { return isWorking; }
            set
            {
                isWorking = value;
                OnPropertyChanged(nameof(IsWorking));
            }
        }

        public bool IsCentralCommander { get; private set; }

        public string NumberMessage
        {
            get { return numberMessage; }
            set { numberMessage = value; OnPropertyChanged(nameof(NumberMessage)); }
        }

        #region Database Parts
        public SaleSearchBladeModel SaleSearchBlade { get { return this.saleSearchBlade; } }
        public ShedSalesViewModel ShedSalesSheet { get { return this.shedSalesSheet; } }
        public SaleOpenViewModel SaleOpenSheet { get { return this.saleOpenSheet; } }
        public SaleWorkViewModel SaleWorkSheet { get { return this.saleWorkSheet; } }

        public PalletSearchBladeModel PalletSearch { get { return this.palletSearchBlade; } }
        public PalletBuildViewModel PalletBuild { get { return this.palletBuild; } }
        public PalletFixViewModel PalletFix { get { return this.palletFix; } }
        public PalletInShedViewModel PalletInShed { get { return this.palletInShed; } }
        public ShedPalletsViewModel ShedPallets { get { return this.shedPalletsSheet; } }
        public ShedConfigViewModel ShedConfig { get { return this.shedConfig; } }
        #endregion

        #region State
        /// <summary>
        /// The CanExecute results of NewSale and NewPallet depend on the screen, so both are
        /// re-queried on every change.
        /// </summary>
        public ShedScreenStates ScreenState
        {
            get { return screenState; }
            set
            {
                screenState = value;
                OnPropertyChanged(nameof(ScreenState));
                this.NewSaleCommand.RaiseCanExecuteChanged();
                this.NewPalletCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        public bool IsPalletMaster => this.isPalletMaster;

        public DelegateCommand ShedConfigCommand { get; private set; }
        public DelegateCommand TestCommand { get; private set; }

        public DelegateCommand NewSaleCommand { get; private set; }

        public DelegateCommand NewPalletCommand { get; private set; }

        public DelegateCommand RefreshCommand { get; private set; }


        private void ExecuteShedConfig()
        {
            if(IsWorking)
            {
                return;
            }

            // Records the screen that config was opened from.
            returnToState = ScreenState;
            ScreenState = ShedScreenStates.ShedConfig;
            shedConfig.OnNavigatedTo();
        }

        private async void ExecuteTest()
        {
            if(IsWorking)
            {
                return;
            }

            await runTest();
        }

        private void ExecuteNewSale()
        {
            if(IsWorking)
            {
                return;
            }

            // Follows the same path as a sale started from the sales sheet's StartOpenSale event.
            this.onStartOpenSale(new StartOpenSaleCommand());
        }

        private async void ExecuteRefresh()
        {
            if(IsWorking)
            {
                return;
            }

            // IsWorking disables RefreshCommand and makes the other commands return early until
            // all three refreshes finish. If one throws, the current data stays and IsWorking is
            // still cleared.
            this.IsWorking = true;
            // Re-queries NewSale, NewPallet and ShedConfig so their buttons reflect the new
            // IsWorking value.
            this.raise();

            try
            {
                // The three refreshes run concurrently. WhenAll completes only when all three have
                // finished, and it throws if any of them faulted.
                await Task.WhenAll(
                    this.saleSearchBlade.Refresh(),
                    this.palletSearchBlade.Refresh(),
                    this.saleWorkSheet.Refresh()
                    );
            }
            catch (Exception)
            {
            }
            finally
            {
                IsWorking = false;
                this.raise();
            }
        }

        private void ExecuteNewPallet()
        {
            if(IsWorking)
            {
                return;
            }

            // Goes through the same handler as the pallets sheet's StartNewBuild event.
            var cmd = new StartPalletBuildCommand();
            onStartBuild(cmd);
        }

        private bool CanNewSale()
        {
            if(IsWorking)
            {
                return false;
            }

            //never start a sale from these screens please...
            if(ShedScreenStates.BuildPallet == this.ScreenState)
            {
                return false;
            }

            if(ShedScreenStates.OpenSale == this.ScreenState)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same tests as CanNewSale (not while working, and not on the build or
        /// open-sale screens) and adds the pallet-master rule.
        /// </summary>
        private bool CanNewPallet()
        {
            if(IsWorking)
            {
                return false;
            }

            if(!this.isPalletMaster)
            {
                return false;
            }

            if(ShedScreenStates.BuildPallet ==  this.ScreenState)
            {
                return false;
            }

            if (ShedScreenStates.OpenSale == this.ScreenState)
            {
                return false;
            }

            return true;
        }
        #region Possible Message... (depending on state)
        /// <summary>
        /// Takes a number from the store. If none is available, it runs a top-up and tries once
        /// more, and stops with a support message if there is still no number. For example, with an
        /// empty pool and a successful check, the second attempt returns a number and the build
        /// starts.
        /// </summary>
        private async void onStartBuild(StartPalletBuildCommand cmd)
        {
            //clears the decks of all punnet picking...
            var beingWorkedOn = new SaleBeingWorkedOnMessage(null);
            await this.messageStream.SendAsync(beingWorkedOn);

            //see if we have a pallet number for this build...
            int? palletNumber = this.centralNumberStore.GrabNextCentralPalletNumber();

            //if no pallet number...
            if(!palletNumber.HasValue)
            {
                await RunANumberCheck();

                // Second and last attempt. By now RunANumberCheck has tried to top up the pool or,
                // on a non-master PC, has only set its notice.
                palletNumber = this.centralNumberStore.GrabNextCentralPalletNumber();

                if(!palletNumber.HasValue)
                {
                    // Replaces the notice written by RunANumberCheck. The build is not started and
                    // the screen stays as it was.
                    this.NumberMessage = "Pallet Number PROBLEM! Contact Support.";
                    return;
                }
            }

            //try to build the damn thing!            
            await this.palletBuild.BuildANewPallet(palletNumber.Value);
            // Set only after the build is prepared, so returnToState holds the screen the build
            // was started from.
            returnToState = ScreenState;
            ScreenState = ShedScreenStates.BuildPallet;
        }

        //this is in response to a pallet being fully packed...
        private async void onPalletPacked(PalletPackedEvent msg)
        {
            //needs to happen in all sceanarios...
            //send off the pallet packed event...
            await messageStream.SendAsync(msg);

            //get a NEW pallet number for next pallet
            string palletMessage;
            // Asks for the next number only to display it. When none is available, RunANumberCheck
            // tops up the pool and writes the message.
            int? palletNumber = this.centralNumberStore.GrabNextCentralPalletNumber();
            if(palletNumber.HasValue)
            {
                palletMessage = $"Next pallet number: {palletNumber.Value} (pool size: {centralNumberStore.Pool.Count()})";

                //update the next pallet number...
                NumberMessage = palletMessage;
            }
            else
            {
                await RunANumberCheck();
            }

            // returnToState is not changed, so it still holds the screen the build was started
            // from. The search blade's query runs to completion before the packed pallet is chosen
            // by its Guid.
            ScreenState = ShedScreenStates.SinglePallet;
            await palletSearchBlade.RunQuery("Today", true);
            palletSearchBlade.ChooseThisPallet(msg.PalletGuid);
        }

        private async void palletInShed_onPalletDeleted(Guid palletGuid)
        {
            // Goes back to the screen that was stored when the pallet view was entered.
            ScreenState = returnToState;
        }

        /// <summary>
        /// Prepares the fix sheet first, then records the current screen and shows FixPallet.
        /// </summary>
        private async void palletInShed_onPalletFixing(Pallet pallet)
        {
            //triggered by button on the single thing...
            await this.palletFix.FixThisPallet(pallet);

            returnToState = ScreenState;
            ScreenState = ShedScreenStates.FixPallet;
        }

        /// <summary>
        /// When the build did something, the screen is left for the Packed handler to change. When
        /// it did not, the stored screen is restored. For example, a build started from Pallets
        /// stores Pallets, and cancelling it returns there.
        /// </summary>
        private void onBuildDone(bool didSomething)
        {
            if(!didSomething)
            {
                this.ScreenState = returnToState;
            }
        }

        /// <summary>
        /// Forwards the event, shows the single pallet, and after the search refresh selects the
        /// fixed pallet again by its Guid.
        /// </summary>
        private async void onPalletFixed(PalletFixedEvent msg)
        {
            await this.messageStream.SendAsync(msg);

            ScreenState = ShedScreenStates.SinglePallet;
            await this.palletSearchBlade.Refresh();
            this.palletSearchBlade.ChooseThisPallet(msg.PalletGuid);
        }

        private void onPalletFixDone(bool didSomething)
        {
            // A fix that did nothing returns to the screen that was current when fixing began.
            if(!didSomething)
            {
                ScreenState = returnToState;
            }
        }

        //we selected a category to start a new sale
        private async void onStartOpenSale(StartOpenSaleCommand cmd)
        {
            //clears the decks of all punnet picking...
            var beingWorkedOn = new SaleBeingWorkedOnMessage(null);
            await this.messageStream.SendAsync(beingWorkedOn);

            // The screen changes before the sale is prepared, so the new-item commands and the
            // search handlers are already blocked while the open sheet loads.
            returnToState = ScreenState;
            ScreenState = ShedScreenStates.OpenSale;
            await saleOpenSheet.StartANewSale();
        }

        //we opened a new sale - we need to publish a sale...
        private async void onSaleOpened(SaleOpenedEvent cmd)
        {
            await messageStream.SendAsync(cmd);

            //if we are in a SingleSale screen, the summary went back to my state (which was Open Sale...)
            //so don't rely on that...
            ScreenState = returnToState;
            // After the refresh, the new sale is selected in the sale search by its Guid.
            await saleSearchBlade.Refresh();
            saleSearchBlade.SelectThisSale(cmd.Info.SaleGuid);
        }

        //we came out of the sale screen because we cancelled
        private void onSaleDone(bool didSomething)
        {
            // A cancelled open always goes to the summary, not to returnToState.
            if(!didSomething)
            {
                ScreenState = ShedScreenStates.ShedSummary;
            }
        }

        /// <summary>
        /// Refreshes both blades one after the other before leaving. The task from goToSummary is
        /// not awaited, so this handler can end before the summary's message is sent.
        /// </summary>
        private async void onWorkSheetDone(Guid? saleGuid)
        {
            //go back to summary...

            //first up -- we need to update salequery the sale we just came from
            //THEN go back to summary (don't wait on this)
            await saleSearchBlade.Refresh();
            await palletSearchBlade.Refresh();
            goToSummary();
        }

        /// <summary>
        /// Ignored while building, opening a sale, on the summary or on a single sale.
        /// returnToState is replaced only when the current screen is not SinglePallet, so moving
        /// from pallet to pallet keeps the earlier screen. For example, selecting pallet A from
        /// Pallets stores Pallets, and then selecting pallet B keeps Pallets.
        /// </summary>
        private async void palletSearchBlade_onPalletSelected(Pallet? pallet)
        {
            if (this.ScreenState == ShedScreenStates.BuildPallet)
            {
                return;
            }

            //if we are opening a sale, don't allow this change...
            if(this.ScreenState == ShedScreenStates.OpenSale)
            {
                return;
            }

            //if we are in the summary
            //then do nothing
            if (this.ScreenState == ShedScreenStates.ShedSummary)
            {
                return;
            }

            //working on a sale - don't muck this up by selecting a pallet!
            if(ScreenState == ShedScreenStates.SingleSale)
            {
                return;
            }

            if (ScreenState != ShedScreenStates.SinglePallet)
            {
                this.returnToState = ScreenState;
            }

            //pallet specified is null - back we go...
            if (pallet == null)
            {
                //HACK - previous selection was a single pallet...
                //so we clear the selection (dodgy)
                if(ScreenState == ShedScreenStates.SinglePallet)
                {
                    this.shedPalletsSheet.OnNavigatedTo();
                }

                ScreenState = ShedScreenStates.Pallets;
            }
            else
            {
                // The screen switches before the pallet finishes loading.
                ScreenState = ShedScreenStates.SinglePallet;
                //otherwise load the pallet up for single pallet
                //work...
                await this.palletInShed.Load(pallet);
            }
        }

        /// <summary>
        /// Unlike the PalletSelected handler, this one also acts on the summary and single-sale
        /// screens. For a null pallet, the pallets sheet is re-initialised once, or twice when
        /// leaving SinglePallet, and then the list is shown.
        /// </summary>
        private async void palletSearchBlade_onPalletChosen(Pallet? pallet)
        {
            if (this.ScreenState == ShedScreenStates.BuildPallet)
            {
                return;
            }

            //if we are opening a sale, don't allow this change...
            if (this.ScreenState == ShedScreenStates.OpenSale)
            {
                return;
            }
            //HACK: if we hit enter (as opposed to clicking on a pallet) we get here...
            //if we are in a singlepallet screen and we enter into the pallet list
            //we don't have to go back there...
            if(this.ScreenState != ShedScreenStates.SinglePallet)
            {
                this.returnToState = ScreenState;
            }

            //pallet specified is null - back we go...
            if (pallet == null)
            {
                //HACK - previous selection was a single pallet...
                //so we clear the selection (dodgy)
                if (ScreenState == ShedScreenStates.SinglePallet)
                {
                    this.shedPalletsSheet.OnNavigatedTo();
                }

                this.shedPalletsSheet.OnNavigatedTo(); //IT SEEMS I NEED IT BOTH WAYS!!!
                ScreenState = ShedScreenStates.Pallets;
            }
            else
            {
                ScreenState = ShedScreenStates.SinglePallet;
                //otherwise load the pallet up for single pallet
                //work...
                await this.palletInShed.Load(pallet);
            }
        }

        //this happens when we hit enter on a pallet
        private async void palletSearchBlade_onTryAddPallet(Pallet? pallet)
        {
            if (this.ScreenState == ShedScreenStates.BuildPallet)
            {
                return;
            }

            //if we are opening a sale, don't allow this change...
            if (this.ScreenState == ShedScreenStates.OpenSale)
            {
                return;
            }

            //nothing is open - not interested
            if(ScreenState == ShedScreenStates.ShedSummary)
            {
                return;
            }

            // Every state that gets this far overwrites returnToState with the current screen,
            // even when no pallet is added. A pallet is added only on SingleSale, and only when it
            // is not null.
            returnToState = ScreenState;

            //if we are in single sale - yes do it!
            if(ScreenState == ShedScreenStates.SingleSale)
            {
                //if pallet is null (happens, all good) - ignore
                if(pallet != null)
                {
                    await saleWorkSheet.TryToAddPallet(pallet);
                }
            }
        }

        /// <summary>
        /// Ignored while building or opening a sale. Otherwise the current screen is stored, a null
        /// sale goes to the summary, and any other sale opens in the work sheet.
        /// </summary>
        private async void saleSearch_onSaleSelected(Sale? s)
        {
            if(this.ScreenState == ShedScreenStates.BuildPallet)
            {
                return;
            }

            if(this.ScreenState == ShedScreenStates.OpenSale)
            {
                return;
            }

            //set the return state...
            returnToState = ScreenState;

            if (s == null)
            {
                await goToSummary();
            }
            else
            {
                await goToThisSale(s);
            }
        }
        #endregion


        /// <summary>
        /// Answers every sale-changes request with a success result, without reading the message or
        /// changing any state.
        /// </summary>
        private async Task<ResultMessage<object>> pullSalesAsRequested(IEnvelope<PullSaleChangesRequest> msg)
        {
            return ResultMessage<object>.Succeed("", "");
        }

        #region When Navigated to...
        /// <summary>
        /// The blades are initialised before the number check starts. The method is async void, so
        /// callers cannot await the check.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            base.OnNavigatedTo();

            //initialise the sale and pallet search blades...
            this.saleSearchBlade.OnNavigatedTo();
            this.palletSearchBlade.OnNavigatedTo();

            await RunANumberCheck();
        }

        /// <summary>
        /// Does nothing when the summary is already showing, unless force is true. Otherwise it
        /// announces that no sale is being worked on, then shows the summary and re-initialises the
        /// sales sheet.
        /// </summary>
        private async Task goToSummary(bool force = false)
        {
            if(ShedScreenStates.ShedSummary != ScreenState || force)
            {
                //clears the decks of all punnet picking...
                var beingWorkedOn = new SaleBeingWorkedOnMessage(null);
                await this.messageStream.SendAsync(beingWorkedOn);

                ScreenState = ShedScreenStates.ShedSummary;
                this.shedSalesSheet.OnNavigatedTo();
            }
        }

        /// <summary>
        /// Choosing the sale that is already open on SingleSale returns early, so the sheet is not
        /// reloaded and the message is not sent again. Otherwise the screen switches, the sheet
        /// loads, and only then is the sale announced as being worked on.
        /// </summary>
        private async Task goToThisSale(Sale sale)
        {
            if (screenState == ShedScreenStates.SingleSale)
            {
                if (sale.SaleGuid == this.saleWorkSheet.SaleGuid)
                {
                    return;
                }
            }

            ScreenState = ShedScreenStates.SingleSale;
            await this.saleWorkSheet.Load(sale);

            var saleBeingWorkedOn = new SaleBeingWorkedOnMessage(sale.SaleGuid);
            await this.messageStream.SendAsync(saleBeingWorkedOn);
        }

        /// <summary>
        /// On a non-master PC this only sets a notice. Otherwise it asks the store to top up its
        /// pool and shows either the next number with the pool size or the store's failure message.
        /// After a successful top-up a number must be available, because .Value on a null result
        /// throws InvalidOperationException.
        /// </summary>
        private async Task RunANumberCheck()
        {
            //early exit if it has not been enabled...
            if(!this.isPalletMaster)
            {
                NumberMessage = "Pallets can only be created on a shed PC";
                return;
            }

            var result = await this.centralNumberStore.EnsurePlenty();

            var palletMessage = result.Success
                ? $"Next pallet number: {centralNumberStore.GrabNextCentralPalletNumber()!.Value} (pool size: {centralNumberStore.Pool.Count()})"
                : result.Message;


            NumberMessage = palletMessage;
        }
        #endregion

        /// <summary>
        /// Called on both sides of a refresh, so these commands are re-queried when IsWorking turns
        /// on and again when it turns off.
        /// </summary>
        private void raise()
        {
            this.NewSaleCommand.RaiseCanExecuteChanged();
            this.NewPalletCommand.RaiseCanExecuteChanged();
            this.ShedConfigCommand.RaiseCanExecuteChanged();

        }

        #region Testing pallet number store
        /// <summary>
        /// Runs ten rounds. Each round takes the next number, shows it and waits 100 ms, or, when
        /// the pool is empty, tops it up and retries once, stopping with the support message if it
        /// is still empty. Each round then sends a made-up PalletPackedEvent with one tray to the
        /// message stream, without touching ScreenState or the build sheet. After the loop it shows
        /// the next number or runs a check.
        /// </summary>
        private async Task runTest()
        {
            const int innerCount = 18;

            for (int i = 0; i < 10; i++)
            {
                int? palletNumber = this.centralNumberStore.GrabNextCentralPalletNumber();
                if (palletNumber.HasValue)
                {
                    var palletMessage = $"Next pallet number: {palletNumber.Value} (pool size: {centralNumberStore.Pool.Count()})";
                    //update the next pallet number...
                    NumberMessage = palletMessage;
                    OnPropertyChanged(nameof(NumberMessage));
                    await Task.Delay(100);
                }
                else
                {
                    await RunANumberCheck();
                    palletNumber = this.centralNumberStore.GrabNextCentralPalletNumber();
                    if (!palletNumber.HasValue)
                    {
                        this.NumberMessage = "Pallet Number PROBLEM! Contact Support.";
                        return;
                    }
                }

                //simulate a pallet being added...
                Guid pg = Guid.NewGuid();
                List<PalletTray> trays = new List<PalletTray>();
                trays.Add(new PalletTray(null, Guid.NewGuid(), 2, Guid.Parse("D1604602-C440-4AA3-9490-82C2ABDB138D"), "XL", "Firsts", 36, null, innerCount, null));

                // The event carries a new Guid, the pallet Guid pg, the number just taken, the
                // current time and today's date.
                var palletPacked = new PalletPackedEvent(Guid.NewGuid(), pg, palletNumber, DateTimeOffset.Now, DateTime.Today, trays.ToArray(), "testuser", null, null);

                await this.messageStream.SendAsync(palletPacked);
            }

            var newnumber = this.centralNumberStore.GrabNextCentralPalletNumber();
            if (newnumber.HasValue)
            {
                var newMessage = $"Next pallet number: {newnumber.Value} (pool size: {centralNumberStore.Pool.Count()})";
                //update the next pallet number...
                NumberMessage = newMessage;
                OnPropertyChanged(nameof(NumberMessage));
            }
            else
            {
                await RunANumberCheck();

            }
        }
        #endregion


        #region Dispose
        /// <summary>
        /// Only the first call does any work; later calls return at once. The subscriptions are
        /// ended and cleared first, and then each child is disposed if it implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }

            this.isDisposed = true;

            //1. Dispose of subscription....

            foreach (var sub in this.subscriptions)
            {
                sub.Dispose();
            }

            this.subscriptions.Clear();

            //2. Dispose of dynamic things...
            (this.palletSearchBlade as IDisposable)?.Dispose();
            (this.shedPalletsSheet as IDisposable)?.Dispose();
            (this.palletBuild as IDisposable)?.Dispose();
            (this.palletFix as IDisposable)?.Dispose();
            (this.palletInShed as IDisposable)?.Dispose();
            (this.saleSearchBlade as IDisposable)?.Dispose();
            (this.shedSalesSheet as IDisposable)?.Dispose();
            (this.saleOpenSheet as IDisposable)?.Dispose();
            (this.saleWorkSheet as IDisposable)?.Dispose();
            (this.shedConfig as IDisposable)?.Dispose();
        }
        #endregion
    }
}
