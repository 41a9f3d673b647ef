/*
 * Loads a `Sale` into bindable header fields, pallet view models and list views of price rows,
 * charges and payments for an office screen, and turns each edit into an event. Comment saves,
 * charge and payment changes, default charges and tray price changes follow the same path: the
 * event is awaited through `mediator.SendAsync`, then applied to `currentSale` with `Apply`, then
 * the affected list is rebuilt and the totals are re-raised. `Load` must run before any command,
 * because it fills the lookup lists, the settings, `currentGst` and `currentSale`, which the
 * commands read. The parameterless constructor needs no services: it fills the view with a
 * built-in sample sale and creates no commands. `Dispose` detaches the charge-type handler, ends
 * the price-change subscriptions and completes the `OfficeClosed` stream.
 */
using Prism.Commands;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Packing;
using Yummy.Sales;
using ZensaRix.Shed;
using Yummy.Types;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Data;

namespace ZensaRix.Sales
{
    /// <summary>
    /// `currentSale` is the single source for the money totals; every command changes it through
    /// `Apply` and then refreshes the views built over it.
    /// </summary>
    public class SaleOfficeViewModel : NavigationViewModelBase, IDisposable
    {

        /// <summary>
        /// Each edit is sent through this stream before it is applied locally. The parameterless
        /// constructor leaves it null.
        /// </summary>
        private readonly IMessageStream mediator;
        private readonly IPunnetTypeQuery punnetQuery;
        private readonly ICultivarQuery cultivarQuery;
        private readonly IPalletQuery palletQuery;
        private readonly IAppSettingsQuery settingsQuery;

        /// <summary>
        /// Lookup lists filled by `LoadLists` and passed to `AssignedPalletViewModel` and
        /// `GetTrayPricings`. The royalty calculation also searches them by punnet type id and
        /// cultivar guid.
        /// </summary>
        private ObservableCollection<PunnetType> punnetTypeList;
        private ObservableCollection<Cultivar> cultivarList;
        private ObservableCollection<PalletType> palletTypeList;
        private ObservableCollection<PackageType> packageTypeList;

        private readonly FarmAppSettings app;
        /// <summary>
        /// Set in `Load` to "Invoice" when `SaleTypeId` is 1 and to "Consignment" for any other
        /// value.
        /// </summary>
        private string saleType;
        /// <summary>
        /// The sale being edited. The total properties read through it and return null while it is
        /// unset.
        /// </summary>
        private Sale currentSale;

        /// <summary>
        /// Built from `SaleChargeType.GetDefaultList`. `ExecuteApplyDefault` searches it by id, and
        /// each `SaleChargeVM` is handed it.
        /// </summary>
        private readonly ObservableCollection<SaleChargeType> chargeTypes;

        /// <summary>
        /// FMS settings for today, loaded in `LoadLists`. They are the source of the commission and
        /// loan repayment defaults and of the royalty rates per cultivar.
        /// </summary>
        private FMSAppSettings settings;
        /// <summary>
        /// Rate that multiplies the taxable charge total when the GST charge is made; `LoadLists`
        /// sets it to 0.1.
        /// </summary>
        private decimal currentGst;

        /// <summary>
        /// Lets `Dispose` run its body once; later calls return at once.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// `Load` and the `load*` helpers clear and refill these collections in place, so the
        /// `ListCollectionView` wrappers built in the constructor keep pointing at the same
        /// instances.
        /// </summary>
        private ObservableCollection<TrayPricingVM> saleItems;
        private ObservableCollection<SaleChargeVM> saleCharges;
        private ObservableCollection<SalePaymentVM> salePayments;

        /// <summary>
        /// Builds the sample sale with no services injected. No commands are created and no
        /// `CurrentChanged` handler is attached.
        /// </summary>
        public SaleOfficeViewModel() 
        {
            punnetTypeList = new ObservableCollection<PunnetType>();
            cultivarList = new ObservableCollection<Cultivar>();
            palletTypeList = new ObservableCollection<PalletType>();
            packageTypeList = new ObservableCollection<PackageType>();

            // `chargeTypes` must exist before `makeTestSale`, which passes it to each sample
            // `SaleChargeVM`.
            chargeTypes = new ObservableCollection<SaleChargeType>(SaleChargeType.GetDefaultList());
            SaleChargeTypes = new ListCollectionView(chargeTypes);

            makeTestSale();
        }

        /// <summary>
        /// Stores the services, creates empty collections with their views and wires the commands.
        /// No sale is shown until `Load` is awaited.
        /// </summary>
        public SaleOfficeViewModel(
            IMessageStream mediator,
            IPunnetTypeQuery punnetQuery,
            ICultivarQuery cultivarQuery,
            FarmAppSettings appSettings,
            IAppSettingsQuery settingsQuery,
            IPalletQuery palletQuery)
        {
            this.palletQuery = palletQuery;
            this.mediator = mediator;
            this.punnetQuery = punnetQuery;
            this.cultivarQuery = cultivarQuery;
            app = appSettings;
            this.settingsQuery = settingsQuery;

            punnetTypeList = new ObservableCollection<PunnetType>();
            cultivarList = new ObservableCollection<Cultivar>();
            palletTypeList = new ObservableCollection<PalletType>();
            packageTypeList = new ObservableCollection<PackageType>();

            // `Pallets` is created here so that `TrayCount` and `Clear` can run before any sale is
            // loaded.
            Pallets = new ObservableCollection<AssignedPalletViewModel>();
            saleItems = new ObservableCollection<TrayPricingVM>();
            SaleItems = new ListCollectionView(saleItems);

            chargeTypes = new ObservableCollection<SaleChargeType>(SaleChargeType.GetDefaultList());
            SaleChargeTypes = new ListCollectionView(chargeTypes);
            // Picking a charge type copies its description into the draft charge. `Dispose`
            // removes this handler.
            SaleChargeTypes.CurrentChanged += SaleChargeTypes_CurrentChanged;

            saleCharges = new ObservableCollection<SaleChargeVM>();
            SaleCharges = new ListCollectionView(saleCharges);
            // The draft charge and draft payment stay null until `loadSaleCharges` and
            // `loadSalePayments` create blank ones during `Load`.
            NewCharge = null;

            salePayments = new ObservableCollection<SalePaymentVM>();
            SalePayments = new ListCollectionView(salePayments);
            NewPayment = null;

            SplitLineCommand = new DelegateCommand(ExecuteSplit);
            CloseCommand = new DelegateCommand(ExecuteClose);
            // `CanSaveComment` gates saving. The `Comment` setter re-raises can-execute, so the
            // button follows each keystroke.
            SaveCommentCommand = new DelegateCommand(ExecuteSaveComment, CanSaveComment);
            AddChargeCommand = new DelegateCommand(ExecuteAddCharge);
            DeleteChargeCommand = new DelegateCommand<SaleChargeVM>(ExecuteDeleteCharge);
            AddPaymentCommand = new DelegateCommand(ExecuteAddPayment);
            // `CanDeletePayment` returns true, so the `CanDelete` check inside
            // `ExecuteDeletePayment` is what stops deletion of a locked payment.
            DeletePaymentCommand = new DelegateCommand<SalePaymentVM>(ExecuteDeletePayment, CanDeletePayment);
            ApplyDefaultChargeCommand = new DelegateCommand<string>(ExecuteApplyDefault);
        }

        private void SaleChargeTypes_CurrentChanged(object sender, EventArgs e)
        {
            // If the user picks a type from the dropdown, update the Description text box automatically
            if (NewCharge == null)
                return;

            // The pattern match skips the update when nothing is selected or when the current item
            // is not a `SaleChargeType`.
            if (SaleChargeTypes.CurrentItem is SaleChargeType sct)
                NewCharge.Description = sct.Description;
        }

        #region props

        /// <summary>
        /// Copied from the sale in `Load`, and sent to `OfficeClosed` subscribers on close. `Clear`
        /// sets it to `Guid.Empty` rather than null.
        /// </summary>
        public Guid? SaleGuid { get; private set; }

        public int? GrowerSaleId { get; private set; }

        public string DisplayNumber { get; set; }

        public string Creator { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public string Modifier { get; set; }

        public DateTimeOffset? ModifiedAt { get; private set; }

        public string SaleType { get => saleType; }

        public string CustomerName { get; set; }

        public string DeliveryCustomerName { get; set; }

        public string PurchaseOrder { get; set; }

        public DateTime SaleDate { get; set; }

        /// <summary>
        /// Set in `Load` from the packing date of the first pallet in the sale.
        /// </summary>
        public DateTime? PackDate { get; set; }
        public DateTimeOffset? DatePosted { get; private set; }

        public string ConsignmentReference { get; private set; }

        /// <summary>
        /// Holds the comment as last loaded or saved; `CanSaveComment` compares the edited text
        /// against it.
        /// </summary>
        private string originalComment;
        private string comment;
        /// <summary>
        /// Setting this re-evaluates `SaveCommentCommand`, so the button enables once the text
        /// differs from `originalComment`.
        /// </summary>
        public string Comment
        {
            get => comment;
            set
            {
                comment = value;
                SaveCommentCommand.RaiseCanExecuteChanged();
            }
        }

        public DateTime? DeliveryDate { get; set; }


        public DateTimeOffset? DateShipped { get; private set; }

        public ObservableCollection<AssignedPalletViewModel> Pallets { get; private set; }

        /// <summary>
        /// Computed on each read, with a missing pallet count taken as 0, so views learn of changes
        /// only when `TrayCount` is raised, as `raise` does.
        /// </summary>
        public int TrayCount { get => Pallets.Sum(a => a.TrayCount ?? 0); }

        public bool HasDeliveryCustomer { get; private set; }

        public bool IsCentralCustomer { get; private set; }

        /// <summary>
        /// These six totals pass straight through to `currentSale` and hold no state here.
        /// `recalculate` re-raises them after each change.
        /// </summary>
        public decimal? SaleGross { get => currentSale?.SalesGross; }

        public decimal? SaleNet { get => currentSale?.SalesNet; }

        public int? UnpricedTrays { get => currentSale?.UnpricedTrays; }

        public decimal? AmountPaid { get => currentSale?.AmountPaid; }

        public decimal? AmountOwing { get => currentSale?.AmountOwing; }

        public decimal? TotalCharges { get => currentSale?.TotalCharges; }

        public string StationName { get; private set; }

        public string ConfirmedStatus { get; private set; }

        public bool IsConfirmed { get; private set; }

        public bool IsPosted { get; private set; }

        public ListCollectionView SaleItems { get; private set; }

        public bool IsEditingPrices { get; private set; }

        public ListCollectionView SaleCharges { get; private set; }

        public ListCollectionView SaleChargeTypes { get; private set; }

        public ListCollectionView SalePayments { get; private set; }


        /// <summary>
        /// Blank draft that the add-charge form edits. `loadSaleCharges` replaces it after each
        /// reload, so a saved draft is not reused.
        /// </summary>
        public SaleChargeVM? NewCharge { get; private set; }

        public SalePaymentVM? NewPayment { get; private set; }

        /// <summary>
        /// Emits the sale guid when the user closes the office. `Dispose` completes it.
        /// </summary>
        private readonly Subject<Guid> closedSubject = new Subject<Guid>();

        /// <summary>
        /// `AsObservable` hides the subject, so subscribers can listen but cannot push values into
        /// it.
        /// </summary>
        public IObservable<Guid> OfficeClosed => Observable.AsObservable(closedSubject);

        #endregion

        #region commands 

        public DelegateCommand SplitLineCommand { get; private set; }

        /// <summary>
        /// Sets the delivery date to today and notifies the view. This method does nothing else.
        /// </summary>
        private void ExecuteSplit()
        {
            DeliveryDate = DateTime.Today;
            this.OnPropertyChanged(nameof(DeliveryDate));
        }
        
        public DelegateCommand CloseCommand { get; private set; }

        private void ExecuteClose()
        {
            closedSubject.OnNext(SaleGuid.Value);
        }

        /// <summary>
        /// Holds one subscription for each price row's `PriceChanged`. They are disposed before
        /// `Load` replaces them, and again in `Clear` and `Dispose`, so rows from an earlier sale
        /// stop calling `saleItem_PriceChanged`.
        /// </summary>
        private IEnumerable<IDisposable>? disposablePriceChanges = null;

        public DelegateCommand SaveCommentCommand { get; private set; }

        /// <summary>
        /// Sends the comment event first and applies it locally only after the send completes. If
        /// `SendAsync` throws, neither the local sale nor `originalComment` changes.
        /// </summary>
        private async void ExecuteSaveComment()
        {
            if(!currentSale.SaleGuid.HasValue) 
                return;

            SaleCommentChangedEvent msg = new SaleCommentChangedEvent(Guid.NewGuid(), currentSale.SaleGuid.Value, Comment);
            await mediator.SendAsync(msg);

            currentSale.Apply(msg.Envelop());

            // Matching `originalComment` to the saved text turns the button off until the comment
            // is edited again.
            originalComment = comment;
            SaveCommentCommand.RaiseCanExecuteChanged();
        }


        /// <summary>
        /// Returns false when no sale with a guid is loaded or when the text equals the last saved
        /// text. String `==` compares values, so two nulls count as unchanged.
        /// </summary>
        private bool CanSaveComment()
        {
            if(currentSale == null || !currentSale.SaleGuid.HasValue)
                return false;

            if(originalComment == comment) 
                return false;

            return true;
        }


        public DelegateCommand AddChargeCommand { get; private set; }

        /// <summary>
        /// `NewCharge.Save` produces the added event. After it is applied, `loadSaleCharges`
        /// rebuilds the list and makes a fresh draft, and `recalculate` refreshes the totals.
        /// </summary>
        private async void ExecuteAddCharge()
        {
            if(!currentSale.SaleGuid.HasValue) 
                return;

            SaleChargeAddedEvent msg = NewCharge.Save();
            await mediator.SendAsync(msg);
            
            currentSale.Apply(msg.Envelop());

            loadSaleCharges();
            recalculate();
        }


        public DelegateCommand<SaleChargeVM> DeleteChargeCommand { get; private set; }

        /// <summary>
        /// Deletes the row the view passes in; a null row is ignored. The list and totals are
        /// rebuilt from the sale after `Apply`.
        /// </summary>
        private async void ExecuteDeleteCharge(SaleChargeVM vm)
        {
            if(!currentSale.SaleGuid.HasValue) 
                return;

            if(vm == null) 
                return;

            SaleChargeDeletedEvent msg = vm.Delete();
            await mediator.SendAsync(msg);

            currentSale.Apply(msg.Envelop());

            loadSaleCharges();
            recalculate();
        }


        public DelegateCommand AddPaymentCommand { get; private set; }

        /// <summary>
        /// Mirrors the add-charge path for payments, using the `NewPayment` draft, then reloads
        /// payments (sorted by date) and totals.
        /// </summary>
        private async void ExecuteAddPayment()
        {
            if(!currentSale.SaleGuid.HasValue) 
                return;

            SalePaymentAddedEvent msg = NewPayment.Save();
            await mediator.SendAsync(msg);

            currentSale.Apply(msg.Envelop());

            loadSalePayments();
            recalculate();
        }


        public DelegateCommand<SalePaymentVM> DeletePaymentCommand { get; private set; }

        private async void ExecuteDeletePayment(SalePaymentVM vm)
        {
            if(!currentSale.SaleGuid.HasValue) return;

            // A row whose `CanDelete` is false is ignored even though the command itself is
            // enabled.
            if(vm == null || vm.CanDelete == false) return;

            SalePaymentDeletedEvent msg = vm.Delete();
            await mediator.SendAsync(msg);
            currentSale.Apply(msg.Envelop());

            loadSalePayments();
            recalculate();
        }

        private bool CanDeletePayment(SalePaymentVM vm)
        {
            return true;
        }

        public DelegateCommand<string> ApplyDefaultChargeCommand { get; private set; }

        /// <summary>
        /// Accepts "commission", "royalty", "loan-repayment", "gst" or "all". Any other string adds
        /// nothing but still reloads the charges. Each charge type is found by its id in
        /// `chargeTypes` and added only if it exists and the sale has no charge of that type yet,
        /// so repeating the command adds no duplicates. Example: "all" on a sale that already has a
        /// royalty charge creates commission and loan repayment, applies them, then adds GST.
        /// </summary>
        private async void ExecuteApplyDefault(string charge)
        {
            if(charge == null) return;

            SaleChargeType chargeTypeCommission = chargeTypes.FirstOrDefault(a => a.Id == 6);
            SaleChargeType chargeTypeRoyalty = chargeTypes.FirstOrDefault(a => a.Id == 2);
            SaleChargeType chargeTypeLoanRepayment = chargeTypes.FirstOrDefault(a => a.Id == 5);
            SaleChargeType chargeTypeGst = chargeTypes.FirstOrDefault(a => a.Id == 3);

            // Gathers the new charges first. Their amounts come from gross and pallet data, which
            // do not depend on other charges.
            List<SaleCharge> charges = new();

            if(charge == "commission" || charge == "all")
            {
                if(chargeTypeCommission != null && !currentSale.Charges.Any(a => a.ChargeTypeId == chargeTypeCommission.Id))
                {
                    charges.Add(makeChargeCommission(chargeTypeCommission));
                }
            }

            if(charge == "royalty" || charge == "all")
            {
                if(chargeTypeRoyalty != null && !currentSale.Charges.Any(a => a.ChargeTypeId == chargeTypeRoyalty.Id))
                {
                    charges.Add(makeChargeRoyalty(chargeTypeRoyalty));
                }
            }

            if(charge == "loan-repayment" || charge == "all")
            {
                if(chargeTypeLoanRepayment != null && !currentSale.Charges.Any(a => a.ChargeTypeId == chargeTypeLoanRepayment.Id))
                {
                    SaleCharge newCharge = makeChargeLoanRepayment(chargeTypeLoanRepayment);
                    charges.Add(newCharge);
                }
            }

            // we need to apply the above sequentially and then calculate the gst.
            foreach(SaleCharge ch in charges)
            {
                // A zero amount, such as a rate missing from the settings, is not applied, so the
                // charge list gets no empty lines.
                if(ch.Amount != 0M)
                    await applyCharge(ch);
            }

            // GST is made after the loop so its taxable sum includes the charges just applied. It
            // is applied even when its amount is zero.
            if(charge == "gst" || charge == "all")
            {
                if(chargeTypeGst != null && !currentSale.Charges.Any(a => a.ChargeTypeId == chargeTypeGst.Id))
                {
                    await applyCharge(makeChargeGst(chargeTypeGst));
                }
            }

            loadSaleCharges();
            recalculate();
        }

        private SaleCharge makeChargeCommission(SaleChargeType sct)
        {
            // The default rate times gross sales; a missing rate gives 0. Example: a rate of 0.08
            // on a gross of 5000 gives a charge of 400.
            decimal amount = settings.SalesCommissionDefault.GetValueOrDefault() * currentSale.SalesGross;
            return new SaleCharge(Guid.NewGuid(), null, currentSale.GrowerSaleId, sct.Id, sct.Description, amount, sct.Taxable);
        }

        private SaleCharge makeChargeRoyalty(SaleChargeType sct)
        {
            // For each distinct cultivar in the trays, the royalty rate is looked up by the
            // cultivar's description. Cultivars with no rate add nothing.
            IEnumerable<Guid> allCultivars = currentSale.Pallets.SelectMany(p => p.Trays).Select(t => t.CultivarId).Distinct();

            decimal totalValue = 0M;

            // Kilograms per tray are default tray count times punnet weight, divided by 1000.
            // Example: 15 × 250 / 1000 = 3.75 kg, so 132 trays are 495 kg, and a rate of 0.5 gives
            // 247.5. An unknown punnet type gives 0 kg.
            System.Func<int, decimal> getKgsPerTray = delegate(int punId)
            {
                PunnetType? pun = punnetTypeList.FirstOrDefault(a => a.PunnetTypeId == punId);
                return (decimal)(pun?.DefaultTrayCount ?? 0) * (decimal)(pun?.Weight ?? 0) / 1000;
            };

            foreach(Guid cult in allCultivars)
            {
                Cultivar? c = cultivarList.FirstOrDefault(a => a.CultivarGuid == cult);

                var rate = settings.GlobalAppSettings.GetRoyalty(c.Description);

                if(rate.HasValue)
                {
                    // The total kilograms for the cultivar across every pallet: kilograms per tray
                    // times the tray count of each line, summed.
                    decimal cultivarKgs = currentSale.Pallets.SelectMany(p => p.Trays).Where(t => t.CultivarId == cult).Sum(t => getKgsPerTray(t.PunnetTypeId) * t.TrayCount);

                    totalValue = totalValue + (rate.GetValueOrDefault() * cultivarKgs);
                }
            }

            return new SaleCharge(Guid.NewGuid(), null, currentSale.GrowerSaleId, sct.Id, sct.Description, totalValue, sct.Taxable);
        }

        private SaleCharge makeChargeLoanRepayment(SaleChargeType sct)
        {
            // Same form as commission, using the loan repayment default as the rate on gross
            // sales.
            decimal amount = settings.SalesLoanRepaymentDefault.GetValueOrDefault() * currentSale.SalesGross;
            return new SaleCharge(Guid.NewGuid(), null, currentSale.GrowerSaleId, sct.Id, sct.Description, amount, sct.Taxable);
        }


        private SaleCharge makeChargeGst(SaleChargeType sct)
        {
            // Sums the amounts of every taxable charge now on the sale and multiplies by
            // `currentGst`. Example: taxable charges of 150 and 50 total 200, and 200 × 0.1 = 20.
            // The GST charge's own taxable flag comes from its type.
            decimal value = currentSale.Charges.Where(a => a.Taxable).Sum(a => a.Amount) * currentGst;
            return new SaleCharge(Guid.NewGuid(), null, currentSale.GrowerSaleId, sct.Id, sct.Description, value, sct.Taxable);
        }
       
        /// <summary>
        /// Sends and applies one added-charge event without refreshing the views.
        /// `ExecuteApplyDefault` refreshes once after all charges are in.
        /// </summary>
        private async Task applyCharge(SaleCharge ch)
        {
            SaleChargeAddedEvent msg = new SaleChargeAddedEvent(Guid.NewGuid(), currentSale.SaleGuid.Value, ch);
            await mediator.SendAsync(msg);
            currentSale.Apply(msg.Envelop());
        }

        #endregion


        #region logic

        /// <summary>
        /// `currentSale` is set before the lookups are awaited. `SaleGuid`, `GrowerSaleId` and
        /// `DisplayNumber` are assigned before the guid check, so they hold the sale's values even
        /// when it throws.
        /// </summary>
        public async Task Load(Sale sale)
        {
            currentSale = sale;

            // The lookup lists must be filled before the pallets and price rows are built below,
            // because both read them.
            await LoadLists();

            SaleGuid = sale.SaleGuid;
            GrowerSaleId = sale.GrowerSaleId;

            DisplayNumber = sale.GrowerSaleId.ToString();

            // The guid is needed by every event and row factory below, so a sale without one is
            // rejected here.
            if(!sale.SaleGuid.HasValue)
            {
                throw new Exception("can't handle this sale with no Guid. Id: "  + DisplayNumber);
            }
            Creator = sale.Creator;
            CreatedAt = sale.CreatedAt;

            saleType = sale.SaleTypeId == 1 ? "Invoice" : "Consignment";

            CustomerName = sale.CustomerName;
            DeliveryCustomerName = sale.DeliveryCustomerName;
            HasDeliveryCustomer = sale.DeliverToCustomer.HasValue;

            PurchaseOrder = sale.PurchaseOrder;

            SaleDate = sale.SaleDate;
            PackDate = sale.Pallets.Select(p => p.PackedAt.Date).FirstOrDefault();
            DeliveryDate = sale.DeliveryDate;

            loadPallets();

            // Confirmed, posted and the status text all come from whether `DatePosted` has a
            // value.
            ConfirmedStatus = sale.DatePosted.HasValue ? "Confirmed" : "Unconfirmed";

            IsConfirmed = sale.DatePosted.HasValue;

            IsPosted = sale.DatePosted.HasValue;

            DatePosted = sale.DatePosted;

            ConsignmentReference = sale.ConsignmentReference;

            // Sets the field and not the property, so the setter's can-execute raise is skipped.
            // `raise` notifies `Comment` afterwards.
            comment = sale.Comment;
            originalComment = comment;


            IEnumerable<TrayPricingVM> tpvms = TrayPricingVM.FromRecords(
                sale.GetTrayPricings(punnetTypeList, cultivarList),
                sale.SaleGuid.Value);

            // Old row subscriptions are ended before new ones are made, so rows from a previous
            // sale stop sending price changes.
            if(disposablePriceChanges != null)
            {
                foreach(var disp in disposablePriceChanges)
                    disp.Dispose();
            }

            // `ToArray` makes the subscriptions at once. A lazy `Select` would subscribe only when
            // enumerated, and again on each enumeration.
            disposablePriceChanges = tpvms.Select(a => a.PriceChanged.Subscribe(saleItem_PriceChanged)).ToArray();

            saleItems.Clear();
            foreach(TrayPricingVM tp in tpvms)
            {
                saleItems.Add(tp);
            } 

            loadSaleCharges();

            loadSalePayments();

            // `raise` notifies the header fields, and `recalculate` then notifies the totals that
            // read from `currentSale`.
            raise();

            currentSale = sale;
            recalculate();
        }

        /// <summary>
        /// Rebuilds the charge rows from the sale's charges. The new draft uses charge type id 1,
        /// an empty description, an amount of 0 and a non-taxable flag.
        /// </summary>
        private void loadSaleCharges()
        {
            var charges = SaleChargeVM.FromRecords(currentSale.Charges, currentSale.SaleGuid.Value, chargeTypes);

            saleCharges.Clear();
            foreach(SaleChargeVM ch in charges)
                saleCharges.Add(ch);

            NewCharge = new SaleChargeVM(new SaleCharge(Guid.NewGuid(), null, currentSale.GrowerSaleId, 1, "", 0M, false), currentSale.SaleGuid.Value, chargeTypes);
            this.OnPropertyChanged(nameof(NewCharge));
        }

        /// <summary>
        /// Assigns a new collection instead of refilling the old one, so the `Pallets` property
        /// must be raised for bindings to pick up the new instance.
        /// </summary>
        private void loadPallets()
        {
            Pallets.Clear();
            Pallets = new ObservableCollection<AssignedPalletViewModel>(
                currentSale.Pallets.Select(p => new AssignedPalletViewModel(p, punnetTypeList, cultivarList, palletTypeList, packageTypeList)));

            this.OnPropertyChanged(nameof(Pallets));
        }


        private void loadSalePayments()
        {
            // Payments are listed in payment-date order. The fresh draft is dated today with an
            // amount of 0.
            var payments = SalePaymentVM.FromRecords(currentSale.Payments, currentSale.SaleGuid.Value).OrderBy(a => a.PaymentDate);

            salePayments.Clear();
            foreach(SalePaymentVM pay in payments)
                salePayments.Add(pay);

            NewPayment = new SalePaymentVM(new SalePayment(null, currentSale.GrowerSaleId, DateTime.Today, 0M, string.Empty, DateTimeOffset.Now), currentSale.SaleGuid.Value);
            this.OnPropertyChanged(nameof(NewPayment));
        }

        /// <summary>
        /// Runs on the first call, or when `reload` is true. Emptiness is judged by the punnet list
        /// alone.
        /// </summary>
        private async Task LoadLists(bool reload = false)
        {
            if(reload || punnetTypeList.Count == 0)
            {
                punnetTypeList.Clear();
                cultivarList.Clear();

                // All four queries start before any await, so they run at the same time. The
                // awaits after `WhenAll` only read results that are already complete.
                Task<IEnumerable<PunnetType>> tPunnetTypes = punnetQuery.GetAllAsync();
                Task<IEnumerable<Cultivar>> tCultivars = cultivarQuery.GetAllAsync();
                Task<ResultMessage<IEnumerable<PalletType>>> tPalletTypes = palletQuery.GetPalletTypesAsync();
                Task<ResultMessage<IEnumerable<PackageType>>> tPackageTypes = punnetQuery.GetPackageTypesAsync();
                
                Task[] tasks = { tPunnetTypes, tCultivars, tPalletTypes, tPackageTypes };
                await Task.WhenAll(tasks);

                IEnumerable<PunnetType> punnetTypes = await tPunnetTypes;
                IEnumerable<Cultivar> cultivars = await tCultivars;
                // Pallet and package types come wrapped in `ResultMessage`, so their `Result` is
                // taken.
                IEnumerable<PalletType> palletTypes = (await tPalletTypes).Result;
                IEnumerable<PackageType> packageTypes = (await tPackageTypes).Result;
                
                punnetTypes.ToList().ForEach(a => punnetTypeList.Add(a));
                cultivars.ToList().ForEach(a => cultivarList.Add(a));
                palletTypes.ToList().ForEach(a => palletTypeList.Add(a));
                packageTypes.ToList().ForEach(a => packageTypeList.Add(a));


                // Settings and the GST rate are set in this same branch, so they load together
                // with the lists.
                var settingsResult = await settingsQuery.GetFMSSettings(DateTime.Today);
                settings = settingsResult.Result;

                currentGst = 0.1M;
            }
        }

        /// <summary>
        /// Does no arithmetic itself: it re-raises the totals, which `currentSale` computes.
        /// </summary>
        private void recalculate()
        {
            this.OnPropertyChanged(nameof(SaleGross));
            this.OnPropertyChanged(nameof(SaleNet));
            this.OnPropertyChanged(nameof(UnpricedTrays));
            this.OnPropertyChanged(nameof(AmountPaid));
            this.OnPropertyChanged(nameof(AmountOwing));
            this.OnPropertyChanged(nameof(TotalCharges));
        }

        #endregion       

        /// <summary>
        /// Resets the header fields, empties every collection, ends the price subscriptions and
        /// drops both drafts, then notifies the view through `raise`.
        /// </summary>
        public void Clear()
        {
            SaleGuid = Guid.Empty;
            DisplayNumber = "";
            Creator = "";
            CreatedAt = DateTimeOffset.Now;
            SaleDate = DateTime.Today;
            DeliveryDate = DateTime.Today;
            DatePosted = null;
            ConfirmedStatus = null;
            StationName = null;
            IsPosted = false;
            Pallets.Clear();

            saleItems.Clear();
            if(disposablePriceChanges != null)
            {
                foreach(var disp in disposablePriceChanges)
                    disp.Dispose();

                disposablePriceChanges = null;
            }

            saleCharges.Clear();
            salePayments.Clear();


            comment = null;
            NewCharge = null;
            NewPayment = null;

            raise();
        }

        /// <summary>
        /// Notifies the header and collection properties. The money totals are left to
        /// `recalculate`.
        /// </summary>
        private void raise()
        {
            this.OnPropertyChanged(nameof(DisplayNumber));
            this.OnPropertyChanged(nameof(CustomerName));
            this.OnPropertyChanged(nameof(PurchaseOrder));
            this.OnPropertyChanged(nameof(Creator));
            this.OnPropertyChanged(nameof(CreatedAt));
            this.OnPropertyChanged(nameof(SaleDate));
            this.OnPropertyChanged(nameof(DeliveryDate));
            this.OnPropertyChanged(nameof(DatePosted));
            this.OnPropertyChanged(nameof(IsPosted));
            this.OnPropertyChanged(nameof(ConfirmedStatus));
            this.OnPropertyChanged(nameof(StationName));
            this.OnPropertyChanged(nameof(Pallets));
            this.OnPropertyChanged(nameof(TrayCount));
            this.OnPropertyChanged(nameof(SaleItems));
            this.OnPropertyChanged(nameof(IsEditingPrices));
            this.OnPropertyChanged(nameof(NewCharge));
            this.OnPropertyChanged(nameof(NewPayment));
            this.OnPropertyChanged(nameof(Comment));
        }

        /// <summary>
        /// A tray price change is published and applied to the sale, then the pallets are rebuilt and
        /// the totals re-raised, so the view reflects the new prices.
        /// </summary>
        private async void saleItem_PriceChanged(SaleTraysPricedEvent msg)
        {
            await mediator.SendAsync(msg);
            // This `Envelop` call is given the sale's `OrgCode` and two empty strings.
            currentSale.Apply(msg.Envelop(currentSale.OrgCode, "", ""));
            // Pallets are rebuilt from the sale after the price is applied, so pallet rows show
            // the new price.
            loadPallets();
            recalculate();
        }

        /// <summary>
        /// Builds an in-memory sale with two punnet types, two cultivars and four pallets. It then
        /// fills the header, pallets, price rows, three charges and three payments directly,
        /// without any events.
        /// </summary>
        private void makeTestSale()
        {
            // Passed as the last argument of every sample tray line.
            const int innerCount = 18;

            var b = Guid.NewGuid();

            var pts = new List<PunnetType>()
            {
                new PunnetType(1, "250g Lidded", "250L", 250, 15, false, 1, 0M, "T15", "250L", false, "Punnet", "Tray", "S"),
                new PunnetType(2, "500g Lidded", "500L", 500, 8, false, 1, 0M, "T08", "500L", false, "Punnet", "Tray", "S")
            };

            var cults = new List<Cultivar>();
            var c = Guid.NewGuid();
            var d = Guid.NewGuid();
            cults.Add(new Cultivar(c, 1, "Festival", "ooh", "STFE", "S", false));
            cults.Add(new Cultivar(d, 2, "Splendor", "ooh", "STSP", "S", false));

            {
                PalletTray[] pt3 =
                {
                    new PalletTray(1, Guid.NewGuid(), 1, d, "XXL", "Firsts", 132, 31.0M, innerCount),
                };

                PalletTray[] pt1 =
                {
                    new PalletTray(10, Guid.NewGuid(), 1, d, "XXL", "Firsts", 132, 32M, innerCount),
                };

                PalletTray[] pt2 =
                {
                    new PalletTray(20, Guid.NewGuid(), 1, d, "XXL", "Firsts", 78, null, innerCount),
                    new PalletTray(20, Guid.NewGuid(), 1, d, "L", "Firsts", 18, null, innerCount),
                    new PalletTray(20, Guid.NewGuid(), 1, c, "XXL", "Firsts", 36, null, innerCount)
                };

                PalletTray[] pt4 =
                {
                    new PalletTray(10, Guid.NewGuid(), 2, d, "MIX", "Seconds", 32, null, innerCount),
                    new PalletTray(10, Guid.NewGuid(), 2, c, "MIX", "Seconds", 100, null, innerCount),
                };

                var plts = new List<Pallet>();

                plts.Add(new Pallet(20001, 3201, Guid.NewGuid(), DateTimeOffset.Now.AddHours(1.4), "DEV-PACK", "Sam", null, b, "yummyfarm", DateTime.Today, null, null, null, null, pt3));
                plts.Add(new Pallet(20002, 3202, Guid.NewGuid(), DateTimeOffset.Now.AddHours(1.8), "DEV-PACK", "Sam", null, b, "yummyfarm", DateTime.Today, null, null, null, null, pt1));
                plts.Add(new Pallet(20003, 3203, Guid.NewGuid(), DateTimeOffset.Now.AddHours(2.1), "DEV-PACK", "Sam", null, b, "yummyfarm", DateTime.Today, null, null, null, null, pt2));
                plts.Add(new Pallet(20003, 3203, Guid.NewGuid(), DateTimeOffset.Now.AddHours(2.9), "DEV-PACK", "Sam", null, b, "yummyfarm", DateTime.Today, null, null, null, null, pt4));

                var charges = new List<SaleCharge>();

                var test = new Sale(
                    "yummyfarm", -1, b, DateTimeOffset.Now, DateTimeOffset.Now, "tester", "tester",
                    1, 1, "OOOOCOLESOOA", DateTime.Now, null, "123",
                    plts.ToArray(), "Brarovan Brisbane", DateTime.Today, null, null, null, false, charges.ToArray(), null, null, null, new SalePayment[0]);

                DisplayNumber = test.GrowerSaleId.ToString();
                Creator = test.Creator;

                SaleDate = test.SaleDate;
                DeliveryDate = test.DeliveryDate;

                // Pallet view models here use the local sample lists and the default pallet and
                // package types.
                Pallets = new ObservableCollection<AssignedPalletViewModel>(
                    test.Pallets.Select(p => new AssignedPalletViewModel(p, pts, cults, PalletType.GetDefaultPalletTypes(), PackageType.GetDefaultPackageTypes())));

                this.DateShipped = test.DateShipped;
                this.IsPosted = test.DatePosted.HasValue;

                TrayPricingVM[] tpvms = TrayPricingVM.FromRecords(
                    test.GetTrayPricings(punnetTypeList, cultivarList),
                    test.SaleGuid.Value).ToArray();

                this.saleItems = new ObservableCollection<TrayPricingVM>();
                for(int i = 0; i < tpvms.Length; i++)
                {
                    // The second price row starts in editing mode, so the sample shows both row
                    // states.
                    if(i == 1)
                        tpvms[i].IsEditing = true;

                    saleItems.Add(tpvms[i]);
                }

                // `saleItems` was replaced with a new instance, so the view must be rebuilt over
                // it; the same holds for charges and payments below.
                this.SaleItems = new ListCollectionView(saleItems);

                currentSale = test;

                this.saleCharges = new ObservableCollection<SaleChargeVM>();
                this.saleCharges.Add(new SaleChargeVM(new SaleCharge(Guid.NewGuid(), null, 1, 1, "Freight", 134.0M, true), test.SaleGuid.Value, chargeTypes));
                this.saleCharges.Add(new SaleChargeVM(new SaleCharge(Guid.NewGuid(), null, 1, 2, "Royalties", 76.0M, false), test.SaleGuid.Value, chargeTypes));
                this.saleCharges.Add(new SaleChargeVM(new SaleCharge(Guid.NewGuid(), null, 1, 3, "GST", 20.5M, false), test.SaleGuid.Value, chargeTypes));

                this.SaleCharges = new ListCollectionView(saleCharges);


                this.salePayments = new ObservableCollection<SalePaymentVM>();
                this.salePayments.Add(new SalePaymentVM(new SalePayment(1, 1, DateTime.Today.AddDays(-20), 1000M, "half now", DateTimeOffset.Now), test.SaleGuid.Value));
                this.salePayments.Add(new SalePaymentVM(new SalePayment(null, 1, DateTime.Today.AddDays(-10), 1000M, "half now", DateTimeOffset.Now), test.SaleGuid.Value));
                this.salePayments.Add(new SalePaymentVM(new SalePayment(null, 1, DateTime.Today.AddDays(-3), 20M, "bit extra", DateTimeOffset.Now), test.SaleGuid.Value));
            }

            this.SalePayments = new ListCollectionView(salePayments);
        }


        #region IDisposable

        /// <summary>
        /// The flag makes repeated calls harmless. Handlers and subscriptions are released before
        /// the subject is completed, so subscribers receive `OnCompleted` before it is disposed.
        /// </summary>
        public void Dispose()
        {
            if(isDisposed)
                return;

            isDisposed = true;

            if(SaleChargeTypes != null)
                SaleChargeTypes.CurrentChanged -= SaleChargeTypes_CurrentChanged;

            if(disposablePriceChanges != null)
            {
                foreach(var disp in disposablePriceChanges)
                    disp?.Dispose();

                disposablePriceChanges = null;
            }

            // complete and dispose the subject - nothing pokes at this again after disposal
            closedSubject.OnCompleted();
            closedSubject.Dispose();
        }

        #endregion

    }
}
