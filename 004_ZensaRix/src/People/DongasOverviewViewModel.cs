/*
 * Shows one occupancy row per overview record, joined with its employee, donga and current rent
 * owing, and exports that list or a rent audit as PDF or print. LoadAsync starts four queries
 * together and rebuilds Occupancies once all finish. Export takes two steps: a start command sets
 * IsExportingOverview or IsExportingAudit, and save, print or cancel clears it. PDFs go through
 * the reporter into a dated folder fixed at construction, while printing goes through
 * reportGenerator.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Yummy.Employees;
using Yummy.Reporter;
using Yummy.Client.UI;
using Yummy.Logging;
using Yummy.App;
using BerryFMS.Printing;

namespace ZensaRix.People
{
	public class DongasOverviewViewModel : NavigationViewModelBase, IPeoplePage
	{
		private string message;
		private readonly IEmployeeQuery employeeQuery;
		private readonly IDongasQuery dongasQuery;
		private readonly ILoggerFacade logger;
		private readonly IAppConfig localUserConfig;
		private readonly DongasReportsGenerator reportGenerator;
		private readonly DongasReporter reporter;
		/// <summary>
		/// Set once in the constructor, so the folder name keeps that day's date for the life of
		/// the view model.
		/// </summary>
		private readonly string outfolder;

		public ObservableCollection<ExtendedDongaOccupancyViewModel> Occupancies { get; set; } = new ObservableCollection<ExtendedDongaOccupancyViewModel>();

		public override string Title => "Occupancy overview";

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

		public ListCollectionView OccupanciesCV { get; set; }

		public ZensaRix.Shell.Common.LoadingViewModel LoadingVM { get; } = new ZensaRix.Shell.Common.LoadingViewModel();
		
		public DongasOverviewViewModel()
        {
		}

		public DongasOverviewViewModel(IEmployeeQuery employeeQuery, IDongasQuery dongasQuery, ILoggerFacade logger, IAppConfig localUserConfig, FarmAppSettings farmApp)
		{
			this.employeeQuery = employeeQuery;
			this.dongasQuery = dongasQuery;
			this.logger = logger;
			this.localUserConfig = localUserConfig;
			reportGenerator = new DongasReportsGenerator(localUserConfig, logger);
			outfolder = Path.Combine(farmApp.OutputFolder, $"Dongas {DateTime.Now.Date.ToString("dd-MM-yyyy")}");

			// Waits synchronously, so construction does not finish until the reporter is created.
			reporter = DongasReporter.Create(outfolder, logger).Result;
			// Wraps Occupancies once; LoadAsync clears and refills that same collection rather
			// than replacing it, so the view stays bound.
			OccupanciesCV = new ListCollectionView(Occupancies);
			RefreshCommand = new DelegateCommand(ExecuteRefresh);
			StartExportingOverviewCommand = new DelegateCommand(ExecuteStartOverviewExport);
			SaveOverviewCommand = new DelegateCommand(ExecuteSaveOverview);
			PrintOverviewCommand = new DelegateCommand(ExecutePrintOverview);
			CancelExportingOverviewCommand = new DelegateCommand(ExecuteCancelExportingOverview);
			StartExportingAuditCommand = new DelegateCommand(ExecuteStartAuditExport);
			SaveAuditCommand = new DelegateCommand(ExecuteSaveAudit);
			PrintAuditCommand = new DelegateCommand(ExecutePrintAudit);
			CancelExportingAuditCommand = new DelegateCommand(ExecuteCancelExportingAudit);
			ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
		}

		public DelegateCommand RefreshCommand { get; private set; }

		private async void ExecuteRefresh()
		{
			await LoadAsync();
		}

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

		public DelegateCommand StartExportingOverviewCommand { get; private set; }

		private bool isExportingOverview;
		public bool IsExportingOverview
		{
			get
			{
				return isExportingOverview;
			}
			set
			{
				isExportingOverview = value;
				OnPropertyChanged(nameof(IsExportingOverview));
			}
		}

		/// <summary>
		/// Only opens the export choice; nothing is generated until save or print.
		/// </summary>
		private async void ExecuteStartOverviewExport()
		{
			IsExportingOverview = true;
		}

		public DelegateCommand SaveOverviewCommand { get; private set; }

		private async void ExecuteSaveOverview()
		{
			try
			{
				// ToList passes a snapshot of the rows, so a refresh during generation does not
				// change the list being written.
				await reporter.GenerateOverviewPDF(Occupancies.ToList());
				// Reached only on success; after an exception the export choice stays open for
				// another try.
				IsExportingOverview = false;

				Message = $"Overview saved to {outfolder}";
				await Task.Delay(2000);
				Message = null;
			}
			catch (Exception ex)
			{
				Message = $"Something went wrong: {ex.Message}";
				await Task.Delay(4000);
				Message = null;
			}
		}

		public DelegateCommand PrintOverviewCommand{ get; private set; }

		private async void ExecutePrintOverview()
		{
			try
			{
				await reportGenerator.PrintOverviewAsync(Occupancies.ToList());
				IsExportingOverview = false;

				Message = $"Print job successfully sent to printer";
				await Task.Delay(3000);
				Message = null;
			}
			catch (Exception ex)
			{
				Message = $"Something went wrong: {ex.Message}";
				await Task.Delay(4000);
				Message = null;
			}
		}

		public DelegateCommand CancelExportingOverviewCommand { get; private set; }

		private async void ExecuteCancelExportingOverview()
		{
			IsExportingOverview = false;
		}

		public DelegateCommand StartExportingAuditCommand { get; private set; }

		private bool isExportingAudit;
		public bool IsExportingAudit
		{
			get
			{
				return isExportingAudit;
			}
			set
			{
				isExportingAudit = value;
				OnPropertyChanged(nameof(IsExportingAudit));
			}
		}

		private async void ExecuteStartAuditExport()
		{
			IsExportingAudit = true;
		}

		public DelegateCommand SaveAuditCommand { get; private set; }

		/// <summary>
		/// Audits only rows with IsSelected: one GetWeeklyRentAudit call per row, made one after
		/// another, then a single PDF for them all. A failing query for any row aborts the audit,
		/// and no PDF is written.
		/// </summary>
		private async void ExecuteSaveAudit()
		{
			try
			{
				IsLoading = true;
				var seleceted = Occupancies.Where(a => a.IsSelected);
				// Count() enumerates the filter once here, and the loop below enumerates it again.
				if (seleceted.Count() == 0)
				{
					IsLoading = false;
					Message = $"No employees selected for audit";
					await Task.Delay(3000);
					Message = null;
					return;
				}

				var allReports = new List<RentAuditReport>();
				foreach (var emp in seleceted)
				{
					var report = await dongasQuery.GetWeeklyRentAudit(emp.EmployeeId);
					allReports.Add(new RentAuditReport(emp.EmployeeId, emp.DisplayName, emp.KeyIssuedOn, emp.KeyReturnedOn, emp.WeeklyRent, report));
				}
				await reporter.GenerateAuditPDF(allReports);
				IsLoading = false;
				IsExportingAudit = false;
				Message = $"Audit saved to {outfolder}";
				await Task.Delay(4000);
				Message = null;
			}
			catch (Exception ex)
			{
				IsLoading = false;
				Message = $"Something went wrong: {ex.Message}";
				await Task.Delay(4000);
				Message = null;
			}
		}

		public DelegateCommand PrintAuditCommand { get; private set; }

		/// <summary>
		/// Gathers the same reports as the audit save, but sends them to the printer.
		/// </summary>
		private async void ExecutePrintAudit()
		{
			try
			{
				IsLoading = true;
				var seleceted = Occupancies.Where(a => a.IsSelected);
				if (seleceted.Count() == 0)
				{
					IsLoading = false;
					Message = $"No employees selected for audit";
					await Task.Delay(3000);
					Message = null;
					return;
				}

				var allReports = new List<RentAuditReport>();
				foreach (var emp in seleceted)
				{
					var report = await dongasQuery.GetWeeklyRentAudit(emp.EmployeeId);
					allReports.Add(new RentAuditReport(emp.EmployeeId, emp.DisplayName, emp.KeyIssuedOn, emp.KeyReturnedOn, emp.WeeklyRent, report));
				}
				await reportGenerator.PrintAuditAsync(allReports);
				IsLoading = false;
				IsExportingAudit = false;
				Message = $"Print job successfully sent to printer";
				await Task.Delay(3000);
				Message = null;
			}
			catch (Exception ex)
			{
				IsLoading = false;
				Message = $"Something went wrong: {ex.Message}";
				await Task.Delay(4000);
				Message = null;
			}
		}

		public DelegateCommand CancelExportingAuditCommand { get; private set; }

		private async void ExecuteCancelExportingAudit()
		{
			IsExportingAudit = false;
		}

		public DelegateCommand ChoosePrinterCommand { get; private set; }

		private async void ExecuteChoosePrinter()
		{
			await reportGenerator.ChoosePrinter();
		}

		public async Task LoadAsync()
		{
			IsLoading = true;
			try
			{
				// All four queries start before any await so they run concurrently; WhenAll
				// rethrows a failure into the catch.
				var overviewRecords = dongasQuery.GetDongasOccupancyOverviewAsync();
				var dongas = dongasQuery.GetDongasAsync();
				var employees = employeeQuery.GetAllAsync();
				var rent = dongasQuery.GetCurrentRentInfoAsync();

				await Task.WhenAll(overviewRecords, dongas, employees, rent);
				// Cleared only after all four queries succeed, so a failed refresh keeps the
				// previous rows.
				Occupancies.Clear();
				foreach (var record in await overviewRecords)
				{
					// Single throws if an employee or donga id is missing or duplicated, stopping
					// the loop partway and keeping the rows added so far. Rent uses
					// FirstOrDefault, so an employee with no rent entry gets a null amount owing.
					Occupancies.Add(new ExtendedDongaOccupancyViewModel((await employees).Single(a => a.EmployeeId == record.PersonId), record, (await dongas).Single(a => a.DongaId == record.DongaId), (await rent).FirstOrDefault(a => a.EmployeeId == record.PersonId)?.AmountOwing));
				}
			}
			catch (Exception ex)
			{
				Message = $"Overview loading failed, check your internet and try again {ex.Message}";
				await Task.Delay(3000);
				Message = null;
			}

			// Runs after any error message has cleared, so the loading state lasts through those 3
			// s.
			IsLoading = false;
		}

		public override async void OnNavigatedTo()
		{
			base.OnNavigatedTo();
			await LoadAsync();
		}
	}
}
