/*
 * Backs a setup page that lists the fields of one season year and lets the user add, edit, delete,
 * migrate, tick and print barcode sheets for them. LoadAsync fetches growers, cultivars and
 * locations first, then the season's fields, wrapping each in a FieldEditViewModel whose save and
 * delete requests are subscribed back to SaveChanges and Delete. Each action sends a command
 * through the message stream and, when it succeeds, sends on the event that the command's Accept
 * returns. Subscriptions are held in lists so they can be disposed on reload, after a delete, when
 * the page is left and on Dispose. SelectedYear decides which season is loaded and which actions
 * are allowed.
 */
using Prism.Commands;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Data;
using Yummy.Agronomy;
using Yummy.App;
using Yummy.Client;
using Yummy.Client.UI;
using Yummy.Hardware;
using Yummy.List;
using Yummy.Logging;
using Yummy.Reporter.Barcodes;
using Yummy.Types;
using ZensaRix.Setup;
using ZensaRix.Shell.Common;

namespace ZensaRix.Agronomy;

public class FieldsSetupViewModel : NavigationViewModelBase, ISetupPage, IDisposable
{
    private readonly IFieldQuery fieldQuery;
    private readonly ILocationQuery locationQuery;
    private readonly ICultivarQuery cultivarQuery;
    private readonly IRunnerGrowerQuery runnerGrowerQuery;
    private readonly IMessageStream mediator;
    /// <summary>
    /// Month in which a season begins, read once from the organisation settings and used for every
    /// season boundary and for PeriodStartDate and PeriodEndDate.
    /// </summary>
    private readonly int seasonStartMonth;
    private readonly FarmAppSettings farmApp;

    private bool isDisposed;

    private bool isLoading;
    private FieldEditViewModel selectedField;
    private int selectedYear;
    private string message;

    public override string Title => "Field";

    /// <summary>
    /// Save and delete subscriptions of the listed field view models; disposed and rebuilt whenever
    /// the list is reloaded or a field is deleted.
    /// </summary>
    private readonly List<IDisposable> subscriptions = [];
    /// <summary>
    /// Holds only the save subscription of the blank field being added, kept apart so that starting
    /// another add can drop the previous one.
    /// </summary>
    private List<IDisposable> newFieldSubs = [];

    public ObservableCollection<FieldEditViewModel> Fields { get; set; } = [];
    public LoadingViewModel LoadingVM { get; } = new();

    public FieldsSetupViewModel(IFieldQuery fieldQuery, IRunnerGrowerQuery runnerGrowerQuery, ILocationQuery locationQuery, ICultivarQuery cultivarQuery, FarmAppSettings farmApp, IMessageStream mediator)
    {
        this.fieldQuery = fieldQuery;
        this.locationQuery = locationQuery;
        this.cultivarQuery = cultivarQuery;
        this.runnerGrowerQuery = runnerGrowerQuery;
        this.mediator = mediator;
        this.farmApp = farmApp;
        seasonStartMonth = farmApp.Org.SeasonStartMonth;

        StartAddingCommand = new DelegateCommand(ExecuteStartAddingField, CanExecuteAddField);
        NextYearCommand = new DelegateCommand(ExecuteNextYear, CanGoFurther);
        PreviousYearCommand = new DelegateCommand(ExecutePreviousYear, CanGoBack);
        MigrateFieldsCommand = new DelegateCommand(ExecuteMigrateFields);
        SelectAllCommand = new DelegateCommand(ExecuteSelectAll);
        UnselectAllCommand = new DelegateCommand(ExecuteUnselectAll);
        PrintSheetCommand = new DelegateCommand(ExecutePrintSheet);

        // Starts on the start year of the season that contains today, as YummySeason computes it.
        SelectedYear = YummySeason.FromDate(DateTime.Now, seasonStartMonth).StartDate.Year;
        Fields = [];
        // Fields is wrapped for display with FieldComparer sorting; live sorting re-sorts rows
        // when item properties change.
        FieldsList = new ListCollectionView(Fields)
        {
            CustomSort = new FieldComparer(),
            IsLiveSorting = true
        };
    }

    public ObservableCollection<RunnerGrower> RunnerGrowers { get; set; }
    public ObservableCollection<Cultivar> Cultivars { get; set; }

    public bool IsLoading
    {
        get => isLoading;
        set
        {
            isLoading = value;
            OnPropertyChanged("IsLoading");
        }
    }

    public ListCollectionView FieldsList { get; private set; }

    public FieldEditViewModel SelectedField
    {
        get => selectedField;
        set
        {
            selectedField = value;
            OnPropertyChanged("SelectedField");
            // AddingField is derived from SelectedField, so its change has to be raised here as
            // well.
            OnPropertyChanged(nameof(AddingField));
        }
    }

    public ObservableCollection<Location> Locations { get; set; }

    public int SelectedYear
    {
        get => selectedYear;
        set
        {
            // Changing the year only re-evaluates the year-based flags and command states; it does
            // not reload, so the year commands call LoadAsync themselves.
            selectedYear = value;
            OnPropertyChanged("SelectedYear");
            OnPropertyChanged(nameof(CanMigrateFields));
            OnPropertyChanged(nameof(CanAddField));
            OnPropertyChanged(nameof(PeriodStartDate));
            OnPropertyChanged(nameof(PeriodEndDate));
            NextYearCommand.RaiseCanExecuteChanged();
            PreviousYearCommand.RaiseCanExecuteChanged();
            StartAddingCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Season window of the selected year, e.g. year 2024 with start month 7 gives 1 July 2024 to 1
    /// July 2025; the end is the next season's start.
    /// </summary>
    public DateTime PeriodStartDate => new DateTime(selectedYear, seasonStartMonth, 1);
    public DateTime PeriodEndDate => new DateTime(selectedYear + 1, seasonStartMonth, 1);

    public string Message
    {
        get => message;
        set
        {
            message = value;
            OnPropertyChanged("Message");
        }
    }

    public bool AddingField => SelectedField != null && SelectedField.IsBlank;

    /// <summary>
    /// Migration is offered only while viewing the current season's year or the one before it.
    /// </summary>
    public bool CanMigrateFields
    {
        get
        {
            var currentSeason = YummySeason.FromDate(DateTime.Now, seasonStartMonth);
            var lastSeason = currentSeason.GetLastSeason();

            return SelectedYear == currentSeason.StartDate.Year || SelectedYear == lastSeason.StartDate.Year;
        }
    }

    /// <summary>
    /// Adding is offered only for the current season's year or the next one.
    /// </summary>
    public bool CanAddField
    {
        get
        {
            var currentSeason = YummySeason.FromDate(DateTime.Now, seasonStartMonth);
            var nextSeason = currentSeason.GetNextSeason();

            return SelectedYear == currentSeason.StartDate.Year || SelectedYear == nextSeason.StartDate.Year;
        }
    }
    /// <summary>
    /// Editing spans three years: the previous, current and next season's start years.
    /// </summary>
    public bool CanEditFields
    {
        get
        {
            var currentSeason = YummySeason.FromDate(DateTime.Now, seasonStartMonth);
            var lastSeason = currentSeason.GetLastSeason();
            var nextSeason = currentSeason.GetNextSeason();

            return SelectedYear == currentSeason.StartDate.Year || SelectedYear == lastSeason.StartDate.Year || SelectedYear == nextSeason.StartDate.Year;
        }
    }

    public DelegateCommand StartAddingCommand { get; private set; }
    public DelegateCommand NextYearCommand { get; private set; }
    public DelegateCommand PreviousYearCommand { get; private set; }
    public DelegateCommand MigrateFieldsCommand { get; private set; }
    public DelegateCommand SelectAllCommand { get; private set; }
    public DelegateCommand UnselectAllCommand { get; private set; }
    public DelegateCommand PrintSheetCommand { get; private set; }

    private void ExecuteStartAddingField()
    {
        // New number is one above the highest loaded number, e.g. numbers 3, 7 and 12 give 13; an
        // empty list gives 1.
        var nextFieldNumber = Fields.Any() ? Fields.Max(f => f.FieldNumber) + 1 : 1;
        var field = new Field(SelectedYear, nextFieldNumber, null, null, null, null, null, null);

        SelectedField = new FieldEditViewModel(field, Locations.ToList(), Cultivars.ToList(), RunnerGrowers.ToList(), CanMigrateFields, CanEditFields, isBeingEdited: true);
        // Puts the new blank field straight into edit mode so the user can fill it in.
        SelectedField.EditCommand.Execute();

        if (newFieldSubs == null) newFieldSubs = [];

        // Disposing the previous add's subscription keeps an abandoned blank field from still
        // reaching SaveChanges; no delete subscription is made for a field that is not yet stored.
        foreach (var subscription in newFieldSubs)
            subscription.Dispose();

        newFieldSubs.Clear();

        newFieldSubs.Add(SelectedField.SaveChangesRequested.Subscribe(SaveChanges));
    }

    /// <summary>
    /// Forward navigation stops at the next season's start year, the latest year CanAddField
    /// accepts.
    /// </summary>
    public bool CanGoFurther() => SelectedYear < YummySeason.FromDate(DateTime.Now, seasonStartMonth).GetNextSeason().StartDate.Year;
    /// <summary>
    /// Going back is enabled from any year of 2001 or later.
    /// </summary>
    public bool CanGoBack() => selectedYear >= 2001;

    /// <summary>
    /// The year is changed before loading so LoadAsync queries the new season.
    /// </summary>
    private async void ExecuteNextYear()
    {
        SelectedYear++;
        await LoadAsync();
    }

    private async void ExecutePreviousYear()
    {
        SelectedYear--;
        await LoadAsync();
    }

    /// <summary>
    /// A blank view model comes from the add flow, so it is routed to ExecuteAdd instead of being
    /// sent as an edit.
    /// </summary>
    private async void SaveChanges(SetupEditVMBase<Field> request)
    {
        if (request.IsBlank)
        {
            ExecuteAdd();
            return;
        }

        IsLoading = true;

        // The edit command carries both the backup from before editing and the edited instance.
        var msg = new EditFieldCommand(Guid.NewGuid(), request.GetBackup(), request.ToInstance());
        var msgResult = await mediator.SendAsync(msg);

        if (msgResult.Success)
        {
            // Only after the command succeeds is the event from Accept sent on.
            var resultEvent = msg.Accept();
            await mediator.SendAsync(resultEvent);

            request.IsBeingEdited = false;
            // Refresh re-applies FieldComparer, since edited values may move the row.
            FieldsList.Refresh();
            IsLoading = false;
            await ShowMessageAsync($"Changes saved successfully");
        }
        else
        {
            // IsLoading is cleared before the message because ShowMessageAsync waits three seconds
            // before returning.
            IsLoading = false;
            await ShowMessageAsync($"Update failed: {msgResult.Message}");
        }
    }

    private async void Delete(SetupEditVMBase<Field> request)
    {
        IsLoading = true;

        var field = request.ToInstance();
        var msg = new DeleteFieldCommand(Guid.NewGuid(), field);
        var msgResult = await mediator.SendAsync(msg);

        if (msgResult.Success)
        {
            var resultEvent = msg.Accept();
            await mediator.SendAsync(resultEvent);

            // The view model is removed from the list only once the delete command has succeeded.
            Fields.Remove(request as FieldEditViewModel);

            // All subscriptions are dropped and rebuilt from the remaining fields, so the removed
            // view model no longer routes requests here.
            foreach (var sub in subscriptions)
                sub.Dispose();

            subscriptions.Clear();

            foreach (var a in Fields)
            {
                subscriptions.Add(a.SaveChangesRequested.Subscribe(SaveChanges));
                subscriptions.Add(a.DeleteRequested.Subscribe(Delete));
            }
            
            IsLoading = false;
            await ShowMessageAsync($"Field {field.FieldNumber} was successfully deleted");
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync($"Could not delete field: {msgResult.Message}");
        }
    }

    /// <summary>
    /// Works on SelectedField, which holds the blank field started by ExecuteStartAddingField.
    /// </summary>
    private async void ExecuteAdd()
    {
        IsLoading = true;

        var field = SelectedField.ToInstance();

        // Numbers of zero or below and numbers already listed are rejected before any command is
        // sent, e.g. adding 7 while a field 7 is shown.
        if (field.FieldNumber <= 0 || Fields.Any(a => a.FieldNumber == field.FieldNumber))
        {
            IsLoading = false;
            await ShowMessageAsync($"Field number is incorrect or already exists");
            return;
        }

        var cmd = new AddFieldCommand(Guid.NewGuid(), field);
        var cmdResult = await mediator.SendAsync(cmd);

        if (cmdResult.Success)
        {
            var resultEvent = cmd.Accept();
            await mediator.SendAsync(resultEvent);

            // The blank view model is replaced by one for the stored field, with migration and
            // editing enabled.
            SelectedField = new FieldEditViewModel(field, Locations, Cultivars, RunnerGrowers, canMigrateFields: true, canEditFields: true);

            // The blank field's save subscription is released; the new view model is tracked in
            // subscriptions instead.
            if (newFieldSubs != null)
            {
                foreach (var a in newFieldSubs)
                    a.Dispose();
            }
            else
                newFieldSubs = [];

            newFieldSubs.Clear();

            subscriptions.Add(SelectedField.SaveChangesRequested.Subscribe(SaveChanges));
            subscriptions.Add(SelectedField.DeleteRequested.Subscribe(Delete));

            // Adding to Fields makes the row appear in FieldsList at the place the live sort gives
            // it.
            Fields.Add(SelectedField);

            IsLoading = false;
            await ShowMessageAsync($"Field added successfully");
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync($"Adding field failed: {cmdResult.Message}");
        }
    }

    /// <summary>
    /// Disabled outside the allowed years and while a blank field is open, so only one new field is
    /// added at a time.
    /// </summary>
    private bool CanExecuteAddField()
    {
        return CanAddField && !AddingField;
    }

    private async void ExecuteMigrateFields()
    {
        // Field numbers of the ticked rows are the ones sent for migration.
        var selected = Fields.Where(a => a.IsChecked).Select(a => a.FieldNumber).ToList();

        if (selected.Count == 0)
        {
            await ShowMessageAsync("No fields selected");
            return;
        }

        // Migration is blocked while any row is still in edit mode.
        if (Fields.Any(a => a.IsBeingEdited))
        {
            await ShowMessageAsync("Can not migrate while editing a field");
            return;
        }

        IsLoading = true;

        // The year sent is taken from the first listed field; the list is not empty here because
        // at least one row was ticked.
        var msg = new MigrateFieldsCommand(Guid.NewGuid(), Fields.First().FieldYear, selected);
        var msgResult = await mediator.SendAsync(msg);

        if (msgResult.Success)
        {
            var resultEvent = msg.Accept();
            await mediator.SendAsync(resultEvent);

            IsLoading = false;
            await ShowMessageAsync("Fields migrated successfully");
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync($"Error sending the request: {msgResult.Message}");
        }
    }

    private void ExecuteSelectAll()
    {
        // Tick sets the checkbox state that ExecuteMigrateFields reads.
        foreach (var item in Fields)
            item.Tick(true);
    }

    private void ExecuteUnselectAll()
    {
        foreach (var item in Fields)
            item.Tick(false);
    }

    /// <summary>
    /// Builds one barcode per field, ordered by display name, encoding the field number padded to
    /// three digits (7 becomes "007"), then generates a sheet in the output folder and opens it
    /// with the shell's default handler.
    /// </summary>
    private async void ExecutePrintSheet()
    {
        var cultivars = Cultivars;
        var fields = Fields.OrderBy(a => a.DisplayName);

        if (!fields.Any())
        {
            Message = "Nothing to print!";
            return;
        }

        var barcodes = new List<BarcodeShortVM>();
        var barcodes2 = new List<BarcodeTitleCaptionVM>();

        foreach (var field in fields)
        {
            barcodes.Add(new(field.DisplayName, new Scancode(BarcodeType.FieldNumber, field.FieldNumber.ToString("000"))));
            // The caption is the cultivar description matched by guid; a field with no cultivar or
            // an unmatched one gets a null caption.
            barcodes2.Add(new(field.DisplayName, cultivars.FirstOrDefault(c => c.CultivarGuid == field.Cultivar?.CultivarGuid)?.Description, new Scancode(BarcodeType.FieldNumber, field.FieldNumber.ToString("000"))));
        }

        var reporter = await BarcodeReporter.Create(farmApp.OutputFolder, farmApp.Logger);
        var outputPath = await reporter.GenerateSheet2x5(barcodes2, "Blocks", fileInNewOrder: false);

        // Any exception while launching the generated file is swallowed, leaving the sheet in the
        // output folder.
        try
        {
            Process.Start(new ProcessStartInfo(outputPath)
            {
                UseShellExecute = true
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Order matters: growers, cultivars and locations must load before the fields, because every
    /// field view model is built from them; the first failure shows a message and stops with Fields
    /// left empty.
    /// </summary>
    public async Task LoadAsync()
    {
        IsLoading = true;
        // Cleared up front so rows of the previous year are not shown while the new season loads.
        Fields.Clear();

        try
        {
            var runnerGrowers = await runnerGrowerQuery.GetAllAsync();
            RunnerGrowers = new ObservableCollection<RunnerGrower>(runnerGrowers);
        }
        catch (Exception ex)
        {
            IsLoading = false;
            await ShowMessageAsync($"Couldn't get a grower list: {ex.Message}");
            return;
        }

        try
        {
            var cultivars = await cultivarQuery.GetAllAsync();
            Cultivars = new ObservableCollection<Cultivar>(cultivars);
        }
        catch (Exception ex)
        {
            IsLoading = false;
            await ShowMessageAsync($"Couldn't get a list of cultivars: {ex.Message}");
            return;
        }

        try
        {
            var locations = await locationQuery.GetAllAsync();
            Locations = new ObservableCollection<Location>(locations);
        }
        catch (Exception ex)
        {
            IsLoading = false;
            await ShowMessageAsync($"Couldn't load locations: {ex.Message}");
            return;
        }

        try
        {
            // Fields of the season starting in SelectedYear, ordered by name; FieldsList then
            // displays them in FieldComparer order.
            var fields = (await fieldQuery.GetFieldsAsync(new YummySeason(new YummyYear(SelectedYear), seasonStartMonth))).OrderBy(a => a.Name).ToArray();

            Fields.Clear();

            foreach (var subscription in subscriptions)
                subscription.Dispose();

            subscriptions.Clear();

            foreach (var item in fields)
            {
                item.NameCultivar(Cultivars);

                // Each view model gets its own list copies and the year-based permissions computed
                // at load time.
                var vm = new FieldEditViewModel(item, Locations.ToList(), Cultivars.ToList(), RunnerGrowers.ToList(), CanMigrateFields, CanEditFields);

                subscriptions.Add(vm.SaveChangesRequested.Subscribe(SaveChanges));
                subscriptions.Add(vm.DeleteRequested.Subscribe(Delete));

                Fields.Add(vm);
            }

            // Clearing the selection ends any add in progress, which lets StartAddingCommand
            // become available again.
            SelectedField = null;
            IsLoading = false;
            StartAddingCommand.RaiseCanExecuteChanged();
        }
        catch (Exception ex)
        {
            IsLoading = false;
            await ShowMessageAsync($"Couldn't get a list of fields: {ex.Message}");
        }
    }

    /// <summary>
    /// Shows status text for three seconds and then clears it; callers that await it resume only
    /// after the delay.
    /// </summary>
    private async Task ShowMessageAsync(string message)
    {
        Message = message;
        await Task.Delay(3000);
        Message = null;
    }

    /// <summary>
    /// Releases every field subscription when the page is left; LoadAsync rebuilds them on return.
    /// </summary>
    public override void OnNavigatedFrom()
    {
        base.OnNavigatedFrom();

        foreach (var subscription in subscriptions)
            subscription.Dispose();

        subscriptions.Clear();

        if (newFieldSubs != null)
        {
            foreach (var subscription in newFieldSubs)
                subscription.Dispose();

            newFieldSubs.Clear();
        }
    }

    public void Dispose()
    {
        // Guard makes cleanup run once; later calls do nothing.
        if (isDisposed) return;
        isDisposed = true;

        OnNavigatedFrom();
    }
}
