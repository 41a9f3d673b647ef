/*
 * Loads the cage scans for one work date, groups them into orbits with count, weight and tray
 * totals, and lets the user add weigh scans or open one orbit in an editor. RunQuery sets a
 * one-day period and hands it to onPeriodChanged, which calls runQuery. runQuery uses
 * periodVM.IsWorking as a busy flag, loads the lookup lists through loadLists, then queries scans
 * and fills Orbits. Those lookup lists (cage types, locations, divisions, tray definitions) feed
 * both NewCageScan and each SelectedOrbitEditor, so those editors need loadLists to have run.
 * After state changes, raise() refreshes command enablement.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Yummy.App;
using Yummy.Client.Lists;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Picking;
using Yummy.Types;
using ZensaRix.CommonViews;

namespace ZensaRix.Performance.Track;

public class TrackViewModel : NavigationViewModelBase, ILoadByDate
{
	private readonly IMessageStream messageStream;
	private readonly ICageQuery cageQuery;
	private readonly ILocationQuery locationQuery;
	private readonly IDivisionQuery divisionQuery;
	private readonly TrayDefinitionLocalQuery tdefQuery;

	private ObservableCollection<CageDto> cageDtos = null!;
	private ObservableCollection<CageScanDisplay> allScans = null!;
	/// <summary>
	/// Holds the IsWorking flag that runQuery sets and clears and that the command guards read.
	/// </summary>
	private PeriodViewModel periodVM;
	private bool hasStarted;
	private readonly FarmAppSettings farmApp;
	private readonly IAppConfig localUserConfig;
	private DateTime workDate;
	private DateTime startTime;
	private DateTime endTime;
	private string message = null!;
	private bool isAdding;
	private CageOrbit selectedOrbit = null!;
	private IEnumerable<Yummy.List.Location> locations = null!;
	private IEnumerable<Division> divisions = null!;
	private IEnumerable<TrayDefinition> trayDefinitions = null!;

	public ObservableCollection<CageOrbit> Orbits { get; } = new();
	public ObservableCollection<ICageScan> OrbitScans { get; } = new();
	public ObservableCollection<CageType> CageTypes { get; private set; } = new();

	public TrackViewModel()
	{
		periodVM = new PeriodViewModel();
	}

	public TrackViewModel(ICageQuery cageQuery, FarmAppSettings farmApp, IMessageStream messageStream,
		ILocationQuery locationQuery, IDivisionQuery divisionQuery, TrayDefinitionLocalQuery tdefQuery)
	{
		Title = "Tracking";
		this.cageQuery = cageQuery;
		this.farmApp = farmApp;
		this.messageStream = messageStream;
		this.locationQuery = locationQuery;
		this.divisionQuery = divisionQuery;
		this.tdefQuery = tdefQuery;

		ExportCommand = new DelegateCommand(ExecuteExport, CanExecuteExport);
		localUserConfig = farmApp.LocalConfig;

		periodVM = new PeriodViewModel();
		periodVM.Add24HoursToEndTime = true;

		ContainerName = "Bin";
		TrayContainerName = "";
		ExportCommand = new DelegateCommand(ExecuteExport, CanExecuteExport);
		AddCommand = new DelegateCommand(ExecuteAdd, CanExecuteAdd);
		SaveAddCommand = new DelegateCommand(ExecuteSaveAdd, CanExecuteSaveAdd);
		CancelAddCommand = new DelegateCommand(ExecuteCancelAdd);
		CloseOrbitCommand = new DelegateCommand(ExecuteCloseOrbit);
	}

	public string Message
	{
		get => message;
		set
		{
			message = value;
			OnPropertyChanged(nameof(Message));
			OnPropertyChanged(nameof(HasMessage));
		}
	}

	/// <summary>
	/// Reads the field, so the Message setter raises this property as well to keep bindings
	/// current; a null or empty message hides it.
	/// </summary>
	public bool HasMessage => !string.IsNullOrEmpty(message);

	/// <summary>
	/// Has no change event of its own; raise() announces it whenever the busy flag may have
	/// changed.
	/// </summary>
	public bool IsWorking => periodVM.IsWorking;

	public bool IsAdding
	{
		get => isAdding;
		set
		{
			isAdding = value;
			OnPropertyChanged(nameof(IsAdding));
		}
	}

	public bool IsOrbitSelected
	{
		get => SelectedOrbit != null!;
		set
		{
			isAdding = value;
			OnPropertyChanged(nameof(IsOrbitSelected));
		}
	}

	public PeriodViewModel PeriodVM => periodVM;

	public CageOrbit SelectedOrbit
	{
		get => selectedOrbit ;
		set
		{
			selectedOrbit = value;
			// Each selection builds a fresh editor from the orbit plus the lookup lists that
			// loadLists stores; clearing the selection drops the editor.
			SelectedOrbitEditor = value == null! ? null! : new(selectedOrbit, CageTypes.ToArray(), locations, divisions, trayDefinitions);
			RaisePropertyChanged(nameof(IsOrbitSelected));
			RaisePropertyChanged(nameof(SelectedOrbitEditor));
		}
	}
	public CageOrbitVM SelectedOrbitEditor { get; private set; }

	public CageScanEditVM NewCageScan { get; private set; }

	private string containerName = null!;
	public string ContainerName
	{
		get => containerName;
		set
		{
			containerName = value;
			OnPropertyChanged(nameof(ContainerName));
		}
	}

	private string trayContainerName = null!;
	public string TrayContainerName
	{
		get => trayContainerName;
		set
		{
			trayContainerName = value;
			OnPropertyChanged(nameof(TrayContainerName));
		}
	}

	private int totalCount;
	public int TotalCount
	{
		get => totalCount;
		set
		{
			totalCount = value;
			OnPropertyChanged(nameof(TotalCount));
		}
	}

	private decimal totalKilos;
	public decimal TotalKilos
	{
		get => totalKilos;
		set
		{
			totalKilos = value;
			OnPropertyChanged(nameof(TotalKilos));
		}
	}

	private decimal totalTrays;
	public decimal TotalTrays
	{
		get => totalTrays;
		set
		{
			totalTrays = value;
			OnPropertyChanged(nameof(TotalTrays));
		}
	}

	public DelegateCommand ExportCommand { get; private set; }
	public DelegateCommand AddCommand { get; private set; }
	public DelegateCommand SaveAddCommand { get; private set; }
	public DelegateCommand CancelAddCommand { get; private set; }
	public DelegateCommand CloseOrbitCommand { get; private set; }

	private void ExecuteAdd()
	{
		IsAdding = true;
		// Resets the entry form for the current work date; CanExecuteAdd keeps this from running
		// before loadLists has created NewCageScan.
		NewCageScan.New(workDate, "weigh");
		raise();
	}
	private bool CanExecuteAdd() => !IsAdding && !IsWorking && NewCageScan != null;

	private async void ExecuteSaveAdd()
	{
		// Read validates the form and builds the message to send; on failure the error is shown
		// and the form stays open.
		if (!NewCageScan.Read(out var message, out var error))
		{
			Message = error;
			return;
		}

		var result = await messageStream.SendAsync(message);
		if (result.Success)
		{
			// After a successful send the form is reset with the same work date and IsAdding stays
			// true, so several scans can be entered in a row; Orbits is not reloaded here.
			NewCageScan.New(workDate, "weigh");
		}
		else
		{
			Message = result.Message;
		}
		raise();
	}

	private bool CanExecuteSaveAdd() => IsAdding && !IsWorking;

	private void ExecuteCloseOrbit()
	{
		SelectedOrbit = null!;
		raise();
	}

	private void ExecuteCancelAdd()
	{
		// The null check covers a cancel that arrives before loadLists has created NewCageScan.
		NewCageScan?.New(workDate, "weigh");
		IsAdding = false;
		raise();
	}

	private async void ExecuteExport()
	{
	}

	private bool CanExecuteExport() => true;

	public async Task RunQuery(DateTime workDate)
	{
		this.workDate = workDate;
		PeriodVM.SetPeriod(workDate, workDate);
		// The period covers one day, e.g. a work date of 3 March 00:00 queries 3 March 00:00 to 4
		// March 00:00. onPeriodChanged is async void, so this method returns before loading
		// finishes.
		onPeriodChanged((workDate, workDate.AddDays(1)));
	}

	public override void OnNavigatedTo()
	{
		base.OnNavigatedTo();
	}
	private void raise()
	{
		ExportCommand.RaiseCanExecuteChanged();
		AddCommand.RaiseCanExecuteChanged();
		SaveAddCommand.RaiseCanExecuteChanged();
		OnPropertyChanged(nameof(IsWorking));
	}

	private async Task loadLists()
    {
		// The lists load only while cageDtos is still null; if the cage query fails or throws,
		// cageDtos stays null and the next run tries again.
		if (cageDtos == null || CageTypes == null)
		{
            Message = "Initialising...";
            try
            {
                var tc = cageQuery.GetCagesAsync();
                var tl = locationQuery.GetAllAsync();
                var td = divisionQuery.GetAllAsync();
                var tt = tdefQuery.GetAllAsync();
                // All four queries start before any await, so they run concurrently; if any one
                // throws, WhenAll rethrows and control goes to the catch block.
                await Task.WhenAll(tc, tl, td, tt);

                var result = await tc;
                if (result.Success)
                {
					cageDtos = new(result.Result.Cages ?? Array.Empty<CageDto>());
					CageTypes.Clear();
					var types = new ObservableCollection<CageType>(result.Result.CageTypes ?? Array.Empty<CageType>());
					foreach (var type in types)
					{
						CageTypes.Add(type);
					}
					// The container label comes from the first cage type, falling back to "Cage"
					// when there are none.
					ContainerName = types.FirstOrDefault()?.ContainerName ?? "Cage";
                }
                else
                {
                    Message = result.Message;
                }

                locations = await tl;
				divisions = await td;
				trayDefinitions = await tt;
				NewCageScan = new CageScanEditVM(CageTypes, locations, divisions, trayDefinitions);
				RaisePropertyChanged(nameof(NewCageScan));
            }
            catch (Exception ex)
            {
                Message = $"ERROR!! {ex.Message}";
                // Keeps the error on screen for five seconds before runQuery replaces it with
                // "Loading...".
                await Task.Delay(5000);
            }


        }
    }
	private async void onPeriodChanged((DateTime fromDate, DateTime toDate) period)
	{
		startTime = period.fromDate;
		endTime = period.toDate;
		await runQuery(startTime, endTime);
	}

	private object lockObj = new object();
	private async Task runQuery(DateTime startTime, DateTime endTime)
	{
		// A quick check outside the lock, repeated inside it, so only one load can set the busy
		// flag; starting a load also closes any open add form.
		if (periodVM.IsWorking) return;

        lock (lockObj)
        {
            if (periodVM.IsWorking) return;
            periodVM.IsWorking = true;
            IsAdding = false;
        }
        raise();
        // Runs first so CageTypes is filled before CageOrbit.FromScans uses it.
        await loadLists();

        Message = "Loading...";
		// Cleared before the query, so a failed or throwing query leaves both lists empty.
		Orbits.Clear();
		OrbitScans.Clear();
		try
        {
			var result = await cageQuery.GetScansAsync(startTime, endTime);
			if (result.Success)
			{
				foreach(var cageOrbit in CageOrbit.FromScans(result.Result.GetScans(), CageTypes))
				{
					Orbits.Add(cageOrbit);
				}

                // Labels come from the first orbit, with "Tray" when there are none; missing
                // weights and fill counts count as zero, e.g. weights 12.5, null and 8 total 20.5.
                TrayContainerName = Orbits.FirstOrDefault()?.TrayContainerName ?? "Tray";
				TotalCount = Orbits.Count();
                TotalKilos = Orbits.Sum(a => a.NetWeight ?? 0);
                TotalTrays = Orbits.Sum(a => a.FillCount ?? 0);
                Message = null!;
			}
			else
			{
				Message = result.Message;
			}
		}
		catch (Exception ex)
        {
            Message = $"ERROR!! {ex.Message}";
        }

		// Reached on success, failure and caught exceptions alike, so the busy flag is always
		// released and raise() re-enables the commands.
		periodVM.IsWorking = false;
		raise();
    }
}
