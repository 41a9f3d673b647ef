/*
 * Loads one week of punnet packing data around a chosen work date and shapes it into bindable
 * collections: today's sessions, per-location and per-punnet-type summaries, packed-versus-sold
 * rows, and a dashboard that can be filtered by location. Load clears the old state, starts every
 * query at once, then builds each summary from the results. BuildDashboardSummary keeps the raw
 * dashboard rows and sets SelectedDashboardLocation, whose setter calls RefreshDashboardView to
 * rebuild the dashboard collections for that location. Lookup lists are fetched on demand and kept
 * across loads. The two report commands write a CSV file and open it, and they stay disabled while
 * a load runs or before any week is loaded.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.App;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Packing.PunnetIssue;
using Yummy.Performance;
using Yummy.Types;
using ZensaRix.Work.PunnetIssue;

namespace ZensaRix.Performance.Pack;

public class PackPunnetOverviewModel : ObservableObject, IPerfOverview
{
	private readonly ILightSessionQuery lightSessionQuery;
	private readonly IPunnetIssueQuery punnetIssueQuery;
	private readonly IPunnetTypeQuery punnetTypeQuery;
	private readonly ILocationQuery locationQuery;
	private readonly IEmployeeQuery employeeQuery;
	private readonly IContractorQuery contractorQuery;
	private readonly FarmAppSettings farmApp;

	/// <summary>
	/// Lookup arrays stay null until LoadCoreLists or LoadReportLists fills them; Clear never
	/// resets them, so they are fetched once per instance and reused by later loads and reports.
	/// </summary>
	private PunnetType[] allPunnetTypes;
	private Location[] allLocations;
	private EmployeeSummary[] allEmployees;
	private Contractor[] allContractors;
	private string message;
	private string reportMessage;
	private bool isThinking;
	private PackPunnetDashboardWeekSummary dashboardWeekSummary;
	private PackPunnetDashboardLocationOption selectedDashboardLocation;
	/// <summary>
	/// Week events are kept after Load so the history report can build its rows without querying
	/// again.
	/// </summary>
	private PackingPunnet[] weekPackingPunnets = [];
	/// <summary>
	/// Raw dashboard rows are kept so a change of location only refilters them in
	/// RefreshDashboardView, with no new query.
	/// </summary>
	private PunnetPackingDashboardRow[] dashboardRows = [];
	private PunnetPackingDashboardDetailRow[] dashboardDetailRows = [];
	/// <summary>
	/// Each session the view asks to open is pushed through this subject and exposed read-only as
	/// SessionSelected.
	/// </summary>
	private readonly Subject<ISessionStats> sessionSelectedSubject = new();

	public ObservableCollection<LightSession> TodaySessions { get; } = [];
	public ObservableCollection<PackPunnetLocationSummary> LocationSummaries { get; } = [];
	public ObservableCollection<PackPunnetTypeSummary> PunnetSummaries { get; } = [];
	public ObservableCollection<object> PackedVsSoldRows { get; } = [];
	public ObservableCollection<PackPunnetDashboardPackerSummary> DashboardPackerSummaries { get; } = [];
	public ObservableCollection<PackPunnetDashboardPackerSummary> DashboardBottomPackerSummaries { get; } = [];
	public ObservableCollection<PackPunnetDashboardLocationOption> DashboardLocationOptions { get; } = [];
	public ObservableCollection<PackPunnetDashboardTypeSummary> DashboardPunnetTypeSummaries { get; } = [];

	public DateTime WorkDate { get; private set; }
	public YummyWeek Week { get; private set; }
	/// <summary>
	/// Gives default(DateTime) until the first Load sets Week.
	/// </summary>
	public DateTime WeekStartDate => Week?.StartDate ?? default;

	public string Message
	{
		get => message;
		set => SetProperty(ref message, value);
	}

	public string ReportMessage
	{
		get => reportMessage;
		set => SetProperty(ref reportMessage, value);
	}

	public bool IsThinking
	{
		get => isThinking;
		set
		{
			// The report commands' CanExecute reads IsThinking, so they are told to re-query only
			// when the value actually changes.
			if (SetProperty(ref isThinking, value))
			{
				ReportHistoryCommand.RaiseCanExecuteChanged();
				ReportTotalsCommand.RaiseCanExecuteChanged();
			}
		}
	}

	/// <summary>
	/// These computed flags raise no change notice of their own; RaiseState pushes them after Load
	/// and Clear.
	/// </summary>
	public bool HasSessionsToday => TodaySessions.Count > 0;
	public bool HasLocationSummaries => LocationSummaries.Count > 0;
	public bool HasPunnetSummaries => PunnetSummaries.Count > 0;
	public bool HasPackedVsSoldRows => PackedVsSoldRows.Count > 0;
	public bool HasDashboardSummary => DashboardWeekSummary != null;
	/// <summary>
	/// With no summary the comparison is against null and gives false.
	/// </summary>
	public bool HasMultipleDashboardLocations => DashboardWeekSummary?.LocationCount > 1;
	public bool HasDashboardLocationSelector => DashboardLocationOptions.Count > 1;
	public bool HasSingleDashboardLocation => DashboardLocationOptions.Count == 1;
	public string SingleDashboardLocationName => HasSingleDashboardLocation ? DashboardLocationOptions[0].LocationName : null;

	public PackPunnetDashboardWeekSummary DashboardWeekSummary
	{
		get => dashboardWeekSummary;
		private set => SetProperty(ref dashboardWeekSummary, value);
	}

	public PackPunnetDashboardLocationOption SelectedDashboardLocation
	{
		get => selectedDashboardLocation;
		set
		{
			// Choosing a location rebuilds the dashboard collections; assigning the same option
			// again does nothing.
			if (SetProperty(ref selectedDashboardLocation, value))
				RefreshDashboardView();
		}
	}

	public IObservable<ISessionStats> SessionSelected => sessionSelectedSubject.AsObservable();
	public DelegateCommand<object> ViewSessionCommand { get; }
	public DelegateCommand ReportHistoryCommand { get; }
	public DelegateCommand ReportTotalsCommand { get; }

	public PackPunnetOverviewModel(
		ILightSessionQuery lightSessionQuery,
		IPunnetIssueQuery punnetIssueQuery,
		IPunnetTypeQuery punnetTypeQuery,
		ILocationQuery locationQuery,
		IEmployeeQuery employeeQuery,
		IContractorQuery contractorQuery,
		FarmAppSettings farmApp)
	{
		this.lightSessionQuery = lightSessionQuery;
		this.punnetIssueQuery = punnetIssueQuery;
		this.punnetTypeQuery = punnetTypeQuery;
		this.locationQuery = locationQuery;
		this.employeeQuery = employeeQuery;
		this.contractorQuery = contractorQuery;
		this.farmApp = farmApp;

		ViewSessionCommand = new DelegateCommand<object>(ExecuteViewSession);
		ReportHistoryCommand = new DelegateCommand(ExecuteReportHistory, CanRunReports);
		ReportTotalsCommand = new DelegateCommand(ExecuteReportTotals, CanRunReports);
	}

	public async Task Load(DateTime workDate)
	{
		// Clear runs first so rows from an earlier week never mix with this one; it also resets
		// the dashboard selection.
		Clear();
		WorkDate = workDate;
		Week = YummyWeek.FromDate(workDate);
		IsThinking = true;
		// Load checks this text by its prefix at the end so it can remove it once loading
		// succeeds.
		Message = $"Loading shed overview for week starting {WeekStartDate:ddd dd MMM}";

		try
		{
			// All six tasks start before any await, so the queries run concurrently; if any fails,
			// the awaited WhenAll throws and the catch below shows that message.
			var coreListsTask = LoadCoreLists();
			var sessionsTask = lightSessionQuery.GetSessionsAsync(Week.StartDate, Week.EndDate);
			var weekEventsTask = punnetIssueQuery.GetPackingPunnetsAsync(Week);
			var packedVsSoldTask = punnetIssueQuery.GetPackedVsSoldAsync(Week);
			var dashboardRequest = new PunnetPackingDashboardRequest(Week.StartDate, Week.EndDate);
			var dashboardTask = punnetIssueQuery.GetPunnetPackingDashboardAsync(dashboardRequest);
			var dashboardDetailTask = punnetIssueQuery.GetPunnetPackingDashboardDetailAsync(dashboardRequest);

			await Task.WhenAll(coreListsTask, sessionsTask, weekEventsTask, packedVsSoldTask, dashboardTask, dashboardDetailTask);

			var sessionsResult = await sessionsTask;
			// A failed session query does not stop the load; its message is shown and the other
			// summaries are still built.
			if (sessionsResult.SuccessWithValue)
			{
				// Sessions come back for the whole week, but only Packing Punnet sessions dated on
				// WorkDate are listed, in date, location and activity order.
				foreach (LightSession session in sessionsResult.Result
					.Where(s => s.Table == WorkSourceTable.PackingPunnet)
					.OrderBy(s => s.WorkDate)
					.ThenBy(s => s.LocationName)
					.ThenBy(s => s.ActivityName)
					.ToArray()
					.Where(s => s.WorkDate.Date == WorkDate.Date))
				{
					TodaySessions.Add(session);
				}
			}
			else
			{
				Message = sessionsResult.Message;
			}

			// Stored in the field for later use by the history report.
			weekPackingPunnets = (await weekEventsTask).ToArray();

			foreach (object row in await packedVsSoldTask)
				PackedVsSoldRows.Add(row);
			// These locals share names with the fields; BuildDashboardSummary copies them into the
			// fields.
			var dashboardRows = (await dashboardTask).ToArray();
			var dashboardDetailRows = (await dashboardDetailTask).ToArray();

			// Location summaries read allLocations for names, which the awaited core-list task has
			// already loaded.
			BuildDashboardSummary(dashboardRows, dashboardDetailRows);
			BuildLocationSummaries(weekPackingPunnets);
			BuildPunnetSummaries(weekPackingPunnets);

			// Only sessions, location summaries and packed-vs-sold rows decide the empty case; the
			// return still runs the finally block.
			if (!HasSessionsToday && !HasLocationSummaries && !HasPackedVsSoldRows)
			{
				Message = $"No punnet packing data found for {WorkDate:dddd dd MMM yyyy}.";
				return;
			}


			// Removes only the loading text, so a session-query failure message set above stays
			// visible.
			if (string.IsNullOrWhiteSpace(Message) || Message.StartsWith("Loading shed overview", StringComparison.Ordinal))
				Message = null;
		}
		catch (Exception exception)
		{
			Message = exception.Message;
		}
		finally
		{
			// Turning IsThinking off re-enables the report commands, and RaiseState refreshes
			// every computed flag for the view.
			IsThinking = false;
			RaiseState();
		}
	}

	/// <summary>
	/// Clears only the per-week state; lookup lists, Week and WorkDate keep their values.
	/// </summary>
	public void Clear()
	{
		TodaySessions.Clear();
		LocationSummaries.Clear();
		PunnetSummaries.Clear();
		PackedVsSoldRows.Clear();
		DashboardPackerSummaries.Clear();
		DashboardBottomPackerSummaries.Clear();
		DashboardLocationOptions.Clear();
		DashboardPunnetTypeSummaries.Clear();
		DashboardWeekSummary = null;
		// The dashboard rows are emptied before the selection is reset, so any refresh the reset
		// triggers finds no rows and sets the summary to null.
		dashboardRows = [];
		dashboardDetailRows = [];
		SelectedDashboardLocation = null;
		ReportMessage = null;
		Message = null;
		weekPackingPunnets = [];
		RaiseState();
	}

	private async Task LoadCoreLists()
	{
		// Returns early only when both lists exist; if either is missing, both are fetched again
		// together.
		if (allPunnetTypes != null && allLocations != null)
			return;

		var punnetTask = punnetTypeQuery.GetAllAsync();
		var locationTask = locationQuery.GetAllAsync();
		await Task.WhenAll(punnetTask, locationTask);

		allPunnetTypes = (await punnetTask).ToArray();
		allLocations = (await locationTask).ToArray();
	}

	private async Task LoadReportLists()
	{
		// Reports also need the punnet types, so they are loaded here if no Load has run yet.
		if (allPunnetTypes == null || allLocations == null)
			await LoadCoreLists();

		// Employees and contractors are fetched only for reports, never during Load.
		if (allEmployees == null || allContractors == null)
		{
			var employeeTask = employeeQuery.GetAllAsync();
			var contractorTask = contractorQuery.GetAllAsync();
			await Task.WhenAll(employeeTask, contractorTask);
			allEmployees = (await employeeTask).ToArray();
			allContractors = (await contractorTask).ToArray();
		}
	}

	/// <summary>
	/// Events with no location are dropped, and the rest are grouped per location and ordered by
	/// resolved name. For each location the summary holds the distinct employees with opening or
	/// issue events, the distinct punnet types, the packed count for today and for the week, and
	/// the closing total.
	/// </summary>
	private void BuildLocationSummaries(IEnumerable<PackingPunnet> weekEvents)
	{
		foreach (IGrouping<int, PackingPunnet> group in weekEvents
				.Where(e => e.LocationId.HasValue)
				.GroupBy(e => e.LocationId.Value)
				.OrderBy(g => ResolveLocationName(g.Key)))
		{
			var all = group.ToArray();
			var todays = all.Where(e => e.WorkDate.Date == WorkDate.Date).ToArray();

			LocationSummaries.Add(new PackPunnetLocationSummary(
				group.Key,
				ResolveLocationName(group.Key),
				all.Where(e => e.IsOpening() || e.IsIssue()).Select(e => e.EmployeeId).Distinct().Count(),
				all.Select(e => e.PunnetTypeId).Distinct().Count(),
				CalculatePacked(todays),
				CalculatePacked(all),
				all.Where(e => e.IsClosing()).Sum(e => e.Quantity)));
		}
	}

	private void BuildPunnetSummaries(IEnumerable<PackingPunnet> weekEvents)
	{
		// The active types are chosen from the cached punnet types, or from an empty array if they
		// were never loaded.
		PunnetType[] activeTypes = PissuTools.FindActivePunnetTypes(allPunnetTypes ?? [], weekEvents);

		foreach (PunnetType punnet in activeTypes)
		{
			// Opening, issue and closing quantities are summed separately for each active type.
			PackingPunnet[] events = weekEvents.Where(e => e.PunnetTypeId == punnet.PunnetTypeId).ToArray();
			PunnetSummaries.Add(new PackPunnetTypeSummary(
				punnet.PunnetTypeId,
				punnet.PayslipDesc,
				events.Where(e => e.IsOpening()).Sum(e => e.Quantity),
				events.Where(e => e.IsIssue()).Sum(e => e.Quantity),
				events.Where(e => e.IsClosing()).Sum(e => e.Quantity)));
		}
	}

	/// <summary>
	/// Packed is opening plus issued minus closing. For example, opening 10, issues of 50 and 40,
	/// and closing 15 give 10 + 90 - 15 = 85.
	/// </summary>
	private static int CalculatePacked(IEnumerable<PackingPunnet> events)
	{
		return events.Where(e => e.IsOpening()).Sum(e => e.Quantity)
			+ events.Where(e => e.IsIssue()).Sum(e => e.Quantity)
			- events.Where(e => e.IsClosing()).Sum(e => e.Quantity);
	}

	private void BuildDashboardSummary(
		IEnumerable<PunnetPackingDashboardRow> rows,
		IEnumerable<PunnetPackingDashboardDetailRow> detailRows)
	{
		// Both arrays are stored even when empty, so RefreshDashboardView can test their length.
		dashboardRows = rows.ToArray();
		dashboardDetailRows = detailRows.ToArray();

		// With no summary rows, no location options are built and DashboardWeekSummary stays at
		// the null that Clear set.
		if (dashboardRows.Length == 0)
			return;

		// Location options come from the detail rows. Each option takes its name from the first
		// row and counts the distinct employees and distinct work days.
		PackPunnetDashboardLocationOption[] locationOptions = dashboardDetailRows
			.GroupBy(row => row.LocationId)
			.Select(group => new PackPunnetDashboardLocationOption(
				group.Key,
				group.First().LocationName,
				group.Select(row => row.EmployeeId).Distinct().Count(),
				group.Select(row => row.WorkDate.Date).Distinct().Count()))
			.OrderBy(option => option.LocationName)
			.ToArray();

		// An "All Packing" option with a null LocationId is added first only when there are two or
		// more locations; a null id means no filter in RefreshDashboardView.
		if (locationOptions.Length > 1)
		{
			DashboardLocationOptions.Add(new PackPunnetDashboardLocationOption(
				null,
				"All Packing",
				dashboardDetailRows.Select(row => row.EmployeeId).Distinct().Count(),
				dashboardDetailRows.Select(row => row.WorkDate.Date).Distinct().Count()));
		}

		foreach (PackPunnetDashboardLocationOption option in locationOptions)
			DashboardLocationOptions.Add(option);

		// Selects "All Packing" when present, otherwise the only location. The setter then runs
		// RefreshDashboardView. If there are no options the value stays null, so no refresh runs.
		SelectedDashboardLocation = DashboardLocationOptions.FirstOrDefault();
	}

	private void RefreshDashboardView()
	{
		DashboardPackerSummaries.Clear();
		DashboardBottomPackerSummaries.Clear();
		DashboardPunnetTypeSummaries.Clear();

		if (dashboardRows.Length == 0)
		{
			DashboardWeekSummary = null;
			return;
		}

		// A null selection or a null LocationId leaves both row sets unfiltered.
		int? locationId = SelectedDashboardLocation?.LocationId;
		IEnumerable<PunnetPackingDashboardRow> locationRows = locationId.HasValue
			? dashboardRows.Where(row => row.LocationId == locationId.Value)
			: dashboardRows;
		IEnumerable<PunnetPackingDashboardDetailRow> detailRows = locationId.HasValue
			? dashboardDetailRows.Where(row => row.LocationId == locationId.Value)
			: dashboardDetailRows;

		(int EmployeeId, DateTime WorkDate, int? SessionId, int ActivityId, int LocationId, decimal HoursWorked)[] sessionRows = detailRows
			.GroupBy(GetSessionKey)
			.Select(group => (
				group.Key.EmployeeId,
				group.Key.WorkDate,
				group.Key.SessionId,
				group.Key.ActivityId,
				group.Key.LocationId,
				Max: group.Max(row => row.HoursWorked)))
			.ToArray();
		(DateTime WorkDate, int? SessionId, int ActivityId, int LocationId)[] summarySessions = detailRows
			.GroupBy(GetSummarySessionKey)
			.Select(group => group.Key)
			.ToArray();
		// Detail rows are first collapsed to one entry per employee, day, session, activity and
		// location, keeping the largest HoursWorked, so repeated rows for one session are not
		// added twice. For example, two rows of 3.5 hours for the same session count as 3.5, not
		// 7. Hours per packer are then summed across these entries.
		Dictionary<int, decimal> hoursByPacker = sessionRows
			.GroupBy(row => row.EmployeeId)
			.ToDictionary(
				group => group.Key,
				group => group.Sum(row => row.HoursWorked));

		// Materialised once because the location rows are enumerated many times below.
		PunnetPackingDashboardRow[] rowsForLocation = locationRows.ToArray();
		// Packers, punnet types, locations and quantity come from the summary rows. Hours, session
		// count and day count come from the detail rows, where sessions are counted without regard
		// to employee.
		DashboardWeekSummary = new PackPunnetDashboardWeekSummary(
			rowsForLocation.Select(GetPackerKey).Distinct().Count(),
			rowsForLocation.Select(row => row.PunnetTypeId).Distinct().Count(),
			rowsForLocation.Select(row => row.LocationId).Distinct().Count(),
			rowsForLocation.Sum(row => row.Quantity),
			sessionRows.Sum(row => row.HoursWorked),
			summarySessions.Length,
			detailRows.Select(row => row.WorkDate.Date).Distinct().Count());

		PackPunnetDashboardPackerSummary[] packers = rowsForLocation
			.GroupBy(GetPackerKey)
			.Select(group =>
			{
				// The name comes from the first row of the group; all rows in a group share one
				// employee id.
				string packerName = ResolvePackerName(group.First());
				decimal quantity = group.Sum(row => row.Quantity);
				// A packer with no matching detail rows gets 0 hours, 0 sessions and 0 days.
				decimal hoursWorked = hoursByPacker.GetValueOrDefault(group.First().EmployeeId);
				int sessionCount = sessionRows.Count(row => row.EmployeeId == group.First().EmployeeId);
				int workDayCount = sessionRows
					.Where(row => row.EmployeeId == group.First().EmployeeId)
					.Select(row => row.WorkDate.Date)
					.Distinct()
					.Count();
				// Shows the one location name, or a count such as "3 locations" when the packer's
				// rows name more than one.
				string location = group.Select(row => row.LocationName).Distinct().Count() == 1
					? group.First().LocationName
					: $"{group.Select(row => row.LocationId).Distinct().Count()} locations";
				return new PackPunnetDashboardPackerSummary(packerName, quantity, hoursWorked, sessionCount, workDayCount, location);
			})
			.ToArray();

		// Top 12 by quantity, with hours breaking ties. With fewer than 24 packers, the same
		// packer can appear in both the top and the bottom list.
		foreach (PackPunnetDashboardPackerSummary packer in packers
			.OrderByDescending(summary => summary.Quantity)
			.ThenByDescending(summary => summary.HoursWorked)
			.Take(12))
		{
			DashboardPackerSummaries.Add(packer);
		}

		// Bottom 12 in ascending order, with ties broken by hours and then by name.
		foreach (PackPunnetDashboardPackerSummary packer in packers
			.OrderBy(summary => summary.Quantity)
			.ThenBy(summary => summary.HoursWorked)
			.ThenBy(summary => summary.PackerName)
			.Take(12))
		{
			DashboardBottomPackerSummaries.Add(packer);
		}

		// Per-type totals add the rows' quantities, raw pieces, session counts and work-day
		// counts, largest quantity first.
		foreach (PackPunnetDashboardTypeSummary type in rowsForLocation
			.GroupBy(row => row.PunnetTypeId)
			.Select(group => new PackPunnetDashboardTypeSummary(
				group.Key,
				group.First().PunnetTypeName,
				group.Sum(row => row.Quantity),
				group.Sum(row => row.RawPieceAmount),
				group.Sum(row => row.SessionCount),
				group.Sum(row => row.WorkDayCount)))
			.OrderByDescending(summary => summary.Quantity)
			.ThenBy(summary => summary.PunnetTypeName))
		{
			DashboardPunnetTypeSummaries.Add(type);
		}
	}

	/// <summary>
	/// The key depends only on the employee id, so grouping by it is the same as grouping by
	/// EmployeeId.
	/// </summary>
	private static string GetPackerKey(PunnetPackingDashboardRow row) => $"e:{row.EmployeeId}";

	/// <summary>
	/// The date part is used so that rows at different times on the same day fall into one session
	/// key.
	/// </summary>
	private static (int EmployeeId, DateTime WorkDate, int? SessionId, int ActivityId, int LocationId) GetSessionKey(PunnetPackingDashboardDetailRow row) =>
		(row.EmployeeId, row.WorkDate.Date, row.SessionId, row.ActivityId, row.LocationId);

	private static (DateTime WorkDate, int? SessionId, int ActivityId, int LocationId) GetSummarySessionKey(PunnetPackingDashboardDetailRow row) =>
		(row.WorkDate.Date, row.SessionId, row.ActivityId, row.LocationId);

	/// <summary>
	/// Uses the employee name first, then the contractor name, and finally a label built from the
	/// id.
	/// </summary>
	private static string ResolvePackerName(PunnetPackingDashboardRow row)
	{
		if (!string.IsNullOrWhiteSpace(row.EmployeeName))
			return row.EmployeeName;
		if (!string.IsNullOrWhiteSpace(row.ContractorName))
			return row.ContractorName;
		return $"Employee {row.EmployeeId}";
	}

	/// <summary>
	/// Gives "Location 7" for id 7 when the lists are not loaded or hold no location with that id.
	/// </summary>
	private string ResolveLocationName(int locationId) =>
		allLocations?.FirstOrDefault(l => l.Id == locationId)?.LocationName ?? $"Location {locationId}";

	/// <summary>
	/// A parameter that is not an ISessionStats is ignored and nothing is published.
	/// </summary>
	private void ExecuteViewSession(object session)
	{
		if (session is ISessionStats stats)
			sessionSelectedSubject.OnNext(stats);
	}

	private bool CanRunReports() => !IsThinking && Week != null;

	/// <summary>
	/// Any failure inside the try, whether loading lists, creating the reporter or opening the
	/// file, is shown in ReportMessage instead of the load Message.
	/// </summary>
	private async void ExecuteReportHistory()
	{
		if (Week == null)
			return;

		ReportMessage = "Loading history...";
		try
		{
			await LoadReportLists();
			PissueReporter reporter = await PissueReporter.Create(farmApp.OutputFolder, farmApp.Logger);
			// Rows come from the week events kept by the last Load, with names resolved from the
			// report lookup lists.
			PackingPunnetDisplayVM[] rows = weekPackingPunnets
				.Select(p => PackingPunnetDisplayVM.From(p, allEmployees, allPunnetTypes, allContractors))
				.ToArray();

			string fileName = $"Punnet Issue History {Week.Date:yyyy-MM-dd}.csv";
			string file = await reporter.HistorySheet(rows, fileName);
			// UseShellExecute opens the CSV in whatever program the system links to that file
			// type.
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file) { UseShellExecute = true });
			ReportMessage = null;
		}
		catch (Exception exception)
		{
			ReportMessage = exception.Message;
		}
	}

	private async void ExecuteReportTotals()
	{
		if (Week == null)
			return;

		ReportMessage = "Loading season totals...";
		try
		{
			await LoadReportLists();
			// The season comes from the week's date and the organisation's season start month, so
			// totals cover the whole season, not just the loaded week.
			YummySeason season = YummySeason.FromDate(Week.Date, farmApp.Org.SeasonStartMonth);
			IEnumerable<Yummy.Packing.PunnetIssue.PackerTotal> totals = await punnetIssueQuery.GetPackerTotalsAsync(season.StartDate, season.EndDate);
			PissueReporter reporter = await PissueReporter.Create(farmApp.OutputFolder, farmApp.Logger);
			string fileName = $"Punnet Issue Totals {season}.csv";
			string file = await reporter.PackerTotals(totals, allPunnetTypes, allEmployees, fileName);
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file) { UseShellExecute = true });
			ReportMessage = null;
		}
		catch (Exception exception)
		{
			ReportMessage = exception.Message;
		}
	}

	/// <summary>
	/// Announces every property whose value is computed or set without SetProperty, so bindings
	/// pick up the new state after Load or Clear.
	/// </summary>
	private void RaiseState()
	{
		OnPropertyChanged(nameof(Week));
		OnPropertyChanged(nameof(WeekStartDate));
		OnPropertyChanged(nameof(WorkDate));
		OnPropertyChanged(nameof(HasSessionsToday));
		OnPropertyChanged(nameof(HasLocationSummaries));
		OnPropertyChanged(nameof(HasPunnetSummaries));
		OnPropertyChanged(nameof(HasPackedVsSoldRows));
		OnPropertyChanged(nameof(HasDashboardSummary));
		OnPropertyChanged(nameof(HasMultipleDashboardLocations));
		OnPropertyChanged(nameof(HasDashboardLocationSelector));
		OnPropertyChanged(nameof(HasSingleDashboardLocation));
		OnPropertyChanged(nameof(SingleDashboardLocationName));
	}
}
