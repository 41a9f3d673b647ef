/*
 * Drives a weekly piecework screen. On navigation it loads piecemeal activities, locations and
 * employees. Loading a week fetches its batches, wraps each in a PieceworkBatchVM and shows them
 * through a live-sorted view. Whenever the Batches collection changes, every row's request streams
 * are re-subscribed here. The handlers send add, approve, delete, record-delete and lunch-edit
 * commands over the message stream, send the accepted event for approve, delete and edit, then
 * patch the local list and recompute statistics from one cached organisation config. OnNavigatedTo
 * has to run before batches can be added, because it creates the BatchEntry whose Saved stream
 * feeds AddRequestHandler.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.ComponentModel;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Types;
using Yummy.Work;
using Yummy.Employees;
using Yummy.Central;
using Yummy.List;

namespace ZensaRix.Work
{
	public class CustomPieceworkBatchEditVM : NavigationViewModelBase
	{
		private readonly IWorkQuery workQuery;
		private readonly ILocationQuery locationQuery;
		private readonly IEmployeeQuery employeeQuery;
		private readonly IMessageStream stream;
		private readonly IOrgConfigQuery configQuery;
		/// <summary>
		/// Stays null until the first statistics run needs it, then is fetched for DateTime.Now and
		/// reused by every later run through ??=.
		/// </summary>
		private OrgConfig config;

		private readonly FarmAppSettings appSettings;

		private ObservableCollection<TimesheetActivity> activities;
		/// <summary>
		/// A static copy of the piecemeal activities, kept in the same order as the activities
		/// field, so PieceActivityTemplateSelector can look up an activity's neighbour without a
		/// reference to this view model.
		/// </summary>
		public static ObservableCollection<TimesheetActivity> StaticPieceActivities { get; private set; }
		private ObservableCollection<Location> locations;

		public override string Title => "Piece Work";

		/// <summary>
		/// A placeholder until the first OnNavigatedTo replaces it with one built from the loaded
		/// lists.
		/// </summary>
		private AddBatchVM batchEntry = new AddBatchVM();
		public AddBatchVM BatchEntry { get => batchEntry; set { batchEntry = value; OnPropertyChanged(nameof(BatchEntry)); } }

		/// <summary>
		/// Used by CheckData to resolve names. Until LoadLists fills it, every record's name
		/// resolves to "Not found".
		/// </summary>
		private List<EmployeeSummary> Employees = new List<EmployeeSummary>();

		private DateTime selectedDate = DateTime.Now;
		public DateTime SelectedDate
		{
			get => selectedDate;
			set { selectedDate = value; OnPropertyChanged(nameof(SelectedDate)); }
		}

		private string message;
		public string Message { get => message; set { message = value; OnPropertyChanged(nameof(Message)); } }

		private bool isThinking;
		public bool IsThinking { get => isThinking; set { isThinking = value; OnPropertyChanged(nameof(IsThinking)); } }


		public ObservableCollection<PieceworkBatchVM> Batches { get; set; } = new ObservableCollection<PieceworkBatchVM>();
		/// <summary>
		/// Wraps Batches with BatchComparer and live sorting, so rows re-sort when their sorted
		/// properties change, not only when rows are added.
		/// </summary>
		public ListCollectionView BatchesCV {  get; set; }

		/// <summary>
		/// Also serves as the first-visit flag in OnNavigatedTo.
		/// </summary>
		private IDisposable addBatchSubscription;
		/// <summary>
		/// Holds every subscription to row request streams. It is disposed and rebuilt on each
		/// collection change.
		/// </summary>
		private List<IDisposable> subscriptions = new List<IDisposable>();

		public CustomPieceworkBatchEditVM(IWorkQuery workQuery, IEmployeeQuery employeeQuery, ILocationQuery locationQuery, IMessageStream messageStream, FarmAppSettings appSettings, IOrgConfigQuery configQuery)
		{
			this.workQuery = workQuery;
			this.employeeQuery = employeeQuery;
			this.locationQuery = locationQuery;

			this.configQuery = configQuery;
			this.stream = messageStream;
			this.appSettings = appSettings;

			// The command properties are still null at this point, so ??= always creates the
			// commands here.
			LoadWeekCommand ??= new DelegateCommand(ExecuteLoadWeek);
			ChangeWeekCommand ??= new DelegateCommand<string>(ExecuteChangeWeek);
			ExportCommand = new DelegateCommand(ExecuteExportAsync);

			BatchesCV = new ListCollectionView(Batches);
			BatchesCV.IsLiveSorting = true;
			BatchesCV.CustomSort = new BatchComparer();

			Batches.CollectionChanged += Batches_CollectionChanged;

			activities = new ObservableCollection<TimesheetActivity>();
			locations = new ObservableCollection<Location>();
		}

		/// <summary>
		/// Disposes all row subscriptions before rebuilding them, so a row never ends up with two
		/// handlers for one request.
		/// </summary>
		private async void Batches_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{

			foreach(var item in subscriptions)
			{
				item.Dispose();
			}
			subscriptions.Clear();

			// Clear raises Reset with no rows left, so after disposing there is nothing to wire
			// up.
			if(e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
			{

				return;
			}

			foreach(var item in Batches)
			{
				subscriptions.Add(item.DataChanged.Subscribe(CheckData));
				subscriptions.Add(item.SaveEditedRequested.Subscribe(EditRequestHandler));
				subscriptions.Add(item.ApprovalRequested.Subscribe(ApproveRequestHandler));
				subscriptions.Add(item.DeleteRequested.Subscribe(DeleteBatchRequestHandler));
				subscriptions.Add(item.DeleteRecordRequested.Subscribe(DeleteBatchRecordHandler));
				subscriptions.Add(item.SetLunchTimeRequested.Subscribe(ApplyLunchHandler));
			}
			

			// CheckData fills record names and also recalculates each batch's statistics.
			foreach (PieceworkBatchVM item in Batches)
			{
				CheckData(item.BatchId);
			}

			try
			{
				// Any failure here, including fetching the config, is swallowed and leaves the new
				// rows without recalculated statistics.
				config ??= await configQuery.GetCurrentConfig(DateTime.Now);
				foreach (PieceworkBatchVM item in e.NewItems)
				{
					item.RecalculateStatistics(config);
				}
			}
			catch { }
		}

		/// <summary>
		/// Command that loads a week
		/// </summary>
		public DelegateCommand LoadWeekCommand { get; private set; }
		/// <summary>
		/// Loads a week
		/// </summary>
		private async void ExecuteLoadWeek()
		{
			Message = "Loading...";
			Batches.Clear();

			// Finds the Monday of the selected week. Sunday (0) goes back 6 days. Any other day
			// goes back DayOfWeek - 1, so Wednesday (3) goes back 2.
			DateTime startOfWeek = (int)selectedDate.DayOfWeek == 0 ? selectedDate.AddDays(-6) : selectedDate.AddDays(-((int)selectedDate.DayOfWeek - 1));

			// Moves the bound date to that Monday, so the query below and the export file name
			// both use the week start.
			SelectedDate = startOfWeek;
			try
			{
				var batches = await workQuery.GetCustomPiecemealBatchesForWeekAsync(selectedDate);
				foreach (var batch in batches)
				{
					// Every row shares the same activities and locations instances, so LoadLists
					// refreshes reach existing rows.
					var batchVM = new PieceworkBatchVM(batch, activities,locations);
					batchVM.IsApproved = batch.IsApproved;
					Batches.Add(batchVM);
				}
			}
			catch (Exception)
			{
				ShowMessage("Week loading failed");
				// Drops rows added before the failure, so a half-loaded week is never shown.
				Batches.Clear();
				return;
			}
			Message = null;
		}

		/// <summary>
		/// Command that changes a week
		/// </summary>
		public DelegateCommand<string> ChangeWeekCommand { get; private set; }
		/// <summary>
		/// Changes a week
		/// </summary>
		private void ExecuteChangeWeek(string parameter)
		{
			// Only shifts SelectedDate by seven days from the current week's Monday; other
			// parameter values do nothing. Fetching the new week is left to LoadWeekCommand.
			DateTime startOfWeek = (int)selectedDate.DayOfWeek == 0 ? selectedDate.AddDays(-6) : selectedDate.AddDays(-((int)selectedDate.DayOfWeek - 1));
			switch (parameter)
			{
				case "Previous":
					SelectedDate = startOfWeek.AddDays(-7);
					return;
				case "Next":
					SelectedDate = startOfWeek.AddDays(7);
					return;
			}
		}

		/// <summary>
		/// Command that requests an export
		/// </summary>
		public DelegateCommand ExportCommand { get; private set; }
		/// <summary>
		/// Requests an export
		/// </summary>
		private async void ExecuteExportAsync()
		{
			// The name is built from the org code, then "_Piecemeal_", then SelectedDate formatted
			// as yyyy-MM-dd.
			string file = $"{appSettings.Org.Code}_Piecemeal_{SelectedDate.ToString("yyyy-MM-dd")}.xlsx";

			string destination = appSettings.OutputFolder;

			string filePath = null;
			try
			{
				filePath = await ReportPieceWork.ExportExcel(Batches, file, destination);
			}
			catch (Exception){}

			// The workbook is opened through the shell only when the export returned a path that
			// exists. Export exceptions are swallowed, so a failure just opens nothing.
			if (filePath != null && File.Exists(filePath))
			{
				Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
			}
		}
		/// <summary>
		/// Handles incoming batches
		/// </summary>
		private async void AddRequestHandler(PieceworkBatch batch)
		{
			IsThinking = true;

			var cmd = new AddPiecemealBatchCommand(Guid.NewGuid(), batch);
			var response = await stream.SendAsync<AddPiecemealBatchCommand>(cmd);
			if (response.Success)
			{

				// Builds the seven days Monday through Sunday of the shown week. A new batch is
				// fetched and displayed only if its WorkDate falls on one of them; otherwise only
				// the success message appears.
				DateTime startOfWeek = (int)selectedDate.DayOfWeek == 0 ? selectedDate.AddDays(-6) : selectedDate.AddDays(-((int)selectedDate.DayOfWeek - 1));
				DateTime[] daysArray = (Enumerable.Range(0, 7)).Select(i => startOfWeek.AddDays(i)).ToArray();

				if (daysArray.Any(a => a.Date == batch.WorkDate.Date))
				{
					try
					{
						ShowMessage("Loading...");
						var newBatch = await workQuery.GetCustomPiecemealBatchAsync(batch.BatchId);
						// Adding the row triggers Batches_CollectionChanged, which subscribes it
						// and computes its statistics.
						Batches.Add(new PieceworkBatchVM(newBatch, activities, locations));
					}
					catch (Exception)
					{
						ShowMessage("Successfully added, error updating locally, please reload the page");
						IsThinking = false;
						return;
					}
				}

				ShowMessage("Successfully added");
				// Resets the entry form, but only after a successful send.
				batchEntry.CancelCommand.Execute();
			}
			else
			{
				ShowMessage("Error sending request");
			}
			IsThinking = false;
		}

		/// <summary>
		/// Handles an approval request
		/// </summary>
		private async void ApproveRequestHandler(Guid batchId)
		{
			
			IsThinking = true;

			// Single requires exactly one row with this id, otherwise it throws.
			var batch = Batches.Single(a => a.BatchId == batchId);

			if (batch.IsApproved)
			{
				ShowMessage("It has already been approved and you somehow tresspassed my conditionals,filthy cheater");
				IsThinking = false;
				return;
			}

			var cmd = new ApprovePiecemealBatchCommand(Guid.NewGuid(), batch.ToPieceworkBatch());
			var response = await stream.SendAsync<ApprovePiecemealBatchCommand>(cmd);
			if (response.Success)
			{
				// Accept turns the succeeded command into its event, which is sent as a second
				// message.
				var evt = cmd.Accept();
				await stream.SendAsync(evt);

				try
				{
					var newBatch = await workQuery.GetCustomPiecemealBatchAsync(batchId);
					// Replaces the row with the server's copy so its approved state shows. The
					// remove and add rewire subscriptions through the collection handler.
					Batches.Remove(batch);
					Batches.Add(new PieceworkBatchVM(newBatch, activities, locations));
				}
				catch
				{
					ShowMessage("Batch successfully approved, interface update fail, please reload the week");
					IsThinking = false;
					return;
				}

			}
			else
			{
				ShowMessage("Error sending request");
			}

			// Also reached when the send failed, recomputing the unchanged row.
			CalculateFancyStatisticsSingle(batchId);
			IsThinking = false;
		}

		private async void EditRequestHandler((Guid batchId, bool columnWidths, List<int> otRules) request)
		{
			ShowMessage("EDIT not available, only ADD and DELETE.");
		}


		/// <summary>
		/// Handles a batch delete request
		/// </summary>
		private async void DeleteBatchRequestHandler(Guid batchId)
		{
			IsThinking = true;


			var batch = Batches.Single(a => a.BatchId == batchId);

			var cmd = new DeletePiecemealBatchCommand(Guid.NewGuid(), batch.ToPieceworkBatch());
			var response = await stream.SendAsync<DeletePiecemealBatchCommand>(cmd);
			if (response.Success)
			{
				var evt = cmd.Accept();
				await stream.SendAsync(evt);
				Batches.Remove(batch);
				ShowMessage("Successfully deleted");
			}
			else
			{
				ShowMessage("Error sending request");
			}
			IsThinking = false;
		}

		/// <summary>
		/// Handles a delete record request
		/// </summary>
		private async void DeleteBatchRecordHandler((Guid batchId, CustomPieceworkRecord record) request)
		{
			// Records with Id 0 or -1 are ignored without sending anything.
			if (request.record.Id == 0 || request.record.Id == -1)
			{
				return;
			}

			IsThinking = true;

			var batch = Batches.Single(a => a.BatchId == request.batchId);

			var cmd = new DeletePiecemealRecordCommand(Guid.NewGuid(), batch.BatchId, request.record);
			var response = await stream.SendAsync<DeletePiecemealRecordCommand>(cmd);
			if (response.Success)
			{
				var evt = cmd.Accept();
				await stream.SendAsync(evt);

				// The local record is matched by Id rather than by reference. Single throws unless
				// exactly one record carries that Id.
				batch.Records.Remove(batch.Records.Single(a => a.Id == request.record.Id));

				CalculateFancyStatisticsSingle(batch.BatchId);
			}
			else
			{
				ShowMessage("Request failed");
			}

			IsThinking = false;
		}

		private async void ApplyLunchHandler((Guid batchId, float lunchTime) request)
		{
			IsThinking = true;

			var batch = Batches.FirstOrDefault(a => a.BatchId == request.batchId);
			if(batch !=null)
			{
				// lunchTime is in hours. The batch stores minutes, so 0.5 becomes 30, while each
				// record keeps the hour value.
				batch.LunchTimeMinutes = (decimal)(request.lunchTime * 60);
				foreach(PiecemealRecordVM rec in batch.Records)
				{
					rec.LunchTime = request.lunchTime;
					rec.ModifiedAt = DateTimeOffset.Now;
					rec.Modifier = appSettings.FarmUser.Username;
					rec.ModifyStation = appSettings.StationName;
					rec.ModifyAction = "Lunch set";

				}
			}

			// The whole batch, with every record stamped as modified by this user and station, is
			// sent as one edit command.
			var cmd = new EditPiecemealBatchCommand(Guid.NewGuid(), batch.ToPieceworkBatch());
			var response = await stream.SendAsync<EditPiecemealBatchCommand>(cmd);
			if (response.Success)
			{
				var evt = cmd.Accept();
				await stream.SendAsync(evt);

				
				batch.IsBeingEdited = false;

				CalculateFancyStatisticsSingle(batch.BatchId);

				ShowMessage("Successfully edited");

			}
			else
			{
				ShowMessage("Error sending request");
			}

			IsThinking = false;
		}

		/// <summary>
		/// Matches by id, resolves each record's employee name from the loaded Employees list, then
		/// recalculates that batch.
		/// </summary>
		private void CheckData(Guid batchId)
		{
			foreach(var batch in Batches.Where(a => a.BatchId == batchId))
			{
				foreach (var rec in batch.Records)
				{
					var foundEmployee = Employees.FirstOrDefault(a => a.EmployeeId == rec.EmployeeId);
					rec.Name = foundEmployee == null ? "Not found" : foundEmployee.DisplayName;
				}
			}

			CalculateFancyStatisticsSingle(batchId);
		}

		/// <summary>
		/// Recalculates every row with the cached config. A failure shows a message for two
		/// seconds.
		/// </summary>
		private async void CalculateFancyStatistics()
		{
			try
			{
				config ??= await configQuery.GetCurrentConfig(DateTime.Now);

				foreach (var batch in Batches)
				{
					batch.RecalculateStatistics(config);
				}

			}
			catch
			{
				Message = "Statistics calculation failed";
				await Task.Delay(2000);
				Message = null;
			}
		}

		/// <summary>
		/// Does nothing when the id is no longer in Batches, for example after a delete.
		/// </summary>
		private async void CalculateFancyStatisticsSingle(Guid batchId)
		{
			try
			{
				config ??= await configQuery.GetCurrentConfig(DateTime.Now);

				var batch = Batches.FirstOrDefault(a => a.BatchId == batchId);
				if(batch == null)
				{
					return;
				}

				batch.RecalculateStatistics(config);

			}
			catch (Exception e)
			{
				Message = "Statistics calculation failed" + e.Message;
				await Task.Delay(2000);
				Message = null;
			}
		}

		/// <summary>
		/// Fire-and-forget. If calls overlap, an earlier call's delay can clear a later message
		/// before its three seconds are up.
		/// </summary>
		private async void ShowMessage(string message)
		{
			Message = message;
			await Task.Delay(3000);
			Message = string.Empty;
		}

		/// <summary>
		/// Refills the existing activities and locations collections instead of replacing them, so
		/// the rows and BatchEntry that hold them see the new items.
		/// </summary>
		private async Task LoadLists()
		{
			if(StaticPieceActivities == null)
			{
				StaticPieceActivities = new ObservableCollection<TimesheetActivity>();
			}

			// Activities and locations are fetched at the same time. Employees are fetched after
			// both complete.
			var tA = workQuery.GetActivitiesAsync();
			var tL = locationQuery.GetAllAsync();

			await Task.WhenAll(tA, tL);

			var allacts = await tA;

			var allLocations = (await tL).OrderBy(a => a.Id);

			// Keeps piecemeal activities ordered by Category first, which the template selector
			// relies on to put one header at the start of each category group.
			var acts = allacts.Where(a => a.IsPiecemeal).OrderBy(b => b.Category).ThenBy(c => c.Order).ThenBy(d => d.Description);
			activities.Clear();
			StaticPieceActivities.Clear();
			foreach (var item in acts)
			{
				activities.Add(item);
				StaticPieceActivities.Add(item);
			}

			locations.Clear();
			foreach (var item in allLocations)
			{
				locations.Add(item);
			}

			var emps = await employeeQuery.GetAllAsync();
			Employees = emps.ToList();
		}

		public override async void OnNavigatedTo()
		{
			base.OnNavigatedTo();
			IsThinking = true;
			try
			{
				await LoadLists();

				// On the first visit this creates the entry form and subscribes to its Saved
				// stream. Later visits only hand it the refreshed lists, so the subscription is
				// never duplicated.
				if (addBatchSubscription == null)
				{
					BatchEntry = new AddBatchVM(Employees, activities, appSettings,locations);
					addBatchSubscription = BatchEntry.Saved.Subscribe(AddRequestHandler);
				}
				else
				{
					BatchEntry.UpdateLists(Employees, activities,locations);
				}
			}
			catch (Exception e)
			{
				ShowMessage("Something went wrong: " + e.Message);
			}
			IsThinking = false;
		}
	}
}
