/*
 * A setup-page view model that lists payslip item types and lets the user add, rename, archive and
 * restore them. LoadAsync queries the types, wraps each one in a PayTypeEditVM, and subscribes to
 * that item's save, delete, archive and unarchive requests. Those subscriptions are kept so they
 * can be disposed on reload or when the user navigates away. Each change is sent through the
 * message stream as a command. When a rename or archive command succeeds, the event from Accept is
 * sent too and the sorted view is refreshed. Status text stays in Message for three seconds.
 */
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.Client.UI;
using Yummy.Payroll;
using Yummy.Types;
using ZensaRix.Shell.Common;

namespace ZensaRix.Setup;
public class PayTypeSetupVM : NavigationViewModelBase, ISetupPage, IDisposable
{

    public bool IsSuperUser { get; private set; }
    public override string Title { get => "Pay item types"; }
    readonly IPayslipQuery payQuery;
    readonly IMessageStream mediator;
    bool isDisposed = false;
    bool isLoading;
    string message;
    /// <summary>
    /// Holds the save subscription of the blank item being added. It is replaced each time adding
    /// starts, so only the latest blank item can reach SaveChanges.
    /// </summary>
    List<IDisposable> newSubs = [];
    /// <summary>
    /// Holds four subscriptions per listed item (save, delete, archive, unarchive). They are
    /// disposed and cleared on each load and on navigation away.
    /// </summary>
    List<IDisposable> subscriptions = [];

    public LoadingViewModel LoadingVM { get; } = new LoadingViewModel();

    public PayTypeSetupVM(IPayslipQuery payQuery, IMessageStream messageStream)
    {
        this.payQuery = payQuery;
        this.mediator = messageStream;
        StartAddingCommand = new DelegateCommand(ExecuteStartAdding);
        PayTypes = [];
        // With live sorting, PayTypeComparer keeps the view ordered by id from highest to lowest.
        // For example, Compare on ids 3 and 7 returns 1, so id 3 is placed after id 7.
        PayTypesList = new ListCollectionView(PayTypes)
        {
            CustomSort = new PayTypeComparer(),
            IsLiveSorting = true,
        };
    }
    public bool IsLoading
    {
        get => isLoading;
        set
        {
            isLoading = value;
            OnPropertyChanged();
        }
    }

    public string Message
    {
        get => message;
        set
        {
            message = value;
            OnPropertyChanged();
        }
    }
    public ObservableCollection<PayTypeEditVM> PayTypes { get; private set; }
    public ListCollectionView PayTypesList { get; private set; }
    /// <summary>
    /// This is true only while a blank, not-yet-saved item is selected, which is the adding state.
    /// </summary>
    public bool AddingItem { get => SelectedItem != null && SelectedItem.IsBlank; }
    PayTypeEditVM selectedItem;
    public PayTypeEditVM SelectedItem
    {
        get => selectedItem;
        set
        {
            selectedItem = value;
            OnPropertyChanged();
            // AddingItem is derived from SelectedItem, so bindings must be told that it changed as
            // well.
            OnPropertyChanged(nameof(AddingItem));
        }
    }

    public DelegateCommand StartAddingCommand { get; private set; }

    /// <summary>
    /// This method creates a new blank <see cref="PayTypeEditVM"/> instance, sets its
    /// <see cref="PayTypeEditVM.IsBlank"/> property to true, removes existing event handlers for
    /// <see cref="PayTypeEditVM.SaveChangesRequested"/>, adds a new event handler to save changes, and calls the
    /// <see cref="DelegateCommand.Execute"/> method on the <see cref="PayTypeEditVM.EditCommand"/> property.
    /// </summary>
    void ExecuteStartAdding()
    {
        // The id is -1 here, but SaveChanges routes this item to ExecuteAdd by its IsBlank flag,
        // not by its id.
        PayslipItemType newType = new PayslipItemType(-1, null, false, true);
        SelectedItem = new PayTypeEditVM(newType, true);
        // Dropping the subscription of an earlier blank item stops an abandoned add from still
        // calling SaveChanges.
        if (newSubs.Count > 0)
        {
            foreach (var sub in newSubs)
            {
                sub.Dispose();
            }
            newSubs.Clear();
        }
        newSubs.Add(SelectedItem.SaveChangesRequested.Subscribe(SaveChanges));
        // Runs the item's edit command so the new blank item opens straight into editing.
        SelectedItem.EditCommand.Execute();
    }

    async void ExecuteAdd()
    {
        IsLoading = true;
        var type = SelectedItem.ToInstance();
        // Descriptions are compared in lower case, so "Bonus" and "bonus" count as duplicates.
        // IsLoading is cleared first because ShowMessageAsync holds the await for three seconds.
        if(PayTypes.Any(a=>a.Description.ToLower() == type.Description.ToLower()))
        {
            IsLoading = false;
            await ShowMessageAsync("Item with the same description already exists");
            return;
        }

        // The command carries only the description, so the new id is found afterwards by querying
        // the types again.
        var msg = new AddCustomDeductionCommand(Guid.NewGuid(), type.Description);

        var result = await mediator.SendAsync(msg);
        if (result.Success)
        {
            try
            {
                var r1 = await payQuery.GetPayslipItemTypes();
                // The lookup is an exact, case-sensitive description match. If more than one type
                // matches, SingleOrDefault throws, and the catch block reloads the page.
                type = r1.Result.SingleOrDefault(a => a.Description == type.Description);
                // If the new type is not found, a full reload brings the list back in line with
                // the server.
                if (type == null)
                {
                    await LoadAsync();
                    IsLoading = false;
                    await ShowMessageAsync("Something went wrong, page has been reloaded");
                    SelectedItem = null;
                    return;
                }
                var toAdd = new PayTypeEditVM(type, false);
                PayTypes.Add(toAdd);
                // Gives the new item the same four subscriptions that LoadAsync gives to loaded
                // items.
                subscriptions.Add(toAdd.SaveChangesRequested!.Subscribe(SaveChanges));
                subscriptions.Add(toAdd.DeleteRequested!.Subscribe(DeleteItem));
                subscriptions.Add(toAdd.ArchiveRequested!.Subscribe(ArchiveItem));
                subscriptions.Add(toAdd.UnarchiveRequested!.Subscribe(UnarchiveItem));
                SelectedItem = toAdd;
                IsLoading = false;
                await ShowMessageAsync("Item added successfully");
                // This event is sent only after the success message has been shown for three
                // seconds, because ShowMessageAsync is awaited first.
                var msg1 = new CustomDeductionAddedEvent(Guid.NewGuid(), type.Id, type.Description);
                await mediator.SendAsync(msg1);
            }
            catch
            {
                await LoadAsync();
                IsLoading = false;
                await ShowMessageAsync("Something went wrong, page has been reloaded");
            }
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync("Adding warning failed: " + result.Message);
        }
    }
    /// <summary>
    /// Handles save requests from both the blank item and existing items.
    /// </summary>
    async void SaveChanges(SetupEditVMBase<PayslipItemType> request)
    {
        IsLoading = true;
        if (request.IsBlank)
        {
            // ExecuteAdd is not awaited; it sets and clears IsLoading itself.
            ExecuteAdd();
            return;
        }
        // A non-blank item with a negative id is rejected before any command is sent.
        if (request.EntityIdDisplay < 0)
        {
            IsLoading = false;
            await ShowMessageAsync("Unknown item");
            return;
        }
        // The backup holds the description from before the edit, so the rename command carries
        // both the old and the new text.
        PayslipItemType origin = request.GetBackup();
        var target = request.ToInstance();
        var msg = new RenameAccountCommand(Guid.NewGuid(), target.Id, origin.Description, target.Description);
        var result = await mediator.SendAsync(msg);
        if (result.Success)
        {
            // The event is created from the accepted command and is sent only after the command
            // succeeds.
            var evt = msg.Accept();
            await mediator.SendAsync(evt);
            request.IsBeingEdited = false;
            PayTypesList.Refresh();
            IsLoading = false;
            await ShowMessageAsync("Changes saved successfully");
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync("Update failed: " + result.Message);
        }
    }
    /// <summary>
    /// A delete request never reaches the message stream; it only shows a message.
    /// </summary>
    async void DeleteItem(SetupEditVMBase<PayslipItemType> request)
    {
        await ShowMessageAsync("Pay items cannot be deleted");

    }
    /// <summary>
    /// Differs from UnarchiveItem only in the flag passed to ArchiveAccountCommand and the value
    /// written to Archived.
    /// </summary>
    async void ArchiveItem(SetupEditVMBase<PayslipItemType> request)
    {
        IsLoading = true;
        var item = request.ToInstance();
        var msg = new ArchiveAccountCommand(Guid.NewGuid(), item.Id, true);
        var result = await mediator.SendAsync(msg);
        if (result.Success)
        {
            var evt = msg.Accept();
            await mediator.SendAsync(evt);
            request.IsBeingEdited = false;
            request.Archived = true;
            PayTypesList.Refresh();
            IsLoading = false;
            await ShowMessageAsync("Pay item type " + item.Description +" was archived");
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync("Could not archive item: " + result.Message);
        }
    }
    async void UnarchiveItem(SetupEditVMBase<PayslipItemType> request)
    {
        IsLoading = true;
        var item = request.ToInstance();
        var msg = new ArchiveAccountCommand(Guid.NewGuid(), item.Id, false);
        var result = await mediator.SendAsync(msg);
        if (result.Success)
        {
            var evt = msg.Accept();
            await mediator.SendAsync(evt);
            request.IsBeingEdited = false;
            request.Archived = false;
            PayTypesList.Refresh();
            IsLoading = false;
            await ShowMessageAsync("Pay item type " + item.Description + " was restored");
        }
        else
        {
            IsLoading = false;
            await ShowMessageAsync("Could not unarchive item: " + result.Message);
        }
    }
    /// <summary>
    /// Callers that await this method are held for 3000 ms, until Message is cleared.
    /// </summary>
    async Task ShowMessageAsync(string message)
    {
        Message = message;
        await Task.Delay(3000);
        Message = null;
    }

    public async Task LoadAsync()
    {
        IsLoading = true;
        // The selection and the list are cleared before the query, so a failed load leaves the
        // list empty.
        SelectedItem = null;
        PayTypes.Clear();
        var r1 = await payQuery.GetPayslipItemTypes();
        if (r1.Success)
        {
            var types = r1.Result.OrderBy(a => a.Id).ToArray();
            // Subscriptions to the old items are disposed before the new items are created.
            foreach (var d in subscriptions)
            {
                d.Dispose();
            }
            subscriptions.Clear();
            foreach (var type in types)
            {
                var t = new PayTypeEditVM(type, false);
                subscriptions.Add(t.SaveChangesRequested!.Subscribe(SaveChanges));
                subscriptions.Add(t.DeleteRequested!.Subscribe(DeleteItem));
                subscriptions.Add(t.ArchiveRequested!.Subscribe(ArchiveItem));
                subscriptions.Add(t.UnarchiveRequested!.Subscribe(UnarchiveItem));
                PayTypes.Add(t);
            }
        }
        else
        {
            // This call is not awaited, so IsLoading clears at once while the message is still
            // shown.
            ShowMessageAsync(r1.Message);
        }
        IsLoading = false;
    }
    /// <summary>
    /// Disposing both subscription lists stops the items from calling back into this view model;
    /// the items stay in the list until the next LoadAsync.
    /// </summary>
    public override void OnNavigatedFrom()
    {
        base.OnNavigatedFrom();
        if (subscriptions != null)
        {
            foreach (var d in subscriptions)
            {
                d.Dispose();
            }
            foreach (var d in newSubs)
            {
                d.Dispose();
            }
            subscriptions.Clear();
            newSubs.Clear();
        }
    }
    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
    }
    /// <summary>
    /// The flag makes repeated calls harmless, and cleanup reuses the navigation-away logic.
    /// </summary>
    public void Dispose()
    {
        if (isDisposed) return;
        isDisposed = true;
        OnNavigatedFrom();
    }

}

/// <summary>
/// A null sorts first. Otherwise the higher id comes first, and because the ids are compared with
/// &lt;=, equal ids also return 1.
/// </summary>
public class PayTypeComparer : IComparer
{
    public int Compare(object x, object y)
    {
        if (x == null && y == null)
        {
            return 0;
        }
        if (x == null) return -1;
        if (y == null) return 1;
        var first = x as PayTypeEditVM;
        var second = y as PayTypeEditVM;

        if (first.PayslipItemTypeId <= second.PayslipItemTypeId)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}
