/*
 * Drives the activities setup page: LoadAsync fills Divisions and Activities from the queries and
 * wraps each activity in an edit view model whose save and delete requests are subscribed to here.
 * Edits, deletes and adds are sent as commands through the message stream, and on success an
 * accepted form of the command is sent as well, then the local list is updated and a status
 * message is shown for three seconds. Adding starts from a blank editor whose save request is
 * routed to ExecuteAdd, which afterwards runs the sync delegate and queries activities again to
 * find the stored entity. Subscriptions for listed activities are rebuilt on every load, and both
 * subscription lists are disposed when navigating away or disposing.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.Setup;
using ZensaRix.Shell.Common;

namespace ZensaRix.Work
{
    public class ActivitiesSetupViewModel: NavigationViewModelBase,ISetupPage,IDisposable
    {
        public bool IsSuperUser { get; private set; }
        private readonly IWorkQuery workQuery;
        private readonly IMessageStream mediator;
        private readonly IDivisionQuery divisionQuery;
        /// <summary>
        /// Awaited after a successful add, before activities are queried again; its ResultMessage
        /// is not inspected.
        /// </summary>
        private readonly Func<Task<ResultMessage>> activitySyncHandle;

        private bool isDisposed;
        private bool isLoading;
        private string message;
        /// <summary>
        /// The activity shown in the editor; when it is blank it is a new activity being added,
        /// which is what AddingActivity reports.
        /// </summary>
        private ActivityEditViewModel selectedActivity;

        public LoadingViewModel LoadingVM { get; } = new LoadingViewModel();
        public override string Title => "Activities";

        public ActivitiesSetupViewModel(IWorkQuery workQuery,IDivisionQuery divisionQuery,IMessageStream messageStream,bool isSuperUser, Func<Task<ResultMessage>> activitySyncHandle)
        {
            this.workQuery = workQuery;
            this.activitySyncHandle = activitySyncHandle;
            this.divisionQuery = divisionQuery;
            this.mediator = messageStream;
            this.IsSuperUser = isSuperUser;
            StartAddingCommand = new DelegateCommand(ExecuteStartAdding);
            Divisions = new ObservableCollection<Division>();
            Activities = new ObservableCollection<ActivityEditViewModel>();
            ActivitiesList = new ListCollectionView(Activities);
        }

        /// <summary>
        /// Holds only the save subscription of the current blank editor; it is emptied each time
        /// adding starts, so an earlier blank editor can no longer reach SaveChanges.
        /// </summary>
        readonly List<IDisposable> newActSubs = new();
        /// <summary>
        /// Save and delete subscriptions for every listed activity; LoadAsync disposes and rebuilds
        /// them, and ExecuteAdd appends to them.
        /// </summary>
        readonly List<IDisposable> subscriptions = new();

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }
        public string Message
        {
            get => message;
            set
            {
                message = value;
                OnPropertyChanged("Message");
            }
        }
        public ObservableCollection<Division> Divisions { get; private set; }
        public ObservableCollection<ActivityEditViewModel> Activities { get; private set; }
        public ListCollectionView ActivitiesList { get; private set; }
        public bool AddingActivity => SelectedActivity is not null && SelectedActivity.IsBlank;
        /// <summary>
        /// The setter also raises AddingActivity, because that value is computed from the selected
        /// activity.
        /// </summary>
        public ActivityEditViewModel SelectedActivity { get => selectedActivity; set { selectedActivity = value; OnPropertyChanged("SelectedActivity"); OnPropertyChanged("AddingActivity"); } }
        public DelegateCommand StartAddingCommand { get; private set; }
        private void ExecuteStartAdding()
        {
            // A negative id: SaveChanges reports a non-blank editor with a negative id as unknown,
            // so this entity is only saved through the blank path.
            var newActivity = new TimesheetActivity(-1,null, "Fill me", 0,
                null,null,false,false,null,false,null);
            // Divisions.ToList() copies the current divisions, so a later reload does not change
            // the choices in this editor.
            SelectedActivity = new ActivityEditViewModel(newActivity, Divisions.ToList(), IsSuperUser,true);
            if (newActSubs.Count > 0)
            {
                foreach (var item in newActSubs)
                {
                    item.Dispose();
                }
                newActSubs.Clear();
            }
            // Only save requests are subscribed here; a blank editor gets no delete subscription.
            newActSubs.Add(SelectedActivity.SaveChangesRequested.Subscribe(SaveChanges));
            SelectedActivity.EditCommand.Execute();
        }

        /// <summary>
        /// Called from the save subscriptions of both listed and blank editors; IsLoading is set
        /// first so the page shows busy while the command is sent.
        /// </summary>
        private async void SaveChanges(SetupEditVMBase<TimesheetActivity> request)
        {
            IsLoading = true;
            
            // Blank editors are new activities; ExecuteAdd reads SelectedActivity instead of the
            // request and resets IsLoading itself.
            if (request.IsBlank)
            {
                ExecuteAdd();
                return;
            }
            else if (request.EntityIdDisplay < 0)
            {
                await ShowMessageAsync("Unknown activity");
                return;
            }
            var msgId = Guid.NewGuid();
            // The command carries the backup taken before editing and the edited instance, so
            // receivers get both old and new values.
            var msg = new EditActivityCommand(msgId, request.GetBackup(), request.ToInstance());
            var result = await mediator.SendAsync(msg);
            if (result.Success)
            {
                // The accepted form is sent only after the command succeeds, as a second message.
                var msgAccepted = msg.Accept();
                await mediator.SendAsync(msgAccepted);
                
                request.IsBeingEdited = false;
                // Refreshing the view lets its sorting and grouping pick up the edited values.
                ActivitiesList.Refresh();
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
        /// Deletes the activity through the message stream and, on success, removes its editor from
        /// Activities by reference.
        /// </summary>
        private async void Delete(SetupEditVMBase<TimesheetActivity> request)
        {
            IsLoading = true;
            // The instance is taken before sending, so the success message still has the
            // description after the editor is removed.
            var act = request.ToInstance();
            var msgId = Guid.NewGuid();
            var msg = new DeleteActivityCommand(msgId, act);
            var result = await mediator.SendAsync(msg);
            if (result.Success)
            {
                var msgAccepted = msg.Accept();
                await mediator.SendAsync(msgAccepted);

                Activities.Remove(request as ActivityEditViewModel);
                IsLoading = false;
                await ShowMessageAsync("Activity " + act.Description + " was successfully deleted");
            }
            else
            {
                IsLoading = false;
                await ShowMessageAsync("Could not delete activity: " + result.Message);
            }
        }
        private async void ExecuteAdd()
        {
            IsLoading = true;
            var activity = SelectedActivity.ToInstance();
            // Duplicates are rejected before anything is sent: descriptions are compared in lower
            // case and division codes exactly, so "Picking" and "picking" in the same division
            // count as the same activity.
            if (Activities.Any(a => a.Description.ToLower() == activity.Description.ToLower() && a.Division.DivisionCode == activity.DivisionCode))
            {
                IsLoading = false;
                await ShowMessageAsync("Activity with the same description and division already exists");
                return;
            }

            var msgId = Guid.NewGuid();
            var cmd = new AddActivityCommand(msgId, activity);
            var response = await this.mediator.SendAsync(cmd);
            if (response.Success)
            {
                try
                {
                    // The new activity's id is not returned, so it is found again by description
                    // and division in the local list, synced first; this match is case-sensitive.
                    await activitySyncHandle();
                    var activities = await workQuery.GetActivitiesAsync();
                    // SingleOrDefault throws when more than one stored activity matches, which
                    // lands in the catch block and reloads the page.
                    activity = activities.SingleOrDefault(a => a.Description == activity.Description && a.DivisionCode == activity.DivisionCode);
                    if (activity is null)
                    {
                        await LoadAsync();
                        IsLoading = false;
                        await ShowMessageAsync("Something went wrong, page has been reloaded");
                        // Even after a reload the accepted command is sent, since the add itself
                        // succeeded.
                        var acceptedEvent = cmd.Accept();
                        SelectedActivity = null;
                        await mediator.SendAsync(acceptedEvent);
                        return;
                    }

                    var newActivity = new ActivityEditViewModel(activity, Divisions.ToList(), IsSuperUser, false);
                    Activities.Add(newActivity);
                    // The new editor gets both subscriptions, like loaded ones; the blank editor's
                    // subscription stays in newActSubs until adding starts again or the page is
                    // left.
                    subscriptions.Add(newActivity.SaveChangesRequested.Subscribe(SaveChanges));
                    subscriptions.Add(newActivity.DeleteRequested.Subscribe(Delete));
                    SelectedActivity = newActivity;
                    IsLoading = false;
                    await ShowMessageAsync("Activity added successfully");
                    // Sent only after ShowMessageAsync returns, so about three seconds after the
                    // activity appears in the list.
                    var evtArgs = new ActivityAddedEvent(Guid.NewGuid(), activity, 30);
                    await mediator.SendAsync(evtArgs);

                }
                catch
                {
                    // Any failure while syncing, querying or building the editor reloads the whole
                    // page, and the accepted command is still sent.
                    await LoadAsync();
                    IsLoading = false;
                    await ShowMessageAsync("Something went wrong, page has been reloaded");
                    var acceptedEvent = cmd.Accept();
                    await mediator.SendAsync(acceptedEvent);
                    return;
                }
            }
            else
            {
                IsLoading = false;
                await ShowMessageAsync("Adding activity failed: " + response.Message);
            }
        }

        /// <summary>
        /// Clears the message after three seconds without checking it: a second message shown one
        /// second after the first is cleared two seconds later by the first call's timer.
        /// </summary>
        private async Task ShowMessageAsync(string message)
        {
            this.Message = message;
            await Task.Delay(3000);
            this.Message = null;
        }
        
        /// <summary>
        /// Clears the selection and both collections before querying, so the page is empty while
        /// data loads; divisions come first because every editor receives a copy of them.
        /// </summary>
        public async Task LoadAsync()
        {
            this.IsLoading = true;
            SelectedActivity = null;
            Activities.Clear();
            Divisions.Clear();
            var divisions = await divisionQuery.GetAllAsync();
            foreach (var div in divisions)
            {
                this.Divisions.Add(div);
            }
            var activities = await workQuery.GetActivitiesAsync();

            // Sorted by division code descending, then category and description ascending.
            var source = activities.OrderByDescending(a => a.DivisionCode).ThenBy(a => a.Category).ThenBy(a => a.Description).ToArray();
            // Old subscriptions are disposed before new editors are built, so editors from a
            // previous load no longer trigger saves or deletes.
            foreach (var s in subscriptions)
            {
                s.Dispose();
            }
            subscriptions.Clear();
            foreach (var activity in source)
            {
                var vm = new ActivityEditViewModel(activity, Divisions.ToList(), IsSuperUser, false);
                subscriptions.Add(vm.SaveChangesRequested.Subscribe(SaveChanges));
                subscriptions.Add(vm.DeleteRequested.Subscribe(Delete));
                Activities.Add(vm);
            }
            this.IsLoading = false;
        }
        /// <summary>
        /// After this, save and delete requests from listed editors are not handled until LoadAsync
        /// runs again.
        /// </summary>
        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
            if (subscriptions is not null)
            {
                foreach (var item in subscriptions)
                {
                    item.Dispose();
                }
                foreach (var item in newActSubs)
                {
                    item.Dispose();
                }
                subscriptions.Clear();
                newActSubs.Clear();
            }

        }
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
        }

        /// <summary>
        /// Repeated calls do nothing; disposing is the same as navigating away.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            OnNavigatedFrom();
        }
    }
}
