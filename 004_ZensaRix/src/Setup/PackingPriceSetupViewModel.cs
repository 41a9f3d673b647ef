/*
 * Backs the punnet-type setup page: it loads punnet types, divisions and base rates into a
 * live-sorted list and routes list selections either to an item editor or to a box-sheet PDF
 * module, depending on the workspace mode. Each item view model's save and delete requests are
 * subscribed back into this class, which sends create, update, delete and base-rate commands
 * through the message stream. Failed multi-step operations reload the whole page. LoadAsync must
 * run before the list has content, and OnNavigatedFrom drops the per-item subscriptions until the
 * next load rebuilds them.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Packing;
using ZensaRix.Shell.Common;
using Yummy.Types;
using ZensaRix.Setup.Workspace;

namespace ZensaRix.Setup;

public class PackingPriceSetupViewModel : NavigationViewModelBase, ISetupPage, IDisposable
{
    private readonly IPunnetTypeQuery punnetTypeQuery;
    private readonly IDivisionQuery divisionQuery;
    private readonly IMessageStream mediator;
    /// <summary>
    /// Awaited after a successful create and before the punnet types are re-queried, so the new
    /// record can be found in the query result.
    /// </summary>
    private readonly Func<Task<ResultMessage>> punnetTypeSyncerHandle;
    private readonly IDisposable editorSelectionSubscription;
    public override string Title => "Punnets";
    public LoadingViewModel LoadingVM { get; } = new();
    /// <summary>
    /// Filled by LoadAsync without the "GENERAL" division and ordered by name; every item view
    /// model built afterwards is given this list.
    /// </summary>
    List<Division> divisions = [];
    /// <summary>
    /// Keyed by PunnetTypeId and holding one rate per punnet type, chosen in LoadAsync.
    /// </summary>
    Dictionary<int, PunnetTypeBaseRate> baseRates = [];
    /// <summary>
    /// Holds the save and delete subscriptions of item view models so they can be disposed on
    /// reload, navigation away or disposal.
    /// </summary>
    readonly List<IDisposable> subscriptions = [];
    /// <summary>
    /// Every change of ListSelectedItem is pushed here and fanned out to two filtered consumers:
    /// the PDF module in module mode and the editor opener otherwise.
    /// </summary>
    readonly Subject<PunnetTypePriceEditViewModel?> listSelectionSubject = new();
    private bool isDisposed;
    private bool isLoading;
    PunnetTypePriceEditViewModel? selectedItem;
    PunnetTypePriceEditViewModel? listSelectedItem;

    public PackingPriceSetupViewModel(
        IPunnetTypeQuery punnetTypeQuery,
        IDivisionQuery divisionQuery,
        FarmAppSettings farmApp,
        IMessageStream messageStream,
        Func<Task<ResultMessage>> punnetTypeSyncerHandle)
    {
        this.punnetTypeQuery = punnetTypeQuery;
        this.divisionQuery = divisionQuery;
        mediator = messageStream;
        this.punnetTypeSyncerHandle = punnetTypeSyncerHandle;
        StartAddingCommand = new DelegateCommand(ExecuteStartAddingPunnetType, CanStartAddingPunnetType);
        OpenPunnetBoxPdfModuleCommand = new DelegateCommand(ExecuteOpenPunnetBoxPdfModule);
        BackToOverviewCommand = new DelegateCommand(ExecuteBackToOverview);
        Workspace = new EntityWorkspaceState();
        // The module only sees selections made while the workspace is in module mode; the mode is
        // checked when each value arrives, not when the subscription is built.
        PunnetBoxPdfModule = new PunnetBoxPdfModuleViewModel(farmApp, listSelectionSubject.Where(_ => Workspace.Mode == EntityWorkspaceMode.Module));
        // Null selections are dropped here, so clearing the list selection never opens or closes
        // the editor.
        editorSelectionSubscription = Observable
            .Where(listSelectionSubject, item => item is not null && Workspace.Mode != EntityWorkspaceMode.Module)
            .Subscribe(item => OpenEditorFromList(item!));
        punnetTypes = [];
        // Live sorting with the custom comparer keeps the view ordered as items are added or
        // edited, without a manual refresh.
        PunnetTypes = new(punnetTypes)
        {
            IsLiveSorting = true,
            CustomSort = new PunnetTypeComparer()
        };
    }

    /// <summary>
    /// Both setters re-raise the add command's CanExecute because it depends on the loading flag
    /// and on whether the selection is a blank item.
    /// </summary>
    public bool IsLoading { get => isLoading; set { isLoading = value; OnPropertyChanged(nameof(IsLoading)); StartAddingCommand.RaiseCanExecuteChanged(); } }
    public PunnetTypePriceEditViewModel? SelectedItem { get => selectedItem; set { selectedItem = value; OnPropertyChanged(nameof(SelectedItem)); StartAddingCommand.RaiseCanExecuteChanged(); } }
    public PunnetTypePriceEditViewModel? ListSelectedItem
    {
        get => listSelectedItem;
        set
        {
            // Skipping an unchanged reference stops a repeated click on the same row from pushing
            // it into the selection stream again.
            if (ReferenceEquals(listSelectedItem, value))
            {
                return;
            }

            listSelectedItem = value;
            OnPropertyChanged(nameof(ListSelectedItem));
            listSelectionSubject.OnNext(value);
        }
    }
    public EntityWorkspaceState Workspace { get; }
    readonly ObservableCollection<PunnetTypePriceEditViewModel> punnetTypes;

    public ListCollectionView PunnetTypes { get; private set; }
    public PunnetBoxPdfModuleViewModel PunnetBoxPdfModule { get; }

    string? message;
    public string? Message { get => message; set { message = value; OnPropertyChanged(nameof(Message)); } }

    public DelegateCommand StartAddingCommand { get; private set; }
    public DelegateCommand OpenPunnetBoxPdfModuleCommand { get; }
    public DelegateCommand BackToOverviewCommand { get; }

    private void ExecuteOpenPunnetBoxPdfModule()
    {
        // Any open edit is cancelled first so unsaved edits are not left pending when the editor
        // is cleared.
        CancelCurrentEdit();
        // The backing field is set directly, and the add command's CanExecute is re-raised after it.
        // The property change is still announced so the view clears the editor.
        selectedItem = null;
        OnPropertyChanged(nameof(SelectedItem));
        StartAddingCommand.RaiseCanExecuteChanged();

        PunnetBoxPdfModule.Activate();
        // Archived is nullable: null or false keeps the item, and only true hides it from the
        // module's list.
        PunnetTypes.Filter = item => !((PunnetTypePriceEditViewModel)item).Archived ?? true;
        PunnetTypes.Refresh();
        // The selection is cleared before the mode changes, so the editor subscription ignores the
        // null and the module starts with no selection.
        ListSelectedItem = null;
        Workspace.ShowModule();
    }

    private void ExecuteBackToOverview()
    {
        CancelCurrentEdit();
        PunnetBoxPdfModule.Deactivate();
        // Removing the filter brings archived items back, which the module view had hidden.
        PunnetTypes.Filter = null;
        PunnetTypes.Refresh();
        ListSelectedItem = null;
        selectedItem = null;
        OnPropertyChanged(nameof(SelectedItem));
        StartAddingCommand.RaiseCanExecuteChanged();
        Workspace.ShowOverview();
    }

    private void CancelCurrentEdit()
    {
        // Only an item that is being edited is cancelled; a selected item that is not being edited
        // is left as is.
        if (selectedItem?.IsBeingEdited == true)
        {
            selectedItem.CancelEditCommand.Execute();
        }
    }

    private void OpenEditorFromList(PunnetTypePriceEditViewModel punnetType)
    {
        SelectedItem = punnetType;
        Workspace.ShowEditor();
    }

    void ExecuteStartAddingPunnetType()
    {
        PunnetBoxPdfModule.Deactivate();
        PunnetTypes.Filter = null;
        PunnetTypes.Refresh();
        ListSelectedItem = null;
        Workspace.ShowEditor();
        // The placeholder has id -1 and text "Fill me"; the final argument marks it as a blank
        // item, which is how SaveChanges later recognises that it must be created, not updated.
        SelectedItem = new PunnetTypePriceEditViewModel(new PunnetType(-1, "Fill me", "Fill me", 0, 0, false, 0, null, null, null, false, null, null, null), divisions, null, true);

        // Only save is wired for the blank item; it has no delete subscription because it doesn't
        // exist yet.
        subscriptions.Add(SelectedItem.SaveChangesRequested.Subscribe(SaveChanges));

        SelectedItem.EditCommand.Execute();
    }

    private bool CanStartAddingPunnetType()
    {
        // A null selection still allows adding; only loading, or a blank item already being added,
        // disables the command, so only one new item can be open at a time.
        return !IsLoading && SelectedItem?.IsBlank != true;
    }

    private async void ExecuteAddPunnetType()
    {
        PunnetType basePunn = SelectedItem!.ToReal();

        decimal? basePunnetRate = SelectedItem.BasePunnetRate;
        // The type is created with a zero rate; the entered base rate is sent as a separate
        // command once the new record's id is known.
        CreatePunnetTypeCommand addCommand = new(Guid.NewGuid(), basePunn, decimal.Zero);
        ResultMessage result = await mediator.SendAsync(addCommand);

        if (result.Success)
        {
            PunnetType? newInstance;

            try
            {
                await punnetTypeSyncerHandle();

                IEnumerable<PunnetType> response = await punnetTypeQuery.GetAllAsync();
                // The create command returns no id, so the new record is found by matching every
                // descriptive field. SingleOrDefault throws on more than one match, and that case
                // is handled by the catch below like a failed lookup.
                newInstance = response.SingleOrDefault(a =>
                    a.Description == basePunn.Description
                    && a.PayslipDesc == basePunn.PayslipDesc
                    && a.Weight == basePunn.Weight
                    && a.DefaultTrayCount == basePunn.DefaultTrayCount
                    && a.Archived == basePunn.Archived
                    && a.IsSeconds == basePunn.IsSeconds
                    && a.InnerContainerName == basePunn.InnerContainerName
                    && a.OuterContainerName == basePunn.OuterContainerName
                    && a.DivisionCode == basePunn.DivisionCode
                    && a.FreshInnerUnitCode == basePunn.FreshInnerUnitCode
                    && a.FreshOuterUnitCode == basePunn.FreshOuterUnitCode);

                if (newInstance is null)
                {
                    await LoadAsync();
                    await ShowMessageAsync("Something went wrong, page has been reloaded");

                    return;
                }
            }
            catch (Exception e)
            {
                await LoadAsync();
                await ShowMessageAsync($"Something went wrong {e.Message} , page has been reloaded");
                return;
            }

            // A null rate skips the rate command entirely, so the type is created with no base
            // rate.
            if (basePunnetRate.HasValue)
            {
                ResultMessage rateResult = await mediator.SendAsync(new SetPunnetTypeBaseRateCommand(
                    Guid.NewGuid(),
                    newInstance.PunnetTypeId,
                    basePunnetRate.Value,
                    DateTime.Today));

                if (!rateResult.Success)
                {
                    await LoadAsync();
                    await ShowMessageAsync($"Punnet type was added, but its default rate failed: {rateResult.Message}");
                    return;
                }
            }

            // A new view model replaces the blank placeholder, built from the stored record so it
            // carries the real id.
            PunnetTypePriceEditViewModel vm = new(newInstance, divisions, basePunnetRate);
            punnetTypes.Add(vm);

            subscriptions.Add(vm.SaveChangesRequested.Subscribe(SaveChanges));
            subscriptions.Add(vm.DeleteRequested.Subscribe(DeletePunnetType));

            SelectedItem = vm;

            await ShowMessageAsync("Punnet type added successfully");
        }
        else
        {
            await ShowMessageAsync($"Adding punnet type failed: {result.Message}");
        }
    }

    async Task ShowMessageAsync(string message)
    {
        Message = message;
        // The message stays visible for three seconds and the awaiting caller only continues after
        // it has been cleared.
        await Task.Delay(3000);
        Message = null;
    }

    public async Task LoadAsync()
    {
        IsLoading = true;
        // Clearing up front means the list stays empty if any of the queries below fails.
        punnetTypes.Clear();

        try
        {
            // The three queries are started before any await, so they run concurrently and the
            // division and punnet results are read only after all three finish.
            Task<IEnumerable<Division>> divisionsTask = divisionQuery.GetAllAsync();
            Task<IEnumerable<PunnetType>> punnetTypesTask = punnetTypeQuery.GetAllAsync();
            Task<ResultMessage<IEnumerable<PunnetTypeBaseRate>>> baseRatesTask = punnetTypeQuery.GetBaseRatesAsync();
            await Task.WhenAll(divisionsTask, punnetTypesTask, baseRatesTask);

            IEnumerable<Division> divisionsResult = await divisionsTask;
            divisions = [.. divisionsResult
                .Where(a => !string.Equals(a.DivisionCode, "GENERAL", StringComparison.OrdinalIgnoreCase))
                .OrderBy(a => a.Name)];
            IEnumerable<PunnetType> punnetTypesResult = await punnetTypesTask;
            ResultMessage<IEnumerable<PunnetTypeBaseRate>> baseRatesResult = await baseRatesTask;
            if (!baseRatesResult.Success)
            {
                // A failed base-rate query is turned into an exception so it takes the same catch
                // path as a failed query.
                throw new InvalidOperationException(baseRatesResult.Message);
            }

            // Duplicate rates for one id keep only the first: two rates for id 7 yield a single
            // entry for 7, holding the rate that came first in the result.
            baseRates = (baseRatesResult.Result ?? [])
                .GroupBy(a => a.PunnetTypeId)
                .ToDictionary(a => a.Key, a => a.First());

            punnetTypes.Clear();
            // Old subscriptions belong to view models that are about to be replaced, so they are
            // disposed before new ones are added.
            foreach (IDisposable subscription in subscriptions)
            {
                subscription.Dispose();
            }

            subscriptions.Clear();
            foreach (PunnetType item in punnetTypesResult)
            {
                // Types without a stored rate get a null rate, not zero.
                decimal? basePunnetRate = baseRates.TryGetValue(item.PunnetTypeId, out PunnetTypeBaseRate? baseRate)
                    ? baseRate.Rate
                    : null;
                PunnetTypePriceEditViewModel vm = new(item, divisions, basePunnetRate);
                subscriptions.Add(vm.SaveChangesRequested.Subscribe(SaveChanges));
                subscriptions.Add(vm.DeleteRequested.Subscribe(DeletePunnetType));
                punnetTypes.Add(vm);
            }

            // Resets the filter, the selections and the workspace mode so the page always reopens
            // in the overview after a load.
            ExecuteBackToOverview();
            IsLoading = false;
        }
        catch (Exception ex)
        {
            IsLoading = false;
            await ShowMessageAsync($"Fetching data failed: {ex.Message}");
            return;
        }
    }

    async void SaveChanges(SetupEditVMBase<PunnetTypePriceEditViewModel> changedVM)
    {
        IsLoading = true;

        PunnetTypePriceEditViewModel punnetVM = (PunnetTypePriceEditViewModel)changedVM;

        // A blank item is a new punnet type, so saving it goes through the create path, not the
        // update.
        if (changedVM.IsBlank)
        {
            ExecuteAddPunnetType();
            IsLoading = false;
            return;
        }

        // The backup holds the values from before editing; it supplies the old info for the update
        // and is the baseline for deciding whether the rate changed.
        PunnetTypePriceEditViewModel backupClone = changedVM.GetBackup();
        PunnetType oldInfo = backupClone.ToReal();
        PunnetType newInfo = changedVM.ToInstance().ToReal();

        UpdatePunnetTypeInfoCommand command = new UpdatePunnetTypeInfoCommand(Guid.NewGuid(), oldInfo, newInfo);

        ResultMessage result = await mediator.SendAsync(command);

        if (result.Success)
        {
            PunnetTypeInfoUpdatedOperation operation = new(Guid.NewGuid(), newInfo);
            // The follow-up operation is sent only after a successful update, and its result is
            // not checked.
            await mediator.SendAsync(operation);

            // The rate command is sent only when the item reports a rate change against the
            // backup, so saving unchanged details doesn't add a new dated rate.
            if (punnetVM.ShouldSaveBaseRate(backupClone))
            {
                ResultMessage rateResult = await mediator.SendAsync(new SetPunnetTypeBaseRateCommand(
                    Guid.NewGuid(),
                    punnetVM.PunnetTypeId,
                    punnetVM.BasePunnetRate!.Value,
                    DateTime.Today));

                if (!rateResult.Success)
                {
                    // The details were already stored, so the page is reloaded to show what the
                    // server now holds; LoadAsync also clears the loading flag.
                    await LoadAsync();
                    await ShowMessageAsync($"Punnet details were saved, but its default rate failed: {rateResult.Message}");
                    return;
                }

                // Tells the item the current rate is stored, so the next save compares against it.
                punnetVM.MarkBaseRateSaved();
            }

            changedVM.IsBeingEdited = false;
            IsLoading = false;
            await ShowMessageAsync("Changes saved successfully");
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync($"Update failed: {result.Message}");
        }
    }

    async void DeletePunnetType(SetupEditVMBase<PunnetTypePriceEditViewModel> deletedVM)
    {
        IsLoading = true;
        PunnetType punnetType = deletedVM.ToInstance().ToReal();

        DeletePunnetTypeCommand command = new(Guid.NewGuid(), punnetType);
        ResultMessage result = await mediator.SendAsync(command);

        if (result.Success)
        {
            PunnetTypeDeletedOperation operation = new(Guid.NewGuid(), punnetType);
            await mediator.SendAsync(operation);

            // The item's subscriptions stay in the subscriptions list until the next reload or
            // navigation away disposes them.
            punnetTypes.Remove((deletedVM as PunnetTypePriceEditViewModel)!);

            // Returning to the overview clears the selection that pointed at the deleted item and
            // leaves any editor or module mode.
            ExecuteBackToOverview();

            IsLoading = false;
            await ShowMessageAsync($"Punnet type {punnetType.Description} deleted");
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync($"Deletion failed: {result.Message}");
        }
    }

    public override void OnNavigatedFrom()
    {
        base.OnNavigatedFrom();
        // After this, edits of existing items no longer reach the save or delete handlers until
        // LoadAsync subscribes them again.
        if (subscriptions != null)
        {
            foreach (IDisposable subscription in subscriptions)
            {
                subscription.Dispose();
            }
            subscriptions.Clear();
        }

        PunnetBoxPdfModule.Deactivate();
    }

    public void Dispose()
    {
        // The flag makes repeated Dispose calls do nothing, so the module and the subject are
        // disposed only once.
        if (isDisposed)
        {
            return;
        }

        isDisposed = true;
        OnNavigatedFrom();
        PunnetBoxPdfModule.Dispose();
        editorSelectionSubscription.Dispose();
        // Completing the subject before disposing it ends every subscriber's stream normally,
        // without leaving it waiting for further values.
        listSelectionSubject.OnCompleted();
        listSelectionSubject.Dispose();
    }
}
