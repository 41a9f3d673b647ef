/*
 * Builds a payroll CSV for MYOB import from one contractor's pay items over a chosen period, and
 * lets the user edit and store the description templates and name mappings that shape each line.
 * OnNavigatedTo loads locations, divisions, activities and contractors. LoadMappings and
 * LoadTemplates then fill the editable mappings and templates from the FMS settings, falling back
 * to local user config and then to the built-in defaults. RunQuery fetches pay items, filters them
 * by the selected report domain, passes them through Normalise and GroupAndSortItems, writes the
 * file and opens it. The cached reference data and mapping collections are shared by all of these
 * steps, so navigation must finish before a query or a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Yummy.Client.DataStore;
using Yummy.Client.Lists;
using Yummy.Employees;
using System.Text;
using System.Collections.ObjectModel;
using Yummy.Contractors;
using Yummy.Picking;
using Yummy.Client.UI;
using Yummy.Packing;
using Yummy.App;
using Yummy.List;
using Yummy.Work;
using Yummy.Performance;
using ZensaRix.Shell.Common;
using ZensaRix.CommonViews;
using System.Threading.Tasks;
using Yummy.Payroll;
using System.Windows.Controls;
using Yummy.Serialisation;
using Prism.Commands;
using System.ComponentModel;
using Yummy.Types;
using System.Diagnostics;

namespace ZensaRix.Work.WorkReports
{
    /// <summary>
    /// Navigation page view model that keeps reference data in fields, exposes editable templates
    /// and mappings to the view, and drives export and save through Prism DelegateCommands.
    /// </summary>
    public class WorkReportsViewModel : NavigationViewModelBase
    {
        #region Field
        readonly IMessageStream messageStream;
        readonly IEmployeeClient employeeQuery;
        readonly IContractorQuery contractorQuery;
        readonly FarmAppSettings appSettings;
        readonly IAppConfig localUserConfig;
        readonly ILocationQuery locationQuery;
        readonly IPickingQuery pickingQuery;
        readonly TrayDefinitionLocalQuery tdefQuery;
        readonly IPerformanceQuery performanceQuery;
        readonly ITrayPackingQuery packingQuery;
        readonly Yummy.Packing.PunnetIssue.IPunnetIssueQuery punnetIssueQuery;
        readonly IPunnetTypeQuery punnetTypeQuery;
        readonly ICultivarQuery cultivarQuery;
        readonly IPayItemQuery payItemLiveQuery;
        readonly IWorkQuery workQuery;
        readonly IDivisionQuery divisionQuery;
        readonly IAppSettingsQuery appSettingsQuery;
        /// <summary>
        /// One PeriodViewModel per instance; RunQuery reads its DateRange for both the pay item
        /// query and the output file name.
        /// </summary>
        readonly PeriodViewModel periodVM;
        readonly IYummySerializer serializer;
        /// <summary>
        /// Built only by the injecting constructor. It gets a send delegate over messageStream and
        /// a read-back delegate over the FMS settings. When it is null, CanSaveMyobSettings returns
        /// false and both save commands stay disabled.
        /// </summary>
        private readonly MyobExportTemplatePersistence myobTemplatePersistence;

        /// <summary>
        /// Set on the first OnNavigatedTo, so the period defaults to today only once and later
        /// navigations keep the user's chosen period.
        /// </summary>
        bool hasBegun = false;
        ReportDomain currentReportDomain;
        /// <summary>
        /// Reference data cached by OnNavigatedTo and read by LoadMappings, RunQuery, Normalise and
        /// FillTemplate. These fields stay null until navigation has run, so a query or mapping
        /// load before that fails.
        /// </summary>
        IEnumerable<Location> locations;
        IEnumerable<Division> divisions;
        IEnumerable<TimesheetActivity> activities;
        /// <summary>
        /// The one activity flagged IsClockOff; it is held apart from activities, which excludes
        /// it.
        /// </summary>
        TimesheetActivity clockOffActivity;
        /// <summary>
        /// Subsets of activities whose SystemCode is "PICKING" or "PACKING". RunQuery uses their
        /// ids to split piece-rate pay items into the picking, packing and piecework domains.
        /// </summary>
        IEnumerable<TimesheetActivity> pickingActivities;
        IEnumerable<TimesheetActivity> packingActivities;
        IEnumerable<TrayDefinition> definitions;
        IEnumerable<Cultivar> cultivars;
        IEnumerable<PunnetType> punnetTypes;
        const string templatePrefix = "myobExport";
        const string templatesKey = "reportTemplates";
        const string locationsMappingsKey = "locationMappings";
        const string divisionsMappingsKey = "divisionsMappings";
        const string activitiesMappingsKey = "activitiesMappings";
        const string myobJobsMappingsKey = "myobJobsMappings";

        const string stupidreportName = "MyCoolMyobExport.csv";
        const string stupidreportFolder = @"C:\Users\demo.user\Desktop\";

        public LoadingViewModel LoadingVM { get; }
        bool isLoading;
        Contractor currentContractor;
        bool isSavingMyobSettings;
        /// <summary>
        /// Placeholder tokens that FillTemplate replaces in a description template with activity,
        /// unit, rate, unit measure, location, division and job values.
        /// </summary>
        const string DESCRIPTION = "[Description]";
        const string UNIT = "[Unit]";
        const string RATE = "[Rate]";
        const string PAYTYPE = "[PayType]";
        const string LOCATION = "[Location]";
        const string DIVISION = "[Division]";
        const string JOB = "[Job]";
        /// <summary>
        /// Defaults used when no stored template exists, when a stored field is null, or when
        /// ResetTemplateCommand is run. For example, the picking default expands to "[Job] Picking
        /// $[Rate]".
        /// </summary>
        const string defaultPickingTemplate = "[Job] Picking $" + RATE;
        const string defaultPackingTemplate = "[Job] Packing " + UNIT;
        const string defaultPieceworkTemplate = "[Job] " + DESCRIPTION;
        const string defaultHourlyTemplate = DESCRIPTION;
        const string defaultEmployeeDetailsTemplate = "[Id]";
        #endregion

        #region Public Properties

        /// <summary>
        /// Filled by OnNavigatedTo from the contractor query. The view binds to it to pick
        /// CurrentContractor, which RunQuery requires.
        /// </summary>
        public ObservableCollection<Contractor> Contractors { get; private set; } =
            new ObservableCollection<Contractor>();
        #endregion

        #region Default Constructor

        /// <summary>
        /// Parameterless form. It sets up commands, period and serializer but no queries or
        /// persistence, so the save commands cannot execute and RunQueryCommand has no can-execute
        /// check.
        /// </summary>
        public WorkReportsViewModel()
        {
            periodVM = new PeriodViewModel();
            LoadingVM = new LoadingViewModel();
            CurrentReportDomain = ReportDomain.Totals;
            ResetTemplateCommand = new DelegateCommand<string>(ExecuteResetTemplateCommand);
            ResetMappingCommand = new DelegateCommand<IFieldMapping>(ExecuteResetMappingCommand);
            SaveMappingsCommand = new DelegateCommand(ExecuteSaveMappingsCommand, CanSaveMyobSettings);
            SaveTemplatesCommand = new DelegateCommand(ExecuteSaveTemplatesCommand, CanSaveMyobSettings);
            RunQueryCommand = new DelegateCommand(RunQuery);
            serializer = Yummy.Serialisation.Utils.GetSerializer(SerializationMethod.JsonOptim);
        }
        #endregion

        #region Public Constructor

        public WorkReportsViewModel(
             IMessageStream messageStream,
             IPayItemQuery payItemLiveQuery,
             IWorkQuery workQuery,
             IDivisionQuery divisionQuery,
             IEmployeeClient employeeQuery,
             IContractorQuery contractorQuery,
             FarmAppSettings appSettings,
             IAppConfig localUserConfig,
             ILocationQuery locationQuery,
             IPickingQuery pickingQuery,
             TrayDefinitionLocalQuery tdefQuery,
             IPerformanceQuery performanceQuery,
             ITrayPackingQuery packingQuery,
             Yummy.Packing.PunnetIssue.IPunnetIssueQuery punnetIssueQuery,
             IPunnetTypeQuery punnetTypeQuery,
             ICultivarQuery cultivarQuery)
        {
            this.messageStream = messageStream;
            this.payItemLiveQuery = payItemLiveQuery;
            this.workQuery = workQuery;
            this.employeeQuery = employeeQuery;
            this.contractorQuery = contractorQuery;
            this.appSettings = appSettings;
            // Settings are read through the query held by FarmAppSettings, so LoadMappings,
            // LoadTemplates and the persistence read-back all see the same settings source.
            this.appSettingsQuery = appSettings.AppSettingsQuery;
            this.localUserConfig = localUserConfig;
            this.locationQuery = locationQuery;
            this.pickingQuery = pickingQuery;
            this.tdefQuery = tdefQuery;
            this.performanceQuery = performanceQuery;
            this.packingQuery = packingQuery;
            this.punnetIssueQuery = punnetIssueQuery;
            this.punnetTypeQuery = punnetTypeQuery;
            this.cultivarQuery = cultivarQuery;
            this.divisionQuery = divisionQuery;
            CurrentReportDomain = ReportDomain.Totals;
            CurrentContractor = null;
            ResetTemplateCommand = new DelegateCommand<string>(ExecuteResetTemplateCommand);
            ResetMappingCommand = new DelegateCommand<IFieldMapping>(ExecuteResetMappingCommand);
            SaveMappingsCommand = new DelegateCommand(ExecuteSaveMappingsCommand, CanSaveMyobSettings);
            SaveTemplatesCommand = new DelegateCommand(ExecuteSaveTemplatesCommand, CanSaveMyobSettings);
            // RunQuery is guarded by CanRunQuery here, so the button is disabled while IsLoading
            // is true.
            RunQueryCommand = new DelegateCommand(RunQuery, CanRunQuery);
            periodVM = new PeriodViewModel();
            LoadingVM = new LoadingViewModel();
            serializer = Yummy.Serialisation.Utils.GetSerializer(SerializationMethod.JsonOptim);
            // The first delegate sends the save event through the message stream. The second reads
            // the FMS settings as of a given date and unwraps just the MyobExportTemplate. A
            // failed settings read becomes a failed ResultMessage that carries the original
            // message.
            myobTemplatePersistence = new MyobExportTemplatePersistence(
                saveEvent => messageStream.SendAsync(saveEvent),
                async asOf =>
                {
                    var settingsResult = await appSettingsQuery.GetFMSSettings(asOf);
                    return settingsResult.SuccessWithValue
                        ? ResultMessage<Yummy.App.MyobExportTemplate>.Succeed(settingsResult.Result.MyobExportTemplate)
                        : ResultMessage<Yummy.App.MyobExportTemplate>.Fail(settingsResult.Message);
                });

        }


        #endregion
        #region Public Properties


        public override string Title => "Myob export";
        public PeriodViewModel PeriodVM => periodVM;
        /// <summary>
        /// Raising RunQueryCommand.RaiseCanExecuteChanged in the setter lets the view re-evaluate
        /// CanRunQuery, so the run button tracks the loading state.
        /// </summary>
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                RunQueryCommand.RaiseCanExecuteChanged();
            }
        }

        string message;
        /// <summary>
        /// Status line for the view. Query progress, save results and load errors all write here,
        /// so the latest writer wins.
        /// </summary>
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public ReportDomain CurrentReportDomain
        {
            get => currentReportDomain;
            set
            {
                currentReportDomain = value;
                OnPropertyChanged(nameof(CurrentReportDomain));
            }
        }

        /// <summary>
        /// Lists every ReportDomain value in declaration order, for a selector bound to
        /// CurrentReportDomain.
        /// </summary>
        public IEnumerable<ReportDomain> ReportDomains
        {
            get => Enum.GetValues(typeof(ReportDomain)).Cast<ReportDomain>();
        }
        /// <summary>
        /// Template backing fields start from the defaults and are overwritten by LoadTemplates on
        /// navigation. Normalise reads these fields directly rather than the properties.
        /// </summary>
        string pickingDescriptionTemplate = defaultPickingTemplate;
        string packingDescriptionTemplate = defaultPackingTemplate;
        string pieceworkDescriptionTemplate = defaultPieceworkTemplate;
        string hourlyDescriptionTemplate = defaultHourlyTemplate;
        string employeeDetailsTemplate = defaultEmployeeDetailsTemplate;

        public Contractor CurrentContractor
        {
            get => currentContractor;
            set
            {
                currentContractor = value;
                OnPropertyChanged(nameof(CurrentContractor));
            }
        }

        public string PickingDescriptionTemplate
        {
            get => pickingDescriptionTemplate;
            set
            {
                pickingDescriptionTemplate = value;
                OnPropertyChanged(nameof(PickingDescriptionTemplate));
            }
        }

        public string PackingDescriptionTemplate
        {
            get => packingDescriptionTemplate;
            set
            {
                packingDescriptionTemplate = value;
                OnPropertyChanged(nameof(PackingDescriptionTemplate));
            }
        }

        public string PieceworkDescriptionTemplate
        {
            get => pieceworkDescriptionTemplate;
            set
            {
                pieceworkDescriptionTemplate = value;
                OnPropertyChanged(nameof(PieceworkDescriptionTemplate));
            }
        }

        public string HourlyDescriptionTemplate
        {
            get => hourlyDescriptionTemplate;
            set
            {
                hourlyDescriptionTemplate = value;
                OnPropertyChanged(nameof(HourlyDescriptionTemplate));
            }
        }

        public string EmployeeDetailsTemplate
        {
            get => employeeDetailsTemplate;
            set
            {
                employeeDetailsTemplate = value;
                OnPropertyChanged(nameof(EmployeeDetailsTemplate));
            }
        }

        /// <summary>
        /// Null until the first LoadMappings, which creates them once and then clears and refills
        /// them on each navigation. saveMyobExportTemplate and FillTemplate enumerate them, so they
        /// need LoadMappings to have run.
        /// </summary>
        public ObservableCollection<ReportFieldMapping<int>> LocationMappings { get; private set; }
        public ObservableCollection<ReportFieldMapping<string>> DivisionMappings { get; private set; }
        public ObservableCollection<ActivityMapping> ActivityMappings { get; private set; }

        public DelegateCommand<string> ResetTemplateCommand { get; private set; }
        public DelegateCommand<IFieldMapping> ResetMappingCommand { get; private set; }
        public DelegateCommand SaveMappingsCommand { get; private set; }
        public DelegateCommand SaveTemplatesCommand { get; private set; }
        public DelegateCommand RunQueryCommand { get; private set; }

        /// <summary>
        /// The private setter refreshes both save commands, so neither can start while a save is in
        /// progress.
        /// </summary>
        public bool IsSavingMyobSettings
        {
            get => isSavingMyobSettings;
            private set
            {
                isSavingMyobSettings = value;
                OnPropertyChanged(nameof(IsSavingMyobSettings));
                SaveMappingsCommand.RaiseCanExecuteChanged();
                SaveTemplatesCommand.RaiseCanExecuteChanged();
            }
        }

        bool CanSaveMyobSettings()
        {
            return !IsSavingMyobSettings && myobTemplatePersistence != null;
        }

        /// <summary>
        /// The string parameter comes from the view's command parameter. Only the five listed names
        /// reset a template; any other value, including null, changes nothing.
        /// </summary>
        void ExecuteResetTemplateCommand(string type)
        {
            switch (type)
            {
                case "Picking":
                    PickingDescriptionTemplate = defaultPickingTemplate;
                    break;
                case "Packing":
                    PackingDescriptionTemplate = defaultPackingTemplate;
                    break;
                case "Hourly":
                    HourlyDescriptionTemplate = defaultHourlyTemplate;
                    break;
                case "Piecework":
                    PieceworkDescriptionTemplate = defaultPieceworkTemplate;
                    break;
                case "Employee":
                    EmployeeDetailsTemplate = defaultEmployeeDetailsTemplate;
                    break;
            }
        }

        /// <summary>
        /// Clearing Mapping to null drops the entry on the next save, because
        /// saveMyobExportTemplate keeps only non-blank mappings.
        /// </summary>
        void ExecuteResetMappingCommand(IFieldMapping mapping)
        {
            if (mapping != null) mapping.Mapping = null;
        }

        /// <summary>
        /// Both save commands run the same full save: mappings and templates are stored together as
        /// one MyobExportTemplate.
        /// </summary>
        async void ExecuteSaveMappingsCommand()
        {
            await SaveMyobExportTemplateWithStatus();
        }

        async void ExecuteSaveTemplatesCommand()
        {
            await SaveMyobExportTemplateWithStatus();
        }

        /// <summary>
        /// IsSavingMyobSettings is set before the await and cleared in finally, so the commands are
        /// re-enabled whether the save succeeds, fails with a result, or throws.
        /// </summary>
        async Task SaveMyobExportTemplateWithStatus()
        {
            IsSavingMyobSettings = true;
            Message = "Saving MYOB mappings...";
            try
            {
                var result = await saveMyobExportTemplate();
                Message = result.Success
                    ? "MYOB mappings saved."
                    : "MYOB mapping save failed: " + result.Message;
            }
            catch (Exception ex)
            {
                Message = "MYOB mapping save failed: " + ex.Message;
            }
            finally
            {
                IsSavingMyobSettings = false;
            }
        }

        /// <summary>
        /// Builds one MyobExportTemplate from the five templates plus four serialized dictionaries.
        /// Mappings that are null, empty or whitespace are left out, so an entry reset in the view
        /// is removed from storage.
        /// </summary>
        Task<ResultMessage> saveMyobExportTemplate()
        {
            var locs = LocationMappings.Where(a => !string.IsNullOrWhiteSpace(a.Mapping)).ToDictionary(a => a.Key, a => a.Mapping);
            var divs = DivisionMappings.Where(a => !string.IsNullOrWhiteSpace(a.Mapping)).ToDictionary(a => a.Key, a => a.Mapping);
            // Each activity contributes two independent entries keyed by ActivityId: its
            // description mapping and its MYOB job mapping. Either one may be present without the
            // other.
            var activitiesDict = ActivityMappings.Where(a => !string.IsNullOrWhiteSpace(a.DescriptionMapping.Mapping)).ToDictionary(a => a.ActivityId, a => a.DescriptionMapping.Mapping);
            var activitiesJobDict = ActivityMappings.Where(a => !string.IsNullOrWhiteSpace(a.JobMapping.Mapping)).ToDictionary(a => a.ActivityId, a => a.JobMapping.Mapping);
            var template = new Yummy.App.MyobExportTemplate(
                PickingDescriptionTemplate,
                PackingDescriptionTemplate,
                PieceworkDescriptionTemplate,
                HourlyDescriptionTemplate,
                EmployeeDetailsTemplate,
                serializer.SerializeToString(locs),
                serializer.SerializeToString(divs),
                serializer.SerializeToString(activitiesDict),
                serializer.SerializeToString(activitiesJobDict));
            // The template as a whole is saved in the form the settings read it back in (SettingTool's
            // object form), so the persistence layer can compare it against what it reads back.
            var templJson = Yummy.App.SettingTool.ToSettingString(template);
            return myobTemplatePersistence.SaveAndVerifyAsync(template, templJson);
        }

        bool CanRunQuery()
        {
            return !IsLoading;
        }

        /// <summary>
        /// IsLoading is set first so the command disables at once. The early return for a missing
        /// contractor resets it before returning.
        /// </summary>
        async void RunQuery()
        {
            IsLoading = true;
            var period = periodVM.DateRange;


            if (CurrentContractor == null)
            {
                Message = "Select an employer";
                IsLoading = false;
                return;
            }

            // Activity id arrays are snapshotted from the lists loaded by OnNavigatedTo, so a
            // query run before navigation finishes has nothing to read.
            var contractorId = currentContractor.Id;
            var packingIds = packingActivities.Select(a => a.Id).ToArray();
            var pickingIds = pickingActivities.Select(a => a.Id).ToArray();
            var reportFolder = appSettings.OutputFolder;
            Message = "Please wait....";

            try
            {
                var items = await payItemLiveQuery.GetPayItemsAsync(period.StartDate, period.EndDate, contractorId);
                // Totals keeps every item and Hourly keeps PayItemTypeId 1. Picking, Packing and
                // Piecework split items with type 2 or 3 by activity id, with a null ActivityId
                // tested as -1. Piecework is whatever is in neither the picking nor the packing
                // list, so items with no activity land there. An unlisted domain yields no rows.
                IEnumerable<PayItem> source = CurrentReportDomain switch
                {
                    ReportDomain.Totals => items,
                    ReportDomain.Hourly => items.Where(a => a.PayItemTypeId == 1),
                    ReportDomain.Picking => items.Where(a => (a.PayItemTypeId == 2 || a.PayItemTypeId == 3) && pickingIds.Contains(a.ActivityId ?? -1)),
                    ReportDomain.Packing => items.Where(a => (a.PayItemTypeId == 2 || a.PayItemTypeId == 3) && packingIds.Contains(a.ActivityId ?? -1)),
                    ReportDomain.Piecework => items.Where(a => (a.PayItemTypeId == 2 || a.PayItemTypeId == 3) && (!packingIds.Contains(a.ActivityId ?? -1) && !pickingIds.Contains(a.ActivityId ?? -1))),
                    _ => items.Where(a => false)
                };
                // Lower-case domain label used only in the output file name.
                var domain = CurrentReportDomain switch
                {
                    ReportDomain.Totals => "totals",
                    ReportDomain.Hourly => "hourly",
                    ReportDomain.Picking => "picking",
                    ReportDomain.Packing => "packing",
                    ReportDomain.Piecework => "piecework",
                    _ => "unknown",
                };
                // Normalise collapses duplicate pay lines and builds descriptions;
                // GroupAndSortItems then merges lines that end up with the same date, employee,
                // category and job.
                var myobItems = Normalise(source).ToArray();
                var csv = GroupAndSortItems(myobItems);

                // The name carries the domain and the period start and end as yyyyMMdd, so exports
                // for different domains or periods get different names.
                var fileName = $"FMS-MYOB import {domain} {period.StartDate:yyyyMMdd}-{period.EndDate:yyyyMMdd}.csv";
                var outputFile = await ReportWork.MyobExportCSV(csv, fileName, reportFolder);

                // UseShellExecute = true opens the written CSV with whatever program the shell
                // associates with the file type.
                Process.Start(
                    new ProcessStartInfo(outputFile)
                    {
                        UseShellExecute = true
                    });
                Message = "Ok";
                IsLoading = false;
            }
            catch (Exception ex)
            {
                IsLoading = false;
                Message = "Error: " + ex.Message;
            }

        }

        /// <summary>
        /// The seven reference queries start together and are awaited with Task.WhenAll. Each
        /// result is then read from its finished task.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            base.OnNavigatedTo();

            var locsTask = locationQuery.GetAllAsync();
            var divTask = divisionQuery.GetAllAsync();
            var actTask = workQuery.GetActivitiesAsync();
            var defTask = tdefQuery.GetAllAsync();
            var cultivarsTask = cultivarQuery.GetAllAsync();
            var punnetTypesTask = punnetTypeQuery.GetAllAsync();
            var conTask = contractorQuery.GetAllAsync();
            await Task.WhenAll(locsTask, divTask, actTask, defTask, cultivarsTask, punnetTypesTask, conTask);
            locations = await locsTask;
            divisions = await divTask;
            var acts = await actTask;
            // Clock-off is excluded, and the rest are sorted by DivisionCode, then Description.
            // This order is the order of ActivityMappings in the view.
            activities = acts.Where(a => !a.IsClockOff)
                .OrderBy(a => a.DivisionCode)
                .ThenBy(a => a.Description).ToArray();
            acts = await actTask;
            // First throws if no activity is flagged IsClockOff, so the activity list must contain
            // one.
            clockOffActivity = acts.First(a => a.IsClockOff);
            pickingActivities = activities.Where(a => a.SystemCode == "PICKING").ToArray();
            packingActivities = activities.Where(a => a.SystemCode == "PACKING").ToArray();

            definitions = await defTask;
            cultivars = await cultivarsTask;
            punnetTypes = await punnetTypesTask;
            var cons = await conTask;
            Contractors.Clear();
            foreach (var c in cons)
            {
                Contractors.Add(c);
            }
            // Prefers the first internal contractor; if there is none, the first in the list; if
            // the list is empty, null, which RunQuery reports as "Select an employer".
            CurrentContractor = Contractors.FirstOrDefault(a => a.IsInternal) ?? Contractors.FirstOrDefault();

            // Mappings are built from the reference data loaded above, so this must follow it.
            // Templates are loaded after the mappings.
            await LoadMappings();
            await LoadTemplates();
            if (!hasBegun)
            {
                hasBegun = true;
                // Sets the period only when PeriodViewModel is not busy, so a period change
                // already under way is not overwritten.
                if (!periodVM.IsWorking)
                {
                    periodVM.SetPeriod(DateTime.Today, DateTime.Today);
                }
            }
        }

        /// <summary>
        /// Three sources in order. FMS settings as of today win when they hold a template, with
        /// each null field falling back to its default. Otherwise the "reportTemplates" JSON
        /// dictionary in local user config is used, with missing keys defaulted. If that is blank,
        /// every template gets its default.
        /// </summary>
        async Task LoadTemplates()
        {
            var settingsResult = await appSettingsQuery.GetFMSSettings(DateTime.Today);
            if (settingsResult.SuccessWithValue && settingsResult.Result.MyobExportTemplate != null)
            {
                var template = settingsResult.Result.MyobExportTemplate;
                PickingDescriptionTemplate = template.PickingDescriptionTemplate ?? defaultPickingTemplate;
                PackingDescriptionTemplate = template.PackingDescriptionTemplate ?? defaultPackingTemplate;
                PieceworkDescriptionTemplate = template.PieceworkDescriptionTemplate ?? defaultPieceworkTemplate;
                HourlyDescriptionTemplate = template.HourlyDescriptionTemplate ?? defaultHourlyTemplate;
                EmployeeDetailsTemplate = template.EmployeeDetailsTemplate ?? defaultEmployeeDetailsTemplate;
                return;
            }

            var templatesJson = localUserConfig.Get(templatesKey);
            if (string.IsNullOrWhiteSpace(templatesJson))
            {
                PickingDescriptionTemplate = defaultPickingTemplate;
                PackingDescriptionTemplate = defaultPackingTemplate;
                PieceworkDescriptionTemplate = defaultPieceworkTemplate;
                HourlyDescriptionTemplate = defaultHourlyTemplate;
                EmployeeDetailsTemplate = defaultEmployeeDetailsTemplate;
                return;
            }

            var templates = serializer.Deserialize<Dictionary<string, string>>(templatesJson);
            PickingDescriptionTemplate = templates.TryGetValue("PickingDescriptionTemplate", out var pickingTemplate) ? pickingTemplate : defaultPickingTemplate;
            PackingDescriptionTemplate = templates.TryGetValue("PackingDescriptionTemplate", out var packingTemplate) ? packingTemplate : defaultPackingTemplate;
            HourlyDescriptionTemplate = templates.TryGetValue("HourlyDescriptionTemplate", out var hourlyTemplate) ? hourlyTemplate : defaultHourlyTemplate;
            PieceworkDescriptionTemplate = templates.TryGetValue("PieceworkDescriptionTemplate", out var pieceworkTemplate) ? pieceworkTemplate : defaultPieceworkTemplate;
            EmployeeDetailsTemplate = templates.TryGetValue("EmployeeDetailsTemplate", out var employeeTemplate) ? employeeTemplate : defaultEmployeeDetailsTemplate;
        }

        /// <summary>
        /// Each mapping string is taken from the current FMS template when it is non-null, else
        /// from the matching local user config key. A missing source gives an empty dictionary. A
        /// failed settings read sets Message but still continues with the local fallback.
        /// </summary>
        async Task LoadMappings()
        {
            if (LocationMappings == null) LocationMappings = new ObservableCollection<ReportFieldMapping<int>>();
            if (DivisionMappings == null) DivisionMappings = new ObservableCollection<ReportFieldMapping<string>>();
            if (ActivityMappings == null) ActivityMappings = new ObservableCollection<ActivityMapping>();

            var settingsResult = await appSettingsQuery.GetFMSSettings(DateTime.Today);
            if (!settingsResult.Success)
            {
                Message = "Could not load current MYOB mappings: " + settingsResult.Message;
            }
            // The null-conditional chain covers a failed result with no value, so the local config
            // keys are used instead.
            var currentTemplate = settingsResult?.Result?.MyobExportTemplate;
            var locsJson = currentTemplate?.LocationMappingString ?? localUserConfig.Get(locationsMappingsKey);
            var divsJson = currentTemplate?.DivisionMappingString ?? localUserConfig.Get(divisionsMappingsKey);
            var actJson = currentTemplate?.ActivityMappingString ?? localUserConfig.Get(activitiesMappingsKey);
            var jobsJson = currentTemplate?.JobMappingString ?? localUserConfig.Get(myobJobsMappingsKey);

            var locsDict = locsJson == null ? new Dictionary<int, string>() : serializer.Deserialize<Dictionary<int, string>>(locsJson);
            var divsDict = divsJson == null ? new Dictionary<string, string>() : serializer.Deserialize<Dictionary<string, string>>(divsJson);
            var actJsonDict = actJson == null ? new Dictionary<int, string>() : serializer.Deserialize<Dictionary<int, string>>(actJson);
            var jobsJsonDict = jobsJson == null ? new Dictionary<int, string>() : serializer.Deserialize<Dictionary<int, string>>(jobsJson);
            LocationMappings.Clear();
            DivisionMappings.Clear();
            ActivityMappings.Clear();

            // One row is built per known location, division and activity, not per stored entry. A
            // stored entry for an id that is no longer loaded is not shown, and ids with no entry
            // get a null mapping.
            foreach (var loc in locations)
            {
                locsDict.TryGetValue(loc.Id, out var mapping);
                LocationMappings.Add(new ReportFieldMapping<int>(loc.Id, loc.LocationName, mapping));
            }
            foreach (var div in divisions)
            {
                divsDict.TryGetValue(div.DivisionCode, out var mapping);
                DivisionMappings.Add(new ReportFieldMapping<string>(div.DivisionCode, div.Name, mapping));
            }
            foreach (var act in activities)
            {
                actJsonDict.TryGetValue(act.Id, out var descMapping);
                jobsJsonDict.TryGetValue(act.Id, out var jobMapping);
                // divGroup is the activity's DivisionCode only when that code matches a loaded
                // division; otherwise no " : code" part is added to the label.
                var divGroup = divisions.FirstOrDefault(a => act.DivisionCode == a.DivisionCode)?.DivisionCode;

                // The category suffix is skipped when Category is blank or equals the division's
                // Name. For example, Description "Pick", code "D1", Category "Pruning" under a
                // division named "Orchard" gives the label "Pick : D1 [Pruning]".
                var divCat = string.IsNullOrWhiteSpace(act.Category) || act.Category == divisions.FirstOrDefault(x => x.DivisionCode == act.DivisionCode)?.Name ? string.Empty : $" [{act.Category}]";
                ActivityMappings.Add(new ActivityMapping(act.Id,
                    act.Description + (string.IsNullOrWhiteSpace(divGroup) ? string.Empty : " : " + divGroup) + divCat,
                    descMapping, jobMapping
                     ));
            }
            // The collections were cleared and refilled in place, but they are re-announced as
            // well, because the first call on a navigation replaced null with new instances.
            OnPropertyChanged(nameof(LocationMappings));
            OnPropertyChanged(nameof(DivisionMappings));
            OnPropertyChanged(nameof(ActivityMappings));
        }

        /// <summary>
        /// Second-pass merge after Normalise. Lines that differ in rate or location but produce the
        /// same description and job for one employee on one date are summed. For example, units 3
        /// and 4.5 become one line of 7.5. Output is ordered by date, then employee.
        /// </summary>
        IEnumerable<MyobReportItem> GroupAndSortItems(IEnumerable<MyobReportItem> items)
        => items.GroupBy(a => new { a.Date, a.EmployeeId, a.PayrollCategory, a.Job })
            .Select(a => new MyobReportItem(
                a.Key.Date, a.Key.EmployeeId, a.Key.PayrollCategory, a.Sum(b => b.Units), a.Key.Job))
            .OrderBy(a => a.Date).ThenBy(a => a.EmployeeId).ToArray();

        /// <summary>
        /// Aggregates and normalise raw paydata to minimise the report data
        /// </summary>
        public IEnumerable<MyobReportItem> Normalise(IEnumerable<PayItem> payitems)
        {
            // The first pass groups by every field that can change the description (date, type,
            // activity, employee, location, unit name, unit measure and rate) and sums Quantity
            // per group. Null quantities count as zero in the sum.
            var aggregated = payitems.GroupBy(a => new
            {
                a.WorkDate,
                a.PayItemTypeId,
                a.ActivityId,
                a.EmployeeId,
                a.LocationId,
                a.UnitName,
                a.UnitMeasure,
                a.Rate
            })
                .Select((a) => new
                {
                    a.Key.WorkDate,
                    a.Key.PayItemTypeId,
                    a.Key.ActivityId,
                    a.Key.EmployeeId,
                    a.Key.LocationId,
                    a.Key.UnitName,
                    a.Key.UnitMeasure,
                    a.Key.Rate,
                    Quantity = a.Sum(b => b.Quantity)
                }).ToArray();

            var aggitems = new List<MyobReportItem>(aggregated.Length);
            foreach (var payItem in aggregated)
            {
                // The lookups are linear searches over the cached lists. A pay item with an
                // unknown activity or location gets null here, and FillTemplate then substitutes
                // its fallback text.
                var activity = activities
                    .FirstOrDefault(a => a.Id == payItem.ActivityId);
                var division = divisions
                    .FirstOrDefault(a => a.DivisionCode == activity?.DivisionCode);
                var location = locations
                    .FirstOrDefault(a => a.Id == payItem.LocationId);
                // The MYOB job comes from the in-view ActivityMappings, not from stored settings.
                // Unsaved edits therefore show up in the export, and an activity with no job gets
                // an empty string.
                var myobJob = ActivityMappings.FirstOrDefault(a => a.ActivityId == activity?.Id)?.JobMapping.Mapping ?? string.Empty;
                // Type 1 uses the hourly template. Types 2 and 3 pick the picking, packing or piecework
                // template by the activity's SystemCode. Any other type falls back to the hourly
                // template.
                var template = payItem.PayItemTypeId == 1 ? hourlyDescriptionTemplate :
                    (payItem.PayItemTypeId == 2 || payItem.PayItemTypeId == 3) ? (activity is { SystemCode: "PICKING" } ? pickingDescriptionTemplate :
                        activity is { SystemCode: "PACKING" } ? packingDescriptionTemplate : pieceworkDescriptionTemplate) : hourlyDescriptionTemplate;

                // Types 2 and 3 under an activity with no matching SystemCode use the piecework
                // template.
                var finalDescription = FillTemplate(template,
                    activity, division, location, payItem.UnitName, payItem.UnitMeasure, payItem.Rate);

                // WorkDate.Value requires every pay item to carry a date. Quantity is converted
                // from decimal to the double units field of MyobReportItem.
                aggitems.Add(new MyobReportItem(payItem.WorkDate.Value, payItem.EmployeeId,
                    finalDescription, (double)(payItem.Quantity ?? 0.0m), myobJob));

            }

            return aggitems;
        }

        /// <summary>
        /// Fills a copy of the template in a StringBuilder. Each token gets the user's mapping when
        /// one is set, otherwise the record's own name, otherwise fixed fallback text. Unit name
        /// and unit measure are inserted as given, and a null value removes its token.
        /// </summary>
        string FillTemplate(string template, Yummy.Work.TimesheetActivity? activity, Yummy.List.Division? division, Location? location,
            string unitName, string unitMeasure, decimal? rate)
        {
            var sb = new StringBuilder(
                template,
                128);
            var activityMapping = ActivityMappings.FirstOrDefault(a => a.ActivityId == activity?.Id)?.DescriptionMapping.Mapping;
            var actDesc = activityMapping ?? activity?.Description ?? "Unknown picking activity";
            // The division mapping is looked up by the activity's DivisionCode, while the name
            // fallback uses the division passed in, which Normalise also resolved from that code.
            var divMapping = DivisionMappings.FirstOrDefault(a => a.Key == activity?.DivisionCode)?.Mapping;
            var divName = divMapping ?? division?.Name ?? "Unknown division";
            var locMapping = LocationMappings.FirstOrDefault(a => a.Key == (location?.Id))?.Mapping;
            var locName = locMapping ?? location?.LocationName
                ?? "Unknown picking location";
            var myobJobMapping = ActivityMappings.FirstOrDefault(a => a.ActivityId == activity?.Id)?.JobMapping.Mapping ?? string.Empty;

            // Replacements run in this order, so token text that appears inside an earlier
            // substituted value is itself replaced by a later step.
            sb.Replace(DESCRIPTION, actDesc);
            sb.Replace(DIVISION, divName);
            sb.Replace(LOCATION, locName);
            // The rate is formatted with N2 under the current culture. For example, 1.5 becomes
            // "1.50", so "[Job] Picking $[Rate]" with job "J1" gives "J1 Picking $1.50". A null
            // rate gives "Unknown rate".
            sb.Replace(RATE, rate?.ToString("N2") ?? "Unknown rate");
            sb.Replace(UNIT, unitName);
            sb.Replace(PAYTYPE, unitMeasure);
            sb.Replace(JOB, myobJobMapping);
            return sb.ToString();
        }
        #endregion
    }
}
