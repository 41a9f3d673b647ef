/*
 * Drives a page where an employee is picked from a filtered list and their donga occupancy is
 * shown and edited. Selecting an employee waits 250 ms, then loads the assignment view model and
 * the occupancy history. The assignment view model reports back through three observable streams
 * subscribed in the constructor. Their handlers send commands through the message stream, reload
 * dongas and history, and show a timed status message. SearchSeed filters the employee list
 * through FindMatches, and LoadAsync replaces both the list and its view on each navigation.
 */
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows;

using Yummy.Types;
using Yummy.Client.UI;
using Yummy.Employees;


namespace ZensaRix.People
{
	public class DongasOccupancyViewModel : NavigationViewModelBase, IPeoplePage
	{
		private readonly IEmployeeQuery employeeQuery;
		private readonly IDongasQuery dongasQuery;

		private IMessageStream messageStream;
		/// <summary>
		/// The most recent selection, so that a delayed Load can tell it has been superseded.
		/// </summary>
		private EmployeeSummary toProcess;

		private ObservableCollection<ExtendedDongaOccupancyViewModel> currentHistory;
		public ObservableCollection<ExtendedDongaOccupancyViewModel> CurrentHistory
		{
			get
			{
				return currentHistory;
			}
			set
			{
				currentHistory = value;
				OnPropertyChanged(nameof(CurrentHistory));
			}
		}

		public override string Title { get; protected set; } = "Donga occupancy";

		public ZensaRix.Shell.Common.LoadingViewModel LoadingVM { get; set; } = new ZensaRix.Shell.Common.LoadingViewModel();

		/// <summary>
		/// Leaves the queries, the message stream, CurrentEmployee and EmployeesView unset, and
		/// subscribes to nothing; only the other constructor wires the handlers.
		/// </summary>
		public DongasOccupancyViewModel()
		{
		}
		public DongasOccupancyViewModel(IMessageStream messageStream, IEmployeeQuery employeeQuery, IDongasQuery dongasQuery)
		{
			this.employeeQuery = employeeQuery;
			this.dongasQuery = dongasQuery;

			this.messageStream = messageStream;

			// Must exist before the subscriptions below, since they subscribe to its streams.
			CurrentEmployee = new EmployeeAssignmentViewModel(dongasQuery);

			Employees = new ObservableCollection<EmployeeSummary>();
			// LoadAsync later replaces this view, so the filter has to be attached there as well.
			EmployeesView = new ListCollectionView(Employees);
			EmployeesView.Filter = new Predicate<object>(FindMatches);
			// These three handlers are the only path by which assignment changes made in
			// CurrentEmployee reach the server through messageStream.
			subscriptions = [
				CurrentEmployee.EmployeeLoaded.Subscribe(EmployeeLoadedHandler),
				CurrentEmployee.EmployeeUnassigned.Subscribe(KeyReturnedAndUnassignedHandler),
				CurrentEmployee.EmployeeAssignedOrUpdated.Subscribe(AddOrUpdateOccupancyRecord),
			];
		}

		/// <summary>
		/// Debounce: each call stores its employee in toProcess, waits 250 ms, and gives up if a
		/// newer selection has arrived meanwhile; clicking A and then B within 250 ms loads only B.
		/// </summary>
		async void Load(EmployeeSummary employee)
		{
			toProcess = employee;
			await Task.Delay(250);

			if (toProcess != employee)
			{
				return;
			}

			// Cleared by EmployeeLoadedHandler when CurrentEmployee reports back, not here.
			IsLoading = true;
			CurrentEmployee.Load(employee);
			await LoadEmployeeHistory(employee);
		}

		/// <summary>
		/// Receives the EmployeeLoaded stream; on failure the message shows for 2 s before
		/// ItemLoaded becomes false.
		/// </summary>
		async void EmployeeLoadedHandler(bool loaded)
		{
			IsLoading = false;
			if (!loaded)
			{
				Message = $"Could not load employee rental details";
				await Task.Delay(2000);
				Message = null;
			}
			ItemLoaded = loaded;
		}

		/// <summary>
		/// Reuses the existing collection instead of replacing it, so bindings stay attached.
		/// Returns true when the history is filled, and false after any exception, leaving the
		/// history empty.
		/// </summary>
		async Task<bool> LoadEmployeeHistory(EmployeeSummary employee)
		{
			if (CurrentHistory == null)
			{
				CurrentHistory = new ObservableCollection<ExtendedDongaOccupancyViewModel>();
			}
			else
			{
				CurrentHistory.Clear();
			}

			try
			{
				var previousRequest = await dongasQuery.GetPreviousOccupancyRecordsAsync(employee.EmployeeId);
				var dongas = await dongasQuery.GetDongasAsync();

				foreach(var record in previousRequest)
				{
					// Single throws if a record's DongaId matches no donga or several, which ends
					// in the catch and empties the history.
					CurrentHistory.Add(new ExtendedDongaOccupancyViewModel(employee, record, dongas.Single(a => a.DongaId == record.DongaId), 0));
				}
				return true;
			}
			catch (Exception ex)
			{
				// Not awaited, so the caller gets false at once instead of waiting the 3 s the
				// message is shown.
				_ = Task.Run(async () =>
				{
					Message = $"History request failed {ex.Message}";
					await Task.Delay(3000);
					Message = null;
				});
				CurrentHistory.Clear();
				return false;
			}
		}

		/// <summary>
		/// Receives the EmployeeUnassigned stream. After a successful send it reloads the employee,
		/// then the dongas, and the history only if the dongas reloaded; the message tells full
		/// success apart from a completed unassign with a failed refresh.
		/// </summary>
		async void KeyReturnedAndUnassignedHandler((int employeeId, DateTime returnDate) request)
		{
			var command = new ReturnKeyAndUnassignFromDongaCommand(Guid.NewGuid(), request.employeeId, request.returnDate);
			if ((await messageStream.SendAsync(command)).Success)
			{
				CurrentEmployee.Load(CurrentEmployee.Summary);

				var success = await CurrentEmployee.ReloadDongas();

				if(success)
				{
					success = await LoadEmployeeHistory(CurrentEmployee.Summary);
				}

				if (success == true)
				{
					Message = $"Employee {CurrentEmployee.Summary.EmployeeId} successfully unassigned.";
					await Task.Delay(4000);
					Message = null;
				}
				else
				{
					Message = $"Employee successfully unassigned. Error while updating lists";
					await Task.Delay(4000);
					Message = null;
				}
			}
			else
			{
				Message = $"Could not unassign employee, try again";
				await Task.Delay(2000);
				Message = null;
			}
		}

		/// <summary>
		/// The saving flag drops any record that arrives while an earlier one is still being sent,
		/// refreshed or shown, because it is reset only after the message delay.
		/// </summary>
		async void AddOrUpdateOccupancyRecord(DongaOccupancyRecord rec)
		{
			if (!saving)
			{
				saving = true;
				var command = new DongaOccupancyAddOrUpdateCommand(Guid.NewGuid(), rec);
				if ((await messageStream.SendAsync(command)).Success)
				{
					if (await CurrentEmployee.ReloadDongas())
					{
						Message = $"Record successfully updated";
						await Task.Delay(2000);
						Message = null;
						// The employee is reloaded only after the message has cleared, about 2 s
						// after the send.
						CurrentEmployee.Load(CurrentEmployee.Summary);
					}
					else
					{
						Message = $"Record successfully updated, donga list update failed, amount of dwellers may be incorrect";
						await Task.Delay(4000);
						Message = null;
						CurrentEmployee.Load(CurrentEmployee.Summary);
					}
				}
				else
				{
					Message = $"Record update failed";
					await Task.Delay(2000);
					Message = null;
				}
				saving = false;
			}
		}

		private ObservableCollection<EmployeeSummary> Employees;
		public ListCollectionView EmployeesView { get; set; }

		private EmployeeSummary selectedEmployee;
		public EmployeeSummary SelectedEmployee
		{
			get
			{
				return selectedEmployee;
			}
			set
			{
				selectedEmployee = value;
				OnPropertyChanged(nameof(SelectedEmployee));
				// Setting null does not clear CurrentEmployee or the history; the last employee
				// stays shown.
				if (selectedEmployee != null)
				{
					Load(selectedEmployee);
				}
			}
		}

		public EmployeeAssignmentViewModel CurrentEmployee { get; set; }

		private string message;
		public string Message
		{
			get
			{
				return message;
			}
			set
			{
				message = value;
				OnPropertyChanged(nameof(Message));
			}
		}

		private bool saving;
		private bool isLoading;
		public bool IsLoading
		{
			get
			{
				return isLoading;
			}
			set
			{
				isLoading = value;
				OnPropertyChanged(nameof(IsLoading));
			}
		}

		private bool itemLoaded;
		public bool ItemLoaded
		{
			get
			{
				return itemLoaded;
			}
			set
			{
				itemLoaded = value;
				OnPropertyChanged(nameof(ItemLoaded));
			}
		}

		private string searchSeed;
		private IDisposable[] subscriptions;
		public string SearchSeed
		{
			get
			{
				return searchSeed;
			}
			set
			{
				searchSeed = value;
				OnPropertyChanged(nameof(SearchSeed));
				// Reruns FindMatches over every employee in the current view.
				EmployeesView.Refresh();
			}
		}

		/// <summary>
		/// An empty seed shows everyone, a seed with any letter is a name search, and any other
		/// seed is a substring of the employee id; "12" matches ids 12, 112 and 1203.
		/// </summary>
		private bool FindMatches(object summary)
		{
			if (string.IsNullOrEmpty(SearchSeed))
			{
				return true;
			}

			var employee = summary as EmployeeSummary;
			if (SearchSeed.Any(a => char.IsLetter(a)))
			{
				// Splits on single spaces and drops the empty pieces, so "  ann  " is one word.
				var seeds = SearchSeed.Split(' ');
				seeds = seeds.Where(a => !string.IsNullOrEmpty(a)).ToArray();
				// One word: case-insensitive prefix match on first name, last name or known-as;
				// "jo" matches "John", but "ohn" does not.
				if (seeds.Length == 1)
				{
					foreach (var w in seeds)
					{
						if (employee.FirstName != null)
						{
							if (employee.FirstName.ToLower().StartsWith(w.ToLower(), StringComparison.Ordinal))
							{
								return true;
							}
						}

						if (employee.LastName != null)
						{
							if (employee.LastName.ToLower().StartsWith(w.ToLower(), StringComparison.Ordinal))
							{
								return true;
							}
						}

						if (employee.KnownAs != null)
						{
							if (employee.KnownAs.ToLower().StartsWith(w.ToLower(), StringComparison.Ordinal))
							{
								return true;
							}
						}
					}
				}
				else
				{
					// Several words: every word-and-field substring hit counts, and the employee
					// passes once the count reaches the word count. A word hitting two fields
					// counts twice, so "an le" matches first name "Anna" with last name "Vance"
					// though "le" appears nowhere.
					int sum = 0;
					foreach (var w in seeds)
					{
						if (employee.FirstName != null)
						{
							if (employee.FirstName.ToLower().Contains(w.ToLower()))
							{
								sum++;
							}
						}

						if (employee.LastName != null)
						{
							if (employee.LastName.ToLower().Contains(w.ToLower()))
							{
								sum++;
							}
						}

						if (employee.KnownAs != null)
						{
							if (employee.KnownAs.ToLower().Contains(w.ToLower()))
							{
								sum++;
							}
						}
					}
					if (sum >= seeds.Length)
					{
						return true;
					}
					return false;
				}
				return false;
			}
			else
			{
				// Compares the raw seed with the id's text, with no case folding.
				if (employee.EmployeeId.ToString().Contains(SearchSeed))
				{
					return true;
				}
				return false;
			}
		}

		public override void OnNavigatedTo()
		{
			base.OnNavigatedTo();
			// Reloads the employee list on every visit; not awaited, so navigation returns before
			// the list arrives.
			LoadAsync();
		}

		public override void OnNavigatedFrom()
		{
			base.OnNavigatedFrom();
		}

		/// <summary>
		/// Replaces both the collection and the view, and tells the bindings of the new view.
		/// </summary>
		public async Task LoadAsync()
		{
			if (Employees != null)
			{
				// Empties the visible list while the query runs.
				Employees.Clear();
			}

			var e = await employeeQuery.GetAllAsync();
			Employees = new ObservableCollection<EmployeeSummary>(e);
			EmployeesView = new ListCollectionView(Employees);
			// The filter belongs to the view, so the new view needs it again; SearchSeed refreshes
			// whichever view is current.
			EmployeesView.Filter = new Predicate<object>(FindMatches);
			OnPropertyChanged(nameof(EmployeesView));
		}
	}
}
