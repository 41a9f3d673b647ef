/*
 * Edits the tray lines and header of an existing pallet and publishes the corrected pallet as an
 * event. FixThisPallet resets the form, loads the reference lists and copies the pallet into
 * Trays. The user builds a line from the selected punnet type, cultivar and package type plus the
 * New* text fields. Adding a line that matches an existing one raises a warning instead, which is
 * resolved by add-to-existing, replace or cancel. EditLine moves a line back into the input
 * fields. Save pushes a PalletFixedEvent on Fixed and then true on Done, Cancel pushes false on
 * Done, and Dispose completes both streams.
 */
using System.Collections.ObjectModel;
using System.Reactive.Subjects;

using Prism.Commands;

using Yummy.List;
using Yummy.Packing;
using Yummy.Types;
using Yummy.Client.UI;
using Yummy.App;
using System.Windows.Data;
using System.Reactive;
using System.Reactive.Linq;
using System.Linq;

namespace ZensaRix.Shed;

public class PalletFixViewModel : NavigationViewModelBase, IDisposable
{
    /// <summary>
    /// Fills fixed sample header values and three sample lines with the duplicate warning shown; it
    /// creates no query services, lists, views or commands.
    /// </summary>
    public PalletFixViewModel()
    {
        var innerCount = 15;
        DisplayNumber = "130845";
        PackedAt = DateTimeOffset.Now;
        PackedDate = DateTime.Today;
        EstimatedDeliveryDate = DateTime.Now;
        Trays = [];
        Trays.Add(new PalletTrayViewModel { CultivarDescription = "Splendor", TrayCount = 36, PunnetTypeDescription = "250g (15)", InnerCount = innerCount, Size = "XL", Grade = "Firsts" });
        Trays.Add(new PalletTrayViewModel { CultivarDescription = "Splendor", TrayCount = 18, PunnetTypeDescription = "250g (15)", InnerCount = innerCount, Size = "XXL", Grade = "Firsts", PackageName="Retail Clamshell" });
        Trays.Add(new PalletTrayViewModel { CultivarDescription = "Fortuna", TrayCount = 78, PunnetTypeDescription = "250g (15)", InnerCount = innerCount, Size = "XXL", Grade = "Firsts" });
        TrayLineExistsWarning = true;
    }

    /// <summary>
    /// Each ListCollectionView wraps a list created here once, so LoadLists can refill the lists in
    /// place and existing bindings keep working.
    /// </summary>
    public PalletFixViewModel(IMessageStream messageStream, IPunnetTypeQuery punnetQuery, ICultivarQuery cultivarQuery, IFruitGradeQuery gradeQuery, IFruitSizeQuery sizeQuery, ICustomerQuery customerQuery, FarmAppSettings farmApp, IPalletQuery palletQuery)
    {
        this.messageStream = messageStream;
        this.punnetQuery = punnetQuery;
        this.cultivarQuery = cultivarQuery;
        this.gradeQuery = gradeQuery;
        this.sizeQuery = sizeQuery;
        this.customerQuery = customerQuery;
        this.palletQuery = palletQuery;
        this.farmApp = farmApp;

        // This starting value is replaced by the pallet's own creator in FixThisPallet.
        Creator = farmApp.YummyUser.Username;

        punnetTypeList = new ObservableCollection<PunnetType>();
        cultivarList = new ObservableCollection<Cultivar>();
        gradeList = new ObservableCollection<FruitGrade>();
        sizeList = new ObservableCollection<FruitSize>();
        customerList = new ObservableCollection<Customer>();
        palletTypeList = new ObservableCollection<PalletType>();
        packageTypeList = new ObservableCollection<PackageType>();

        PunnetTypes = new ListCollectionView(punnetTypeList);
        Cultivars = new ListCollectionView(cultivarList);
        FruitGrades = new ListCollectionView(gradeList);
        FruitSizes = new ListCollectionView(sizeList);
        Customers = new ListCollectionView(customerList);
        PackageTypes = new ListCollectionView(packageTypeList);
        PalletTypes = new ListCollectionView(palletTypeList);

        // Only punnet type and cultivar selection changes are hooked, because those two selections
        // (with NewTrays) decide whether a line can be read.
        PunnetTypes.CurrentChanged += PunnetTypes_CurrentChanged;
        Cultivars.CurrentChanged += Cultivars_CurrentChanged;

        Trays = [];
        TrayLineExistsWarning = false;

        // Only Add and Save have a CanExecute check; checkNewLineAccepted and raise re-query them.
        AddTrayLineCommand = new DelegateCommand(ExecuteAddTrayLine, CanAddTrayLine);
        AddToExistingLineCommand = new DelegateCommand(ExecuteAddToExistingLine);
        ReplaceExistingLineCommand = new DelegateCommand(ExecuteReplaceExistingLine);
        CancelAddLineCommand = new DelegateCommand(ExecuteCancelAddLine);
        DeleteTrayLineCommand = new DelegateCommand<PalletTrayViewModel>(ExecuteDeleteTrayLine);
        CancelPalletCommand = new DelegateCommand(ExecuteCancelPallet);
        SavePalletCommand = new DelegateCommand(ExecuteSavePallet, CanSavePallet);
        EditLineCommand = new DelegateCommand<PalletTrayViewModel>(ExecuteEditLine);
    }

    private readonly Subject<PalletFixedEvent> fixedSubject = new Subject<PalletFixedEvent>();
    private readonly Subject<bool> doneSubject = new Subject<bool>();

    private readonly IMessageStream messageStream;
    private readonly IPunnetTypeQuery punnetQuery;
    private readonly ICultivarQuery cultivarQuery;
    private readonly IFruitGradeQuery gradeQuery;
    private readonly IFruitSizeQuery sizeQuery;
    private readonly ICustomerQuery customerQuery;
    private readonly IPalletQuery palletQuery;
    private readonly FarmAppSettings farmApp;

    private readonly ObservableCollection<PunnetType> punnetTypeList;
    private readonly ObservableCollection<Cultivar> cultivarList;
    private readonly ObservableCollection<FruitGrade> gradeList;
    private readonly ObservableCollection<FruitSize> sizeList;
    private readonly ObservableCollection<Customer> customerList;
    private readonly ObservableCollection<PalletType> palletTypeList;
    private readonly ObservableCollection<PackageType> packageTypeList;

    /// <summary>
    /// Set by FixThisPallet and read at save for the pallet and sale Guids, so Save needs
    /// FixThisPallet to have run first.
    /// </summary>
    private Pallet originalPallet;
    /// <summary>
    /// The last line read by Add, kept while the duplicate warning is shown so AddToExisting and
    /// Replace know what to merge.
    /// </summary>
    private PalletTrayViewModel proposedTrayLine;
    /// <summary>
    /// Non-null while a line taken out by EditLine waits to be re-added; it blocks Save and Edit
    /// and changes what Cancel does.
    /// </summary>
    private Guid? newGuid;
    private int? newId;
    private string newTrays;
    private string newInnerCount;
    private string newGrade;
    private string newSize;
    private decimal? newPrice;
    private bool isDisposed = false;
    private string message;

    public DateTime PackedDate { get; set; }
    public DateTimeOffset PackedAt { get; set; }

    public string Creator { get; set; }
    public string DisplayNumber { get; set; }
    public DateTime EstimatedDeliveryDate { get; set; }

    public ObservableCollection<PalletTrayViewModel> Trays { get; private set; }

    /// <summary>
    /// Total trays over all lines, with a null count taken as zero; the sample lines give 36 + 18 +
    /// 78 = 132.
    /// </summary>
    public int TrayCount { get => Trays.Sum(a => a.TrayCount == null ? 0 : a.TrayCount.Value); }

    public ListCollectionView Customers { get; private set; }
    public ListCollectionView PunnetTypes { get; private set; }
    public ListCollectionView Cultivars { get; private set; }
    public ListCollectionView FruitGrades { get; private set; }
    public ListCollectionView FruitSizes { get; private set; }
    public ListCollectionView PackageTypes { get; private set; }
    public ListCollectionView PalletTypes { get; private set; }

    /// <summary>
    /// The New* setters only re-query the Add command and raise no PropertyChanged; raise()
    /// notifies bindings for them in bulk.
    /// </summary>
    public string NewTrays
    {
        get => newTrays;
        set
        {
            newTrays = value;
            checkNewLineAccepted();
        }
    }

    public string NewInnerCount
    {
        get => newInnerCount;
        set
        {
            newInnerCount = value;
            checkNewLineAccepted();
        }
    }

    public string NewGrade
    {
        get => newGrade;
        set
        {
            newGrade = value;
            checkNewLineAccepted();
        }
    }

    public string NewSize
    {
        get => newSize;
        set
        {
            newSize = value;
            checkNewLineAccepted();
        }
    }

    public bool TrayLineExistsWarning { get; private set; }

    public string Message
    {
        get => message;
        set
        {
            message = value;
            OnPropertyChanged("Message");
            OnPropertyChanged("GotMessage");
        }
    }

    public bool GotMessage => message != null;

    /// <summary>
    /// Exposed through AsObservable so subscribers can listen but cannot push values into the
    /// subject.
    /// </summary>
    public IObservable<PalletFixedEvent> Fixed => fixedSubject.AsObservable<PalletFixedEvent>();

    /// <summary>
    /// Carries true after a save and false after a cancel.
    /// </summary>
    public IObservable<bool> Done => doneSubject.AsObservable<bool>();

    public DelegateCommand AddTrayLineCommand { get; private set; }
    public DelegateCommand AddToExistingLineCommand { get; private set; }
    public DelegateCommand ReplaceExistingLineCommand { get; private set; }
    public DelegateCommand CancelAddLineCommand { get; private set; }
    public DelegateCommand<PalletTrayViewModel> DeleteTrayLineCommand { get; private set; }
    public DelegateCommand SavePalletCommand { get; private set; }
    public DelegateCommand CancelPalletCommand { get; private set; }
    public DelegateCommand<PalletTrayViewModel> EditLineCommand { get; private set; }

    private void ExecuteAddTrayLine()
    {
        // Returns when no punnet type or cultivar is selected, or NewTrays is not an integer.
        var newTray = readInputTray();
        if (newTray == null)
        {
            return;
        }

        proposedTrayLine = newTray;

        // A match leaves Trays untouched and keeps the input, waiting for the user to pick
        // add-to-existing, replace or cancel.
        if (trayLineExists(proposedTrayLine, Trays))
        {
            TrayLineExistsWarning = true;
        }
        else
        {
            Trays.Add(proposedTrayLine);
            TrayLineExistsWarning = false;
            // Going through the setters here re-queries the Add command after each field is
            // cleared; punnet, cultivar and package selections are kept for the next line.
            NewTrays = "";
            NewInnerCount = "";
            NewSize = "";
            NewGrade = "";
            newGuid = null;
            newId = null;
            newPrice = null;
        }
        raise();
    }

    /// <summary>
    /// Builds a throwaway line on every query just to see whether the input is complete.
    /// </summary>
    private bool CanAddTrayLine()
    {
        return readInputTray() != null;
    }

    /// <summary>
    /// Only meaningful after Add has set proposedTrayLine and found a match; for example 36
    /// existing plus 18 proposed gives 54.
    /// </summary>
    private void ExecuteAddToExistingLine()
    {
        var existingLine = existingTrayLine(proposedTrayLine, Trays);
        var newTrays = existingLine.TrayCount.Value + proposedTrayLine.TrayCount.Value;
        existingLine.TrayCount = newTrays;
        clearInput();
    }

    /// <summary>
    /// Keeps the existing line and its Guid, taking only the proposed tray count; the proposed
    /// grade and size already match it.
    /// </summary>
    private void ExecuteReplaceExistingLine()
    {
        var existingLine = existingTrayLine(proposedTrayLine, Trays);
        existingLine.TrayCount = proposedTrayLine.TrayCount;
        clearInput();
    }
    private void ExecuteCancelAddLine()
    {
        // While an edited line is pending, clearing would drop it, because EditLine has already
        // taken it out of Trays; only the warning is hidden.
        if (newGuid != null)
        {
            TrayLineExistsWarning = false;
            raise();
            return;
        }
        clearInput();
    }

    /// <summary>
    /// Receives the line from the command parameter; raise() then updates the total and Save's
    /// CanExecute.
    /// </summary>
    private void ExecuteDeleteTrayLine(PalletTrayViewModel tray)
    {
        Trays.Remove(tray);
        raise();
    }

    private async void ExecuteSavePallet()
    {
        // A line taken out by EditLine is still out of Trays, so saving now would lose it; the
        // message shows for two seconds instead.
        if (newGuid != null)
        {
            Message = "You'd better add the current line first.";
            await Task.Delay(2000);
            Message = null;
            return;
        }
        var palletGuid = originalPallet.PalletGuid;
        // An unchanged date keeps the original time of day; a different date gives midnight of
        // that date with the original offset, so 14:30 +12:00 moved a day becomes 00:00 +12:00.
        var packedAt = PackedDate == PackedAt.Date ? PackedAt : new DateTimeOffset(PackedDate, PackedAt.Offset);

        // The reason is always sent empty.
        string reason = "";
        // With no pallet type selected the event carries a null palletTypeId.
        var palletType = PalletTypes.CurrentItem as PalletType;

        var palletFixedEvent = new PalletFixedEvent
        (
            Guid.NewGuid(),
            palletGuid: palletGuid,
            saleGuid: originalPallet.SaleGuid,
            trays: [.. Trays.Select(a => a.ToPalletTray())],
            reason: reason,
            packedAt: packedAt,
            palletTypeId: palletType?.PalletTypeId);

        // Subject.OnNext runs observers synchronously, so Fixed subscribers get the event before
        // anything reacting to Done runs.
        fixedSubject.OnNext(palletFixedEvent);
        doneSubject.OnNext(true);
    }

    /// <summary>
    /// Save stays disabled until at least one line exists; raise() re-queries this.
    /// </summary>
    private bool CanSavePallet()
    {
        return Trays.Count > 0;
    }

    private void ExecuteCancelPallet()
    {
        doneSubject.OnNext(false);
    }

    private async void ExecuteEditLine(PalletTrayViewModel tray)
    {
        // Only one line can be out for editing at a time; the same two-second message is shown as
        // on save.
        if (newGuid != null)
        {
            Message = "You'd better add the current line first.";
            await Task.Delay(2000);
            Message = null;
            return;
        }
        Trays.Remove(tray);
        // Keeping Guid, Id and price lets readInputTray rebuild the line with its original
        // identity when it is added back.
        newGuid = tray.Guid;
        newId = tray.Id;
        NewGrade = tray.Grade;
        NewSize = tray.Size;
        // A null count becomes an empty string, which leaves Add disabled until a number is typed.
        NewTrays = tray.TrayCount.ToString();
        newPrice = tray.TrayPrice;

        var punnetType = punnetTypeList.FirstOrDefault(a => a.PunnetTypeId == tray.PunnetTypeId);
        // A line without a cultivar, or with one no longer in the active list, leaves Cultivars
        // with no current item, so a cultivar must be picked again before Add is enabled.
        var cultivar = cultivarList.FirstOrDefault(a => tray.CultivarId == null ? false : a.CultivarGuid == tray.CultivarId);
        var packageType = packageTypeList.FirstOrDefault(a => a.PackageTypeId == tray.PackageTypeId);

        // Moving the punnet type raises CurrentChanged, which resets NewInnerCount to the punnet
        // default, so the line's inner count is copied after it.
        PunnetTypes.MoveCurrentTo(punnetType);
        Cultivars.MoveCurrentTo(cultivar);
        PackageTypes.MoveCurrentTo(packageType);
        NewInnerCount = tray.InnerCount.ToString();
        Trays.Remove(tray);
        raise();
    }

    /// <summary>
    /// Clear runs first so a previous pallet's lines and input do not carry over; the lists must be
    /// loaded before FromPalletTray receives them.
    /// </summary>
    public async Task FixThisPallet(Pallet pallet)
    {
        Clear();
        await LoadLists();
        originalPallet = pallet;
        DisplayNumber = pallet.DisplayNumber;
        Creator = pallet.Creator.ToString();
        PackedAt = pallet.PackedAt;
        PackedDate = pallet.PackedAt.Date;
        EstimatedDeliveryDate = pallet.EstimatedDeliveryDate;

        var palletType = palletTypeList.FirstOrDefault(a => a.PalletTypeId == pallet.PalletTypeId);
        // A pallet type missing from the list leaves PalletTypes with no current item.
        PalletTypes.MoveCurrentTo(palletType);

        foreach (var tray in pallet.Trays.Select(a => PalletTrayViewModel.FromPalletTray(pallet, a, punnetTypeList, cultivarList, packageTypeList)))
        {
            Trays.Add(tray);
        }
    }

    private async Task LoadLists(bool reload = false)
    {
        // Loads only on the first call or when asked; an empty punnet type result makes later
        // calls load again.
        if (reload || punnetTypeList.Count == 0)
        {
            // All lists are emptied before the queries, so a failing query leaves them empty and
            // the next call retries.
            punnetTypeList.Clear();
            cultivarList.Clear();
            gradeList.Clear();
            sizeList.Clear();
            customerList.Clear();
            palletTypeList.Clear();
            packageTypeList.Clear();

            Task<IEnumerable<PunnetType>> taskPunnetTypes = punnetQuery.GetAllAsync();
            Task<IEnumerable<Cultivar>> taskCultivars = cultivarQuery.GetAllAsync();
            Task<IEnumerable<FruitGrade>> taskGrades = gradeQuery.GetAllAsync();
            Task<IEnumerable<FruitSize>> taskSizes = sizeQuery.GetAllAsync();
            Task<IEnumerable<Customer>> taskCustomers = customerQuery.GetAllAsync();
            // The presets result is not used; awaiting it only surfaces its failure.
            Task taskPresets = palletQuery.GetTrayPresetsAsync();
            Task<ResultMessage<IEnumerable<PalletType>>> taskPallet = palletQuery.GetPalletTypesAsync();
            Task<ResultMessage<IEnumerable<PackageType>>> taskPackages = punnetQuery.GetPackageTypesAsync();

            // The eight queries run concurrently; WhenAll throws if any fails, so none of the
            // lists is filled in that case.
            await Task.WhenAll(taskPunnetTypes, taskCultivars, taskGrades, taskSizes, taskCustomers, taskPresets, taskPallet, taskPackages);

            var punnetTypes = await taskPunnetTypes;
            var cultivars = await taskCultivars;
            var grades = await taskGrades;
            var sizes = await taskSizes;
            var customers = await taskCustomers;
            await taskPresets;
            var palletTypes = (await taskPallet).Result;
            var packages = (await taskPackages).Result;

            // Archived punnet types and cultivars are dropped (null Archived counts as active),
            // and only customers with IsActive true are kept; pallet types keep the query's order.
            punnetTypes.OrderBy(a => a.DisplayOrder).Where(a => a.Archived == null || a.Archived == false).ToList().ForEach(a => punnetTypeList.Add(a));
            cultivars.OrderBy(a => a.Description).Where(a => a.Archived == null || a.Archived == false).ToList().ForEach(a => cultivarList.Add(a));
            grades.OrderBy(a => a.Order).ToList().ForEach(a => gradeList.Add(a));
            sizes.OrderBy(a => a.Order).ToList().ForEach(a => sizeList.Add(a));
            customers.OrderBy(a => a.Name).Where(a => a.IsActive == true).ToList().ForEach(a => customerList.Add(a));
            palletTypes.ToList().ForEach(a => palletTypeList.Add(a));
            packages.OrderBy(a => a.PackageName).ToList().ForEach(a => packageTypeList.Add(a));
        }
    }

    /// <summary>
    /// Resets header and input fields; grade and size views are not moved because NewGrade and
    /// NewSize are free text.
    /// </summary>
    public void Clear()
    {
        DisplayNumber = "";
        Creator = "";
        PackedAt = DateTimeOffset.Now;
        PackedDate = DateTime.Today;
        EstimatedDeliveryDate = DateTime.Today;
        Trays.Clear();
        NewTrays = "";
        NewInnerCount = "";
        // Clearing the punnet selection fires CurrentChanged, which also empties NewInnerCount.
        PunnetTypes.MoveCurrentTo(null);
        Cultivars.MoveCurrentTo(null);
        Customers.MoveCurrentTo(null);
        PackageTypes.MoveCurrentTo(null);
        PalletTypes.MoveCurrentTo(null);
        NewGrade = "";
        NewSize = "";
        NewInnerCount = "";
        newGuid = null;
        newId = null;
        newPrice = null;
        TrayLineExistsWarning = false;
        raise();
    }

    /// <summary>
    /// A cultivar change only re-queries the Add command.
    /// </summary>
    private void Cultivars_CurrentChanged(object sender, EventArgs e)
    {
        var cultivar = Cultivars.CurrentItem as Cultivar;
        checkNewLineAccepted();
    }

    /// <summary>
    /// Picking a punnet type fills its default inner count, for example "15" for a default of 15;
    /// the explicit notify is needed because the NewInnerCount setter raises no PropertyChanged.
    /// </summary>
    private void PunnetTypes_CurrentChanged(object sender, EventArgs e)
    {
        var punnetType = PunnetTypes.CurrentItem as PunnetType;
        if (punnetType == null)
        {
            NewInnerCount = "";
        }
        else
        {
            NewInnerCount = punnetType.DefaultTrayCount.ToString();
        }
        OnPropertyChanged("NewInnerCount");
        checkNewLineAccepted();
    }

    private bool trayLineExists(PalletTrayViewModel line, IEnumerable<PalletTrayViewModel> trays)
    {
        var tray = existingTrayLine(line, trays);
        return tray != null;
    }

    /// <summary>
    /// A match needs equal cultivar, punnet type and inner count, with grade and size compared
    /// case-insensitively and null equal to null; "firsts"/"xl" matches "Firsts"/"XL", while tray
    /// count, price and package type are ignored.
    /// </summary>
    public PalletTrayViewModel existingTrayLine(PalletTrayViewModel line, IEnumerable<PalletTrayViewModel> trays)
    {
        return trays.FirstOrDefault(a => a.CultivarId == line.CultivarId &&
            a.PunnetTypeId == line.PunnetTypeId &&
            a.InnerCount == line.InnerCount &&
            a.Grade?.ToLowerInvariant() == line.Grade?.ToLowerInvariant() &&
            a.Size?.ToLowerInvariant() == line.Size?.ToLowerInvariant()
        );
    }
    /// <summary>
    /// Returns null unless a punnet type and cultivar are selected and NewTrays parses as an
    /// integer; the package type is optional.
    /// </summary>
    private PalletTrayViewModel readInputTray()
    {
        var punnetType = PunnetTypes.CurrentItem as PunnetType;
        var cultivar = Cultivars.CurrentItem as Cultivar;
        var packageType = PackageTypes.CurrentItem as PackageType;
        if (punnetType == null || cultivar == null)
        {
            return null;
        }
        if (string.IsNullOrWhiteSpace(NewTrays))
        {
            return null;
        }
        if (!int.TryParse(NewTrays, out var newTrays))
        {
            return null;
        }
        // An empty or non-numeric inner count falls back to the punnet type's default, so "" with
        // a default of 15 gives 15.
        if (!decimal.TryParse(NewInnerCount, out var newInnerCount))
        {
            newInnerCount = punnetType.DefaultTrayCount;
        }
        return new PalletTrayViewModel
        {
            Guid = newGuid ?? Guid.NewGuid(),
            Id = newId ?? null,

            PunnetTypeId = punnetType.PunnetTypeId,
            PunnetTypeDescription = punnetType.Description,
            InnerCount = newInnerCount,

            CultivarId = cultivar.CultivarGuid,
            CultivarDescription = cultivar.Description,

            Grade = NewGrade,
            Size = NewSize,
            TrayCount = newTrays,

            TrayPrice = newPrice ?? null,

            PackageTypeId = packageType?.PackageTypeId,
            PackageCode = packageType?.Code,
            PackageName = packageType?.PackageName
        };
    }

    private void checkNewLineAccepted()
    {
        AddTrayLineCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Writes the backing fields directly, so the Add command is not re-queried here; raise()
    /// updates the bound fields and Save.
    /// </summary>
    private void clearInput()
    {
        newTrays = "";
        newInnerCount = "";
        newGrade = "";
        newSize = "";
        newGuid = null;
        newId = null;
        newPrice = null;
        TrayLineExistsWarning = false;
        raise();
    }

    /// <summary>
    /// Notifies every header, input and total property at once, and re-queries Save but not Add.
    /// </summary>
    private void raise()
    {
        OnPropertyChanged("TrayLineExistsWarning");
        OnPropertyChanged("DisplayNumber");
        OnPropertyChanged("Creator");
        OnPropertyChanged("PackedAt");
        OnPropertyChanged("PackedDate");
        OnPropertyChanged("EstimatedDeliveryDate");
        OnPropertyChanged("NewTrays");
        OnPropertyChanged("NewGrade");
        OnPropertyChanged("NewSize");
        OnPropertyChanged("NewInnerCount");
        OnPropertyChanged("TrayCount");
        SavePalletCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// The flag makes repeated calls harmless; completing each subject before disposing it sends
    /// OnCompleted to subscribers, and commands that publish must not run afterwards because a
    /// disposed Subject throws on OnNext.
    /// </summary>
    public void Dispose()
    {
        if (isDisposed)
        {
            return;
        }
        isDisposed = true;
        if (PunnetTypes != null)
        {
            PunnetTypes.CurrentChanged -= PunnetTypes_CurrentChanged;
        }
        if (Cultivars != null)
        {
            Cultivars.CurrentChanged -= Cultivars_CurrentChanged;
        }
        
        fixedSubject.OnCompleted();
        fixedSubject.Dispose();

        doneSubject.OnCompleted();
        doneSubject.Dispose();
    }
}
