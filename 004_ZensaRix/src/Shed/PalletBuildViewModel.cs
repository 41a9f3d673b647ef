/*
 * Drives a screen for building one pallet: the user picks punnet type and cultivar, types tray
 * count, grade and size to compose tray lines, then merges or replaces lines that match an
 * existing one, and finally publishes a PalletPackedEvent. BuildANewPallet stores the central
 * number, resets the form through Clear and fills the lookup lists once via LoadLists. The combos
 * are ListCollectionViews over those lists, and their current items feed readInputTray, which both
 * adding a line and the add command's enabled state rely on. Saving or cancelling ends the session
 * through the Packed and Done observables. Presets can prefill the new-line inputs, or be saved
 * locally and sent through the message stream.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Prism.Commands;
using Yummy.App;
using Yummy.List;
using Yummy.Packing;
using Yummy.Reporter;
using Yummy.Types;

namespace ZensaRix.Shed
{
    public class PalletBuildViewModel : Yummy.Client.UI.NavigationViewModelBase, IDisposable
    {
        // MARK: - Services
        ReportMachine machine;
        readonly IMessageStream messageStream;
        readonly IPunnetTypeQuery punnetQuery;
        readonly ICultivarQuery cultivarQuery;
        readonly IFruitGradeQuery gradeQuery;
        readonly IFruitSizeQuery sizeQuery;
        readonly ICustomerQuery customerQuery;
        readonly IPalletQuery palletQuery;
        readonly FarmAppSettings farmApp;

        // MARK: - Lists: actual data
        readonly ObservableCollection<Yummy.List.PunnetType> punnetTypeList;
        readonly ObservableCollection<Yummy.List.Cultivar> cultivarList;
        readonly ObservableCollection<Yummy.List.FruitGrade> gradeList;
        readonly ObservableCollection<Yummy.List.FruitSize> sizeList;
        readonly ObservableCollection<Yummy.List.Customer> customerList;
        /// <summary>
        /// Not readonly because LoadLists swaps in a new collection, so Presets is null until the
        /// first load finishes, and bindings learn of each new instance only through the explicit
        /// Presets notification.
        /// </summary>
        ObservableCollection<Yummy.Packing.PalletTrayPreset> presetList;
        readonly ObservableCollection<Yummy.Packing.PalletType> palletTypeList;
        readonly ObservableCollection<Yummy.Packing.PackageType> packageTypeList;


        // MARK: - The outcome
        readonly Subject<PalletPackedEvent> packedSubject = new Subject<PalletPackedEvent>();
        readonly Subject<bool> doneSubject = new Subject<bool>();
        /// <summary>
        /// Null until BuildANewPallet runs; Clear shows it as DisplayNumber and the save passes it
        /// into the event as is.
        /// </summary>
        int? newCentralPalletNumber;
        /// <summary>
        /// Holds the last line built by ExecuteAddTrayLine; while TrayLineExistsWarning is set, the
        /// add-to and replace commands match it against Trays and read its TrayCount.
        /// </summary>
        PalletTrayViewModel proposedTrayLine;
        /// <summary>
        /// Raw text from the new-line inputs; readInputTray parses it only when a tray line is
        /// built.
        /// </summary>
        string newTrays;
        string newInnerCount;
        string newGrade;
        string newSize;

        /// <summary>
        /// Filled from the selected customer only at save time, and null when no customer is
        /// selected.
        /// </summary>
        int? customerId;
        bool isDisposed;
        DateTime packedDate;
        /// <summary>
        /// The first press of the save-preset command sets this to show the name input; a second
        /// press with a name does the save.
        /// </summary>
        bool isSavingPreset;

        /// <summary>
        /// Fills fixed sample values and three sample lines without any services, lists, views or
        /// commands, so only the display properties work on an instance built this way.
        /// </summary>
        public PalletBuildViewModel()
        {
            int newInnerCount = 15;
            DisplayNumber = "130845";
            PackedDate = DateTime.Now;
            EstimatedDeliveryDate = DateTime.Now;
            Trays = new ObservableCollection<PalletTrayViewModel>();
            IsCentrallyAcceptable = true;
            Trays.Add(new PalletTrayViewModel() 
            {
                CultivarDescription = "Splendor",
                TrayCount = 36,
                PunnetTypeDescription = "250g (15)",
                InnerCount = newInnerCount, 
                Size="XL",
                Grade="Firsts"
            });
            Trays.Add(new PalletTrayViewModel()
            {
                CultivarDescription = "Splendor",
                TrayCount = 18,
                PunnetTypeDescription = "250g (15)",
                InnerCount = newInnerCount,
                Size = "XXL",
                Grade = "Firsts"
            });
            Trays.Add(new PalletTrayViewModel()
            {
                CultivarDescription = "Fortuna",
                TrayCount = 78,
                PunnetTypeDescription = "250g (15)",
                InnerCount = newInnerCount,
                Size = "XXL",
                Grade = "Firsts"
            });
            TrayLineExistsWarning = true;
        }

        /// <summary>
        /// Wires the services and builds empty lookup lists with views over them; the lists stay
        /// empty until LoadLists runs, so the combos show nothing before BuildANewPallet.
        /// </summary>
        public PalletBuildViewModel(IMessageStream messageStream, IPunnetTypeQuery punnetQuery, ICultivarQuery cultivarQuery, IFruitGradeQuery gradeQuery, IFruitSizeQuery sizeQuery, ICustomerQuery customerQuery, FarmAppSettings farmApp, IPalletQuery  palletQuery)
        {
            this.messageStream = messageStream;
            this.punnetQuery = punnetQuery;
            this.cultivarQuery = cultivarQuery;
            this.gradeQuery = gradeQuery;
            this.sizeQuery = sizeQuery;
            this.customerQuery = customerQuery;
            this.palletQuery = palletQuery;
            this.farmApp = farmApp;
            this.Creator = farmApp.YummyUser.Username;

            // Varieties
            punnetTypeList = new ObservableCollection<Yummy.List.PunnetType>();
            cultivarList = new ObservableCollection<Yummy.List.Cultivar>();
            gradeList = new ObservableCollection<Yummy.List.FruitGrade>();
            sizeList = new ObservableCollection<Yummy.List.FruitSize>();
            customerList = new ObservableCollection<Yummy.List.Customer>();
            palletTypeList = new ObservableCollection<PalletType>();
            packageTypeList = new ObservableCollection<PackageType>();

            // UI collection views
            PunnetTypes = new ListCollectionView(this.punnetTypeList);
            Cultivars = new ListCollectionView(cultivarList);
            FruitGrades = new ListCollectionView(gradeList);
            FruitSizes = new ListCollectionView(sizeList);
            Customers = new ListCollectionView(customerList);
            PackageTypes = new ListCollectionView(packageTypeList);
            PalletTypes = new ListCollectionView(palletTypeList);
            // Only these two views are watched: a punnet type change refills the inner count, and
            // both refresh whether a line can be added; grade, size, package and pallet selections
            // are read only when needed.
            PunnetTypes.CurrentChanged += PunnetTypes_CurrentChanged;
            Cultivars.CurrentChanged += Cultivars_CurrentChanged;

            Trays = new ObservableCollection<PalletTrayViewModel>();
            TrayLineExistsWarning = false;

            // commands
            ExpectedTodayCommand = new DelegateCommand(ExecuteExpectedToday);
            ExpectedTomorrowCommand = new DelegateCommand(ExecuteExpectedTomorrow);
            AddTrayLineCommand = new DelegateCommand(ExecuteAddTrayLine, CanAddTrayLine);
            AddToExistingLineCommand = new DelegateCommand(ExecuteAddToExistingLine);
            ReplaceExistingLineCommand = new DelegateCommand(ExecuteReplaceExistingLine);
            CancelAddLineCommand = new DelegateCommand(ExecuteCancelAddLine);
            DeleteTrayLineCommand = new DelegateCommand<PalletTrayViewModel>(ExecuteDeleteTrayLine);
            CancelPalletCommand = new DelegateCommand(ExecuteCancelPallet);
            // Enabled by CanSavePallet, and raise() refreshes it whenever lines change.
            SavePalletCommand = new DelegateCommand(ExecuteSavePallet, CanSavePallet);
            PresetChosenCommand = new DelegateCommand<PalletTrayPreset>(ExecutePresetChosen);
            SavePresetCommand = new DelegateCommand(ExecuteSavePreset);
        }

        // MARK: - Properties
        public DateTime PackedDate
        {
            get { return packedDate; }
            // Setting the packed date also moves the estimated delivery date to the same value, so
            // any other delivery date must be assigned after this.
            set
            {
                packedDate = value;
                OnPropertyChanged(nameof(PackedDate));
                 EstimatedDeliveryDate = value;
                OnPropertyChanged(nameof(EstimatedDeliveryDate));
            }
        }
        public string Creator { get; set; }
        public string DisplayNumber { get; set; }
        public DateTime EstimatedDeliveryDate { get; set; }
        public ObservableCollection<PalletTrayViewModel> Trays { get; private set; }
        /// <summary>
        /// Total trays over all lines, with a line missing a count adding 0; the sample lines give
        /// 36 + 18 + 78 = 132. Being computed, it needs raise() to notify it after lines change.
        /// </summary>
        public int TrayCount
        {
            get
            {
                return Trays.Sum(a => a.TrayCount ?? 0);
            }
        }

        // MARK: customers
        public ListCollectionView Customers { get; private set; }
        public bool IsCentrallyAcceptable { get; private set; }
        public ObservableCollection<PalletTrayPreset> Presets 
        {
            get
            {
                return presetList;
            } 
        }
        public bool IsSavingPreset
        {
            get => isSavingPreset;
            private set
            {
                isSavingPreset = value;
                OnPropertyChanged(nameof(IsSavingPreset));
                OnPropertyChanged(nameof(SavePresetOpacity));
            }
        }
        /// <summary>
        /// Full opacity while in preset-naming mode and half otherwise; IsSavingPreset's setter
        /// notifies both properties.
        /// </summary>
        public double SavePresetOpacity 
        {
            get 
            {
                return isSavingPreset ? 1 : .5;
            } 
        }
        public string? NewPresetName { get; set; }


        // MARK: - Combos
        public ListCollectionView PunnetTypes { get; private set; }
        public ListCollectionView Cultivars { get; private set; }
        public ListCollectionView FruitGrades { get; private set; }
        public ListCollectionView FruitSizes { get; private set; }
        public ListCollectionView PackageTypes { get; private set; }
        public ListCollectionView PalletTypes { get; private set; }
        /// <summary>
        /// The four input setters raise no PropertyChanged themselves; they only refresh
        /// AddTrayLineCommand, so code that changes them must notify the view through raise() or
        /// OnPropertyChanged.
        /// </summary>
        public string? NewTrays
        {
            get { return newTrays; }
            set
            {
                newTrays = value;
                checkNewLineAccepted();
            }
        }
        public string? NewInnerCount
        {
            get { return newInnerCount; }
            set
            {
                newInnerCount = value;
                checkNewLineAccepted();
            }
        }
        public string? NewGrade
        {
            get { return newGrade; }
            set
            {
                newGrade = value;
                checkNewLineAccepted();
            }
        }
        public string? NewSize
        {
            get { return newSize; }
            set
            {
                newSize = value;
                checkNewLineAccepted();
            }
        }


        // MARK: - Warnings
        public bool TrayLineExistsWarning { get; private set; }
        public bool NewLineNotCentrallyAcceptedWarning { get; private set; }

        // MARK: - Reports
        public ObservableCollection<ITalredexPalletReport> PalletReports { get; private set; }
        /// <summary>
        /// Exposes the subject only as an observable, so subscribers cannot push values into it.
        /// </summary>
        public IObservable<PalletPackedEvent> Packed
        {
            get { return packedSubject.AsObservable(); }
        }
        public IObservable<bool> Done
        {
            get { return doneSubject.AsObservable(); }
        }

        // MARK: - Commands
        public DelegateCommand ExpectedTodayCommand { get; private set; }
        public DelegateCommand ExpectedTomorrowCommand { get; private set; }
        public DelegateCommand AddTrayLineCommand { get; private set; }
        public DelegateCommand AddToExistingLineCommand { get; private set; }
        public DelegateCommand ReplaceExistingLineCommand { get; private set; }
        public DelegateCommand CancelAddLineCommand { get; private set; }
        public DelegateCommand<PalletTrayViewModel> DeleteTrayLineCommand { get; private set; }
        public DelegateCommand SavePalletCommand { get; private set; }
        public DelegateCommand CancelPalletCommand { get; private set; }
        public DelegateCommand<PalletTrayPreset> PresetChosenCommand { get; private set; }
        public DelegateCommand SavePresetCommand { get; private set; }

        // MARK: - Actions
        void ExecuteExpectedToday()
        {
            // EstimatedDeliveryDate is a plain auto-property, so each change needs its own
            // notification.
            EstimatedDeliveryDate = DateTime.Today;
            OnPropertyChanged(nameof(EstimatedDeliveryDate));
        }
        void ExecuteExpectedTomorrow()
        {
            EstimatedDeliveryDate = DateTime.Today.AddDays(1);
            OnPropertyChanged(nameof(EstimatedDeliveryDate));
        }
        /// <summary>
        /// Builds a line from the inputs; if an equal line already exists it is kept in
        /// proposedTrayLine and the warning asks to add to, replace or cancel, otherwise it is
        /// appended and the grade, size, tray and preset-name inputs are blanked, while inner count
        /// and combo selections stay for the next line.
        /// </summary>
        void ExecuteAddTrayLine()
        {
            PalletTrayViewModel? i = readInputTray();
            if (i == null)
                return;

            proposedTrayLine = i;

            if (trayLineExists(proposedTrayLine, Trays))
                TrayLineExistsWarning = true;
            else
            {
                Trays.Add(proposedTrayLine);
                TrayLineExistsWarning = false;
                NewGrade = "";
                NewTrays = "";
                NewSize = "";
                NewPresetName = "";
            }

            // Runs in both branches, notifying the warning, inputs and total and refreshing the
            // save command.
            raise();
        }
        bool CanAddTrayLine()
        {
            // Builds a throwaway line just to test the inputs, so the command is enabled exactly
            // when an add would produce a line.
            return (readInputTray() != null);
        }

        void ExecuteAddToExistingLine()
        {
            // Find the matching line - it must exist since TrayLineExistsWarning was true
            PalletTrayViewModel matchingTray = existingTrayLine(proposedTrayLine, Trays);
            // Adds the proposed count to the matching line, e.g. 20 existing plus 10 proposed
            // gives 30; clearInput then calls raise(), which refreshes the pallet total.
            int newTotal = matchingTray.TrayCount.Value + proposedTrayLine.TrayCount.Value;
            matchingTray.TrayCount = newTotal;
            clearInput();
        }
        void ExecuteReplaceExistingLine()
        {
            PalletTrayViewModel matchingTray = existingTrayLine(proposedTrayLine, Trays);
            // Only the count is replaced, e.g. 20 existing with 10 proposed leaves 10; the
            // compared fields already agree by the match.
            matchingTray.TrayCount = proposedTrayLine.TrayCount;
            clearInput();
        }
        void ExecuteCancelAddLine()
        {
            clearInput();
        }
        void ExecuteDeleteTrayLine(PalletTrayViewModel tray)
        {
            // raise() then refreshes the total and disables saving if this was the last line.
            Trays.Remove(tray);
            raise();
        }
        /// <summary>
        /// Customer and pallet type are optional and go into the event as null ids when nothing is
        /// selected.
        /// </summary>
        void ExecuteSavePallet()
        {
            // Two separate identifiers: packId for the pack, and a further new Guid passed as the
            // event's first argument.
            Guid packId = Guid.NewGuid();
            Customer? customer = Customers.CurrentItem as Customer;
            customerId = customer?.CustomerId;

            DateTimeOffset now = DateTimeOffset.Now;
            // Override the reported time to use the selected date
            if (PackedDate != now.Date)
            {
                now = new DateTimeOffset(PackedDate, now.Offset);
            }

            PalletType? palletType = PalletTypes.CurrentItem as PalletType;

            PalletPackedEvent evt = new PalletPackedEvent(Guid.NewGuid(), packId, newCentralPalletNumber, now, EstimatedDeliveryDate, Trays.Select(a => a.ToPalletTray()).ToArray(), Creator, customerId, palletType?.PalletTypeId);
            // Packed is raised before Done, so a listener that closes the screen on Done has
            // already received the event.
            packedSubject.OnNext(evt);
            doneSubject.OnNext(true);
        }
        bool CanSavePallet()
        {
            // Only a pallet with at least one line can be saved.
            return (Trays.Count > 0);
        }
        void ExecuteCancelPallet()
        {
            // Ends the session without raising Packed.
            doneSubject.OnNext(false);
        }

        // Choosing a Preset populates the "new line" controls - it doesn't add to the list
        void ExecutePresetChosen(PalletTrayPreset preset)
        {
            // Because of the TypeLists we have IDs and need to search for the actual entity, since the new line is bound to that
            PunnetType? punnetType = punnetTypeList.FirstOrDefault(a => a.PunnetTypeId == preset.PunnetTypeId);
            // A lookup that finds no match moves that combo to no current item, clearing an
            // earlier choice; moving the punnet type also fires PunnetTypes_CurrentChanged, which
            // resets the inner count to that type's default.
            PunnetTypes.MoveCurrentTo(punnetType);
            FruitSize? size = sizeList.FirstOrDefault(a => a.Description == preset.Size);
            FruitSizes.MoveCurrentTo(size);
            FruitGrade? grade = gradeList.FirstOrDefault(a => a.Description == preset.Grade);
            FruitGrades.MoveCurrentTo(grade);
            Cultivar? cultivar = cultivarList.FirstOrDefault(a => a.CultivarGuid == preset.CultivarGuid);
            Cultivars.MoveCurrentTo(cultivar);
            // A preset without a quantity leaves whatever tray count was already typed.
            if (preset.Quantity.HasValue)
                NewTrays = preset.Quantity.HasValue ? preset.Quantity.Value.ToString() : null;
            // Needed because the NewTrays setter only refreshes the add command.
            RaisePropertyChanged("NewTrays");
        }

        // Persist something the customer just did on the screen
        async void ExecuteSavePreset()
        {
            // If we are not in save preset mode, we have been called by the button and switch to it
            if(!IsSavingPreset)
            {
                // The first press only enters naming mode; nothing is saved yet.
                IsSavingPreset = true;
                return;
            }

            // With no name, or below with no punnet type, the method returns and stays in naming
            // mode; grade, size, cultivar and quantity are optional.
            if (string.IsNullOrEmpty(NewPresetName))
                return;

            PunnetType? selectedPunnet = PunnetTypes.CurrentItem as PunnetType;
            if (selectedPunnet == null)
                return;

            FruitSize? selectedSize = FruitSizes.CurrentItem as FruitSize;
            FruitGrade? selectedGrade = FruitGrades.CurrentItem as FruitGrade;
            Cultivar? selectedCultivar = Cultivars.CurrentItem as Cultivar;
            int? qty;
            // Tray text that doesn't parse, such as an empty box, saves the preset with no
            // quantity.
            if (int.TryParse(NewTrays, out int trayQty))
                qty = trayQty;
            else
                qty = null;

            PalletTrayPreset preset = new PalletTrayPreset(NewPresetName,
                                                           selectedPunnet.PunnetTypeId,
                                                           selectedGrade?.Description,
                                                           selectedSize?.Description,
                                                           selectedCultivar?.CultivarGuid,
                                                           qty);

            // The command's Accept() yields the event sent at the end of this method.
            SaveATrayPresetCommand cmd = new SaveATrayPresetCommand(Guid.NewGuid(), preset);
            // Push it into the presets set, overwriting if necessary (ie if the name exists)
            PalletTrayPreset? existing = presetList.FirstOrDefault(a => a.PresetName == preset.PresetName);
            // Names are compared exactly; a preset whose name exists is removed and the new one
            // appended, so it moves to the end rather than keeping the name order set by
            // LoadLists.
            if (existing == null)
                presetList.Add(preset);
            else
            {
                presetList.Remove(existing);
                presetList.Add(preset);
            }
            // The local list and mode are updated before the send, without waiting for its result.
            IsSavingPreset = false;

            TrayPresetSavedEvent evt = cmd.Accept();
            bool res = (await messageStream.SendAsync(evt)).Success;
        }

        // MARK: - Init
        async Task init()
        {
            // Creates the report machine and keeps only its pallet reports; PalletReports stays
            // null until this finishes.
            machine = await ReportMachine.Create(farmApp.Logger);
            // Filter to Pallet Reports
            PalletReports = new ObservableCollection<ITalredexPalletReport>(machine.Reports.Where(a => a is ITalredexPalletReport).Cast<ITalredexPalletReport>().ToList());

        }

        // Called from viewmodel service to set up a new pallet with an ID assigned by the pallet builder in the central database
        public async Task BuildANewPallet(int newCentralNumber)
        {
            // Stored before Clear so Clear can show it as the display number; Clear also empties
            // lines and selections before the lists load.
            newCentralPalletNumber = newCentralNumber;
            Clear();
            await LoadLists();
        }

        async Task LoadLists(bool reload = false)
        {
            // Loads once per instance: later calls skip the queries unless reload is set or the
            // punnet list is still empty, e.g. when every punnet type came back archived.
            if(reload || punnetTypeList.Count == 0)
            {
                punnetTypeList.Clear();
                cultivarList.Clear();
                gradeList.Clear();
                sizeList.Clear();
                customerList.Clear();
                palletTypeList.Clear();
                packageTypeList.Clear();
                // All eight queries start before any await, so they run concurrently; if one
                // faults, WhenAll throws and every list stays cleared, and otherwise the awaits
                // below just take results of finished tasks.
                Task<IEnumerable<PunnetType>> t1 = punnetQuery.GetAllAsync();
                Task<IEnumerable<Cultivar>> t2 = cultivarQuery.GetAllAsync();
                Task<IEnumerable<FruitGrade>> t3 = gradeQuery.GetAllAsync();
                Task<IEnumerable<FruitSize>> t4 = sizeQuery.GetAllAsync();
                Task<IEnumerable<Customer>> t5 = customerQuery.GetAllAsync();
                Task<IEnumerable<PalletTrayPreset>> t7 = palletQuery.GetTrayPresetsAsync();
                Task<ResultMessage<IEnumerable<PalletType>>> t8 = palletQuery.GetPalletTypesAsync();
                Task<ResultMessage<IEnumerable<PackageType>>> t9 = punnetQuery.GetPackageTypesAsync();
                await Task.WhenAll(t1, t2, t3, t4, t5, t7, t8, t9);

                var punnetTypes = await t1;
                var cultivars = await t2;
                var grades = await t3;
                var sizes = await t4;
                var customers = await t5;
                var presets = await t7;
                // Pallet and package types come wrapped in a ResultMessage, and only its Result is
                // used.
                var palletTypes = (await t8).Result;
                var packageTypes = (await t9).Result;

                // A null Archived counts as not archived; punnet types sort by display order,
                // cultivars by description, grades and sizes by their order, and only active
                // customers are kept.
                punnetTypes.OrderBy(a => a.DisplayOrder).Where(a => (a.Archived==null || !a.Archived.Value)).ToList().ForEach(a => punnetTypeList.Add(a));
                cultivars.OrderBy(a => a.Description).Where(a => (a.Archived == null || !a.Archived.Value)).ToList().ForEach(a => cultivarList.Add(a));
                grades.OrderBy(a => a.Order).ToList().ForEach(a => gradeList.Add(a));
                sizes.OrderBy(a => a.Order).ToList().ForEach(a => sizeList.Add(a));
                customers.OrderBy(a => a.Name).Where(a => a.IsActive).ToList().ForEach(a => customerList.Add(a));
                // A new preset collection replaces the old one, so Presets must be announced for
                // bindings to pick it up.
                presetList = new ObservableCollection<PalletTrayPreset>(presets.OrderBy(a => a.PresetName));
                OnPropertyChanged("Presets");
                // Pallet types keep the order the query returned.
                palletTypes.ToList().ForEach(a => palletTypeList.Add(a));
                packageTypes.OrderBy(a => a.PackageName).ToList().ForEach(a => packageTypeList.Add(a));
            }
        }
        public void Clear()
        {
            // With no central number the display shows the text "no number".
            DisplayNumber = (newCentralPalletNumber != null) ? newCentralPalletNumber.ToString() : "no number";
            Creator = farmApp.YummyUser.Username;
            // PackedDate's setter also sets the delivery date to the current time, so the next
            // line must follow it to reset the delivery date to midnight today.
            PackedDate = DateTime.Now;
            EstimatedDeliveryDate = DateTime.Today;
            Trays.Clear();
            NewTrays = "";
            NewInnerCount = "";
            // Clearing the punnet type fires PunnetTypes_CurrentChanged, which blanks the inner
            // count as well; grade and size are plain strings and are blanked below.
            PunnetTypes.MoveCurrentTo(null);
            Cultivars.MoveCurrentTo(null);
            Customers.MoveCurrentTo(null);
            NewGrade = "";
            NewSize = "";
            TrayLineExistsWarning = false;
            PackageTypes.MoveCurrentTo(null);
            PalletTypes.MoveCurrentTo(null);
            // Most values set above don't notify, so raise() pushes all of them to the view and
            // refreshes the save command.
            raise();
        }
        void Cultivars_CurrentChanged(object? sender, EventArgs e)
        {
            Yummy.List.Cultivar? cultivar = Cultivars.CurrentItem as Yummy.List.Cultivar;
            // A cultivar change only refreshes whether a line can be added.
            checkNewLineAccepted();
        }
        void PunnetTypes_CurrentChanged(object? sender, EventArgs e)
        {
            PunnetType? pt = PunnetTypes.CurrentItem as PunnetType;
            // A null current item, as after Clear, blanks the inner count; otherwise it takes the
            // type's default, e.g. a default of 15 shows "15".
            if (pt == null)
                NewInnerCount = "";
            else
                NewInnerCount = pt.DefaultTrayCount.ToString();

            // Needed because the NewInnerCount setter doesn't notify.
            OnPropertyChanged(nameof(NewInnerCount));
            checkNewLineAccepted();
        }

        // Match on the line's content, not its guid
        bool trayLineExists(PalletTrayViewModel line, IEnumerable<PalletTrayViewModel> trays) => (existingTrayLine(line, trays) != null);
        /// <summary>
        /// Two lines match when cultivar, punnet type, inner count, grade and size agree, with
        /// grade and size compared case-insensitively and null equal only to null; tray count and
        /// package are not compared. E.g. "Firsts"/"XL" matches "firsts"/"xl" for the same cultivar
        /// and punnet type.
        /// </summary>
        public PalletTrayViewModel? existingTrayLine(PalletTrayViewModel line, IEnumerable<PalletTrayViewModel> trays)
        {
            return trays.FirstOrDefault(a => a.CultivarId == line.CultivarId
                  && a.PunnetTypeId == line.PunnetTypeId
                  && a.InnerCount == line.InnerCount
                  && a.Grade?.ToLowerInvariant() == line.Grade?.ToLowerInvariant()
                  && a.Size?.ToLowerInvariant() == line.Size?.ToLowerInvariant());
        }

        // MARK: - Helpers
        PalletTrayViewModel? readInputTray() 
        { 
            // Returns null unless a punnet type and a cultivar are selected and the tray text is a
            // whole number; the package type is optional.
            PunnetType? pt = PunnetTypes.CurrentItem as PunnetType;
            Cultivar? c = Cultivars.CurrentItem as Cultivar;
            PackageType? pkg = PackageTypes.CurrentItem as PackageType;
            if (pt == null || c == null)
                return null;

            if (string.IsNullOrWhiteSpace(NewTrays))
                return null;
            if (!int.TryParse(NewTrays, out int trays))
                return null;

            // Inner count text that doesn't parse falls back to the punnet type's default: tray
            // text "12" with an empty inner count and a default of 15 gives 12 trays of 15.
            if (!decimal.TryParse(NewInnerCount, out decimal innerCount))
                innerCount = pt.DefaultTrayCount;
    
            // Each call mints a new Guid, so lines are matched on content, never on id.
            return new PalletTrayViewModel() 
            { 
                Guid = Guid.NewGuid(), 
                PunnetTypeId = pt.PunnetTypeId, 
                PunnetTypeDescription = pt.Description,
                InnerCount = innerCount,
                CultivarId = c.CultivarGuid,
                CultivarDescription = c.Description,
                Grade = string.IsNullOrWhiteSpace(NewGrade) ? null : NewGrade,
                Size = string.IsNullOrWhiteSpace(NewSize) ? null : NewSize,
                TrayCount = trays,
                PackageTypeId = pkg?.PackageTypeId,

                PackageCode = pkg?.Code,
                PackageName = pkg?.PackageName
            };
        }
        void checkNewLineAccepted()
        {
            // Makes the UI re-query CanAddTrayLine, which rebuilds the line from the current
            // inputs.
            AddTrayLineCommand.RaiseCanExecuteChanged();
        }
        void clearInput()
        {
            // Writes the backing fields directly, skipping the setters' command refresh; combo
            // selections are kept and raise() at the end notifies the view.
            this.newTrays = "";
            this.newInnerCount = "";
            this.newGrade = "";
            this.newSize = "";
            NewPresetName = "";
            TrayLineExistsWarning = false;
            // Also leaves preset-naming mode.
            IsSavingPreset = false;
            raise();
        }
        void raise()
        {
            // Notifies a fixed set of display and input properties; TrayLineExistsWarning and the
            // auto-properties have no notifying setters, so their changes reach the view only
            // through here.
            OnPropertyChanged(nameof(TrayLineExistsWarning));
            OnPropertyChanged(nameof(DisplayNumber));
            OnPropertyChanged(nameof(Creator));
            OnPropertyChanged(nameof(PackedDate));
            OnPropertyChanged(nameof(EstimatedDeliveryDate));
            OnPropertyChanged(nameof(NewTrays));
            OnPropertyChanged(nameof(NewGrade));
            OnPropertyChanged(nameof(NewSize));
            OnPropertyChanged(nameof(NewInnerCount));
            OnPropertyChanged(nameof(TrayCount));
            SavePalletCommand.RaiseCanExecuteChanged();
        }

        public void Dispose()
        {
            // Repeated calls return at once.
            if (isDisposed)
                return;
            isDisposed = true;

            // The null checks let an instance built by the parameterless constructor, which
            // creates no views, be disposed.
            if (PunnetTypes != null)
            {
                PunnetTypes.CurrentChanged -= PunnetTypes_CurrentChanged;
            }
            if (Cultivars != null)
            {
                Cultivars.CurrentChanged -= Cultivars_CurrentChanged;
            }

            // Complete the subjects so Packed / Done listeners exit cleanly
            packedSubject.OnCompleted();
            // A disposed Subject throws on OnNext, so the save and cancel commands must not run
            // after this.
            packedSubject.Dispose();

            doneSubject.OnCompleted();
            doneSubject.Dispose();
        }
    }
}
