/*
 * Runs the Warnings setup page. LoadAsync reads warning types from the performance query, wraps
 * each in a WarningTypeEditViewModel and subscribes to its save and delete requests. Saves, adds
 * and deletes are sent as commands through the message stream; after success an event from the
 * command's Accept, or a WarningTypeAddedEvent for adds, is published. A new warning starts as a
 * blank edit model whose save subscription lives apart from the listed items' subscriptions.
 * Results appear in Message for three seconds, and IsLoading marks each operation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Prism.Commands;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Performance;
using Yummy.Types;
using ZensaRix.Shell.Common;

namespace ZensaRix.Setup
{

    public class WarningsSetupViewModel : NavigationViewModelBase, ISetupPage, IDisposable
    {
        private readonly IPerformanceQuery performanceQuery;
        private readonly IMessageStream mediator;
        /// <summary>
        /// Holds only the save subscription of the current blank item, so it can be replaced
        /// without touching the listed items' subscriptions.
        /// </summary>
        private readonly List<IDisposable> newWTypeSubs = new List<IDisposable>();
        private readonly List<IDisposable> subscriptions = new List<IDisposable>();

        private bool isDisposed;
        private bool isLoading;
        private string message;
        private WarningTypeEditViewModel selectedWarning;

        public bool IsSuperUser { get; private set; }
        public override string Title { get => "Warnings"; }
        public LoadingViewModel LoadingVM { get; } = new LoadingViewModel();

        public WarningsSetupViewModel(
            IPerformanceQuery performanceQuery,
            IMessageStream messageStream)
        {
            this.performanceQuery = performanceQuery;
            this.mediator = messageStream;

            StartAddingCommand = new DelegateCommand(ExecuteStartAddingWarning);

            Warnings = new ObservableCollection<WarningTypeEditViewModel>();
            // The UI can bind to this view rather than to Warnings directly; it orders items with
            // WarningComparer.
            WarningsList = new ListCollectionView(Warnings)
            {
                CustomSort = new WarningComparer(),
                IsLiveSorting = true
            };
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public string Message
        {
            get => message;
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public ObservableCollection<WarningTypeEditViewModel> Warnings { get; private set; }
        public ListCollectionView WarningsList { get; private set; }

        /// <summary>
        /// True only while the selected item is the unsaved blank one.
        /// </summary>
        public bool AddingWarning => SelectedWarning != null && SelectedWarning.IsBlank;

        public WarningTypeEditViewModel SelectedWarning
        {
            get => selectedWarning;
            set
            {
                selectedWarning = value;
                OnPropertyChanged(nameof(SelectedWarning));
                OnPropertyChanged(nameof(AddingWarning));
            }
        }

        public DelegateCommand StartAddingCommand { get; private set; }

        private void ExecuteStartAddingWarning()
        {
            // A blank type with id -1; IsBlank, not the id, routes its save to the add path.
            var wType = new WarningType(-1, null, null);
            SelectedWarning = new WarningTypeEditViewModel(wType, isBlank: true);
            // Drops the save subscription of any earlier blank, so an abandoned blank can no
            // longer start an add.
            if (newWTypeSubs.Count > 0)
            {
                foreach (var sub in newWTypeSubs)
                {
                    sub.Dispose();
                }

                newWTypeSubs.Clear();
            }

            this.newWTypeSubs.Add(SelectedWarning.SaveChangesRequested.Subscribe(SaveWarningChanges));
            // Opens the blank directly in edit mode.
            SelectedWarning.EditCommand.Execute();
        }

        /// <summary>
        /// This method create a new Warning Type in the database, adds it to the list of warnings, and sets it as the selected warning.
        /// </summary>
        private async void ExecuteAddWarning()
        {
            this.IsLoading = true;
            var newWarning = SelectedWarning.ToInstance();
            // Case-insensitive match: adding "Frost" while "frost" exists is refused before any
            // command is sent.
            var wTypeWithSameDesc = Warnings.Any(a => a.Description.ToLower() == newWarning.Description.ToLower());

            if (wTypeWithSameDesc)
            {
                this.IsLoading = false;
                await ShowMessageAsync("Warning with the same description already exists");
                return;
            }

            var cmdAdd = new AddWarningTypeCommand(Guid.NewGuid(), newWarning);
            var resultAdd = await mediator.SendAsync(cmdAdd);
            if (resultAdd.Success)
            {
                try
                {
                    var addedWarnings = await performanceQuery.GetWarningTypesAsync();
                    // The stored row is found again by exact, case-sensitive description after all
                    // types are re-read; if two rows match, SingleOrDefault throws into the catch
                    // below.
                    var warningAdded = addedWarnings.SingleOrDefault(a => a.Description == newWarning.Description);
                    if (warningAdded == null)
                    {
                        // No row was found, so the page reloads, the add is reported as failed and
                        // the command's accepted event is still published.
                        await LoadAsync();
                        this.IsLoading = false;
                        await ShowMessageAsync("Something went wrong, page has been reloaded");
                        var acceptedEvent = cmdAdd.Accept();
                        SelectedWarning = null;
                        await mediator.SendAsync(acceptedEvent);
                    }
                    else
                    {
                        // The new item gets the same save and delete subscriptions that LoadAsync
                        // gives loaded items, and becomes the selection.
                        WarningTypeEditViewModel newWarningVM = new WarningTypeEditViewModel(warningAdded, isBlank: false);
                        Warnings.Add(newWarningVM);
                        subscriptions.Add(newWarningVM.SaveChangesRequested.Subscribe(SaveWarningChanges));
                        subscriptions.Add(newWarningVM.DeleteRequested.Subscribe(DeleteWarning));
                        SelectedWarning = newWarningVM;
                        this.IsLoading = false;
                        await ShowMessageAsync("Warning added successfully");
                        var addedEvent = new WarningTypeAddedEvent(Guid.NewGuid(), warningAdded, 30);
                        await mediator.SendAsync(addedEvent);
                    }
                }
                catch
                {
                    // Any failure while re-reading or adding ends in a full reload instead of a
                    // half-updated list.
                    await LoadAsync();
                    this.IsLoading = false;
                    await ShowMessageAsync("Something went wrong, page has been reloaded");
                    var acceptedEvent = cmdAdd.Accept();
                    await mediator.SendAsync(acceptedEvent);
                }
            }
            else
            {
                this.IsLoading = false;
                await ShowMessageAsync("Adding warning failed: " + resultAdd.Message);
            }
        }

        private async void SaveWarningChanges(SetupEditVMBase<WarningType> request)
        {
            this.IsLoading = true;
            // Blank requests go to the add path, which sets and clears IsLoading on its own.
            if (request.IsBlank)
            {
                ExecuteAddWarning();
                return;
            }
            if (request.EntityIdDisplay < 0)
            {
                await ShowMessageAsync("Unknown warning");
                return;
            }

            // The command carries both the backup taken before editing and the edited values.
            var editCommand = new EditWarningTypeCommand(Guid.NewGuid(), request.GetBackup(), request.ToInstance());

            ResultMessage result = await mediator.SendAsync(editCommand);

            if (result.Success)
            {
                var evt = editCommand.Accept();
                await this.mediator.SendAsync(evt);

                // Leaves edit mode, then refreshes the view because a changed description can move
                // the item in the sort.
                request.IsBeingEdited = false;
                WarningsList.Refresh();
                this.IsLoading = false;
                await ShowMessageAsync("Changes saved successfully");
            }
            else
            {
                this.IsLoading = false;
                await ShowMessageAsync("Update failed: " + result.Message);
            }
        }

        private async void DeleteWarning(SetupEditVMBase<WarningType> request)
        {
            this.IsLoading = true;
            var wType = request.ToInstance();
            var deleteCommand = new DeleteWarningTypeCommand(Guid.NewGuid(), wType);

            ResultMessage result = await mediator.SendAsync(deleteCommand);

            if (result.Success)
            {
                var evt = deleteCommand.Accept();
                await this.mediator.SendAsync(evt);

                // Removing the item from Warnings also removes it from WarningsList; its
                // subscriptions stay in the list until the next LoadAsync or OnNavigatedFrom
                // disposes them.
                Warnings.Remove(request as WarningTypeEditViewModel);
                this.IsLoading = false;
                await ShowMessageAsync($"Warning type {wType.Description} was successfully deleted");
            }
            else
            {
                this.IsLoading = false;
                await ShowMessageAsync("Could not delete warning type: " + result.Message);
            }
        }

        private async Task ShowMessageAsync(string message)
        {
            // Callers that await this resume only after the 3000 ms delay, so any step after it,
            // such as a publish, runs about three seconds later.
            Message = message;
            await Task.Delay(3000);
            Message = null;
        }

        public async Task LoadAsync()
        {
            this.IsLoading = true;
            // Selection and list are cleared before the query is awaited, so old items are gone
            // while loading.
            SelectedWarning = null;
            Warnings.Clear();

            // Sorted by description before insertion; the displayed order still comes from the
            // view's comparer.
            var warningTypes = (await this.performanceQuery.GetWarningTypesAsync())
                .OrderBy(a => a.Description).ToArray();

            // Old subscriptions are disposed before new ones are made, so each item's save or
            // delete is handled once.
            foreach (var subscription in subscriptions)
            {
                subscription.Dispose();
            }

            subscriptions.Clear();

            foreach (var warningType in warningTypes)
            {
                WarningTypeEditViewModel newWarning = new WarningTypeEditViewModel(warningType, isBlank: false);
                subscriptions.Add(newWarning.SaveChangesRequested.Subscribe(SaveWarningChanges));
                subscriptions.Add(newWarning.DeleteRequested.Subscribe(DeleteWarning));

                Warnings.Add(newWarning);
            }

            this.IsLoading = false;
        }

        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
            // Disposes both subscription lists; items left in Warnings stop triggering saves and
            // deletes until LoadAsync subscribes them again.
            if (this.subscriptions != null)
            {
                foreach (var sub in subscriptions)
                {
                    sub.Dispose();
                }

                foreach (var sub in newWTypeSubs)
                {
                    sub.Dispose();
                }

                subscriptions.Clear();
                newWTypeSubs.Clear();
            }
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls no-ops; disposal reuses the navigate-away
            // cleanup.
            if (this.isDisposed) return;
            this.isDisposed = true;

            OnNavigatedFrom();
        }
    }
}
