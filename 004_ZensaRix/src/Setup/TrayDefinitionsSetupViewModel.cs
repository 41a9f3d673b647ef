/*
 * Drives the tray definitions setup page. LoadAsync runs the sync handle, loads definitions,
 * divisions and unarchived punnet types together, and wraps each definition in an editor whose
 * save requests go to SaveChanges. SaveChanges sends an update command and then syncs again. Every
 * list selection is pushed into one subject. Outside module mode a selected item opens the editor;
 * in module mode the selection goes to the barcode PDF module. The overview command and the three
 * barcode commands each cancel any open edit, clear the filter and the selection, and then switch
 * the workspace mode.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;
using Prism.Commands;
using Yummy.List;
using Yummy.Picking;
using Yummy.Client.DataStore;
using Yummy.Client.UI;
using Yummy.Types;
using Yummy.App;

namespace ZensaRix.Setup
{
    public sealed class TrayDefinitionsSetupViewModel : NavigationViewModelBase, ISetupPage, IDisposable
    {
        private readonly SimpleLocalQuery<TrayDefinition, int> trayDefinitionQuery;
        private readonly IDivisionQuery divisionQuery;
        private readonly IPunnetTypeQuery punnetTypeQuery;
        private readonly IMessageStream messageStream;
        private readonly Func<Task<ResultMessage>> trayDefinitionSyncHandle;
        private readonly bool isSuperUser;
        private readonly ObservableCollection<TrayDefinitionEditViewModel> definitions = [];
        /// <summary>
        /// Holds one SaveChangesRequested subscription per editor. They are disposed whenever the
        /// list is rebuilt and on Dispose.
        /// </summary>
        private readonly List<IDisposable> subscriptions = [];
        /// <summary>
        /// Carries every change of ListSelectedItem to both the editor and the PDF module, each
        /// through its own mode filter.
        /// </summary>
        private readonly Subject<TrayDefinitionEditViewModel?> listSelectionSubject = new();
        private readonly IDisposable editorSelectionSubscription;
        private bool isDisposed;

        private List<Division> divisions = [];
        private List<PunnetType> punnetTypes = [];
        private TrayDefinitionEditViewModel? selectedItem;
        private TrayDefinitionEditViewModel? listSelectedItem;
        private bool isLoading;
        private string? message;

        public ZensaRix.Shell.Common.LoadingViewModel LoadingVM { get; } = new ZensaRix.Shell.Common.LoadingViewModel();

        public TrayDefinitionsSetupViewModel(
            SimpleLocalQuery<TrayDefinition, int> trayDefinitionQuery,
            IDivisionQuery divisionQuery,
            IPunnetTypeQuery punnetTypeQuery,
            IMessageStream messageStream,
            Func<Task<ResultMessage>> trayDefinitionSyncHandle,
            bool isSuperUser,
            FarmAppSettings farmApp)
        {
            this.trayDefinitionQuery = trayDefinitionQuery;
            this.divisionQuery = divisionQuery;
            this.punnetTypeQuery = punnetTypeQuery;
            this.messageStream = messageStream;
            this.trayDefinitionSyncHandle = trayDefinitionSyncHandle;
            this.isSuperUser = isSuperUser;
            Workspace = new ZensaRix.Setup.Workspace.EntityWorkspaceState();
            // The filter reads Mode at the moment each value is pushed, so the module sees only
            // selections made while the workspace is in module mode.
            TrayBarcodePdfModule = new TrayBarcodePdfModuleViewModel(farmApp,
                listSelectionSubject.Where(_ => Workspace.Mode == ZensaRix.Setup.Workspace.EntityWorkspaceMode.Module));
            // Outside module mode a non-null selection opens the editor. A cleared selection is
            // ignored here.
            editorSelectionSubscription = listSelectionSubject
                .Where(item => item is { } && Workspace.Mode != ZensaRix.Setup.Workspace.EntityWorkspaceMode.Module)
                .Subscribe(OpenEditor);
            // CustomSort orders the view by division name and then range start, so the backing
            // collection keeps insertion order.
            Definitions = new ListCollectionView(definitions) { CustomSort = new TrayDefinitionComparer() };
            BackToOverviewCommand = new DelegateCommand(BackToOverview);
            OpenPickingTrayBarcodeCommand = new DelegateCommand(OpenPickingTrayBarcode);
            OpenContainerQuantityBarcodeCommand = new DelegateCommand(OpenContainerQuantityBarcode);
            OpenQuantityBarcodeCommand = new DelegateCommand(OpenQuantityBarcode);
        }

        public override string Title => "Tray Definitions";
        public bool IsSuperUser => isSuperUser;
        public string AccessSummary => isSuperUser
            ? "SuperUser edit mode is available. Changes affect live harvest scanning and should be made with care."
            : "Read only. Tray Definitions control live harvest scanning; editing is restricted to SuperUsers.";
        public ZensaRix.Setup.Workspace.EntityWorkspaceState Workspace { get; }
        public ListCollectionView Definitions { get; }
        public TrayBarcodePdfModuleViewModel TrayBarcodePdfModule { get; }
        public DelegateCommand BackToOverviewCommand { get; }
        public DelegateCommand OpenPickingTrayBarcodeCommand { get; }
        public DelegateCommand OpenContainerQuantityBarcodeCommand { get; }
        public DelegateCommand OpenQuantityBarcodeCommand { get; }

        public TrayDefinitionEditViewModel? SelectedItem
        {
            get => selectedItem;
            private set { selectedItem = value; OnPropertyChanged(); }
        }

        public TrayDefinitionEditViewModel? ListSelectedItem
        {
            get => listSelectedItem;
            set
            {
                // Selecting the same item again pushes nothing, so the editor is not reopened.
                if (ReferenceEquals(listSelectedItem, value)) return;
                listSelectedItem = value;
                OnPropertyChanged();
                listSelectionSubject.OnNext(value);
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            private set { isLoading = value; OnPropertyChanged(); }
        }

        public string? Message
        {
            get => message;
            private set { message = value; OnPropertyChanged(); }
        }

        public async Task LoadAsync()
        {
            IsLoading = true;
            try
            {
                // The sync finishes before any query starts. A failed sync throws into the catch
                // below and is shown with the fetch-failed prefix.
                var syncResult = await trayDefinitionSyncHandle();
                if (!syncResult.Success) throw new InvalidOperationException(syncResult.Message);
                // The three queries start together and are awaited as a group, so the later awaits
                // only read finished results.
                var definitionsTask = trayDefinitionQuery.GetAllAsync();
                var divisionsTask = divisionQuery.GetAllAsync();
                var punnetTypesTask = punnetTypeQuery.GetAllAsync();
                await Task.WhenAll(definitionsTask, divisionsTask, punnetTypesTask);

                divisions = (await divisionsTask).OrderBy(a => a.Name).ToList();
                // A null Archived value counts as not archived.
                punnetTypes = (await punnetTypesTask).Where(a => !a.Archived.GetValueOrDefault()).OrderBy(a => a.Description).ToList();
                // Divisions and punnet types are assigned first because each editor built here
                // takes these lists.
                RebuildDefinitions(await definitionsTask);
                // Returning to the overview clears any selection that still points at an editor
                // from the previous load.
                BackToOverview();
            }
            catch (Exception ex)
            {
                await ShowMessageAsync("Fetching tray definitions failed: " + ex.Message);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void RebuildDefinitions(IEnumerable<TrayDefinition> source)
        {
            // The old editors' subscriptions are dropped before the list is cleared, so a
            // discarded editor can no longer start a save.
            foreach (var subscription in subscriptions) subscription.Dispose();
            subscriptions.Clear();
            definitions.Clear();

            foreach (var definition in source)
            {
                // isSuperUser becomes each editor's isEditable flag.
                var viewModel = new TrayDefinitionEditViewModel(definition, divisions, punnetTypes, isSuperUser);
                subscriptions.Add(viewModel.SaveChangesRequested.Subscribe(SaveChanges));
                definitions.Add(viewModel);
            }

            Definitions.Refresh();
        }

        private void OpenEditor(TrayDefinitionEditViewModel item)
        {
            SelectedItem = item;
            Workspace.ShowEditor();
        }

        private void OpenPickingTrayBarcode()
        {
            // The open edit is cancelled while SelectedItem still points at it, so this call must
            // come before SelectedItem is cleared.
            CancelCurrentEdit();
            SelectedItem = null;
            TrayBarcodePdfModule.Activate(TrayBarcodePdfKind.Tray);
            Definitions.Filter = null;
            Definitions.Refresh();
            // The selection is cleared before ShowModule. Coming from overview or editor mode, the
            // null reaches neither stream; it reaches the module only when the workspace is
            // already in module mode.
            ListSelectedItem = null;
            Workspace.ShowModule();
        }

        private void OpenContainerQuantityBarcode()
        {
            CancelCurrentEdit();
            SelectedItem = null;
            TrayBarcodePdfModule.Activate(TrayBarcodePdfKind.ContainerQuantity);
            Definitions.Filter = null;
            Definitions.Refresh();
            ListSelectedItem = null;
            Workspace.ShowModule();
        }

        private void OpenQuantityBarcode()
        {
            CancelCurrentEdit();
            SelectedItem = null;
            TrayBarcodePdfModule.Activate(TrayBarcodePdfKind.Quantity);
            Definitions.Filter = null;
            Definitions.Refresh();
            ListSelectedItem = null;
            Workspace.ShowModule();
        }

        /// <summary>
        /// This async void subscription callback catches its own exceptions and reports every
        /// outcome through Message. Editing rights are checked again here.
        /// </summary>
        private async void SaveChanges(SetupEditVMBase<TrayDefinitionEditViewModel> request)
        {
            if (!isSuperUser)
            {
                await ShowMessageAsync("Tray Definitions are read only for this user.");
                return;
            }

            IsLoading = true;
            var changed = (TrayDefinitionEditViewModel)request;
            try
            {
                var result = await messageStream.SendAsync(new UpdateTrayDefinitionCommand(Guid.NewGuid(), changed.ToReal()));
                if (!result.Success)
                {
                    IsLoading = false;
                    await ShowMessageAsync("Update failed: " + result.Message);
                    return;
                }

                // On a failed sync the editor is not taken out of edit mode.
                var syncResult = await trayDefinitionSyncHandle();
                if (!syncResult.Success)
                {
                    IsLoading = false;
                    await ShowMessageAsync("Tray Definition was updated, but the local list could not refresh: " + syncResult.Message);
                    return;
                }

                // Ending edit mode and refreshing re-sorts the view, because division or range
                // start may have changed. The editor keeps its own values and is not rebuilt from
                // the sync.
                changed.IsBeingEdited = false;
                Definitions.Refresh();
                // Each path clears IsLoading before awaiting ShowMessageAsync, which returns only
                // after three seconds.
                IsLoading = false;
                await ShowMessageAsync("Tray Definition updated successfully.");
            }
            catch (Exception ex)
            {
                IsLoading = false;
                await ShowMessageAsync("Update failed: " + ex.Message);
            }
        }

        private void BackToOverview()
        {
            CancelCurrentEdit();
            TrayBarcodePdfModule.Deactivate();
            Definitions.Filter = null;
            Definitions.Refresh();
            ListSelectedItem = null;
            SelectedItem = null;
            Workspace.ShowOverview();
        }

        private void CancelCurrentEdit()
        {
            // Runs the cancel command only when an edit is open.
            if (SelectedItem?.IsBeingEdited == true) SelectedItem.CancelEditCommand.Execute();
        }

        private async Task ShowMessageAsync(string value)
        {
            // Shows the text for three seconds and then sets Message to null.
            Message = value;
            await Task.Delay(3000);
            Message = null;
        }

        public void Dispose()
        {
            // Repeated calls return at once.
            if (isDisposed) return;
            isDisposed = true;
            foreach (var subscription in subscriptions) subscription.Dispose();
            subscriptions.Clear();
            TrayBarcodePdfModule.Dispose();
            editorSelectionSubscription.Dispose();
            // OnCompleted is sent before the subject is disposed, because a disposed Rx Subject
            // throws on further calls.
            listSelectionSubject.OnCompleted();
            listSelectionSubject.Dispose();
        }
    }
}
