/*
 * Backs the locations setup page. LoadAsync fetches every location through the query and wraps
 * each in a LocationEditVM. It subscribes this view model to each item's save, delete, archive and
 * unarchive requests and keeps the handles so they can be disposed on reload or navigation away. A
 * new entry starts as a blank edit model that is not in Locations and has only a save
 * subscription; saving it runs the create path, which queries the list again to find the stored
 * record. Every command goes out through the message stream, and progress and results show through
 * IsLoading and a Message that clears itself after three seconds.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Types;
using ZensaRix.Shell.Common;

namespace ZensaRix.Setup
{
    public class LocationSetupVM : NavigationViewModelBase, ISetupPage, IDisposable
    {
        public bool IsSuperUser { get; private set; }
        public override string Title => "Locations";
        /// <summary>
        /// Holds only the save subscription of the blank item being added. It is kept apart from
        /// subscriptions so that starting a new add can drop it without touching the loaded items'
        /// handles.
        /// </summary>
        private readonly List<IDisposable> newSubs = new();
        /// <summary>
        /// One handle per request stream of each item in Locations, four per item; LoadAsync
        /// disposes the list and builds it again.
        /// </summary>
        private readonly List<IDisposable> subscriptions = new();

        public LoadingViewModel LoadingVM { get; } = new LoadingViewModel();

        private readonly ILocationQuery locationQuery;
        private readonly IMessageStream mediator;
        private bool isDisposed = false;

        public LocationSetupVM(ILocationQuery locationQuery, IMessageStream messageStream)
        {
            
            this.locationQuery = locationQuery;

            this.mediator = messageStream;

            this.StartAddingCommand = new DelegateCommand(ExecuteStartAdding);

            this.Locations = [];
            // The bound view orders items with LocationComparer rather than by their position in
            // Locations, so items can be appended to Locations in any order.
            LocationsList = new ListCollectionView(this.Locations) { CustomSort = new LocationComparer(), IsLiveSorting = true };

        }


        private bool isLoading;
        public bool IsLoading { get => isLoading; set { isLoading = value; OnPropertyChanged(nameof(IsLoading)); } }
        private string message;
        public string Message { get => message; set { message = value; OnPropertyChanged(nameof(Message)); } }

        public ObservableCollection<LocationEditVM> Locations { get; private set; }
        public ListCollectionView LocationsList { get; private set; }

        /// <summary>
        /// True only while the selection is a blank item made by ExecuteStartAdding, which is never
        /// placed in Locations.
        /// </summary>
        public bool AddingItem => SelectedItem != null && SelectedItem.IsBlank;
        private LocationEditVM selectedItem;
        public LocationEditVM SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                // AddingItem is derived from the selection, so it has to be raised again whenever
                // the selection changes.
                OnPropertyChanged(nameof(AddingItem));
            }
        }

        public DelegateCommand StartAddingCommand { get; private set; }
       
        /// <summary>
        /// Starts an add by selecting a new blank location with id -1 and putting it straight into
        /// edit mode. The save subscription of any earlier blank item is disposed first, so an
        /// abandoned add can no longer trigger a create.
        /// </summary>
        private void ExecuteStartAdding()
        {

            var entity = new Location(-1, null, null, null, null, null, null, false);
            SelectedItem = new LocationEditVM(entity, true);

            if (newSubs.Count > 0)
            {
                foreach (var subscription in newSubs) { subscription.Dispose(); }
                newSubs.Clear();
            }

            newSubs.Add(SelectedItem.SaveChangesRequested.Subscribe(SaveChanges));

            SelectedItem.EditCommand.Execute();

        }


        /// <summary>
        /// Create path, reached from SaveChanges when the saved item is blank. Names are compared
        /// case-insensitively against the loaded items, so adding "north" when "North" exists is
        /// refused before anything is sent.
        /// </summary>
        private async void ExecuteAdd()
        {

            IsLoading = true;

            var edit = SelectedItem.ToInstance();

            if (Locations.Any(a => a.LocationName.ToLower() == edit.LocationName.ToLower()))
            {

                IsLoading = false;

                await ShowMessageAsync("A location with the same name already exists");

                return;
                
            }

            var item = new CreateLocationCommand(Guid.NewGuid(), edit.LocationName, edit.Timezone, edit.Region, edit.State, edit.OrgCode, edit.CostCentreCode);
            var response = await mediator.SendAsync(item);

            if (response.Success)
            {

                try
                {

                    // The create call returns only a success flag and message here, so the stored
                    // location is looked up again by its exact name to get its real id.
                    var items = await locationQuery.GetAllAsync();

                    // SingleOrDefault throws if two records share the name; that lands in the
                    // catch below, which reloads the page.
                    edit = items.SingleOrDefault(a => a.LocationName == edit.LocationName);

                    if (edit == null)
                    {
                        await LoadAsync();
                        IsLoading = false;
                        await ShowMessageAsync("Something went wrong, page has been reloaded");
                        SelectedItem = null;
                        return;
                    }

                    // The replacement model gets the same four subscriptions that LoadAsync gives
                    // each item. The blank item's own save subscription stays in newSubs until the
                    // next add or navigation.
                    var editVM = new LocationEditVM(edit, false);

                    Locations.Add(editVM);

                    subscriptions.Add(editVM.SaveChangesRequested.Subscribe(SaveChanges));
                    subscriptions.Add(editVM.DeleteRequested.Subscribe(DeleteItem));
                    subscriptions.Add(editVM.ArchiveRequested.Subscribe(ArchiveItem));
                    subscriptions.Add(editVM.UnarchiveRequested.Subscribe(UnarchiveItem));

                    SelectedItem = editVM;
                    
                    IsLoading = false;

                    await ShowMessageAsync("Item added successfully");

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

                await ShowMessageAsync("Location add failed: " + response.Message);

            }
            
        }

        /// <summary>
        /// Shared save handler for every item. Blank items are routed to ExecuteAdd, and the rest
        /// go out as an UpdateLocationCommand built from the edited values.
        /// </summary>
        private async void SaveChanges(SetupEditVMBase<Location> request)
        {

            IsLoading = true;

            if (request.IsBlank)
            {
                ExecuteAdd();
                return;
            }

            if (request.EntityIdDisplay < 0) { await ShowMessageAsync("Unknown item"); return; }

            request.GetBackup();

            var item = request.ToInstance();

            var update = new UpdateLocationCommand(
                Guid.NewGuid(),
                item.Id,
                item.LocationName,
                item.Timezone,
                item.State,
                item.OrgCode,
                item.Region,
                item.CostCentreCode
            );

            var response = await mediator.SendAsync(update);

            if (response.Success)
            {
                request.IsBeingEdited = false;
                // Refresh applies the name sort again, so a renamed item moves to its new
                // position.
                LocationsList.Refresh();
                IsLoading = false;
                await ShowMessageAsync("Changes saved successfully");
            }
            else
            {
                IsLoading = false;
                await ShowMessageAsync("Update failed: " + response.Message);
            }
        }

        /// <summary>
        /// Deletion is refused outright and no command is sent.
        /// </summary>
        private async void DeleteItem(SetupEditVMBase<Location> request)
        {

            await ShowMessageAsync("Locations cannot be deleted");

        }

        private async void ArchiveItem(SetupEditVMBase<Location> request)
        {

            IsLoading = true;

            var item = request.ToInstance();

            var archive = new ArchiveLocationCommand(Guid.NewGuid(), item.Id);

            var response = await mediator.SendAsync(archive);

            if (response.Success)
            {

                // Once the archive command succeeds, the message returned by Accept is sent as
                // well. Its response is not checked before the item is marked archived locally.
                var e = archive.Accept();

                await mediator.SendAsync(e);

                request.IsBeingEdited = false;

                request.Archived = true;
                LocationsList.Refresh();

                IsLoading = false;

                await ShowMessageAsync($"Location [{item.LocationName}] was archived");
            }
            else
            {
                IsLoading = false;
                await ShowMessageAsync("Could not archive item: " + response.Message);
            }
        }

        private async void UnarchiveItem(SetupEditVMBase<Location> request)
        {

            IsLoading = true;

            var item = request.ToInstance();

            // Unarchiving sends an ExhumeLocationCommand and follows the same accept-and-send
            // sequence as ArchiveItem.
            var msg = new ExhumeLocationCommand(Guid.NewGuid(), item.Id);

            var response = await mediator.SendAsync(msg);

            if (response.Success)
            {
                var e = msg.Accept();

                await mediator.SendAsync(e);

                request.IsBeingEdited = false;
                request.Archived = false;

                LocationsList.Refresh();

                IsLoading = false;

                await ShowMessageAsync($"Location [{item.LocationName}] was exhumed");
            }
            else
            {
                IsLoading = false;
                await ShowMessageAsync("Could not unarchive item: " + response.Message);
            }
        }

        /// <summary>
        /// Awaiting this holds the caller for three seconds, so any code after it in a handler runs
        /// only after the message has been cleared.
        /// </summary>
        private async Task ShowMessageAsync(string message)
        {
            this.Message = message;
            await Task.Delay(3000);
            this.Message = null;
        }

        public async Task LoadAsync()
        {

            this.IsLoading = true;

            this.SelectedItem = null;

            // The list is emptied before the query runs, so the page shows no items while loading.
            this.Locations.Clear();

            var locations = (await locationQuery.GetAllAsync()).OrderBy(a => a.LocationName).ToArray();
            
            // Old handles are disposed only after the query returns. The newSubs handle of a
            // pending blank item is left alone.
            foreach (var item in subscriptions) { item.Dispose(); }
            subscriptions.Clear();

            foreach (var location in locations)
            {

                var vm = new LocationEditVM(location, false);

                subscriptions.Add(vm.SaveChangesRequested.Subscribe(SaveChanges));
                subscriptions.Add(vm.DeleteRequested.Subscribe(DeleteItem));
                subscriptions.Add(vm.ArchiveRequested.Subscribe(ArchiveItem));
                subscriptions.Add(vm.UnarchiveRequested.Subscribe(UnarchiveItem));

                this.Locations.Add(vm);

            }

            this.IsLoading = false;

        }

        /// <summary>
        /// Disposes every item subscription and the pending blank item's save subscription;
        /// LoadAsync has to run again to rebuild them.
        /// </summary>
        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
            if (subscriptions != null)
            {
                foreach (var item in subscriptions) { item.Dispose(); }
                foreach (var item in newSubs) { item.Dispose(); }
                subscriptions.Clear();
                newSubs.Clear();
            }
        }
        public override void OnNavigatedTo() { base.OnNavigatedTo(); }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            // The flag makes every Dispose call after the first one do nothing.
            OnNavigatedFrom();
        }




    }

    /// <summary>
    /// Sort order for LocationsList: nulls first, then by LocationName using the current culture's
    /// string comparison.
    /// </summary>
    public class LocationComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            if (x == null && y == null) return 0;
            if (x == null) return -1;
            if (y == null) return 1;

            var first = x as LocationEditVM;
            var second = y as LocationEditVM;

            return first.LocationName.CompareTo(second.LocationName);
        }
    }

}
