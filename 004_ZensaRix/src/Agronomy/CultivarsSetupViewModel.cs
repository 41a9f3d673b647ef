/*
 * Runs the cultivar setup page. LoadAsync fetches the divisions once and all cultivars, wraps each
 * cultivar in a CultivarEditViewModel and subscribes to its save and delete requests, while
 * CultivarsList shows them sorted by division and then description. Edits and deletes are sent
 * through the message stream as commands; on success the matching event and operation messages
 * follow and the local list is updated. A new cultivar starts as a blank edit view model outside
 * the list and is only added after the add command succeeds and the stored row is read back.
 * Status text is shown through Message and cleared after three seconds.
 */
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.Agronomy;
using Yummy.Agronomy.Messages;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Types;
using ZensaRix.Setup;
using ZensaRix.Shell.Common;

namespace ZensaRix.Agronomy;

/// <summary>
/// Orders edit view models by division code, and by description within one division; a null
/// argument sorts before a non-null one.
/// </summary>
public class CultivarComparer : IComparer
{
    public int Compare(object? x, object? y)
    {
        if (x == null && y == null) return 0;
        if (x == null) return -1;
        if (y == null) return 1;

        CultivarEditViewModel cultX = (x as CultivarEditViewModel)!;
        CultivarEditViewModel cultY = (y as CultivarEditViewModel)!;

        // Divisions are compared by reference, so only the same Division object, or both null,
        // falls through to the description order. Distinct objects are ordered by code, and
        // string.Compare puts a null code before any code.
        if(cultX.Division == cultY.Division)
            return string.Compare(cultX.Description, cultY.Description);
        return string.Compare(cultX.Division?.DivisionCode, cultY.Division?.DivisionCode);
    }
}

public class CultivarsSetupViewModel : NavigationViewModelBase, ISetupPage, IDisposable
{
    private readonly ICultivarQuery cultivarQuery;
    private readonly IDivisionQuery divisionQuery;
    private readonly IMessageStream mediator;
    /// <summary>
    /// Awaited after a successful add, before the new row is read back through cultivarQuery.
    /// </summary>
    private readonly Func<Task<ResultMessage>> cultivarSyncHandle;
    private bool isDisposed;
    private bool isLoading;
    private CultivarEditViewModel? selectedItem;
    private string? message;
    private bool addingItem;
    public override string Title => "Cultivars";

    /// <summary>
    /// Subscriptions of the listed view models; they are disposed on reload and on navigating away
    /// so that stale view models stop calling SaveChanges and Delete.
    /// </summary>
    private readonly List<IDisposable> subscriptions = [];
    /// <summary>
    /// Holds only the save subscription of the current blank item being added.
    /// </summary>
    private readonly List<IDisposable> newCultSubs = [];

    public LoadingViewModel LoadingVM { get; } = new LoadingViewModel();
    public ObservableCollection<CultivarEditViewModel> Cultivars { get; private set; } = [];
    public ObservableCollection<Division> Divisions { get; private set; } = [];

    public CultivarsSetupViewModel(ICultivarQuery cultivarQuery, IDivisionQuery divisionQuery, IMessageStream messageStream, Func<Task<ResultMessage>> cultivarSyncHandle)
    {
        this.cultivarQuery = cultivarQuery;
        this.divisionQuery = divisionQuery;
        this.mediator = messageStream;
        this.cultivarSyncHandle = cultivarSyncHandle;
        StartAddingCommand = new DelegateCommand(ExecuteStartAdding);

        Cultivars = [];
        // The view wraps the same Cultivars collection, so added and removed items appear in it,
        // ordered by CultivarComparer.
        CultivarsList = new(Cultivars) { CustomSort = new CultivarComparer(), IsLiveSorting = true };
    }


    /// <summary>
    /// Represents if vm is loading data
    /// </summary>
    public bool IsLoading
    {
        get => isLoading;
        set
        {
            isLoading = value;
            OnPropertyChanged(nameof(IsLoading));
        }
    }
    
    /// <summary>
    /// Selected item in cultivars ObservableCollection (Cultivars)
    /// </summary>
    public CultivarEditViewModel? SelectedItem
    {
        get => selectedItem;
        set
        {
            selectedItem = value;
            OnPropertyChanged(nameof(SelectedItem));
            OnPropertyChanged(nameof(AddingItem));
        }
    }

    /// <summary>
    /// A collection of cultivars that allows me to sort the cultivar
    /// list by Division and set filters
    /// </summary>
    public ListCollectionView CultivarsList { get; private set; }

    /// <summary>
    /// A message to display for various actions made by user and 
    /// for notifications of Errors and Statuses. Message will be automatically
    /// set back to null after 3 seconds.
    /// </summary>
    public string? Message
    {
        get => message;
        set
        {
            message = value;
            OnPropertyChanged(nameof(Message));
        }
    }

    /// <summary>
    /// Represents the state when a user is ready to insert new data
    /// </summary>
    public bool AddingItem
    {
        get => addingItem;
        set
        {
            addingItem = value;
            OnPropertyChanged(nameof(AddingItem));
        }
    }
    /// <summary>
    /// Change view state for the user to be able to input data and save as a new cultivar
    /// </summary>
    public DelegateCommand StartAddingCommand { get; private set; }
    private void ExecuteStartAdding()
    {
        // Id -1 together with isBlank true makes SaveChanges send this item to ExecuteAdd instead
        // of an edit; the item is not in Cultivars until the add succeeds.
        Cultivar blank = new(Guid.NewGuid(), -1, null, "Fill me", null, null, false);
        SelectedItem = new CultivarEditViewModel(blank, [.. Divisions], true);

        // Disposing earlier blank items' subscriptions leaves only the newest one able to trigger
        // an add. No delete subscription is made for a blank item.
        if (newCultSubs.Count > 0)
        {
            foreach (IDisposable subscription in newCultSubs)
                subscription.Dispose();
            newCultSubs.Clear();
        }

        newCultSubs.Add(SelectedItem.SaveChangesRequested.Subscribe(SaveChanges));
        // Puts the new item straight into edit mode.
        SelectedItem.EditCommand.Execute();
    }

    /// <summary>
    /// Awaiting this holds the caller for three seconds, which is why callers clear IsLoading
    /// before calling it.
    /// </summary>
    private async Task ShowMessageAsync(string message)
    {
        Message = message;

        await Task.Delay(3000);
        Message = null;
    }

    private async void SaveChanges(SetupEditVMBase<Cultivar> request)
    {
        IsLoading = true;
        // ExecuteAdd is async void and is not awaited, so IsLoading is cleared once ExecuteAdd
        // reaches its first await, not when the add finishes.
        if (request.IsBlank)
        {
            ExecuteAdd();
            IsLoading = false;
            return;
        }

        // A non-blank item with a negative id has no stored cultivar to edit.
        if(request.EntityIdDisplay < 0)
        {
            await ShowMessageAsync("Unknown cultivar");
            IsLoading = false;
            return;
        }

        Cultivar cultivar = request.ToInstance();
        // The command carries the backup taken when editing started, together with the new values.
        EditCultivarCommand msg = new(Guid.NewGuid(), request.GetBackup(), cultivar);
        ResultMessage msgRes = await mediator.SendAsync(msg);
        if (msgRes.Success)
        {
            // The accepted command becomes its event, and the event and then the operation are
            // published before the local state changes.
            CultivarEditedEvent evt = msg.Accept();
            await mediator.SendAsync(evt);
            await mediator.SendAsync(new CultivarEditedOperation(msg.Id, cultivar));

            request.IsBeingEdited = false;
            // Refresh re-applies the sort, since a changed description or division can move the
            // item.
            CultivarsList.Refresh();
            IsLoading = false;

            await ShowMessageAsync("Changes saved successfully");
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync("Update failed: " + msgRes.Message);
        }
    }

    private async void Delete(SetupEditVMBase<Cultivar> request)
    {
        IsLoading = true;
        Cultivar cult = request.ToInstance();
        DeleteCultivarCommand msg = new(Guid.NewGuid(), cult);
        ResultMessage msgRes = await mediator.SendAsync(msg);
        if (msgRes.Success)
        {
            CultivarDeletedEvent evt = msg.Accept();
            await mediator.SendAsync(evt);
            await mediator.SendAsync(new CultivarDeletedOperation(msg.Id, cult));
            // Only the view model leaves the list; its subscriptions stay in subscriptions until
            // the next load or until the page is left.
            Cultivars.Remove((request as CultivarEditViewModel)!);
            IsLoading = false;
            await ShowMessageAsync("Cultivar " + cult.Description + " was successfully deleted");
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync("Could not delete cultivar: " + msgRes.Message);
        }
    }

    private async void ExecuteAdd()
    {
        Cultivar cultivar = SelectedItem!.ToInstance();
        // Duplicates are matched on description ignoring case and on the exact division code. For
        // example, "Gala" in division A blocks "gala" in A but not in B.
        if(Cultivars.Any(a => a.Description.ToLower() == cultivar.Description.ToLower() && a.Division?.DivisionCode == cultivar.DivisionCode))
        {
            await ShowMessageAsync("Cultivar with the same description and division already exists");
            return;
        }
        AddCultivarCommand cmd = new(Guid.NewGuid(), cultivar);
        ResultMessage res = await mediator.SendAsync(cmd);
        if (res.Success)
        {
            try
            {
                // The sync runs before the operation message and the read-back, so that the stored
                // row with its assigned id and guid can be found.
                await cultivarSyncHandle();
                await mediator.SendAsync(new CultivarAddedOperation(cmd.Id, cultivar));
                //Below is a little hack to get the cultivarId and guid
                IEnumerable<Cultivar> cultivars = await cultivarQuery.GetAllAsync();
                // The read-back matches description and division code exactly. SingleOrDefault
                // throws if several rows match, which lands in the catch below and reloads the
                // page.
                cultivar = cultivars.SingleOrDefault(a => a.Description == cultivar.Description && a.DivisionCode == cultivar.DivisionCode);
                if(cultivar == null)
                {
                    //Something is wrong reload page
                    await LoadAsync();
                    await ShowMessageAsync("Something went wrong, page has been reloaded");
                    // The add itself succeeded, so the command's accepted event is still published
                    // after the reload.
                    CultivarAddedEvent evt = cmd.Accept();
                    SelectedItem = null;
                    await mediator.SendAsync(evt);
                    return;
                }
                // A fresh non-blank view model built from the stored row replaces the blank one,
                // with both save and delete subscriptions.
                CultivarEditViewModel vm = new(cultivar, [..Divisions], false);
                //subscribe for updates
                Cultivars.Add(vm);
                subscriptions.Add(vm.SaveChangesRequested.Subscribe(SaveChanges));
                subscriptions.Add(vm.DeleteRequested.Subscribe(Delete));
                SelectedItem = vm;
                await ShowMessageAsync("Cultivar added successfully");

                CultivarAddedEvent addEvent = new(Guid.NewGuid(), cultivar, 102);
                await mediator.SendAsync(addEvent);
            }
            catch
            {
                // Any failure after the add command succeeded reloads the page and still publishes
                // the accepted add event.
                await LoadAsync();
                await ShowMessageAsync("Something went wrong, page has been reloaded");
                CultivarAddedEvent evt = cmd.Accept();
                await mediator.SendAsync(evt);
                return;
            }
        }
        else
        {
            await ShowMessageAsync("Adding cultivar failed: " + res.Message);
        }
    }

    public async Task LoadAsync()
    {
        IsLoading = true;
        Cultivars.Clear();
        SelectedItem = null;
        // Divisions are fetched only while the list is empty, so later reloads reuse them; a
        // failure here stops the load before any cultivars are read.
        if (Divisions == null || Divisions.Count == 0)
        {
            try
            {
                foreach (Division division in await divisionQuery.GetAllAsync())
                {
                    Divisions.Add(division);
                }
            }
            catch (Exception e)
            {
                IsLoading = false;
                await ShowMessageAsync("Couldn't load divisions: " + e.Message);
                return;
            }

        }
        try
        {
            Cultivar[] val = (await cultivarQuery.GetAllAsync()).ToArray();
            // Old subscriptions are disposed only after the cultivar query returns. A failing
            // query leaves them in place while Cultivars stays empty from the clear above.
            foreach (IDisposable subscriber in subscriptions)
                subscriber.Dispose();
            subscriptions.Clear();
            foreach (Cultivar t in val)
            {
                CultivarEditViewModel tEVM = new(t, Divisions, false);
                subscriptions.Add(tEVM.SaveChangesRequested.Subscribe(SaveChanges));
                subscriptions.Add(tEVM!.DeleteRequested.Subscribe(Delete));
                Cultivars.Add(tEVM);
            }
            IsLoading = false;
        }
        catch (Exception e)
        {
            IsLoading = false;
            await ShowMessageAsync("Couldn't get a list of cultivars: " + e.Message);
        }
    }


    #region NavigationViewModelBase
    public override void OnNavigatedFrom()
    {
        base.OnNavigatedFrom();

        // Disposes the subscriptions of listed and blank items. The view models stay in Cultivars
        // but no longer reach SaveChanges or Delete until LoadAsync runs again.
        if (subscriptions != null)
        {
            foreach (IDisposable subscription in subscriptions)
                subscription.Dispose();
            subscriptions.Clear();
        }
        if (newCultSubs != null)
        {
            foreach (IDisposable subscription in newCultSubs)
                subscription.Dispose();
            newCultSubs.Clear();
        }
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
    }
    #endregion

    #region IDispose
    public void Dispose()
    {
        // The flag makes every Dispose call after the first do nothing.
        if (isDisposed) return;
        isDisposed = true;
        OnNavigatedFrom();
    }
    #endregion


}
