/*
 * Drives the labour reports page. The first navigation seeds the period with the last seven days
 * and fills the host and contractor choices, selecting the report query's own organisation and
 * "All contractors". A run downloads the chosen artifact for that scope, asks where to save it,
 * and writes it to that file. It then reads the file back through LabourReportCsv into Rows, or
 * into DetailRows for the reconciliation detail report. The run command is enabled only when a
 * report, host and contractor are chosen and no run is in progress, so each of those setters
 * re-raises its CanExecuteChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using Prism.Commands;
using Talredex.Worker;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Client.Work;
using Yummy.Contractors;
using Yummy.Reporter.Work;
using Yummy.Work.Reporting;
using ZensaRix.CommonViews;

namespace ZensaRix.Work.LabourReports
{
    /// <summary>
    /// The labour reports page: the user picks a report, a host, a contractor and a period, and the
    /// page downloads that recorded-work CSV, saves it where the user chooses and shows its rows.
    /// </summary>
    public class LabourReportsViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Performs the download, and its OrgCode is the first host offered.
        /// </summary>
        private readonly RecordedWorkReportWebQuery reportQuery;
        private readonly IContractorQuery contractorQuery;
        private readonly IWorkerQuery workerQuery;
        private readonly FarmAppSettings appSettings;
        /// <summary>
        /// Its FromDate and ToDate bound each report's scope.
        /// </summary>
        private readonly PeriodViewModel periodVM = new PeriodViewModel();

        /// <summary>
        /// Set on the first navigation before any await, so later navigations, even during the
        /// load, do not reload the choices.
        /// </summary>
        private bool hasBegun;
        private bool isLoading;
        private string message;
        private LabourReportDefinition selectedDefinition;
        private LabourReportHostOption selectedHost;
        private LabourReportContractorOption selectedContractor;

        public LabourReportsViewModel(RecordedWorkReportWebQuery reportQuery,
            IContractorQuery contractorQuery,
            IWorkerQuery workerQuery,
            FarmAppSettings appSettings)
        {
            this.reportQuery = reportQuery;
            this.contractorQuery = contractorQuery;
            this.workerQuery = workerQuery;
            this.appSettings = appSettings;

            // Titles come from the artifact catalog's display name. The text here is each report's
            // explanation, and each kind is tied to its artifact.
            Definitions = new ObservableCollection<LabourReportDefinition>(new[]
            {
                Definition(LabourReportKind.LabourHireInvoiceBreakdown, "What each contractor's recorded work comes to, for checking a labour-hire invoice.", RecordedWorkReportArtifactId.LabourHireInvoiceBreakdown),
                Definition(LabourReportKind.HostLabourCosts, "Host labour costs ready for payroll.", RecordedWorkReportArtifactId.HostLabourCosts),
                Definition(LabourReportKind.HostLabourReconciliation, "Host-recorded work compared with imported work and payslips.", RecordedWorkReportArtifactId.HostLabourReconciliation),
                Definition(LabourReportKind.HostLabourReconciliationDetail, "The detail rows behind each work and payslip difference.", RecordedWorkReportArtifactId.HostLabourReconciliationDetail),
            });
            // Assigned to the field rather than the property because RunQueryCommand does not
            // exist yet, and the setter would call RaiseCanExecuteChanged on null.
            selectedDefinition = Definitions[0];

            RunQueryCommand = new DelegateCommand(RunQuery, CanRunQuery);
        }

        public override string Title => "Labour reports";

        public PeriodViewModel PeriodVM => periodVM;

        public ObservableCollection<LabourReportDefinition> Definitions { get; }

        public ObservableCollection<LabourReportHostOption> Hosts { get; } = new ObservableCollection<LabourReportHostOption>();

        public ObservableCollection<LabourReportContractorOption> Contractors { get; } = new ObservableCollection<LabourReportContractorOption>();

        public ObservableCollection<LabourReportRow> Rows { get; } = new ObservableCollection<LabourReportRow>();

        public ObservableCollection<LabourComparisonDetailRow> DetailRows { get; } = new ObservableCollection<LabourComparisonDetailRow>();

        public DelegateCommand RunQueryCommand { get; }

        public LabourReportDefinition SelectedDefinition
        {
            get => selectedDefinition;
            set { SetProperty(ref selectedDefinition, value); RunQueryCommand.RaiseCanExecuteChanged(); }
        }

        public LabourReportHostOption SelectedHost
        {
            get => selectedHost;
            set { SetProperty(ref selectedHost, value); RunQueryCommand.RaiseCanExecuteChanged(); }
        }

        public LabourReportContractorOption SelectedContractor
        {
            get => selectedContractor;
            set { SetProperty(ref selectedContractor, value); RunQueryCommand.RaiseCanExecuteChanged(); }
        }

        public bool IsLoading
        {
            get => isLoading;
            set { SetProperty(ref isLoading, value); RunQueryCommand.RaiseCanExecuteChanged(); }
        }

        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        private static LabourReportDefinition Definition(LabourReportKind kind, string explanation, RecordedWorkReportArtifactId artifact) =>
            new LabourReportDefinition(kind, RecordedWorkReportArtifactCatalog.Get(artifact).DisplayName, explanation, artifact);

        /// <summary>
        /// Host and contractor stay null until LoadOptionsAsync selects them, so the command is
        /// disabled until the choices have loaded.
        /// </summary>
        private bool CanRunQuery() => !IsLoading && SelectedDefinition != null && SelectedHost != null && SelectedContractor != null;

        private async void RunQuery()
        {
            // Disables the command for the run. Both tables are emptied so that a failed or
            // cancelled run shows no stale rows.
            IsLoading = true;
            Rows.Clear();
            DetailRows.Clear();
            try
            {
                // The "all contractors" option stands for every contractor in the list.
                var contractorIds = SelectedContractor.Id.HasValue
                    ? new[] { SelectedContractor.Id.Value }
                    : Contractors.Where(c => c.Id.HasValue).Select(c => c.Id.Value).ToArray();
                // For example, with contractors 3 and 7 listed and "All contractors" chosen, the
                // scope carries ids 3 and 7.
                var scope = new RecordedWorkReportScope(SelectedHost.Code, periodVM.FromDate, periodVM.ToDate, contractorIds);
                var result = await reportQuery.DownloadAsync(new RecordedWorkReportDownloadRequest(scope, SelectedDefinition.ArtifactKind));
                if (!result.Succeeded)
                {
                    // Shows the report title with the error code and message; both parts come out
                    // blank when the error is null.
                    Message = $"{SelectedDefinition.Title} failed: {result.Error?.Code} {result.Error?.Message}";
                    return;
                }
                // Disposed when the method leaves, after its content has been copied.
                await using var download = result.Download;
                var dialog = new SaveFileDialog
                {
                    FileName = download.Descriptor.FileName,
                    Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*"
                };
                if (dialog.ShowDialog() != true)
                {
                    Message = "Not saved.";
                    return;
                }
                // The file is closed before it is reopened for reading, so the rows shown are read
                // from what was written to disk.
                await using (var file = File.Create(dialog.FileName))
                    await download.Content.CopyToAsync(file);
                using (var saved = File.OpenText(dialog.FileName))
                {
                    // Only the reconciliation detail report has its own row type and table; the
                    // other three reports share Rows.
                    if (SelectedDefinition.Kind == LabourReportKind.HostLabourReconciliationDetail)
                        LabourReportCsv.Read<LabourComparisonDetailRow>(saved).ForEach(DetailRows.Add);
                    else
                        LabourReportCsv.Read<LabourReportRow>(saved).ForEach(Rows.Add);
                }
                // The row count is the one the download descriptor reports, not the number of rows
                // read.
                Message = $"Saved {download.Descriptor.FileName} ({download.Descriptor.RowCount} rows) to {dialog.FileName}.";
            }
            catch (Exception ex)
            {
                // Any failure, including file or parse errors, is shown as the message instead of
                // escaping this async void method.
                Message = ex.Message;
            }
            finally
            {
                // Re-enables the command after a save, a failure or a cancelled dialog.
                IsLoading = false;
            }
        }

        private async Task LoadOptionsAsync()
        {
            Hosts.Clear();
            // The report query's organisation is always the first host, with its code as its name.
            Hosts.Add(new LabourReportHostOption(reportQuery.OrgCode, reportQuery.OrgCode));
            var employers = await workerQuery.GetAllEmployers();
            // If the employer query or the link query fails, only that first host is offered.
            if (employers.SuccessWithValue)
            {
                var links = await workerQuery.GetEmployerOrgsAsync(employers.Value.Select(e => e.EmployerId).ToArray());
                if (links.SuccessWithValue)
                {
                    // Blank codes and codes already listed are skipped, so each host appears once.
                    foreach (var orgCode in links.Value.Select(l => l.OrgCode).Where(c => !string.IsNullOrWhiteSpace(c)).Distinct())
                        if (!Hosts.Any(h => h.Code == orgCode))
                            Hosts.Add(new LabourReportHostOption(orgCode, orgCode));
                }
            }
            // Selecting through the property re-queries the run command.
            SelectedHost = Hosts[0];

            Contractors.Clear();
            // A null id stands for every contractor listed, and RunQuery expands it to their ids.
            Contractors.Add(new LabourReportContractorOption(null, "All contractors"));
            foreach (var contractor in (await contractorQuery.GetAllAsync()).OrderBy(c => c.ContractorName))
                Contractors.Add(new LabourReportContractorOption(contractor.Id, contractor.ContractorName));
            SelectedContractor = Contractors[0];
        }

        public override async void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // Only the first navigation loads the choices and seeds the period.
            if (!hasBegun)
            {
                hasBegun = true;
                if (!periodVM.IsWorking)
                    periodVM.SetPeriod(DateTime.Today.AddDays(-6), DateTime.Today);
                try
                {
                    await LoadOptionsAsync();
                }
                catch (Exception ex)
                {
                    // A failed load is shown as the message, and the run command stays disabled
                    // while a host or contractor is unselected.
                    Message = ex.Message;
                }
            }
        }
    }
}
