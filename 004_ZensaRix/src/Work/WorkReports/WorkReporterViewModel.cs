/*
 * Builds a CSV work report for one chosen work source over a chosen period and opens it in the
 * program associated with CSV files. The injected constructor wraps the sources in a collection
 * view, and the view's current item picks the source. RunQueryCommand runs RunQuery, which fetches
 * the work detail and the lookup lists at the same time, collapses the detail, writes the file and
 * reports progress or errors through Message. IsLoading gates the command so only one run happens
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Data;
using Microsoft.Win32;
using Prism.Commands;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Serialisation;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.CommonViews;

namespace ZensaRix.Work.WorkReports
{
    public class WorkReporterViewModel : NavigationViewModelBase
    {
        private readonly IMessageStream messageStream;
        private readonly FarmAppSettings appSettings;
        private readonly IAppConfig localUserConfig;
        private readonly IDivisionQuery divisionQuery;
        private readonly ILocationQuery locationQuery;
        private readonly IEmployeeQuery employeeQuery;
        private readonly IActivityQuery activityQuery;
        private readonly IContractorQuery contractorQuery;
        private readonly PeriodViewModel periodVM;
        private readonly IYummySerializer serializer;


        private bool hasBegun;
        private ObservableCollection<Yummy.Work.IWorkSource> workSources;
        private bool isLoading;
        private string message;

        /// <summary>
        /// Sets up only the period, the command and the serializer; the query services, settings
        /// and WorkSourcesCV stay null, and this command has no can-execute check.
        /// </summary>
        public WorkReporterViewModel()
        {
            periodVM = new PeriodViewModel();

            RunQueryCommand = new DelegateCommand(RunQuery);

            serializer = Yummy.Serialisation.Utils.GetSerializer(SerializationMethod.Binary);
        }

        public WorkReporterViewModel(IEnumerable<Yummy.Work.IWorkSource> workSources,
            IMessageStream messageStream,
            FarmAppSettings appSettings,
            IDivisionQuery divisionQuery,
            ILocationQuery locationQuery,
            IEmployeeQuery employeeQuery,
            IActivityQuery activityQuery,
            IContractorQuery contractorQuery)
        {
            this.workSources = new ObservableCollection<Yummy.Work.IWorkSource>(workSources);
            this.messageStream = messageStream;
            this.appSettings = appSettings;
            this.localUserConfig = appSettings.LocalConfig;
            this.divisionQuery = divisionQuery;
            this.locationQuery = locationQuery;
            this.employeeQuery = employeeQuery;
            this.activityQuery = activityQuery;
            this.contractorQuery = contractorQuery;

            // CanRunQuery disables the command while a run is in progress.
            RunQueryCommand = new DelegateCommand(RunQuery, CanRunQuery);

            periodVM = new PeriodViewModel();

            serializer = Yummy.Serialisation.Utils.GetSerializer(SerializationMethod.Binary);

            // The view's current item is the source that RunQuery reports on, so the view's
            // selection drives which source runs.
            WorkSourcesCV = new ListCollectionView(this.workSources);
        }

        public PeriodViewModel PeriodVM => periodVM;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                // Raising CanExecuteChanged here is what makes the command re-read CanRunQuery, so
                // the run button greys out and comes back as loading starts and ends.
                RunQueryCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IncludeRate { get; set; }

        public string Message
        {
            get => message;
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        public ListCollectionView WorkSourcesCV { get; private set; }
        public DelegateCommand RunQueryCommand { get; private set; }

        private bool CanRunQuery() => !IsLoading;

        /// <summary>
        /// Being async void, exceptions must not escape; the catch below turns them into Message
        /// text instead.
        /// </summary>
        private async void RunQuery()
        {
            var workSource = WorkSourcesCV.CurrentItem as IWorkSource;
            // Without a selected source nothing runs and Message is left as it was.
            if (workSource == null)
                return;

            Message = "Loading...";

            IsLoading = true;
            var dr = periodVM.DateRange;
            var from = periodVM.FromDate; var to = periodVM.ToDate;
            var reportFolder = appSettings.OutputFolder;
            try
            {
                // Every task is started before any is awaited, so the detail query and the lookup
                // loads run at the same time. The last argument is the inverse of IncludeRate, so
                // ticking IncludeRate passes false.
                var queryTask = workSource.GetWorkDetail(dr, true, false, !IncludeRate);
                var divTask = divisionQuery.GetAllAsync();
                var locTask = locationQuery.GetAllAsync();
                var empTask = employeeQuery.GetAllAsync();
                var actTask = activityQuery.GetAllAsync();
                var conTask = contractorQuery.GetAllAsync();

                await Task.WhenAll(queryTask, divTask, locTask, empTask, actTask);

                var dets = await queryTask;
                await divTask;
                var locs = await locTask;
                var emps = await empTask;
                var acts = await actTask;
                var contractors = await conTask;

                // Location is collapsed first, then activity, and the result of each step feeds
                // the next.
                dets = WorkDetails.CollapseLocation(dets);
                dets = WorkDetails.CollapseActivity(dets);
                // Dates use yyyyMMdd, so a source named North gives "Report North " followed by
                // two eight-digit dates joined by a dash, then ".csv".
                var toFile = $"Report {workSource.Name} {from:yyyyMMdd}-{to:yyyyMMdd}.csv";

                var fileName = await ReportWork.WorkDetailToColumnsCSV(dets, locs, emps, acts, contractors, toFile, reportFolder);

                var proc = new Process { StartInfo = new ProcessStartInfo(fileName) };
                // Shell execute lets Windows open the CSV with whatever program is registered for
                // it.
                proc.StartInfo.UseShellExecute = true;
                proc.Start();
                Message = null;
            }
            catch (Exception ex)
            {
                Message = "Error: " + ex.Message;
            }

            // This runs after success and after a caught error alike, so the command is always
            // re-enabled.
            IsLoading = false;

        }

        public override string Title => "Work reports 2";

        public override async void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // Only the first navigation sets the period to today, so later visits keep whatever
            // period the user picked.
            if (!hasBegun)
            {
                hasBegun = true;
                if (!periodVM.IsWorking)
                {
                    periodVM.SetPeriod(DateTime.Today, DateTime.Today);
                }
            }
        }
    }
}
