/*
 * Backs a view that shows one shed pallet and lets the user edit, print or delete it. Load stores
 * the pallet and fills the lookup lists from the query services on first use, creating the report
 * machine alongside. It then builds a PalletDisplayViewModel from those lists and copies its
 * values into plain properties, and raise sends change notices for them. Edit and delete don't
 * change data here: they push the pallet or its Guid to the Fixing and Deleted observables, and
 * delete also sends a PalletDeletedEvent through the message stream. Printing uses the display
 * model built by Load.
 */
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Packing;
using Yummy.Reporter;
using Yummy.Types;
using ZensaRix.Printing;

namespace ZensaRix.Shed;

public class PalletInShedViewModel : NavigationViewModelBase
{

    /// <summary>
    /// Created by init during the first LoadLists and null until then; only the report-based print
    /// path reads it.
    /// </summary>
    private ReportMachine machine;
    private readonly IMessageStream mediator;
    private readonly IPunnetTypeQuery punnetQuery;
    private readonly ICultivarQuery cultivarQuery;
    private readonly IFruitGradeQuery gradeQuery;
    private readonly IPalletQuery palletQuery;
    /// <summary>
    /// Lookup lists handed to PalletDisplayViewModel.FromPallet; an empty punnetTypeList is what
    /// makes LoadLists fetch them all.
    /// </summary>
    private readonly ObservableCollection<PunnetType> punnetTypeList;
    private readonly ObservableCollection<Cultivar> cultivarList;
    private readonly ObservableCollection<FruitGrade> gradeList;
    private readonly ObservableCollection<PalletType> palletTypeList;
    private readonly ObservableCollection<PackageType> packageTypeList;
    private readonly FarmAppSettings farmApp;
    /// <summary>
    /// Pallet given to the last Load; while it is null, edit does nothing and both delete commands
    /// are disabled.
    /// </summary>
    private Pallet? currentPallet;
    /// <summary>
    /// Display model built by Load; both print paths pass it on, so printing relies on an earlier
    /// Load.
    /// </summary>
    private PalletDisplayViewModel? palletVM;
    /// <summary>
    /// Exposed only as observables through Fixing and Deleted, so subscribers can listen but can't
    /// push values.
    /// </summary>
    private readonly Subject<Pallet> fixingSubject = new Subject<Pallet>();
    private readonly Subject<Guid> deletedSubject = new Subject<Guid>();
    private string deleteReason;
    private bool isDeleting;


    /// <summary>
    /// Fills fixed sample values and three sample trays and sets IsFake; services, lookup lists and
    /// commands are left unassigned.
    /// </summary>
    public PalletInShedViewModel()
    {
        // One inner count shared by all three sample trays.
        int innerCount = 15;

        DisplayNumber = "130845";
        PackedAt = DateTimeOffset.Now;
        EstimatedDeliveryDate = DateTime.Now;
        DateShipped = DateTime.Now;
        ShippedStatus = "In Stock";
        StationName = "Some-PC";
        SaleDescription = "1499";
        IsShipped = true;
        IsFake = true;

        Trays = new ObservableCollection<PalletTrayViewModel> { 
                new PalletTrayViewModel()
                {
                    CultivarDescription = "Splendor",
                    TrayCount= 36,
                    PunnetTypeDescription = "250g (15)",
                    InnerCount = innerCount,
                    Size = "XL",
                    Grade = "Firsts"
                },
                new PalletTrayViewModel()
                {
                    CultivarDescription = "Splendor",
                    TrayCount= 18,
                    PunnetTypeDescription = "500g (8)",
                    InnerCount = innerCount,
                    Size = "XXL",
                    Grade = "Seconds"
                },
                new PalletTrayViewModel()
                {
                    CultivarDescription = "Fortuna",
                    TrayCount= 78,
                    PunnetTypeDescription = "250g (15)",
                    InnerCount = innerCount,
                    Size = "XXL",
                    Grade = "Firsts"
                },
            };
    }

    #region Constructor
    public PalletInShedViewModel(

        IMessageStream mediator,
        IPunnetTypeQuery punnetQuery,
        ICultivarQuery cultivarQuery,
        IFruitGradeQuery gradeQuery,
        IPalletQuery palletQuery,
        FarmAppSettings farmApp)
    {
        this.mediator = mediator;
        this.punnetQuery = punnetQuery;
        this.cultivarQuery = cultivarQuery;
        this.gradeQuery = gradeQuery;
        this.palletQuery = palletQuery;

        this.punnetTypeList = new ObservableCollection<PunnetType>();
        this.cultivarList = new ObservableCollection<Cultivar>();
        this.gradeList = new ObservableCollection<FruitGrade>();
        this.palletTypeList = new ObservableCollection<PalletType>();
        this.packageTypeList = new ObservableCollection<PackageType>();
        this.farmApp = farmApp;

        this.Trays = new ObservableCollection<PalletTrayViewModel>();

        // Commands are built once; the delete rules depend on currentPallet, so raise re-queries
        // them after each Load.
        EditPalletCommand = new DelegateCommand(ExecuteEditPallet);
        PrintPalletCommand = new DelegateCommand(ExecutePrintPallet);
        ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
        BeginDeletePalletCommand = new DelegateCommand(ExecuteBeginDeletePallet, CanBeginDelete);
        ReallyDeletePalletCommand = new DelegateCommand(ExecuteReallyDeletePallet, CanReallyDelete);

    }
    #endregion

    #region View Data
    public DateTimeOffset PackedAt { get; set; }
    public string Creator { get; set; }
    public string DisplayNumber { get; set; }

    public DateTime EstimatedDeliveryDate { get; set; }

    public ObservableCollection<PalletTrayViewModel> Trays { get; private set; }

    /// <summary>
    /// Missing tray counts count as 0; the sample trays give 36 + 18 + 78 = 132. It raises no
    /// notice itself, so raise announces it.
    /// </summary>
    public int TrayCount => Trays.Sum(a => a.TrayCount.GetValueOrDefault(0));

    public string SaleDescription { get; private set; }

    public string StationName { get; private set; }

    public string ShippedStatus { get; private set; }

    public DateTimeOffset? DateShipped { get; private set; }

    public bool IsShipped { get; private set; }

    public bool IsFake { get; private set; }
    public string DeleteReason
    {
        get => deleteReason;
        set
        {
            deleteReason = value;
            OnPropertyChanged();
            // Each change to the reason re-queries whether the confirm-delete command can run.
            ReallyDeletePalletCommand.RaiseCanExecuteChanged();
        }
    }

    public bool IsDeleting
    {
        get => isDeleting;
        set
        {
            isDeleting = value;
            OnPropertyChanged();
        }
    }

    public string? PalletTypeName { get; set; }
    #endregion


    #region Events
    public IObservable<Pallet> Fixing => fixingSubject.AsObservable();

    public IObservable<Guid> Deleted => deletedSubject.AsObservable();
    #endregion


    #region Commands




    public DelegateCommand EditPalletCommand { get; private set; }
    public DelegateCommand PrintPalletCommand { get; private set; }

    public DelegateCommand ChoosePrinterCommand { get; private set; }
    public DelegateCommand BeginDeletePalletCommand { get; private set; }
    public DelegateCommand ReallyDeletePalletCommand { get; private set; }

    async void ExecuteEditPallet()
    {
        // No pallet loaded yet, so there is nothing to hand to Fixing subscribers.
        if (currentPallet == null)
        {
            return;
        }
        fixingSubject.OnNext(currentPallet);
        raise();
    }

    async void ExecutePrintPallet()
    {
        try
        {
            // Every organisation code except one prints through the label generator; only that
            // code takes the report and PDF route below.
            if (farmApp.Org.Code != "elletia")
            {
                await PalletLabelGenerator.PrintAsync(
                              palletVM!,
                              farmApp.LocalConfig,
                              farmApp.Logger);
                return;
            }
            // Finds the report by name in the machine created during LoadLists and runs it to a
            // PDF stream against the display model.
            var rep = machine.Reports.FirstOrDefault(a => a.ReportName == "Pallet Labeller") as ITalredexPalletReport;
            var format = "pdf";
            var res = await rep.RunReport(format, palletVM);
            if (res.SuccessWithValue)
            {
                var data = res.Result!;
                // Rewinds the result stream so the copy into the file starts at its first byte.
                data.Position = 0;
                var outputPath = FileTool.PrepareOutputFilePath($"{rep.ReportName} {palletVM!.DisplayNumber}.{format}", farmApp.OutputFolder, "Shed");
                using (var fs = File.Create(outputPath))
                {
                    data.Seek(0, SeekOrigin.Begin);
                    data.CopyTo(fs);
                }
                // Uses the same printer key that ChoosePrinter passes to its printer.
                var printResult = await PdfPrintTool.PrintAsync(
                    "PalletLabelPrinter",
                    outputPath,
                    farmApp.LocalConfig,
                    farmApp.Logger);
                // If direct printing fails, the error is logged and the saved PDF is opened with
                // the shell's default handler instead.
                if (!printResult.Success)
                {
                    farmApp.Logger.Error($"Error printing pallet label PDF directly: {printResult.Message}");
                    Process.Start(new ProcessStartInfo(outputPath)
                    {
                        UseShellExecute = true
                    });
                }
            }
        }
        catch (Exception e)
        {
            // In this async void handler, any exception stops here and is only logged.
            farmApp.Logger.Error($"Error printing pallet label: {e}");
        }
    }

    async void ExecuteChoosePrinter()
    {
        var printer = new RegularPrinter("PalletLabelPrinter", farmApp.LocalConfig, farmApp.Logger);
        await printer.ChoosePrinter();
    }


    /// <summary>
    /// Opens the confirmation step and re-queries the confirm command.
    /// </summary>
    void ExecuteBeginDeletePallet()
    {
        IsDeleting = true;
        ReallyDeletePalletCommand.RaiseCanExecuteChanged();
    }
    bool CanBeginDelete()
    {

        // A pallet linked to a sale by Guid or by Id can't be deleted; with no pallet loaded the
        // result is also false.
        var hasSale = currentPallet != null && (currentPallet.SaleGuid.HasValue || currentPallet.SaleId.HasValue);

        return currentPallet != null && !hasSale;
    }

    async void ExecuteReallyDeletePallet()
    {
        if (currentPallet == null)
        {
            return;
        }
        // The event carries a fresh event id, the pallet's Guid and the entered reason.
        var msg = new PalletDeletedEvent(
            Guid.NewGuid(),
            currentPallet!.PalletGuid,
            DeleteReason);
        // Deleted fires only after SendAsync completes; if it throws, none of the steps after it
        // run.
        await mediator.SendAsync(msg);
        deletedSubject.OnNext(msg.PalletGuid);
        IsDeleting = false;
        raise();
        // Clearing the reason last also re-queries the confirm command through the setter.
        DeleteReason = "";
    }
    bool CanReallyDelete()
    {
        // Same sale rule as starting the delete.
        return CanBeginDelete();
    }
    #endregion

    #region Handlers
    async Task init()
    {
        // Runs alongside the lookup queries that LoadLists starts.
        machine = await ReportMachine.Create(farmApp.Logger);
    }

    public async Task Load(Pallet pallet)
    {
        currentPallet = pallet;
        // The lists must be filled before FromPallet, which takes them for its lookups.
        await LoadLists();
        palletVM = PalletDisplayViewModel.FromPallet(
            pallet,
            farmApp.Org,
            punnetTypeList,
            cultivarList,
            palletTypeList,
            packageTypeList);

        DisplayNumber = palletVM!.DisplayNumber;
        Creator = palletVM.Creator;
        PackedAt = palletVM.PackedAt;
        PalletTypeName = palletVM.PalletTypeName;
        EstimatedDeliveryDate = palletVM.EstimatedDeliveryDate;
        // Empties the previous collection, then swaps in the display model's own tray collection.
        Trays.Clear();
        Trays = palletVM.Trays;
        SaleDescription = palletVM.SaleDescription;
        // Station name comes straight from the pallet, not from the display model.
        StationName = pallet.StationName!;
        ShippedStatus = palletVM.ShippedStatus;
        DateShipped = palletVM.DateShipped;
        IsShipped = palletVM.IsShipped;
        IsFake = false;
        IsDeleting = false;
        // The auto-properties set above raise nothing themselves, so raise announces them.
        raise();
    }

    async Task LoadLists(bool reload = false)
    {

        // Fetches only on the first call or when forced; if the punnet query returns nothing,
        // every Load fetches again.
        if (reload || punnetTypeList.Count == 0)
        {
            var tInit = init();
            punnetTypeList.Clear();
            cultivarList.Clear();
            gradeList.Clear();
            // All five queries start before any is awaited, so they run together.
            var tPunnetTypes =  punnetQuery.GetAllAsync();
            var tCultivars = cultivarQuery.GetAllAsync();
            var tGrades = gradeQuery.GetAllAsync();
            var tPalletTypes = palletQuery!.GetPalletTypesAsync();
            var tPackageTypes = punnetQuery!.GetPackageTypesAsync();

            var punnetTypes = await tPunnetTypes;
            var cultivars = await tCultivars;
            var grades = await tGrades;
            // The pallet-type and package-type queries return wrapped results, and Result holds
            // the items.
            var palletTypes = (await tPalletTypes).Result;
            var packageTypes = (await tPackageTypes).Result;

            punnetTypes.ToList().ForEach(a => punnetTypeList.Add(a));
            cultivars.ToList().ForEach(a => cultivarList.Add(a));
            grades.ToList().ForEach(a => gradeList.Add(a));
            palletTypes.ToList().ForEach(a => palletTypeList.Add(a));
            packageTypes.ToList().ForEach(a=> packageTypeList.Add(a));
            // Awaited last, so Load doesn't build the display model until the report machine
            // exists.
            await tInit;
        }
    }

    /// <summary>
    /// Resets the display values; currentPallet, the display model, PalletTypeName and IsFake stay
    /// as they were.
    /// </summary>
    public void Clear()
    {
        DisplayNumber = "";
        Creator = "";
        PackedAt = DateTimeOffset.Now;
        EstimatedDeliveryDate = DateTime.Today;
        DateShipped = null;
        ShippedStatus = null;
        StationName = null;
        SaleDescription = null;
        IsShipped = false;
        // After a Load, Trays is the display model's collection, so this empties that collection
        // too.
        Trays.Clear();
        raise();
    }


    /// <summary>
    /// Sends change notices for the display properties and re-queries both delete commands, whose
    /// rules depend on currentPallet.
    /// </summary>
    void raise()
    {
        OnPropertyChanged(nameof(DisplayNumber));
        OnPropertyChanged(nameof(Creator));
        OnPropertyChanged(nameof(PackedAt));
        OnPropertyChanged(nameof(EstimatedDeliveryDate));
        OnPropertyChanged(nameof(DateShipped));
        OnPropertyChanged(nameof(IsShipped));
        OnPropertyChanged(nameof(ShippedStatus));
        OnPropertyChanged(nameof(StationName));
        OnPropertyChanged(nameof(SaleDescription));
        OnPropertyChanged(nameof(Trays));
        OnPropertyChanged(nameof(TrayCount));
        BeginDeletePalletCommand.RaiseCanExecuteChanged();
        ReallyDeletePalletCommand.RaiseCanExecuteChanged();
    }
    #endregion
}
