/*
 * Backs an employee's employment history screen. Load fetches employment records and dated
 * pay-condition rows ("vars") through the employee query, normalises open-ended records for
 * display, and fills the observable collections. From the same data it builds warnings, a single
 * primary attention item and a combined timeline. Editor state lives in flags and date/text
 * properties that the Open/Execute methods fill and ReadInput/ReadVarInput turn into commands.
 * Employee-level writes go through the message stream in SendAndReload or the combined repair
 * path, which clear the editors, discard deep-scan results and call Load again. An optional
 * deep-scan query reports findings for this farm and linked Host workplaces; with a commander and
 * a home organisation code, it can queue Host repair commands and poll them to completion.
 */
using Talredex.Client;
using Talredex.Workplace.Employment;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Yummy.Contractors;
using Yummy.Employees;
using EmploymentRecord = Talredex.Workplace.EmploymentRecord;
using EmploymentVars = Talredex.Workplace.EmploymentVars;
using Yummy.Employees.Employment;
using Yummy.Types;
using Yummy.Work.Reporting;

namespace ZensaRix.People.Employees
{
    public class EmployeeEmploymentHistoryVM : BindableBase
    {
        private readonly IEmployeeQuery employeeQuery;
        private readonly IMessageStream mediator;
        private readonly IEmployeeEmploymentDeepScanQuery deepScanQuery;
        private readonly Commander commander;
        /// <summary>
        /// Source organisation for queued Host repair commands. When it is null or blank,
        /// PrepareLinkedHostRepair prepares no repair targets at all.
        /// </summary>
        private readonly string homeOrganisationCode;
        /// <summary>
        /// Both permission flags are fixed at construction and read by the CanExecute lambdas, so a
        /// change in permissions needs a new view model rather than a property change.
        /// </summary>
        private readonly bool canModifyEmployment;
        private readonly bool canModifyPay;
        /// <summary>
        /// Set only after GetEmploymentHistory succeeds, and reset by Clear. While it is null,
        /// every write and scan method returns early, so a failed load leaves the screen read-only.
        /// </summary>
        private int? employeeId;
        /// <summary>
        /// Id of the load in flight. Load sets it before awaiting and drops the response if a later
        /// Load or a Clear has replaced it, so a slow response for an earlier employee cannot
        /// overwrite the current one.
        /// </summary>
        private int? loadingId;
        /// <summary>
        /// Legacy employee details passed to Load. They supply a virtual record and virtual
        /// conditions when nothing is persisted, and default values for new editors.
        /// </summary>
        private OrgEmployeeDto fallbackEmployee;
        /// <summary>
        /// True only when the employment editor was opened from an advanced action. ExecuteSave
        /// then asks for historical-payroll confirmation; guided entry points skip the prompt.
        /// </summary>
        private bool manualEmploymentEditor;
        /// <summary>
        /// Same role as manualEmploymentEditor for the pay-conditions editor, read by
        /// ExecuteSaveVar.
        /// </summary>
        private bool manualPayEditor;
        private bool showHistory;
        private bool showAdvancedCorrections;
        private bool isChoosingEmployerChange;
        private bool isChoosingConditionsChange;
        private bool isDeepScanning;
        private string deepScanSummary;
        /// <summary>
        /// Last completed deep scan, kept even when no repair targets were found.
        /// ExecuteMaterializeLegacyEmployment reads its scan time, and ExecuteRepairLinkedHosts
        /// reads its worker id.
        /// </summary>
        private EmployeeEmploymentDeepScanPayload latestDeepScan;
        private string linkedHostRepairSummary;
        private bool isRepairingLinkedHosts;
        private string linkedHostRepairProgress;
        private string statusMessage;
        private string feedbackMessage;
        private string timelineWarningMessage;
        /// <summary>
        /// Action and date behind the attention banner. BuildPrimaryAttention or
        /// ApplyDeepScanAttention sets them, and ExecuteEmploymentAttention dispatches on the
        /// action.
        /// </summary>
        private EmploymentAttentionAction primaryAttentionAction;
        private DateTime? primaryAttentionDate;
        private string primaryAttentionTitle;
        private string primaryAttentionMessage;
        private string primaryAttentionActionText;
        /// <summary>
        /// Combined employment-and-pay command that TryPrepareEmploymentStartRepair proposes
        /// instead of saving conditions directly. ExecuteRepairEmploymentAndSaveConditions sends it
        /// only after the user confirms it.
        /// </summary>
        private IYummyCommand pendingConditionsRepair;
        private string employmentRepairMessage;
        private string employmentRepairActionText;
        private EmploymentVarsVM selectedVar;
        private EmploymentRecordVM selectedRecord;
        private bool isAdding;
        private bool isTerminating;
        private bool isChangingStart;
        private bool isFixingContractor;
        private bool isAddingVar;
        private bool isEditingVar;
        private bool isChangingVarDate;
        /// <summary>
        /// Parsed rate and the raw text are kept in step by their two setters. The validity flag
        /// records whether the last text parsed, so a failed parse keeps the previous number but
        /// still blocks saving.
        /// </summary>
        private decimal? varHourlyRateBase;
        private string varHourlyRateBaseInput;
        private List<Contractor> contractors = new List<Contractor>();
        private List<EmploymentBasis> employmentBases = new List<EmploymentBasis>();
        private List<TaxTableType> taxTypes = new List<TaxTableType>();
        private List<ClassificationLevel> classificationLevels = new List<ClassificationLevel>();
        /// <summary>
        /// Repair work prepared from the latest deep scan, one entry per Host and required date.
        /// While it is empty, CanRepairLinkedHosts is false.
        /// </summary>
        private HostRepairTarget[] hostRepairTargets = Array.Empty<HostRepairTarget>();

        /// <summary>
        /// These dates are plain auto-properties without change notification. Code that assigns
        /// them calls RaiseEditorProperties or RaiseVarEditorProperties afterwards so bindings
        /// refresh together.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.Today;
        public DateTime NewStartDate { get; set; } = DateTime.Today;
        public DateTime TerminationDate { get; set; } = DateTime.Today;
        public DateTime VarEffectiveDate { get; set; } = DateTime.Today;
        public DateTime VarNewEffectiveDate { get; set; } = DateTime.Today;
        private bool varHourlyRateBaseInputIsValid = true;

        /// <summary>
        /// Only the employee query and the message stream are required. Without a deep-scan query
        /// the Scan command stays disabled, and without a commander or home organisation code Host
        /// repair is never offered.
        /// </summary>
        public EmployeeEmploymentHistoryVM(
            IEmployeeQuery employeeQuery,
            IMessageStream mediator,
            IEmployeeEmploymentDeepScanQuery deepScanQuery = null,
            Commander commander = null,
            string homeOrganisationCode = null,
            bool canModifyEmployment = false,
            bool canModifyPay = false)
        {
            this.employeeQuery = employeeQuery;
            this.mediator = mediator;
            this.deepScanQuery = deepScanQuery;
            this.commander = commander;
            this.homeOrganisationCode = homeOrganisationCode;
            this.canModifyEmployment = canModifyEmployment;
            this.canModifyPay = canModifyPay;
            Records = new ObservableCollection<EmploymentRecordVM>();
            Vars = new ObservableCollection<EmploymentVarsVM>();
            Contractors = new ObservableCollection<Contractor>();
            EmploymentBasisOptions = new ObservableCollection<string>();
            ClassificationLevelOptions = new ObservableCollection<string>();
            TaxTypeOptions = new ObservableCollection<string>();

            // Advanced path: passing true marks the editor as manual, so saving an entry that
            // reaches back into payslipped history asks for confirmation.
            AddCommand = new DelegateCommand(
                () => ExecuteAdd(isAdvancedManualAction: true),
                () => canModifyEmployment && canModifyPay);
            // CanUseSelectedRecord excludes virtual fallback records and the add editor, so
            // terminating, changing the start or fixing the contractor only ever applies to a
            // persisted record.
            TerminateCommand = new DelegateCommand(ExecuteTerminate, () => canModifyEmployment && CanUseSelectedRecord());
            ChangeStartCommand = new DelegateCommand(ExecuteChangeStart, () => canModifyEmployment && canModifyPay && CanUseSelectedRecord());
            FixContractorCommand = new DelegateCommand(
                () => ExecuteFixContractor(isAdvancedManualAction: true),
                () => canModifyEmployment && CanUseSelectedRecord());
            // Deleting also needs both permissions and a selected record with no payslips.
            DeleteCommand = new DelegateCommand(
                ExecuteDelete,
                () => canModifyEmployment && canModifyPay && CanDeleteSelectedRecord());
            // CanSaveEditor depends on which editor is open, so RaiseEditorProperties re-queries
            // it whenever editor state changes.
            SaveCommand = new DelegateCommand(ExecuteSave, CanSaveEditor);
            ClearCommand = new DelegateCommand(ClearEditor);

            AddVarCommand = new DelegateCommand(
                () => ExecuteAddVar(isAdvancedManualAction: true),
                () => canModifyPay);
            EditVarCommand = new DelegateCommand(
                () => ExecuteEditVar(isAdvancedManualAction: true),
                () => canModifyPay && CanUseSelectedVar());
            ChangeVarDateCommand = new DelegateCommand(ExecuteChangeVarDate, () => canModifyPay && CanUseSelectedVar());
            DeleteVarCommand = new DelegateCommand(ExecuteDeleteVar, () => canModifyPay && CanUseSelectedVar());
            ClearVarRateCommand = new DelegateCommand(ExecuteClearVarRate, () => canModifyPay && CanClearSelectedVarRate());
            SaveVarCommand = new DelegateCommand(ExecuteSaveVar, () => canModifyPay);
            ClearVarCommand = new DelegateCommand(ClearVarEditor);
            ChangeConditionsCommand = new DelegateCommand(ExecuteChooseConditionsChange, () => canModifyPay);
            ChangeEmployerCommand = new DelegateCommand(ExecuteChooseEmployerChange, () => canModifyEmployment);
            // Guided counterpart of AddCommand: it closes the employer-change chooser and opens
            // the add editor without the manual confirmation flag.
            BeginNewEmploymentCommand = new DelegateCommand(() =>
            {
                IsChoosingEmployerChange = false;
                ExecuteAdd(isAdvancedManualAction: false);
            }, () => canModifyEmployment && canModifyPay);
            // Guided contractor correction for the selected record. Unlike FixContractorCommand,
            // saving it never prompts about historical payroll.
            CorrectCurrentEmploymentCommand = new DelegateCommand(() =>
            {
                IsChoosingEmployerChange = false;
                ExecuteFixContractor(isAdvancedManualAction: false);
            }, () => canModifyEmployment && CanUseSelectedRecord());
            CancelEmployerChangeCommand = new DelegateCommand(() => IsChoosingEmployerChange = false);
            EndCurrentEmploymentCommand = new DelegateCommand(() =>
            {
                IsChoosingEmployerChange = false;
                ExecuteTerminate();
            }, () => canModifyEmployment && CanUseSelectedRecord());
            BeginNewConditionsCommand = new DelegateCommand(() => ExecuteBeginNewConditions(), () => canModifyPay);
            // Enabled only when current conditions exist and are persisted, because a fallback row
            // has nothing on the server to correct.
            CorrectCurrentConditionsCommand = new DelegateCommand(
                ExecuteCorrectCurrentConditions,
                () => canModifyPay && CurrentPayConditions != null && !CurrentPayConditions.IsVirtual);
            ClearCurrentConditionsRateCommand = new DelegateCommand(
                ExecuteClearCurrentConditionsRate,
                () => canModifyPay && HasCurrentCustomRate);
            CancelConditionsChangeCommand = new DelegateCommand(() => IsChoosingConditionsChange = false);
            // Sends the pending combined repair. It needs both permissions because the repair
            // changes the employment period and the conditions together.
            RepairEmploymentAndSaveConditionsCommand = new DelegateCommand(
                ExecuteRepairEmploymentAndSaveConditions,
                () => canModifyEmployment && canModifyPay);
            EmploymentAttentionCommand = new DelegateCommand(ExecuteEmploymentAttention, CanExecuteEmploymentAttention);
            ToggleHistoryCommand = new DelegateCommand(() => ShowHistory = !ShowHistory);
            // Scanning is blocked while a scan or a Host repair runs. IsDeepScanning and
            // IsRepairingLinkedHosts re-raise this command's CanExecute from their setters.
            DeepScanCommand = new DelegateCommand(ExecuteDeepScan, () => !IsDeepScanning && !IsRepairingLinkedHosts && deepScanQuery != null);
            RepairLinkedHostsCommand = new DelegateCommand(ExecuteRepairLinkedHosts, () => CanRepairLinkedHosts);
            CombinedTimeline = new ObservableCollection<EmployeeEmploymentTimelineItemVM>();
            DeepScanFindings = new ObservableCollection<EmployeeEmploymentScanFindingVM>();
        }

        public ObservableCollection<EmploymentRecordVM> Records { get; }
        public ObservableCollection<EmploymentVarsVM> Vars { get; }
        public ObservableCollection<Contractor> Contractors { get; }
        public ObservableCollection<string> EmploymentBasisOptions { get; }
        public ObservableCollection<string> ClassificationLevelOptions { get; }
        public ObservableCollection<string> TaxTypeOptions { get; }
        public ObservableCollection<EmployeeEmploymentTimelineItemVM> CombinedTimeline { get; }
        public ObservableCollection<EmployeeEmploymentScanFindingVM> DeepScanFindings { get; }
        /// <summary>
        /// Latest row whose date has arrived. Example: rows effective 1 Jan and 1 Jul with today 15
        /// Mar give the 1 Jan row. When every row lies in the future, it is null and the summary
        /// reads as unrecorded.
        /// </summary>
        private EmploymentVarsVM CurrentPayConditions => Vars
            .Where(item => item.EffectiveDate.Date <= DateTime.Today)
            .OrderByDescending(item => item.EffectiveDate)
            .FirstOrDefault();
        /// <summary>
        /// Both summaries follow SelectedRecord, not the newest record, so the SelectedRecord
        /// setter raises them.
        /// </summary>
        public string CurrentEmploymentTitle => SelectedRecord?.ContractorName ?? "Employment not recorded";
        public string CurrentEmploymentPeriod
        {
            get
            {
                if (SelectedRecord == null) return "No current employment period";
                return $"From {SelectedRecord.StartDate:d MMM yyyy}" +
                    (SelectedRecord.TerminationDate.HasValue ? $" to {SelectedRecord.TerminationDate.Value:d MMM yyyy}" : string.Empty);
            }
        }
        /// <summary>
        /// Depends on Vars and the date, not the selection. The SelectedVar setter raises it
        /// because Load assigns SelectedVar last, after Vars is rebuilt.
        /// </summary>
        public string CurrentConditions => CurrentPayConditions == null
            ? "No pay conditions recorded"
            : $"{CurrentPayConditions.EmploymentBasis} · {CurrentPayConditions.ClassificationLevel} · {CurrentPayConditions.TaxType}";
        /// <summary>
        /// The amount shown comes from the fallback employee's hourly rate, not from the row's
        /// custom base rate. HasCurrentCustomRate only adds the " · custom" marker.
        /// </summary>
        public string CurrentRate => FormatCurrentRate(fallbackEmployee?.PayRateHourly, HasCurrentCustomRate);
        /// <summary>
        /// True only for a persisted current row that carries its own base rate. A virtual fallback
        /// row never counts as custom.
        /// </summary>
        public bool HasCurrentCustomRate => CurrentPayConditions is { IsVirtual: false, HourlyRateBase: not null };

        /// <summary>
        /// Uses the current culture's currency format. Example: 25.5 with isCustom true gives
        /// "$25.50 per hour · custom" under an en-US culture; a null rate gives "Hourly rate
        /// unavailable" whatever the flag.
        /// </summary>
        internal static string FormatCurrentRate(decimal? hourlyRate, bool isCustom)
        {
            return hourlyRate.HasValue
                ? $"{hourlyRate.Value:C2} per hour" + (isCustom ? " · custom" : string.Empty)
                : "Hourly rate unavailable";
        }
        public bool ShowHistory
        {
            get => showHistory;
            set => SetProperty(ref showHistory, value);
        }

        public bool ShowAdvancedCorrections
        {
            get => showAdvancedCorrections;
            set => SetProperty(ref showAdvancedCorrections, value);
        }

        public bool IsChoosingEmployerChange
        {
            get => isChoosingEmployerChange;
            private set => SetProperty(ref isChoosingEmployerChange, value);
        }

        public bool IsChoosingConditionsChange
        {
            get => isChoosingConditionsChange;
            private set => SetProperty(ref isChoosingConditionsChange, value);
        }

        /// <summary>
        /// Besides the flag, the setter refreshes the Scan button text and the Scan command state,
        /// since both are derived from this value.
        /// </summary>
        public bool IsDeepScanning
        {
            get => isDeepScanning;
            private set
            {
                SetProperty(ref isDeepScanning, value);
                DeepScanCommand?.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(DeepScanButtonText));
            }
        }

        public string DeepScanButtonText => IsDeepScanning ? "Scanning..." : "Scan";

        /// <summary>
        /// HasDeepScanResult also depends on this text, so the setter raises it. Changes to the
        /// findings collection are raised separately by RunDeepScanAsync and
        /// InvalidateDeepScanResult.
        /// </summary>
        public string DeepScanSummary
        {
            get => deepScanSummary;
            private set
            {
                SetProperty(ref deepScanSummary, value);
                RaisePropertyChanged(nameof(HasDeepScanResult));
            }
        }

        /// <summary>
        /// True when there is either summary text or at least one finding, so a failed scan with
        /// only a message still shows the result panel.
        /// </summary>
        public bool HasDeepScanResult => !string.IsNullOrWhiteSpace(DeepScanSummary) || DeepScanFindings.Count > 0;

        public string LinkedHostRepairSummary
        {
            get => linkedHostRepairSummary;
            private set
            {
                SetProperty(ref linkedHostRepairSummary, value);
                RaisePropertyChanged(nameof(HasLinkedHostRepairSummary));
            }
        }

        public bool HasLinkedHostRepairSummary => !string.IsNullOrWhiteSpace(LinkedHostRepairSummary);
        /// <summary>
        /// Needs both permissions, a commander, no scan or repair in progress, and at least one
        /// prepared target. Every setter that touches one of these inputs raises this property and
        /// the repair command's CanExecute.
        /// </summary>
        public bool CanRepairLinkedHosts =>
            canModifyEmployment && canModifyPay && commander != null && !IsDeepScanning && !IsRepairingLinkedHosts &&
            hostRepairTargets.Length > 0;

        public bool IsRepairingLinkedHosts
        {
            get => isRepairingLinkedHosts;
            private set
            {
                SetProperty(ref isRepairingLinkedHosts, value);
                RaisePropertyChanged(nameof(CanRepairLinkedHosts));
                RaisePropertyChanged(nameof(RepairLinkedHostsButtonText));
                DeepScanCommand?.RaiseCanExecuteChanged();
                RepairLinkedHostsCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Counts distinct Hosts, not targets, because one Host can need repair from several dates.
        /// Example: targets for host A on two dates plus host B give "Repair 2 linked Hosts"; a
        /// single Host gives the singular text.
        /// </summary>
        public string RepairLinkedHostsButtonText
        {
            get
            {
                if (IsRepairingLinkedHosts) return "Repairing linked Hosts...";
                int hosts = hostRepairTargets.Select(target => (target.OrganisationCode, target.EmployerId)).Distinct().Count();
                return hosts == 1 ? "Repair linked Host" : $"Repair {hosts} linked Hosts";
            }
        }

        public string LinkedHostRepairProgress
        {
            get => linkedHostRepairProgress;
            private set
            {
                SetProperty(ref linkedHostRepairProgress, value);
                RaisePropertyChanged(nameof(HasLinkedHostRepairProgress));
            }
        }

        public bool HasLinkedHostRepairProgress => !string.IsNullOrWhiteSpace(LinkedHostRepairProgress);

        /// <summary>
        /// Null resets to the default caption "Employment History". Methods assign null when an
        /// operation ends, and the caption then returns.
        /// </summary>
        public string StatusMessage
        {
            get => statusMessage;
            private set
            {
                statusMessage = value ?? "Employment History";
                RaisePropertyChanged(nameof(StatusMessage));
            }
        }

        /// <summary>
        /// Raises on every assignment, even with an unchanged value, so setting the same message
        /// again still refreshes HasFeedbackMessage.
        /// </summary>
        public string FeedbackMessage
        {
            get => feedbackMessage;
            private set
            {
                feedbackMessage = value;
                RaisePropertyChanged(nameof(FeedbackMessage));
                RaisePropertyChanged(nameof(HasFeedbackMessage));
            }
        }

        public bool HasFeedbackMessage => !string.IsNullOrWhiteSpace(FeedbackMessage);

        /// <summary>
        /// Also raises HasEmploymentAttention, which combines warnings, attention and pending
        /// repair for the banner's visibility.
        /// </summary>
        public string TimelineWarningMessage
        {
            get => timelineWarningMessage;
            private set
            {
                timelineWarningMessage = value;
                RaisePropertyChanged(nameof(TimelineWarningMessage));
                RaisePropertyChanged(nameof(HasTimelineWarnings));
                RaisePropertyChanged(nameof(HasEmploymentAttention));
            }
        }

        public bool HasTimelineWarnings => !string.IsNullOrWhiteSpace(TimelineWarningMessage);
        public string PrimaryAttentionTitle
        {
            get => primaryAttentionTitle;
            private set
            {
                SetProperty(ref primaryAttentionTitle, value);
                RaisePropertyChanged(nameof(HasPrimaryAttention));
                RaisePropertyChanged(nameof(HasEmploymentAttention));
            }
        }

        public string PrimaryAttentionMessage
        {
            get => primaryAttentionMessage;
            private set => SetProperty(ref primaryAttentionMessage, value);
        }

        /// <summary>
        /// The action text is set after the action field in every attention path, so raising
        /// CanExecute here re-evaluates the command against the new action.
        /// </summary>
        public string PrimaryAttentionActionText
        {
            get => primaryAttentionActionText;
            private set
            {
                SetProperty(ref primaryAttentionActionText, value);
                EmploymentAttentionCommand?.RaiseCanExecuteChanged();
            }
        }

        public bool HasPrimaryAttention => !string.IsNullOrWhiteSpace(PrimaryAttentionTitle);

        public string EmploymentRepairMessage
        {
            get => employmentRepairMessage;
            private set
            {
                SetProperty(ref employmentRepairMessage, value);
                RaisePropertyChanged(nameof(HasPendingEmploymentRepair));
                RaisePropertyChanged(nameof(HasEmploymentAttention));
            }
        }

        public string EmploymentRepairActionText
        {
            get => employmentRepairActionText;
            private set => SetProperty(ref employmentRepairActionText, value);
        }

        /// <summary>
        /// Not raised directly. EmploymentRepairMessage is always assigned alongside
        /// pendingConditionsRepair, and its setter raises this property.
        /// </summary>
        public bool HasPendingEmploymentRepair => pendingConditionsRepair != null;
        public bool HasEmploymentAttention => HasPrimaryAttention || HasPendingEmploymentRepair;
        public bool HasRecords => Records.Count > 0;
        public bool HasVars => Vars.Count > 0;

        /// <summary>
        /// Selecting a row copies its values into the conditions editor fields through
        /// LoadSelectedVar, even while an editor is open. The current-conditions summaries are
        /// raised here because Load picks the selection after rebuilding Vars.
        /// </summary>
        public EmploymentVarsVM SelectedVar
        {
            get => selectedVar;
            set
            {
                selectedVar = value;
                RaisePropertyChanged(nameof(SelectedVar));
                LoadSelectedVar();
                RaiseVarCommandStates();
                RaisePropertyChanged(nameof(CurrentConditions));
                RaisePropertyChanged(nameof(CurrentRate));
                RaisePropertyChanged(nameof(HasCurrentCustomRate));
            }
        }

        /// <summary>
        /// Selecting a record loads its contractor and dates into the employment editor fields and
        /// re-evaluates every command that depends on a usable selected record.
        /// </summary>
        public EmploymentRecordVM SelectedRecord
        {
            get => selectedRecord;
            set
            {
                selectedRecord = value;
                RaisePropertyChanged(nameof(SelectedRecord));
                LoadSelectedRecord();
                RaiseCommandStates();
                RaisePropertyChanged(nameof(CurrentEmploymentTitle));
                RaisePropertyChanged(nameof(CurrentEmploymentPeriod));
            }
        }

        /// <summary>
        /// Each editor-mode setter raises IsEditorOpen, EditorTitle and EditorHelpText, which are
        /// all derived from the four flags.
        /// </summary>
        public bool IsAdding
        {
            get => isAdding;
            private set
            {
                isAdding = value;
                RaisePropertyChanged(nameof(IsAdding));
                RaisePropertyChanged(nameof(IsEditorOpen));
                RaisePropertyChanged(nameof(EditorTitle));
                RaisePropertyChanged(nameof(EditorHelpText));
            }
        }

        public bool IsTerminating
        {
            get => isTerminating;
            private set
            {
                isTerminating = value;
                RaisePropertyChanged(nameof(IsTerminating));
                RaisePropertyChanged(nameof(IsEditorOpen));
                RaisePropertyChanged(nameof(EditorTitle));
                RaisePropertyChanged(nameof(EditorHelpText));
            }
        }

        public bool IsChangingStart
        {
            get => isChangingStart;
            private set
            {
                isChangingStart = value;
                RaisePropertyChanged(nameof(IsChangingStart));
                RaisePropertyChanged(nameof(IsEditorOpen));
                RaisePropertyChanged(nameof(EditorTitle));
                RaisePropertyChanged(nameof(EditorHelpText));
            }
        }

        public bool IsFixingContractor
        {
            get => isFixingContractor;
            private set
            {
                isFixingContractor = value;
                RaisePropertyChanged(nameof(IsFixingContractor));
                RaisePropertyChanged(nameof(IsEditorOpen));
                RaisePropertyChanged(nameof(EditorTitle));
                RaisePropertyChanged(nameof(EditorHelpText));
            }
        }

        /// <summary>
        /// ClearEditor resets all four flags, and each Execute method clears before setting one, so
        /// at most one mode is on. The title and help checks follow the same order.
        /// </summary>
        public bool IsEditorOpen => IsAdding || IsTerminating || IsChangingStart || IsFixingContractor;

        public string EditorTitle
        {
            get
            {
                if (IsAdding) return "Add employment record";
                if (IsTerminating) return "Terminate employment";
                if (IsChangingStart) return "Change start date";
                if (IsFixingContractor) return "Fix contractor";
                return null;
            }
        }

        public string EditorHelpText
        {
            get
            {
                if (IsAdding)
                    return "A new employment preserves older history and establishes complete conditions from its start date.";
                if (IsTerminating)
                    return "Set the employee's final day with this Contractor. Earlier employment and conditions are preserved.";
                if (IsChangingStart)
                    return "Correct when the selected employment began. Conditions must remain valid within the corrected period.";
                if (IsFixingContractor)
                    return "Correct the Contractor recorded for the selected employment without creating a new employment.";
                return null;
            }
        }

        /// <summary>
        /// No change notification; RaiseEditorProperties raises it after editor methods assign it.
        /// </summary>
        public int? SelectedContractorId { get; set; }

        public bool IsAddingVar
        {
            get => isAddingVar;
            private set
            {
                isAddingVar = value;
                RaisePropertyChanged(nameof(IsAddingVar));
                RaisePropertyChanged(nameof(IsVarEditorOpen));
                RaisePropertyChanged(nameof(VarEditorTitle));
                RaisePropertyChanged(nameof(CanChooseVarEffectiveDate));
            }
        }

        public bool IsEditingVar
        {
            get => isEditingVar;
            private set
            {
                isEditingVar = value;
                RaisePropertyChanged(nameof(IsEditingVar));
                RaisePropertyChanged(nameof(IsVarEditorOpen));
                RaisePropertyChanged(nameof(VarEditorTitle));
                RaisePropertyChanged(nameof(CanChooseVarEffectiveDate));
            }
        }

        public bool IsChangingVarDate
        {
            get => isChangingVarDate;
            private set
            {
                isChangingVarDate = value;
                RaisePropertyChanged(nameof(IsChangingVarDate));
                RaisePropertyChanged(nameof(IsVarEditorOpen));
                RaisePropertyChanged(nameof(VarEditorTitle));
                RaisePropertyChanged(nameof(CanChooseVarEffectiveDate));
            }
        }

        public bool IsVarEditorOpen => IsAddingVar || IsEditingVar || IsChangingVarDate;
        /// <summary>
        /// The date picker is editable only when adding. Edits keep the selected row's date, and
        /// date moves use VarNewEffectiveDate.
        /// </summary>
        public bool CanChooseVarEffectiveDate => IsAddingVar;

        public string VarEditorTitle
        {
            get
            {
                if (IsAddingVar) return "Add employment vars";
                if (IsEditingVar) return "Edit employment vars";
                if (IsChangingVarDate) return "Change effective date";
                return null;
            }
        }

        public string VarTaxType { get; set; }
        public string VarEmploymentBasis { get; set; }
        public string VarClassificationLevel { get; set; }
        /// <summary>
        /// Setting the number rewrites the text box with up to four decimals and marks the input
        /// valid. Example: 27.50 shows as "27.5"; null shows as an empty string.
        /// </summary>
        public decimal? VarHourlyRateBase
        {
            get => varHourlyRateBase;
            set
            {
                varHourlyRateBase = value;
                varHourlyRateBaseInput = value?.ToString("0.####", CultureInfo.CurrentCulture) ?? string.Empty;
                varHourlyRateBaseInputIsValid = true;
                RaisePropertyChanged(nameof(VarHourlyRateBase));
                RaisePropertyChanged(nameof(VarHourlyRateBaseInput));
            }
        }

        /// <summary>
        /// Text typed by the user. Blank clears the rate, which means configured rates apply.
        /// Unparseable text such as "abc" leaves the last parsed number in place but sets the flag
        /// false, so ReadInput and ReadVarInput refuse to save.
        /// </summary>
        public string VarHourlyRateBaseInput
        {
            get => varHourlyRateBaseInput;
            set
            {
                // SetProperty returns false for unchanged text, which skips reparsing and avoids
                // raising VarHourlyRateBase again.
                if (!SetProperty(ref varHourlyRateBaseInput, value)) return;
                if (string.IsNullOrWhiteSpace(value))
                {
                    varHourlyRateBase = null;
                    varHourlyRateBaseInputIsValid = true;
                    RaisePropertyChanged(nameof(VarHourlyRateBase));
                    return;
                }

                varHourlyRateBaseInputIsValid = decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out var rate);
                if (varHourlyRateBaseInputIsValid)
                {
                    varHourlyRateBase = rate;
                    RaisePropertyChanged(nameof(VarHourlyRateBase));
                }
            }
        }

        public DelegateCommand AddCommand { get; }
        public DelegateCommand TerminateCommand { get; }
        public DelegateCommand ChangeStartCommand { get; }
        public DelegateCommand FixContractorCommand { get; }
        public DelegateCommand DeleteCommand { get; }
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand ClearCommand { get; }
        public DelegateCommand AddVarCommand { get; }
        public DelegateCommand EditVarCommand { get; }
        public DelegateCommand ChangeVarDateCommand { get; }
        public DelegateCommand DeleteVarCommand { get; }
        public DelegateCommand ClearVarRateCommand { get; }
        public DelegateCommand SaveVarCommand { get; }
        public DelegateCommand ClearVarCommand { get; }
        public DelegateCommand ChangeConditionsCommand { get; }
        public DelegateCommand ChangeEmployerCommand { get; }
        public DelegateCommand BeginNewEmploymentCommand { get; }
        public DelegateCommand CorrectCurrentEmploymentCommand { get; }
        public DelegateCommand CancelEmployerChangeCommand { get; }
        public DelegateCommand EndCurrentEmploymentCommand { get; }
        public DelegateCommand BeginNewConditionsCommand { get; }
        public DelegateCommand CorrectCurrentConditionsCommand { get; }
        public DelegateCommand ClearCurrentConditionsRateCommand { get; }
        public DelegateCommand CancelConditionsChangeCommand { get; }
        public DelegateCommand RepairEmploymentAndSaveConditionsCommand { get; }
        public DelegateCommand EmploymentAttentionCommand { get; }
        public DelegateCommand ToggleHistoryCommand { get; }
        public DelegateCommand DeepScanCommand { get; }
        public DelegateCommand RepairLinkedHostsCommand { get; }

        /// <summary>
        /// Rebuilds all state for one employee. It clears, loads reference lists and the history,
        /// then derives warnings, attention and the timeline. SendAndReload and the repair path
        /// call it again after every successful write.
        /// </summary>
        public async Task Load(
            int employeeId,
            IEnumerable<Contractor> contractors,
            OrgEmployeeDto fallbackEmployee,
            IEnumerable<EmploymentBasis> employmentBases = null,
            IEnumerable<TaxTableType> taxTypes = null,
            IEnumerable<ClassificationLevel> classificationLevels = null)
        {
            // Clear sets loadingId to null; setting it to this id afterwards marks this call as
            // the newest load for the stale-response check.
            Clear();
            loadingId = employeeId;
            StatusMessage = $"Loading {employeeId}";

            // Inputs are copied into lists, so a null argument becomes an empty list and later
            // lookups in the editors need no null checks.
            this.contractors = contractors?.ToList() ?? new List<Contractor>();
            this.employmentBases = employmentBases?.ToList() ?? new List<EmploymentBasis>();
            this.taxTypes = taxTypes?.ToList() ?? new List<TaxTableType>();
            this.classificationLevels = classificationLevels?.ToList() ?? new List<ClassificationLevel>();
            this.fallbackEmployee = fallbackEmployee;

            Contractors.Clear();
            foreach (var contractor in this.contractors.OrderBy(a => a.ContractorName))
                Contractors.Add(contractor);

            EmploymentBasisOptions.Clear();
            // Distinct configured codes come first, falling back to "C" when none are configured,
            // then "C", "P" and "F" are appended if missing. Example: configured codes F and X
            // give F, X, C, P.
            foreach (var basis in this.employmentBases.Select(a => a.Code).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().DefaultIfEmpty("C"))
                EmploymentBasisOptions.Add(basis);
            foreach (var basis in new[] { "C", "P", "F" }.Where(a => !EmploymentBasisOptions.Contains(a)))
                EmploymentBasisOptions.Add(basis);

            ClassificationLevelOptions.Clear();
            // Uses configured levels when any were supplied, otherwise the standard list, keeping
            // distinct non-blank descriptions.
            foreach (var level in (this.classificationLevels.Count > 0
                ? this.classificationLevels
                : Yummy.Employees.ClassificationLevel.GetStandardList())
                .Select(a => a.Description)
                .Where(a => !string.IsNullOrWhiteSpace(a))
                .Distinct())
            {
                ClassificationLevelOptions.Add(level);
            }

            TaxTypeOptions.Clear();
            // Tax types fall back to a single "res" option when none are configured.
            foreach (var taxType in this.taxTypes.Select(a => a.TaxType).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().DefaultIfEmpty("res"))
                TaxTypeOptions.Add(taxType);

            // Grouping by id tolerates duplicate contractor ids; the first name in input order
            // wins.
            var contractorNames = this.contractors
                .GroupBy(a => a.Id)
                .ToDictionary(a => a.Key, a => a.First().ContractorName);

            var response = await employeeQuery.GetEmploymentHistory(employeeId);
            // A newer Load or a Clear ran during the await, so this response belongs to an
            // employee no longer shown and is dropped.
            if (loadingId != employeeId) return;

            // On failure employeeId stays null after Clear, so the screen shows the message and
            // disables writes.
            if (response.FailedOrNull)
            {
                FeedbackMessage = response.Message ?? "load failed";
                return;
            }

            // Assigned only after a successful response, which enables the write methods.
            this.employeeId = employeeId;

            EmploymentRecord[] persistedRecords = response.Result.Records ?? Array.Empty<EmploymentRecord>();
            // With no persisted records, a virtual record is built from the fallback employee's
            // contractor. Its start date is the first known of date first seen, employment start,
            // start, creation date and today. The employer id is 0 when the contractor is not in
            // the supplied list.
            if (persistedRecords.Length == 0 &&
                this.fallbackEmployee != null &&
                this.fallbackEmployee.ContractorId.HasValue)
            {
                Contractor fallbackContractor = this.contractors.FirstOrDefault(a => a.Id == this.fallbackEmployee.ContractorId.Value);
                Records.Add(new EmploymentRecordVM(new EmploymentRecord(
                    employeeId,
                    this.fallbackEmployee.ContractorId.Value,
                    fallbackContractor?.EmployerId ?? 0,
                    this.fallbackEmployee.DateFirstSeen
                        ?? this.fallbackEmployee.EmploymentStartDate
                        ?? this.fallbackEmployee.StartDate
                        ?? this.fallbackEmployee.Created?.DateTime.Date ?? DateTime.Today,
                    this.fallbackEmployee.CessationDate), contractorNames, isVirtual: true));
            }

            // Display copies close open-ended records at the next start. Later warnings, matches
            // and attention checks use these copies rather than the raw rows.
            var displayRecords = NormalizeDisplayRecords(persistedRecords);
            foreach (var record in displayRecords.OrderByDescending(a => a.StartDate))
                Records.Add(new EmploymentRecordVM(record, contractorNames, isVirtual: false));

            // Ascending order is required by the loop below, which reads the next row to compute
            // each row's end.
            var persistedVars = (response.Result.Vars ?? Array.Empty<EmploymentVars>())
                .OrderBy(a => a.EffectiveDate)
                .ToArray();
            var warnings = new List<string>();
            // Two employment records with the same start date cannot both be shown as the
            // employment in effect, so each such date produces a warning.
            foreach (var duplicate in displayRecords
                .GroupBy(a => a.StartDate.Date)
                .Where(g => g.Count() > 1)
                .ToArray())
            {
                warnings.Add($"More than one employment begins {duplicate.Key:dd/MM/yyyy}.");
            }
            // An anchor is a pay row effective on the employment's first day. Any record without
            // one is listed.
            foreach (var record in displayRecords
                .Where(a => !persistedVars.Any(v => v.EffectiveDate.Date == a.StartDate.Date))
                .ToArray())
            {
                warnings.Add($"Employment beginning {record.StartDate:dd/MM/yyyy} has no same-date pay anchor.");
            }
            // Walking backwards adds rows to Vars newest first. Each row ends the day before the
            // next row begins, clipped to its employment's display end. Example: rows 1 Mar and 1
            // Jun inside an employment ending 30 Apr give the 1 Mar row an end of 30 Apr rather
            // than 31 May.
            for (int index = persistedVars.Length - 1; index >= 0; index--)
            {
                var current = persistedVars[index];
                var effective = EffectiveDisplayMatches(displayRecords, current.EffectiveDate);
                var rawEnd = index + 1 < persistedVars.Length ? persistedVars[index + 1].EffectiveDate.Date.AddDays(-1) : (DateTime?)null;
                var displayEnd = effective.Length == 1 ? EffectiveDisplayEnd(displayRecords, effective[0]) : null;
                var displayEndBoundary = displayEnd.HasValue ? MinDate(rawEnd, displayEnd.Value) : rawEnd;
                // No matching employment means the row is outside every period. More than one
                // match can only come from records sharing a start date.
                var warning = effective.Length switch
                {
                    0 => "Outside every employment period",
                    > 1 => "Inside duplicate-start employment records",
                    _ => null
                };
                if (warning != null) warnings.Add($"Pay setup {current.EffectiveDate:dd/MM/yyyy}: {warning.ToLowerInvariant()}.");
                // The third argument is true when the row sits on the start date of its single
                // matching employment, marking it as that employment's anchor.
                Vars.Add(new EmploymentVarsVM(current, displayEndBoundary,
                    effective.Length == 1 && effective[0].StartDate.Date == current.EffectiveDate.Date, warning));
            }
            // With no persisted rows, one virtual row built from the fallback employee stands in.
            // It is dated at the newest employment start, or the same fallback date chain used for
            // the virtual record.
            if (persistedVars.Length == 0 && fallbackEmployee != null)
            {
                EmploymentRecord newestEmployment = displayRecords.OrderByDescending(a => a.StartDate).FirstOrDefault();
                DateTime fallbackDate = newestEmployment?.StartDate
                    ?? fallbackEmployee.DateFirstSeen
                    ?? fallbackEmployee.EmploymentStartDate
                    ?? fallbackEmployee.StartDate
                    ?? fallbackEmployee.Created?.DateTime.Date
                    ?? DateTime.Today;
                // The fallback employee stores ids, so the code or description is looked up in the
                // configured lists, defaulting to "C" and "Level 1" when there is no match.
                string effectiveBasis = this.employmentBases.FirstOrDefault(a => a.Id == fallbackEmployee.EmploymentBasis)?.Code ?? "C";
                string effectiveLevel = this.classificationLevels.FirstOrDefault(a => a.Id == fallbackEmployee.ClassificationLevel)?.Description ?? "Level 1";
                Vars.Add(new EmploymentVarsVM(new EmploymentVars(
                    employeeId, fallbackDate, fallbackEmployee.TaxType ?? "res", effectiveBasis, effectiveLevel), null,
                    false, "Fallback only — no persisted pay setup", true));
                warnings.Add("Pay values are fallback employee details; create a persisted same-date pay anchor.");
            }
            // Repeated messages are removed and the rest joined into one line; an empty list gives
            // an empty string, which hides the warning.
            TimelineWarningMessage = string.Join(" ", warnings.Distinct());
            // Built from the normalised records and raw pay rows, so termination dates implied by
            // later starts count in the coverage checks.
            BuildPrimaryAttention(displayRecords, persistedVars);
            RebuildCombinedTimeline();
            RaisePropertyChanged(nameof(HasRecords));
            RaisePropertyChanged(nameof(HasVars));
            StatusMessage = null;
            FeedbackMessage = null;
            // Prefers the current persisted record; otherwise the first record, which can be the
            // virtual fallback or the newest closed record.
            SelectedRecord = Records.FirstOrDefault(a => a.IsCurrent && !a.IsVirtual) ?? Records.FirstOrDefault();
            // Assigned after Vars is filled so CurrentPayConditions and the rate summaries
            // evaluate against the new rows.
            SelectedVar = CurrentPayConditions ?? Vars.FirstOrDefault();
            RaiseCommandStates();
            RaiseVarCommandStates();
        }

        /// <summary>
        /// Resets everything Load fills. Clearing loadingId also makes any load still awaiting
        /// discard its response.
        /// </summary>
        public void Clear()
        {
            loadingId = null;
            employeeId = null;
            Records.Clear();
            Vars.Clear();
            CombinedTimeline.Clear();
            DeepScanFindings.Clear();
            DeepScanSummary = null;
            ClearLinkedHostRepair();
            Contractors.Clear();
            fallbackEmployee = null;
            // The editors are reset after Contractors is cleared but before the option lists
            // change, so ClearVarEditor's defaults come from the previous options until Load
            // repopulates them.
            ClearEditor();
            ClearVarEditor();
            IsChoosingEmployerChange = false;
            IsChoosingConditionsChange = false;
            SelectedRecord = null;
            SelectedVar = null;
            RaisePropertyChanged(nameof(HasRecords));
            RaisePropertyChanged(nameof(HasVars));
            StatusMessage = null;
            FeedbackMessage = null;
            ClearPrimaryAttention();
            RaiseCommandStates();
        }

        /// <summary>
        /// Merges records and conditions into one list, newest date first. On the same date, Kind
        /// orders "Conditions" before "Employment" by string comparison.
        /// </summary>
        private void RebuildCombinedTimeline()
        {
            CombinedTimeline.Clear();
            IEnumerable<EmployeeEmploymentTimelineItemVM> employmentItems = Records.Select(record => new EmployeeEmploymentTimelineItemVM(
                record.StartDate,
                "Employment",
                record.ContractorName,
                $"From {record.StartDate:d MMM yyyy}" + (record.TerminationDate.HasValue ? $" to {record.TerminationDate.Value:d MMM yyyy}" : " · current"),
                record.IsVirtual));
            IEnumerable<EmployeeEmploymentTimelineItemVM> payItems = Vars.Select(vars => new EmployeeEmploymentTimelineItemVM(
                vars.EffectiveDate,
                "Conditions",
                $"{vars.EmploymentBasis} · {vars.ClassificationLevel} · {vars.TaxType}",
                (vars.HourlyRateBase.HasValue ? $"Custom hourly rate {vars.HourlyRateBase.Value:C}" : "Configured hourly rate"),
                vars.IsVirtual));
            foreach (EmployeeEmploymentTimelineItemVM item in employmentItems.Concat(payItems)
                .OrderByDescending(item => item.Date).ThenBy(item => item.Kind))
            {
                CombinedTimeline.Add(item);
            }
        }

        /// <summary>
        /// Async void command handler; RunDeepScanAsync catches its own exceptions, so none escape
        /// this handler.
        /// </summary>
        private async void ExecuteDeepScan()
        {
            await RunDeepScanAsync();
        }

        /// <summary>
        /// Runs one scan. It clears previous findings and repair state first, then fills findings
        /// and a summary, updates attention from the local result, and prepares Host repair
        /// targets.
        /// </summary>
        private async Task RunDeepScanAsync()
        {
            if (!employeeId.HasValue || deepScanQuery == null || IsDeepScanning) return;
            IsDeepScanning = true;
            DeepScanFindings.Clear();
            DeepScanSummary = null;
            ClearLinkedHostRepair();
            try
            {
                var scan = await deepScanQuery.DeepScanEmploymentAsync(employeeId.Value);
                if (scan == null)
                {
                    DeepScanSummary = "The deep scan returned no result.";
                    return;
                }

                // When the local employee still uses legacy fallback details, findings with code
                // RecordedWorkOutsideEmployment are left out; every other local finding is listed
                // under "This farm".
                foreach (EmploymentWorkspaceFinding finding in scan.Local.Findings.Where(finding =>
                        !scan.Local.Employee.UsesLegacyFallback ||
                        !string.Equals(finding.Code, "RecordedWorkOutsideEmployment", StringComparison.Ordinal)))
                    DeepScanFindings.Add(new EmployeeEmploymentScanFindingVM("This farm", finding.Severity, finding.Message, finding.Date));

                // Each Host contributes its detail findings, pay-alignment findings and a status
                // message as an Information item. All are tagged with the Host's display name.
                foreach (EmployeeEmploymentHostScan host in scan.Hosts)
                {
                    foreach (EmploymentWorkspaceFinding finding in host.Detail.Findings)
                        DeepScanFindings.Add(new EmployeeEmploymentScanFindingVM(host.DisplayName, finding.Severity, finding.Message, finding.Date));
                    foreach (EmploymentWorkspaceFinding finding in host.PayAlignmentFindings)
                        DeepScanFindings.Add(new EmployeeEmploymentScanFindingVM(host.DisplayName, finding.Severity, finding.Message, finding.Date));
                    if (!string.IsNullOrWhiteSpace(host.StatusMessage))
                        DeepScanFindings.Add(new EmployeeEmploymentScanFindingVM(host.DisplayName, "Information", host.StatusMessage, null));
                }

                // An employee without a worker id has no linked Hosts, so the summary mentions
                // only this farm.
                bool singleFarm = !scan.Local.Employee.WorkerId.HasValue;
                // Precedence: the scan's own status message, then a "looks good" text when there
                // are no findings, then a count. Example: three findings across two Hosts give
                // "Deep scan found 3 item(s) across this farm and 2 linked Host workplace(s)."
                DeepScanSummary = !string.IsNullOrWhiteSpace(scan.StatusMessage)
                    ? scan.StatusMessage
                    : DeepScanFindings.Count == 0
                        ? singleFarm ? "Employment history looks good on this farm."
                            : scan.Hosts.Count == 0
                                ? "Employment history looks good. No linked Host employment was found."
                                : $"Employment history looks good across this farm and {scan.Hosts.Count} linked Host workplace(s)."
                    : singleFarm ? $"Deep scan found {DeepScanFindings.Count} item(s) on this farm."
                        : $"Deep scan found {DeepScanFindings.Count} item(s) across this farm and {scan.Hosts.Count} linked Host workplace(s).";
                // The scan's repair proposal can replace the attention built by Load, so the
                // banner reflects the deeper check until the next Load.
                ApplyDeepScanAttention(scan.Local);
                PrepareLinkedHostRepair(scan);
                RaisePropertyChanged(nameof(HasDeepScanResult));
            }
            catch (Exception ex)
            {
                DeepScanSummary = "Deep scan failed: " + ex.Message;
            }
            finally
            {
                IsDeepScanning = false;
                RaisePropertyChanged(nameof(CanRepairLinkedHosts));
                RepairLinkedHostsCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Turns the scan into repair targets. A Host is counted as blocked when it appears more
        /// than once for the same organisation and employer, has a status message, lacks a Host
        /// employee id, shows a changed contractor, or has findings the policy or date planner
        /// cannot handle. A Host without findings needs nothing and is not counted.
        /// </summary>
        private void PrepareLinkedHostRepair(EmployeeEmploymentDeepScanPayload scan)
        {
            latestDeepScan = scan;
            // Without a commander, a home organisation code or a worker id, no targets are built.
            // The scan is still stored above for later attention actions.
            if (commander == null || string.IsNullOrWhiteSpace(homeOrganisationCode) ||
                scan.Local.Employee.WorkerId is not { } workerId)
                return;

            var targets = new List<HostRepairTarget>();
            int blocked = 0;
            foreach (var host in scan.Hosts.GroupBy(host => (host.OrganisationCode, host.EmployerId)))
            {
                if (host.Count() != 1) { blocked++; continue; }
                var details = host.Single();
                var workspaceFindings = details.Detail.Findings.Concat(details.PayAlignmentFindings).ToArray();
                if (workspaceFindings.Length == 0) continue;
                // Evidence counts only for this Host's employer with at least one work day and a
                // known first work date.
                var evidence = details.Detail.Evidence
                    .Where(item => item.EmployerId == details.EmployerId && item.WorkDayCount > 0 && item.FirstWorkDate.HasValue)
                    .ToArray();
                var contractorId = details.Detail.Employee.FallbackContractorId;
                // Repair is allowed only when every piece of evidence names no contractor or the
                // fallback contractor. Example: evidence with contractor 7 while the fallback is 5
                // blocks that Host.
                bool unchangedContractor = contractorId.HasValue &&
                    evidence.Length > 0 && evidence.All(item => !item.ContractorId.HasValue || item.ContractorId == contractorId);
                if (!details.HostEmployeeId.HasValue || !string.IsNullOrWhiteSpace(details.StatusMessage) || !unchangedContractor ||
                    !HostedEmploymentPayRepairPolicy.CanReconcileFromHome(workspaceFindings.Select(finding => finding.Code)))
                {
                    blocked++;
                    continue;
                }
                // The planner returns the dates from which this Host needs reconciling, and each
                // date becomes its own target.
                var dates = LinkedHostRepairDatePlanner.Plan(
                    workspaceFindings, details.Detail.Periods, evidence, details.EmployerId, contractorId);
                if (dates.Count == 0)
                {
                    blocked++;
                    continue;
                }
                targets.AddRange(dates.Select(requiredDate => new HostRepairTarget(
                    details.OrganisationCode,
                    details.DisplayName,
                    details.EmployerId,
                    requiredDate)));
            }

            // Replaces the previous targets in one assignment. The summary notes how many Hosts
            // still need manual review alongside those that can be repaired.
            hostRepairTargets = targets.ToArray();
            if (hostRepairTargets.Length > 0)
            {
                string names = string.Join(", ", hostRepairTargets.Select(target => target.DisplayName).Distinct());
                LinkedHostRepairSummary =
                    $"Repair from Home is available for {names}. Employment boundaries and the complete bounded pay timeline will be reconciled; identity and recorded work will not change." +
                    (blocked > 0 ? $" {blocked} linked Host result(s) still require review." : string.Empty);
            }
            else if (blocked > 0)
                LinkedHostRepairSummary = "These linked Host results require review and cannot be repaired automatically.";
            RaisePropertyChanged(nameof(CanRepairLinkedHosts));
            RaisePropertyChanged(nameof(RepairLinkedHostsButtonText));
            RepairLinkedHostsCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Confirms the scope with the user, queues one repair command per target, waits for all of
        /// them, then rescans so the new state and any remaining findings show.
        /// </summary>
        private async void ExecuteRepairLinkedHosts()
        {
            // The worker id comes from the stored scan; without it there is no identity to send to
            // the Hosts.
            if (!CanRepairLinkedHosts || latestDeepScan?.Local.Employee.WorkerId is not { } workerId) return;
            string scope = string.Join(Environment.NewLine, hostRepairTargets.Select(target =>
                $"- {target.DisplayName}: reconcile Host employment and pay from {target.RequiredDate:d MMM yyyy}"));
            if (MessageBox.Show(
                    "Repair this employee on the following linked Host workplace(s)?\n\n" + scope +
                    "\n\nThe Host employment and bounded pay timeline will be reconciled from Home. Identity and recorded work will not change.",
                    "Repair linked Host employment",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Warning) != MessageBoxResult.OK)
                return;

            IsRepairingLinkedHosts = true;
            LinkedHostRepairProgress = $"Queueing {hostRepairTargets.Length} linked Host repair(s)...";
            try
            {
                var queued = new List<QueuedHostRepair>();
                var failures = new List<string>();
                var outcomes = new List<string>();
                foreach (HostRepairTarget target in hostRepairTargets)
                {
                    var command = new Talredex.Work.RepairHostedEmployeeEmploymentAndPayCommand(
                        Guid.NewGuid(),
                        homeOrganisationCode,
                        target.OrganisationCode,
                        target.EmployerId,
                        target.RequiredDate,
                        new[] { workerId });
                    // A queue failure is recorded and the loop continues, so one rejected Host
                    // does not stop the others.
                    Talredex.Result queuedResult = await commander.Queue(command);
                    if (queuedResult.Success)
                        queued.Add(new QueuedHostRepair(target, command.MessageGuid));
                    else
                        failures.Add(target.DisplayName + ": " + queuedResult.Message);
                }

                // Only accepted commands are monitored. With none accepted, the completion message
                // lists only the queue failures.
                if (queued.Count > 0)
                    await MonitorHostRepairsAsync(queued, failures, outcomes);

                string completionMessage = failures.Count == 0
                    ? $"Repair completed for {queued.Count} linked Host workplace(s)."
                    : $"Repair finished with {failures.Count} failure(s): {string.Join(" ", failures)}";
                if (outcomes.Count > 0)
                    completionMessage += " " + string.Join(" ", outcomes);
                // The rescan clears the repair summary and progress at its start, so the
                // completion text survives in FeedbackMessage, which is set after the scan.
                LinkedHostRepairProgress = completionMessage + " Checking again...";
                await RunDeepScanAsync();
                FeedbackMessage = completionMessage;
            }
            catch (Exception ex)
            {
                LinkedHostRepairProgress = "Linked Host repair failed: " + ex.Message;
            }
            finally
            {
                // Reset in finally so the repair and scan buttons come back even when queueing or
                // monitoring throws.
                IsRepairingLinkedHosts = false;
            }
        }

        /// <summary>
        /// Polls every pending command's status every two seconds until each reports it is no
        /// longer running. A status request that fails leaves the item pending. Finished items add
        /// their failure, or the per-item results from the command's payload, to the shared lists.
        /// </summary>
        private async Task MonitorHostRepairsAsync(
            List<QueuedHostRepair> queued,
            List<string> failures,
            List<string> outcomes)
        {
            var statuses = new QueuedCommandWebQuery(commander.ApiClient);
            var pending = queued.ToDictionary(item => item.CommandGuid);
            while (pending.Count > 0)
            {
                // Progress counts finished commands. Example: 3 queued with 1 still pending reads
                // "2 of 3 completed".
                LinkedHostRepairProgress = $"Repairing linked Hosts: {queued.Count - pending.Count} of {queued.Count} completed...";
                foreach (QueuedHostRepair item in pending.Values.ToArray())
                {
                    Talredex.Result<Talredex.QueuedCommandStatus> statusResult = await statuses.GetStatusAsync(item.CommandGuid);
                    if (statusResult.SuccessWithValue && !statusResult.Value.IsRunning)
                    {
                        Talredex.QueuedCommandStatus status = statusResult.Value;
                        if (status.Failed)
                            failures.Add(item.Target.DisplayName + ": " + status.Message);
                        else
                        {
                            // A command that did not fail can still report per-item failures in
                            // its payload, so successful and failed items are split into the two
                            // lists.
                            Talredex.Result<HostedWorkPayProfileSyncResult> payload = await statuses.GetPayloadAsync<HostedWorkPayProfileSyncResult>(
                                item.CommandGuid, "HostedWorkPayProfileSyncResult");
                            if (payload.SuccessWithValue)
                            {
                                failures.AddRange(payload.Value.Items.Where(result => !result.Success)
                                    .Select(result => item.Target.DisplayName + ": " + result.Message));
                                outcomes.AddRange(payload.Value.Items.Where(result => result.Success)
                                    .Select(result => item.Target.DisplayName + ": " + result.Message));
                            }
                        }
                        // Removal happens on the copy taken at the start of this pass, so the
                        // dictionary is not changed while it is enumerated.
                        pending.Remove(item.CommandGuid);
                    }
                }
                if (pending.Count > 0)
                    await Task.Delay(2000);
            }
        }

        /// <summary>
        /// Drops the stored scan and targets and the summary texts, then raises everything derived
        /// from them so the repair button disables.
        /// </summary>
        private void ClearLinkedHostRepair()
        {
            latestDeepScan = null;
            hostRepairTargets = Array.Empty<HostRepairTarget>();
            LinkedHostRepairSummary = null;
            LinkedHostRepairProgress = null;
            RaisePropertyChanged(nameof(CanRepairLinkedHosts));
            RaisePropertyChanged(nameof(RepairLinkedHostsButtonText));
            RepairLinkedHostsCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Called after a successful write, because the server state no longer matches the scan. It
        /// returns true only when the discarded scan covered at least one Host, and the caller then
        /// asks for a new scan.
        /// </summary>
        private bool InvalidateDeepScanResult()
        {
            bool linkedHostInspectionWasComplete = latestDeepScan?.Hosts.Count > 0;
            DeepScanFindings.Clear();
            DeepScanSummary = null;
            ClearLinkedHostRepair();
            RaisePropertyChanged(nameof(HasDeepScanResult));
            return linkedHostInspectionWasComplete;
        }

        /// <summary>
        /// Maps the scan's repair proposal to an attention action, date, title and button text.
        /// With no proposal but a review reason, it shows a review item; with neither, it leaves
        /// the attention from Load unchanged.
        /// </summary>
        private void ApplyDeepScanAttention(EmploymentWorkspaceDetailPayload local)
        {
            EmploymentTimelineRepairProposal repair = local?.RepairProposal;
            if (repair == null)
            {
                if (!string.IsNullOrWhiteSpace(local?.RepairReviewReason))
                    SetReviewWorkAttention("Employment needs review", local.RepairReviewReason);
                return;
            }

            (EmploymentAttentionAction action, DateTime? date, string title, string actionText) = repair.Kind switch
            {
                EmploymentTimelineRepairKind.MissingExplicitEmployment => (
                    EmploymentAttentionAction.MaterializeLegacyEmployment,
                    repair.EmploymentStartDate, "Missing explicit employment", "Repair employment"),
                EmploymentTimelineRepairKind.MissingInitialPayAnchor => (
                    EmploymentAttentionAction.SetInitialConditions,
                    repair.EmploymentStartDate, "Initial employment conditions are missing", "Initialise conditions"),
                EmploymentTimelineRepairKind.InitialPayAnchorNeedsCorrection => (
                    EmploymentAttentionAction.RepairInitialPayAnchor,
                    repair.EmploymentStartDate, "Initial conditions need repair", "Repair initial conditions"),
                EmploymentTimelineRepairKind.WorkPrecedesEmployment => (
                    EmploymentAttentionAction.AdjustEmploymentStart,
                    repair.TargetDate, "Employment starts after recorded work", "Adjust employment start"),
                EmploymentTimelineRepairKind.WorkFollowsTerminiation => (
                    EmploymentAttentionAction.ExtendEmployment,
                    repair.TargetDate, "Employment ends before recorded work", "Extend employment"),
                EmploymentTimelineRepairKind.ExactRedundantPayTransition => (
                    EmploymentAttentionAction.RemoveRedundantPayTransition,
                    repair.TargetDate, "Redundant condition entry", "Remove redundant entry"),
                _ => (EmploymentAttentionAction.ReviewEmploymentHistory, null,
                    "Employment needs review", "Review employment history")
            };
            // Adjust and extend proposals carry the target date, while the other proposal kinds
            // carry the employment start date. Unknown kinds fall back to a review action with no
            // date.
            primaryAttentionAction = action;
            primaryAttentionDate = date;
            PrimaryAttentionTitle = title;
            PrimaryAttentionActionText = actionText;
            PrimaryAttentionMessage = repair.Summary;
        }

        /// <summary>
        /// Opens the history view rather than changing data, since review is the default branch in
        /// ExecuteEmploymentAttention.
        /// </summary>
        private void SetReviewWorkAttention(string title, string message)
        {
            primaryAttentionAction = EmploymentAttentionAction.ReviewEmploymentHistory;
            PrimaryAttentionTitle = title;
            PrimaryAttentionMessage = message;
            PrimaryAttentionActionText = "Review employment history";
        }

        /// <summary>
        /// Checks run in order and the first match wins: no records, duplicate starts, conditions
        /// before the first employment, missing start-date anchors, conditions outside every
        /// period, then a redundant repeat. With no match, the attention stays cleared.
        /// </summary>
        private void BuildPrimaryAttention(EmploymentRecord[] records, EmploymentVars[] payRows)
        {
            ClearPrimaryAttention();
            if (records.Length == 0)
            {
                primaryAttentionAction = EmploymentAttentionAction.MaterializeLegacyEmployment;
                PrimaryAttentionTitle = "Missing explicit employment";
                // Load adds at most one virtual record, so SingleOrDefault finds the fallback when
                // nothing is persisted.
                EmploymentRecordVM currentFallback = Records.SingleOrDefault(record => record.IsVirtual);
                PrimaryAttentionMessage = currentFallback != null
                    ? $"Create the recorded employment with {currentFallback.ContractorName} from {currentFallback.StartDate:d MMM yyyy}" +
                      (currentFallback.TerminationDate.HasValue ? $" to {currentFallback.TerminationDate.Value:d MMM yyyy}." : ".")
                    : "This employee is still using legacy employment details.";
                PrimaryAttentionActionText = "Repair employment";
                return;
            }

            var duplicate = records
                .GroupBy(record => record.StartDate.Date)
                .FirstOrDefault(group => group.Count() > 1);
            if (duplicate != null)
            {
                primaryAttentionAction = EmploymentAttentionAction.ReviewEmploymentHistory;
                PrimaryAttentionTitle = "Duplicate employment start";
                PrimaryAttentionMessage = $"More than one employment begins {duplicate.Key:d MMM yyyy}. Review those records before making further changes.";
                PrimaryAttentionActionText = "Review employment history";
                return;
            }

            // Rows dated before the first employment starts cannot apply to any period. Example:
            // employment from 1 Mar with rows on 1 Jan and 1 Feb and none on 1 Mar asks to move
            // the 1 Feb row and remove one older entry.
            EmploymentRecord firstEmployment = records.OrderBy(record => record.StartDate).First();
            EmploymentVars[] preEmploymentSetups = payRows
                .Where(row => row.EffectiveDate.Date < firstEmployment.StartDate.Date)
                .OrderBy(row => row.EffectiveDate)
                .ToArray();
            if (preEmploymentSetups.Length > 0)
            {
                // With an anchor already on the start date, the earlier rows are only removed;
                // without one, the latest earlier row is moved to the start.
                bool hasFirstEmploymentSetup = payRows.Any(row => row.EffectiveDate.Date == firstEmployment.StartDate.Date);
                primaryAttentionAction = EmploymentAttentionAction.RepairInitialPayAnchor;
                primaryAttentionDate = firstEmployment.StartDate.Date;
                PrimaryAttentionTitle = hasFirstEmploymentSetup
                    ? "Unused conditions precede first employment"
                    : "Initial conditions begin before employment";
                PrimaryAttentionMessage = hasFirstEmploymentSetup
                    ? $"Remove {preEmploymentSetups.Length} unused condition entr{(preEmploymentSetups.Length == 1 ? "y" : "ies")} before employment begins {firstEmployment.StartDate:d MMM yyyy}."
                    : preEmploymentSetups.Length == 1
                        ? $"Move the earlier setup to the employment start on {firstEmployment.StartDate:d MMM yyyy}."
                        : $"Move the latest earlier setup to {firstEmployment.StartDate:d MMM yyyy} and remove {preEmploymentSetups.Length - 1} older unused entr{(preEmploymentSetups.Length == 2 ? "y" : "ies")}.";
                PrimaryAttentionActionText = "Repair initial conditions";
                return;
            }

            // Exactly one record missing its anchor gets a direct fix at its start date. Several
            // send the user to review, since one action cannot initialise them all.
            EmploymentRecord[] missingInitialSetup = records.Where(record =>
                !payRows.Any(row => row.EffectiveDate.Date == record.StartDate.Date)).ToArray();
            if (missingInitialSetup.Length == 1)
            {
                primaryAttentionAction = EmploymentAttentionAction.SetInitialConditions;
                primaryAttentionDate = missingInitialSetup[0].StartDate.Date;
                PrimaryAttentionTitle = "Initial employment conditions are missing";
                PrimaryAttentionMessage = $"Employment beginning {missingInitialSetup[0].StartDate:d MMM yyyy} has no pay setup from its first day.";
                PrimaryAttentionActionText = "Initialise conditions";
                return;
            }
            if (missingInitialSetup.Length > 1)
            {
                primaryAttentionAction = EmploymentAttentionAction.ReviewEmploymentHistory;
                PrimaryAttentionTitle = "Several employments have missing conditions";
                PrimaryAttentionMessage = "Review each employment period and establish its initial conditions.";
                PrimaryAttentionActionText = "Review employment history";
                return;
            }

            // Finds the first row not covered by any period. An open-ended record covers every
            // later date.
            EmploymentVars orphaned = payRows.FirstOrDefault(row => !records.Any(record =>
                record.StartDate.Date <= row.EffectiveDate.Date &&
                (!record.TerminationDate.HasValue || record.TerminationDate.Value.Date >= row.EffectiveDate.Date)));
            if (orphaned != null)
            {
                primaryAttentionAction = EmploymentAttentionAction.ReviewEmploymentHistory;
                primaryAttentionDate = orphaned.EffectiveDate.Date;
                PrimaryAttentionTitle = "Conditions are outside employment";
                PrimaryAttentionMessage = $"The pay setup effective {orphaned.EffectiveDate:d MMM yyyy} is not covered by an employment period.";
                PrimaryAttentionActionText = "Review employment history";
                return;
            }

            // Starts at the second row and compares each with the one before it. Rows on an
            // employment start are skipped, because they anchor a new period. Example: rows 1 Jan
            // and 1 Apr with the same values inside one employment flag 1 Apr as redundant.
            EmploymentVars[] ordered = payRows.OrderBy(row => row.EffectiveDate).ToArray();
            for (int index = 1; index < ordered.Length; index++)
            {
                if (records.Any(record => record.StartDate.Date == ordered[index].EffectiveDate.Date))
                    continue;
                // SingleOrDefault picks the employment covering each of the two dates; the entry
                // counts as redundant only when both dates fall in the same employment.
                var original = records.SingleOrDefault(record =>
                    record.StartDate.Date <= ordered[index - 1].EffectiveDate.Date &&
                    (!record.TerminationDate.HasValue || record.TerminationDate.Value.Date >= ordered[index - 1].EffectiveDate.Date));
                var setup = records.SingleOrDefault(record =>
                    record.StartDate.Date <= ordered[index].EffectiveDate.Date &&
                    (!record.TerminationDate.HasValue || record.TerminationDate.Value.Date >= ordered[index].EffectiveDate.Date));
                if (original != null && setup != null &&
                    original.StartDate.Date == setup.StartDate.Date &&
                    SameSetup(ordered[index - 1], ordered[index]))
                {
                    primaryAttentionAction = EmploymentAttentionAction.RemoveRedundantPayTransition;
                    primaryAttentionDate = ordered[index].EffectiveDate.Date;
                    PrimaryAttentionTitle = "Redundant condition entry";
                    PrimaryAttentionMessage = $"The entry effective {ordered[index].EffectiveDate:d MMM yyyy} repeats the preceding conditions.";
                    PrimaryAttentionActionText = "Remove redundant entry";
                    return;
                }
            }
        }

        /// <summary>
        /// Runs the action chosen by the attention builders; the review action and any unmatched
        /// value open the history with advanced corrections shown.
        /// </summary>
        private void ExecuteEmploymentAttention()
        {
            switch (primaryAttentionAction)
            {
                case EmploymentAttentionAction.BeginEmployment:
                    ExecuteAdd(isAdvancedManualAction: false);
                    ShowHistory = true;
                    break;
                case EmploymentAttentionAction.MaterializeLegacyEmployment:
                    ExecuteMaterializeLegacyEmployment();
                    break;
                case EmploymentAttentionAction.SetInitialConditions:
                    ExecuteInitializeEmploymentPayAnchor();
                    break;
                case EmploymentAttentionAction.RepairInitialPayAnchor:
                    ExecuteRepairInitialPayAnchor();
                    break;
                case EmploymentAttentionAction.RemoveRedundantPayTransition:
                    ExecuteRemovePrimaryRedundantPayTransition();
                    break;
                case EmploymentAttentionAction.AdjustEmploymentStart:
                    ExecuteExpandEmploymentToRecordedWork();
                    break;
                case EmploymentAttentionAction.ExtendEmployment:
                    ExecuteExtendEmploymentToRecordedWork();
                    break;
                default:
                    ShowHistory = true;
                    ShowAdvancedCorrections = true;
                    break;
            }
        }

        /// <summary>
        /// Pre-fills the add-conditions editor for the attention date from the latest row on or
        /// before it, else the earliest row, else the fallback employee, else the first option.
        /// </summary>
        private void OpenInitialConditionsEditor()
        {
            if (!primaryAttentionDate.HasValue) return;
            ClearVarEditor();
            EmploymentVarsVM initialTemplate = Vars
                .Where(row => row.EffectiveDate.Date <= primaryAttentionDate.Value.Date)
                .OrderByDescending(row => row.EffectiveDate)
                .FirstOrDefault()
                ?? Vars.OrderBy(row => row.EffectiveDate).FirstOrDefault();
            VarEffectiveDate = primaryAttentionDate.Value.Date;
            VarTaxType = initialTemplate?.TaxType ?? fallbackEmployee?.TaxType ?? TaxTypeOptions.FirstOrDefault();
            VarEmploymentBasis = initialTemplate?.EmploymentBasis
                ?? employmentBases.FirstOrDefault(a => a.Id == fallbackEmployee?.EmploymentBasis)?.Code
                ?? EmploymentBasisOptions.FirstOrDefault();
            VarClassificationLevel = initialTemplate?.ClassificationLevel
                ?? classificationLevels.FirstOrDefault(a => a.Id == fallbackEmployee?.ClassificationLevel)?.Description
                ?? ClassificationLevelOptions.FirstOrDefault();
            VarHourlyRateBase = initialTemplate?.HourlyRateBase;
            IsAddingVar = true;
            RaiseVarEditorProperties();
        }

        /// <summary>
        /// Removes the row effective on the attention date, which BuildPrimaryAttention set to the
        /// repeated entry's date.
        /// </summary>
        private async void ExecuteRemovePrimaryRedundantPayTransition()
        {
            if (!employeeId.HasValue || !primaryAttentionDate.HasValue) return;
            await SendAndReload(new RemoveEmploymentPayTransitionCommand(
                Guid.NewGuid(), employeeId.Value, primaryAttentionDate.Value), "Removing redundant conditions...");
        }

        private async void ExecuteRepairInitialPayAnchor()
        {
            if (!employeeId.HasValue || !primaryAttentionDate.HasValue) return;
            // The attention date must match exactly one persisted employment start; otherwise
            // nothing is sent.
            EmploymentRecordVM record = Records.SingleOrDefault(item => !item.IsVirtual && item.StartDate.Date == primaryAttentionDate.Value.Date);
            if (record == null)
            {
                FeedbackMessage = "The first employment could not be identified. Check the history before repairing conditions.";
                return;
            }
            await SendAndReload(new RepairInitialEmploymentPayAnchorCommand(
                Guid.NewGuid(), employeeId.Value, record.StartDate, record.ContractorId), "Repairing initial conditions...");
        }

        private async void ExecuteInitializeEmploymentPayAnchor()
        {
            if (!employeeId.HasValue || !primaryAttentionDate.HasValue) return;
            EmploymentRecordVM record = Records.SingleOrDefault(item => !item.IsVirtual && item.StartDate.Date == primaryAttentionDate.Value.Date);
            if (record == null)
            {
                FeedbackMessage = "The employment could not be identified. Check the history before initialising conditions.";
                return;
            }
            await SendAndReload(new InitializeEmploymentPayAnchorCommand(
                Guid.NewGuid(), employeeId.Value, record.StartDate, record.ContractorId), "Initialising employment conditions...");
        }

        private async void ExecuteMaterializeLegacyEmployment()
        {
            if (!employeeId.HasValue) return;
            // Uses the last scan's date when a scan has run, otherwise today.
            DateTime effectiveDate = latestDeepScan?.ScannedAt.Date ?? DateTime.Today;
            await SendAndReload(new MaterializeLegacyEmploymentCommand(
                Guid.NewGuid(), employeeId.Value, effectiveDate), "Repairing employment...");
        }

        private async void ExecuteExpandEmploymentToRecordedWork()
        {
            if (!employeeId.HasValue || !primaryAttentionDate.HasValue) return;
            // Start and end adjustments need exactly one saved record; when there are several,
            // nothing is done.
            EmploymentRecordVM record = Records.Count(item => !item.IsVirtual) == 1 ? Records.Single(item => !item.IsVirtual) : null;
            if (record == null) return;
            // Picks the conditions to carry to the new start: a row on the current start, else the
            // latest before it, else the earliest row. With none at all, it opens the initial
            // conditions editor instead.
            EmploymentVarsVM effectiveConditions = Vars.FirstOrDefault(item => item.EffectiveDate.Date == record.StartDate.Date)
                ?? Vars.Where(item => item.EffectiveDate.Date <= record.StartDate.Date).OrderByDescending(item => item.EffectiveDate).FirstOrDefault()
                ?? Vars.OrderBy(item => item.EffectiveDate).FirstOrDefault();
            if (effectiveConditions == null)
            {
                OpenInitialConditionsEditor();
                FeedbackMessage = "Set the employment's initial conditions before adjusting its start.";
                return;
            }
            await SendAndReload(new AdjustEmploymentStartAndPaySetupCommand(
                Guid.NewGuid(), employeeId.Value, record.StartDate, primaryAttentionDate.Value,
                record.ContractorId, effectiveConditions.TaxType, effectiveConditions.EmploymentBasis,
                effectiveConditions.ClassificationLevel, effectiveConditions.HourlyRateBase), "Adjusting employment start...");
        }

        /// <summary>
        /// Extends the single persisted employment by sending a termination command whose end date
        /// is the attention date, which the scan set to cover recorded work.
        /// </summary>
        private async void ExecuteExtendEmploymentToRecordedWork()
        {
            if (!employeeId.HasValue || !primaryAttentionDate.HasValue) return;
            EmploymentRecordVM record = Records.Count(item => !item.IsVirtual) == 1 ? Records.Single(item => !item.IsVirtual) : null;
            if (record == null) return;
            await SendAndReload(new TerminateEmploymentCommand(
                Guid.NewGuid(), employeeId.Value, record.StartDate, record.ContractorId, primaryAttentionDate.Value),
                "Extending employment...");
        }

        /// <summary>
        /// Resets the banner; Load and Clear call this before attention is rebuilt.
        /// </summary>
        private void ClearPrimaryAttention()
        {
            primaryAttentionAction = EmploymentAttentionAction.None;
            primaryAttentionDate = null;
            PrimaryAttentionTitle = null;
            PrimaryAttentionMessage = null;
            PrimaryAttentionActionText = null;
            EmploymentAttentionCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Compares trimmed text case-insensitively, so " res" and "RES" match and two nulls are
        /// equal. Rates compare by decimal value, so 25.0 equals 25.00, and null equals only null.
        /// </summary>
        private static bool SameSetup(EmploymentVars left, EmploymentVars right)
        {
            return string.Equals(left.TaxType?.Trim(), right.TaxType?.Trim(), StringComparison.OrdinalIgnoreCase)
                && string.Equals(left.EmploymentBasis?.Trim(), right.EmploymentBasis?.Trim(), StringComparison.OrdinalIgnoreCase)
                && string.Equals(left.ClassificationLevel?.Trim(), right.ClassificationLevel?.Trim(), StringComparison.OrdinalIgnoreCase)
                && left.HourlyRateBase == right.HourlyRateBase;
        }

        /// <summary>
        /// Copies the selected record into the employment editor fields. An open employment
        /// proposes today as its termination date.
        /// </summary>
        private void LoadSelectedRecord()
        {
            if (SelectedRecord == null) return;
            SelectedContractorId = SelectedRecord.ContractorId;
            StartDate = SelectedRecord.StartDate;
            NewStartDate = SelectedRecord.StartDate;
            TerminationDate = SelectedRecord.TerminationDate ?? DateTime.Today;
            RaiseEditorProperties();
        }

        private void LoadSelectedVar()
        {
            if (SelectedVar == null) return;
            VarEffectiveDate = SelectedVar.EffectiveDate;
            VarNewEffectiveDate = SelectedVar.EffectiveDate;
            VarTaxType = SelectedVar.TaxType;
            VarEmploymentBasis = SelectedVar.EmploymentBasis;
            VarClassificationLevel = SelectedVar.ClassificationLevel;
            VarHourlyRateBase = SelectedVar.HourlyRateBase;
            RaiseVarEditorProperties();
        }

        /// <summary>
        /// Opens the add-employment editor with the fallback contractor, or the first contractor,
        /// and a start date from the fallback chain. Initial conditions come from the latest row on
        /// or before that start, else the newest row, else fallback values.
        /// </summary>
        private void ExecuteAdd(bool isAdvancedManualAction)
        {
            ClearEditor();
            manualEmploymentEditor = isAdvancedManualAction;
            SelectedContractorId = fallbackEmployee?.ContractorId ?? contractors.FirstOrDefault()?.Id;
            StartDate = (fallbackEmployee?.DateFirstSeen
                ?? fallbackEmployee?.EmploymentStartDate
                ?? fallbackEmployee?.StartDate
                ?? fallbackEmployee?.Created?.DateTime.Date
                ?? DateTime.Today).Date;
            var templateVar = Vars
                .Where(a => a.EffectiveDate.Date <= StartDate.Date)
                .OrderByDescending(a => a.EffectiveDate)
                .FirstOrDefault()
                ?? Vars.OrderByDescending(a => a.EffectiveDate).FirstOrDefault();
            VarTaxType = templateVar?.TaxType ?? fallbackEmployee?.TaxType ?? TaxTypeOptions.FirstOrDefault();
            VarEmploymentBasis = templateVar?.EmploymentBasis
                ?? employmentBases.FirstOrDefault(a => a.Id == fallbackEmployee?.EmploymentBasis)?.Code
                ?? EmploymentBasisOptions.FirstOrDefault();
            VarClassificationLevel = templateVar?.ClassificationLevel
                ?? classificationLevels.FirstOrDefault(a => a.Id == fallbackEmployee?.ClassificationLevel)?.Description
                ?? ClassificationLevelOptions.FirstOrDefault();
            VarHourlyRateBase = templateVar?.HourlyRateBase;
            IsAdding = true;
            RaiseEditorProperties();
            RaiseVarEditorProperties();
        }

        /// <summary>
        /// An open employment proposes the fallback employee's last worked day as its termination
        /// date, but only when that day is on or after the start.
        /// </summary>
        private void ExecuteTerminate()
        {
            if (SelectedRecord == null) return;
            ClearEditor();
            LoadSelectedRecord();
            if (!SelectedRecord.TerminationDate.HasValue &&
                fallbackEmployee?.LastWorked is { } lastWorked &&
                lastWorked.Date >= SelectedRecord.StartDate.Date)
            {
                TerminationDate = lastWorked.Date;
            }
            IsTerminating = true;
            RaiseEditorProperties();
        }

        /// <summary>
        /// Changing the start always counts as a manual edit, so saving asks for payroll
        /// confirmation whenever payslips are affected.
        /// </summary>
        private void ExecuteChangeStart()
        {
            if (SelectedRecord == null) return;
            ClearEditor();
            LoadSelectedRecord();
            manualEmploymentEditor = true;
            IsChangingStart = true;
        }

        private void ExecuteFixContractor(bool isAdvancedManualAction)
        {
            if (SelectedRecord == null) return;
            ClearEditor();
            LoadSelectedRecord();
            manualEmploymentEditor = isAdvancedManualAction;
            IsFixingContractor = true;
        }

        /// <summary>
        /// The selected record is captured before confirmation, so the command targets the record
        /// shown when Delete was pressed.
        /// </summary>
        private async void ExecuteDelete()
        {
            if (SelectedRecord == null || !employeeId.HasValue) return;
            var record = SelectedRecord;
            var command = new DeleteEmploymentRecordCommand(Guid.NewGuid(), employeeId.Value, record.StartDate, record.ContractorId);
            if (!ConfirmHistoricalPayrollImpact(command)) return;
            await SendAndReload(command, "Deleting...");
        }

        private async void ExecuteDeleteVar()
        {
            if (SelectedVar == null || !employeeId.HasValue) return;
            var command = new RemoveEmploymentPayTransitionCommand(
                Guid.NewGuid(), employeeId.Value, SelectedVar.EffectiveDate);
            if (!ConfirmHistoricalPayrollImpact(command)) return;
            await SendAndReload(command, "Deleting vars...");
        }

        private async void ExecuteClearVarRate()
        {
            if (SelectedVar == null || !employeeId.HasValue) return;
            var command = new UseConfiguredEmploymentRateCommand(
                Guid.NewGuid(), employeeId.Value, SelectedVar.EffectiveDate);
            if (!ConfirmHistoricalPayrollImpact(command)) return;
            await SendAndReload(command, "Clearing custom rate...");
        }

        /// <summary>
        /// Validation messages are shown without sending; a manual editor asks for confirmation
        /// first.
        /// </summary>
        private async void ExecuteSave()
        {
            if (!employeeId.HasValue) return;

            var input = ReadInput();
            if (!input.Valid)
            {
                FeedbackMessage = input.Message;
                return;
            }
            if (manualEmploymentEditor && !ConfirmHistoricalPayrollImpact(input.Command))
                return;

            await SendAndReload(input.Command, "Saving...");
        }

        /// <summary>
        /// Before saving conditions, TryPrepareEmploymentStartRepair checks whether the date falls
        /// outside every employment. When it offers a combined repair, the save stops and the
        /// repair banner waits for the user.
        /// </summary>
        private async void ExecuteSaveVar()
        {
            if (!employeeId.HasValue) return;
            var input = ReadVarInput();
            if (!input.Valid)
            {
                FeedbackMessage = input.Message;
                return;
            }
            if (TryPrepareEmploymentStartRepair(input.Command))
                return;
            if (manualPayEditor && !ConfirmHistoricalPayrollImpact(input.Command)) return;
            await SendAndReload(input.Command, "Saving vars...");
        }

        /// <summary>
        /// Applies only to scheduling or correcting conditions; other commands leave the tuple at
        /// default and return false. It proposes nothing when exactly one persisted employment
        /// covers the date. Otherwise it offers to pull a later employment's start back, or to
        /// extend an earlier ended one, to that date.
        /// </summary>
        private bool TryPrepareEmploymentStartRepair(IYummyCommand payCommand)
        {
            ClearPendingEmploymentRepair();
            var requested = payCommand switch
            {
                ScheduleEmploymentPaySetupCommand add => (add.EffectiveDate, add.TaxType, add.EmploymentBasis, add.ClassificationLevel, add.HourlyRateBase),
                CorrectEmploymentPaySetupCommand correction => (correction.EffectiveDate, correction.TaxType, correction.EmploymentBasis, correction.ClassificationLevel, correction.HourlyRateBase),
                _ => default
            };
            if (requested.EffectiveDate == default(DateTime)) return false;
            var proposedDate = requested.EffectiveDate.Date;
            var displayedRecords = Records.Where(a => !a.IsVirtual).ToArray();
            // Example: employment from 1 Apr with no end and conditions entered for 20 Mar. No
            // record covers 20 Mar, so the code below proposes moving the 1 Apr start to 20 Mar.
            if (displayedRecords.Count(a => a.StartDate.Date <= proposedDate &&
                (!a.TerminationDate.HasValue || a.TerminationDate.Value.Date >= proposedDate)) == 1)
                return false;

            // The selected persisted record is preferred when it starts after the date; otherwise
            // it uses the earliest record starting after it.
            EmploymentRecordVM target = SelectedRecord is { IsVirtual: false } &&
                SelectedRecord.StartDate.Date > proposedDate
                ? SelectedRecord
                : displayedRecords.Where(a => a.StartDate.Date > proposedDate).OrderBy(a => a.StartDate).FirstOrDefault();
            if (target != null)
            {
                DateTime proposedEnd = target.TerminationDate?.Date ?? DateTime.MaxValue;
                // If another record overlaps the range from the proposed date to the target's end,
                // moving the start would create overlapping periods, so no repair is proposed.
                if (displayedRecords.Any(a => a != target && a.StartDate.Date <= proposedEnd &&
                    (a.TerminationDate == null || a.TerminationDate.Value.Date >= proposedDate)))
                    return false;

                pendingConditionsRepair = new AdjustEmploymentStartAndPaySetupCommand(
                    Guid.NewGuid(), employeeId.Value, target.StartDate, proposedDate,
                    target.ContractorId, requested.TaxType, requested.EmploymentBasis,
                    requested.ClassificationLevel, requested.HourlyRateBase);
                EmploymentRepairMessage = $"Employment with {target.ContractorName} begins {target.StartDate:d MMM yyyy}. " +
                    $"Move its start to {proposedDate:d MMM yyyy} and establish the entered conditions from that date.";
                EmploymentRepairActionText = "Adjust employment start and save";
                FeedbackMessage = null;
                return true;
            }

            // Example: employment 1 Jan to 28 Feb and conditions for 10 Mar with no later
            // employment give a proposal to extend through 10 Mar and apply the conditions from
            // that date.
            EmploymentRecordVM preceding = displayedRecords
                .Where(a => a.TerminationDate.HasValue && a.TerminationDate.Value.Date < proposedDate)
                .OrderByDescending(a => a.TerminationDate)
                .FirstOrDefault();
            // Any other record starting on or before the date means extending the preceding one
            // would not resolve the gap cleanly.
            bool addedSetupHasLaterEmployment = displayedRecords.Any(a => a.StartDate.Date <= proposedDate && a != preceding);
            if (preceding == null || addedSetupHasLaterEmployment) return false;

            pendingConditionsRepair = new ExtendEmploymentAndSetPaySetupCommand(
                Guid.NewGuid(), employeeId.Value, preceding.StartDate, proposedDate, proposedDate,
                preceding.ContractorId, requested.TaxType, requested.EmploymentBasis,
                requested.ClassificationLevel, requested.HourlyRateBase);
            EmploymentRepairMessage = $"Employment with {preceding.ContractorName} ends {preceding.TerminationDate:d MMM yyyy}. " +
                $"Extend it through {proposedDate:d MMM yyyy} and apply the entered conditions from that date.";
            EmploymentRepairActionText = "Extend employment and save";
            FeedbackMessage = null;
            return true;
        }

        /// <summary>
        /// Sends the proposed repair with the editor's current values. It rechecks that the
        /// effective date still matches the proposal and rereads the inputs, so edits after the
        /// proposal are used and a changed date forces a fresh assessment.
        /// </summary>
        private async void ExecuteRepairEmploymentAndSaveConditions()
        {
            var repair = pendingConditionsRepair;
            if (repair == null || !employeeId.HasValue) return;
            DateTime repairDate = repair switch
            {
                AdjustEmploymentStartAndPaySetupCommand adjust => adjust.NewStartDate.Date,
                ExtendEmploymentAndSetPaySetupCommand extend => extend.PayEffectiveDate.Date,
                _ => DateTime.MinValue
            };
            if (VarEffectiveDate.Date != repairDate)
            {
                ClearPendingEmploymentRepair();
                FeedbackMessage = "The effective date changed. Save again to reassess the employment timeline.";
                return;
            }
            var input = ReadVarInput();
            if (!input.Valid)
            {
                FeedbackMessage = input.Message;
                return;
            }
            var replacementPay = input.Command switch
            {
                ScheduleEmploymentPaySetupCommand add => (add.TaxType, add.EmploymentBasis, add.ClassificationLevel, add.HourlyRateBase),
                CorrectEmploymentPaySetupCommand correction => (correction.TaxType, correction.EmploymentBasis, correction.ClassificationLevel, correction.HourlyRateBase),
                _ => ((string, string, string, decimal?)?)null
            };
            if (replacementPay == null)
            {
                FeedbackMessage = "The employment conditions could not be prepared.";
                return;
            }
            // The record copy gets a new id, so the proposal and the sent command are distinct
            // messages.
            IYummyCommand combined = repair switch
            {
                AdjustEmploymentStartAndPaySetupCommand adjust => adjust with
                {
                    Id = Guid.NewGuid(),
                    TaxType = replacementPay.Value.Item1,
                    EmploymentBasis = replacementPay.Value.Item2,
                    ClassificationLevel = replacementPay.Value.Item3,
                    HourlyRateBase = replacementPay.Value.Item4
                },
                ExtendEmploymentAndSetPaySetupCommand extend => extend with
                {
                    Id = Guid.NewGuid(),
                    TaxType = replacementPay.Value.Item1,
                    EmploymentBasis = replacementPay.Value.Item2,
                    ClassificationLevel = replacementPay.Value.Item3,
                    HourlyRateBase = replacementPay.Value.Item4
                },
                _ => null
            };
            if (combined == null) return;
            StatusMessage = "Adjusting employment and saving conditions...";
            FeedbackMessage = null;
            // Reload arguments are captured before sending; Load starts by clearing and replaces
            // these fields, so the reload must use the values held now.
            int targetEmployeeId = employeeId.Value;
            var reloadContractors = contractors;
            var reloadEmployee = fallbackEmployee;
            var reloadEmploymentBases = employmentBases;
            var reloadTaxTypes = taxTypes;
            var reloadClassificationLevels = classificationLevels;
            try
            {
                var result = await mediator.SendAsync(combined);
                if (!result.Success)
                {
                    StatusMessage = null;
                    FeedbackMessage = result.Message;
                    return;
                }
                // Unlike SendAndReload, this path reloads with the employee details already held
                // rather than fetching a fresh copy.
                bool linkedHostScanBecameStale = InvalidateDeepScanResult();
                ClearEditor();
                ClearVarEditor();
                await Load(
                    targetEmployeeId, reloadContractors, reloadEmployee, reloadEmploymentBases,
                    reloadTaxTypes, reloadClassificationLevels);
                FeedbackMessage = linkedHostScanBecameStale
                    ? "Employment and conditions saved. Run Deep scan again to verify linked Hosts."
                    : "Employment and conditions saved.";
            }
            catch (Exception ex)
            {
                // After an exception the server state is unknown, so a reload is attempted and its
                // own failure is ignored, leaving the original error in the feedback.
                try
                {
                    await Load(
                        targetEmployeeId, reloadContractors, reloadEmployee, reloadEmploymentBases,
                        reloadTaxTypes, reloadClassificationLevels);
                }
                catch { }
                StatusMessage = null;
                FeedbackMessage = ex.Message;
            }
        }

        /// <summary>
        /// Builds the command for the open employment editor, returning the first validation
        /// failure. A null message with Valid false means no editor or mode was open.
        /// </summary>
        private (bool Valid, string Message, IYummyCommand Command) ReadInput()
        {
            if (!IsEditorOpen) return (false, null, null);
            if (!employeeId.HasValue) return (false, "No employee selected.", null);

            if (IsAdding)
            {
                if (!SelectedContractorId.HasValue) return (false, "Select a contractor.", null);
                if (string.IsNullOrWhiteSpace(VarTaxType)) return (false, "Tax type is required for the initial pay setup.", null);
                if (string.IsNullOrWhiteSpace(VarEmploymentBasis)) return (false, "Employment basis is required for the initial pay setup.", null);
                if (string.IsNullOrWhiteSpace(VarClassificationLevel)) return (false, "Classification level is required for the initial pay setup.", null);
                if (!varHourlyRateBaseInputIsValid) return (false, "Enter a valid custom hourly base rate, or leave it blank to use configured rates.", null);
                if (VarHourlyRateBase.HasValue && VarHourlyRateBase.Value <= 0)
                    return (false, "A custom hourly base rate must be greater than zero; leave it blank to use configured rates.", null);
                // Rejects more than four decimal places. Example: 25.12345 rounds to 25.1235,
                // differs, and is refused.
                if (VarHourlyRateBase.HasValue && decimal.Round(VarHourlyRateBase.Value, 4) != VarHourlyRateBase.Value)
                    return (false, "A custom hourly base rate can have at most four decimal places.", null);
                // A new employment always carries complete initial conditions, so its start date
                // has an anchor.
                return (true, null, new BeginEmploymentCommand(Guid.NewGuid(), employeeId.Value, StartDate,
                    SelectedContractorId.Value, VarTaxType.Trim(), VarEmploymentBasis.Trim(),
                    VarClassificationLevel.Trim(), VarHourlyRateBase));
            }

            if (SelectedRecord == null) return (false, "Select an employment record.", null);
            if (IsTerminating)
                return (true, null, new TerminateEmploymentCommand(Guid.NewGuid(), employeeId.Value,
                    SelectedRecord.StartDate, SelectedRecord.ContractorId, TerminationDate));
            if (IsChangingStart)
                return (true, null, new ChangeEmploymentStartDateCommand(Guid.NewGuid(), employeeId.Value,
                    SelectedRecord.StartDate, NewStartDate, SelectedRecord.ContractorId));
            if (IsFixingContractor)
            {
                if (!SelectedContractorId.HasValue) return (false, "Select a contractor.", null);
                return (true, null, new CorrectEmploymentAssignmentCommand(Guid.NewGuid(), employeeId.Value,
                    SelectedRecord.StartDate, SelectedRecord.ContractorId, SelectedContractorId.Value));
            }
            return (false, null, null);
        }

        /// <summary>
        /// Builds the command for the open conditions editor after shared validation. Adding on a
        /// date that already has a row becomes a correction. Adding on an employment's start date
        /// without a row goes through the start-adjust command with the start unchanged.
        /// </summary>
        private (bool Valid, string Message, IYummyCommand Command) ReadVarInput()
        {
            if (!IsVarEditorOpen) return (false, null, null);
            if (!employeeId.HasValue) return (false, "No employee selected.", null);
            var taxType = VarTaxType?.Trim();
            var employmentBasis = VarEmploymentBasis?.Trim();
            var classificationLevel = VarClassificationLevel?.Trim();
            if (string.IsNullOrWhiteSpace(taxType)) return (false, "Tax type is required.", null);
            if (string.IsNullOrWhiteSpace(employmentBasis)) return (false, "Employment basis is required.", null);
            if (string.IsNullOrWhiteSpace(classificationLevel)) return (false, "Classification level is required.", null);
            if (!varHourlyRateBaseInputIsValid) return (false, "Enter a valid custom hourly base rate, or leave it blank to use configured rates.", null);
            if (VarHourlyRateBase.HasValue && VarHourlyRateBase.Value <= 0)
                return (false, "A custom hourly base rate must be greater than zero; leave it blank to use configured rates.", null);
            if (VarHourlyRateBase.HasValue && decimal.Round(VarHourlyRateBase.Value, 4) != VarHourlyRateBase.Value)
                return (false, "A custom hourly base rate can have at most four decimal places.", null);

            if (IsAddingVar)
            {
                var sameDatePayRow = Vars.FirstOrDefault(a => !a.IsVirtual && a.EffectiveDate.Date == VarEffectiveDate.Date);
                var sameDateEmployment = Records.FirstOrDefault(record => !record.IsVirtual && record.StartDate.Date == VarEffectiveDate.Date);
                if (sameDatePayRow == null && sameDateEmployment != null)
                {
                    // Old and new start are the same date, so the employment stays put and the
                    // conditions are set as its anchor.
                    return (true, null, new Yummy.Employees.AdjustEmploymentStartAndPaySetupCommand(Guid.NewGuid(), employeeId.Value,
                        sameDateEmployment.StartDate, sameDateEmployment.StartDate, sameDateEmployment.ContractorId,
                        taxType, employmentBasis, classificationLevel, VarHourlyRateBase));
                }
                if (sameDatePayRow != null)
                    return (true, null, new CorrectEmploymentPaySetupCommand(Guid.NewGuid(), employeeId.Value,
                        sameDatePayRow.EffectiveDate, taxType, employmentBasis,
                        classificationLevel, VarHourlyRateBase));
                return (true, null, new ScheduleEmploymentPaySetupCommand(Guid.NewGuid(), employeeId.Value,
                    VarEffectiveDate, taxType, employmentBasis, classificationLevel, VarHourlyRateBase));
            }
            if (SelectedVar == null) return (false, "Select an employment vars row.", null);
            if (IsEditingVar)
                return (true, null, new CorrectEmploymentPaySetupCommand(Guid.NewGuid(), employeeId.Value,
                    SelectedVar.EffectiveDate, taxType, employmentBasis, classificationLevel, VarHourlyRateBase));
            if (IsChangingVarDate)
                return (true, null, new MoveEmploymentPayTransitionCommand(Guid.NewGuid(), employeeId.Value,
                    SelectedVar.EffectiveDate, VarNewEffectiveDate));
            return (false, null, null);
        }

        /// <summary>
        /// Shared write path: shows progress and sends the command. On success it discards the deep
        /// scan, closes the editors, refreshes the employee details and reloads. Failures leave the
        /// editors open with the message shown.
        /// </summary>
        private async Task SendAndReload(IYummyCommand command, string progressMessage)
        {
            StatusMessage = progressMessage;
            FeedbackMessage = null;
            try
            {
                var result = await mediator.SendAsync(command);
                if (result.Success)
                {
                    bool linkedHostScanBecameStale = InvalidateDeepScanResult();
                    ClearEditor();
                    ClearVarEditor();
                    var refreshedEmployee = fallbackEmployee;
                    try
                    {
                        // A failed or empty refresh keeps the details already held, so the reload
                        // still runs.
                        var latestEmployeeResponse = await employeeQuery.GetEmployeeDto(employeeId.Value);
                        refreshedEmployee = latestEmployeeResponse ?? fallbackEmployee;
                    }
                    catch
                    {
                    }
                    // Load clears feedback, so the success text is assigned after it.
                    await Load(employeeId.Value, contractors, refreshedEmployee, employmentBases, taxTypes, classificationLevels);
                    FeedbackMessage = linkedHostScanBecameStale
                        ? "Changes saved. Run Deep scan again to verify linked Hosts."
                        : "Changes saved.";
                }
                else
                {
                    StatusMessage = null;
                    FeedbackMessage = result.Message;
                }
            }
            catch (Exception ex)
            {
                StatusMessage = null;
                FeedbackMessage = ex.Message;
            }
        }

        /// <summary>
        /// Asks only when the change reaches today or earlier and touches an employment with
        /// payslips. Example: terminating as of last month an employment with 4 payslips shows the
        /// warning; a future termination does not.
        /// </summary>
        private bool ConfirmHistoricalPayrollImpact(IYummyCommand command)
        {
            DateTime? impactDate = HistoricalImpactDate(command);
            if (!impactDate.HasValue || impactDate.Value.Date > DateTime.Today) return true;
            var impactedEmployment = ImpactedEmployment(command, impactDate.Value.Date);
            if (impactedEmployment == null || !impactedEmployment.HasPayslips) return true;

            return MessageBox.Show(
                $"This employment period has {impactedEmployment.PayslipCount} existing payslip{(impactedEmployment.PayslipCount == 1 ? "." : "s.")} " +
                "This historical change can alter how work or payroll is interpreted. It will not rewrite existing payslips. Continue only if the correction is intentional.",
                "Confirm historical employment change",
                MessageBoxButton.OKCancel,
                MessageBoxImage.Warning) == MessageBoxResult.OK;
        }

        /// <summary>
        /// Commands naming an employment are matched by start date and contractor. Others fall back
        /// to the employment in effect on the impact date. An ambiguous match returns null, and no
        /// prompt is shown.
        /// </summary>
        private EmploymentRecordVM ImpactedEmployment(IYummyCommand command, DateTime impactDate)
        {
            EmploymentRecordVM target = command switch
            {
                DeleteEmploymentRecordCommand delete => Records.FirstOrDefault(record =>
                    !record.IsVirtual && record.StartDate.Date == delete.StartDate.Date && record.ContractorId == delete.ContractorId),
                ChangeEmploymentStartDateCommand changeStart => Records.FirstOrDefault(record =>
                    !record.IsVirtual && record.StartDate.Date == changeStart.OldStartDate.Date && record.ContractorId == changeStart.ContractorId),
                AdjustEmploymentStartAndPaySetupCommand adjustStart => Records.FirstOrDefault(record =>
                    !record.IsVirtual && record.StartDate.Date == adjustStart.OldStartDate.Date && record.ContractorId == adjustStart.ContractorId),
                TerminateEmploymentCommand terminate => Records.FirstOrDefault(record =>
                    !record.IsVirtual && record.StartDate.Date == terminate.StartDate.Date && record.ContractorId == terminate.ContractorId),
                CorrectEmploymentAssignmentCommand assignment => Records.FirstOrDefault(record =>
                    !record.IsVirtual && record.StartDate.Date == assignment.StartDate.Date && record.ContractorId == assignment.OldContractorId),
                _ => null
            };
            if (target != null) return target;

            var effectiveRecords = Records.Where(record => !record.IsVirtual && record.StartDate.Date <= impactDate).ToArray();
            if (effectiveRecords.Length == 0) return null;
            DateTime latestStart = effectiveRecords.Max(record => record.StartDate.Date);
            var matches = effectiveRecords.Where(record => record.StartDate.Date == latestStart &&
                (!record.TerminationDate.HasValue || record.TerminationDate.Value.Date >= impactDate)).ToArray();
            return matches.Length == 1 ? matches[0] : null;
        }

        /// <summary>
        /// Returns the earliest date the command changes; for moves it is the earlier of the old
        /// and new date. Example: moving a start from 1 May to 1 Mar gives 1 Mar.
        /// </summary>
        private static DateTime? HistoricalImpactDate(IYummyCommand command)
        {
            switch (command)
            {
                case DeleteEmploymentRecordCommand delete: return delete.StartDate;
                case ChangeEmploymentStartDateCommand changeStart: return changeStart.OldStartDate < changeStart.NewStartDate ? changeStart.OldStartDate : changeStart.NewStartDate;
                case AdjustEmploymentStartAndPaySetupCommand adjustStart: return adjustStart.OldStartDate < adjustStart.NewStartDate ? adjustStart.OldStartDate : adjustStart.NewStartDate;
                case TerminateEmploymentCommand terminate: return terminate.TerminationDate;
                case CorrectEmploymentAssignmentCommand assignment: return assignment.StartDate;
                case BeginEmploymentCommand begin: return begin.StartDate;
                case ScheduleEmploymentPaySetupCommand add: return add.EffectiveDate;
                case CorrectEmploymentPaySetupCommand correct: return correct.EffectiveDate;
                case MoveEmploymentPayTransitionCommand move: return move.OldEffectiveDate < move.NewEffectiveDate ? move.OldEffectiveDate : move.NewEffectiveDate;
                case RemoveEmploymentPayTransitionCommand remove: return remove.EffectiveDate;
                case UseConfiguredEmploymentRateCommand clearRate: return clearRate.EffectiveDate;
                case RepairInitialEmploymentPayAnchorCommand repair: return repair.EmploymentStartDate;
                case InitializeEmploymentPayAnchorCommand initialize: return initialize.EmploymentStartDate;
                case ExtendEmploymentAndSetPaySetupCommand extend: return extend.EmploymentStartDate;
                default: return null;
            }
        }

        /// <summary>
        /// Closes every employment editor mode and resets its fields; the employer-change chooser
        /// closes too.
        /// </summary>
        public void ClearEditor()
        {
            manualEmploymentEditor = false;
            IsChoosingEmployerChange = false;
            IsAdding = false;
            IsTerminating = false;
            IsChangingStart = false;
            IsFixingContractor = false;
            SelectedContractorId = null;
            StartDate = DateTime.Today;
            NewStartDate = DateTime.Today;
            TerminationDate = DateTime.Today;
            RaiseEditorProperties();
        }

        /// <summary>
        /// Resets the conditions editor and any pending repair, defaulting to the first option in
        /// each list, or to "res", "C" and "Level 1" when a list is empty.
        /// </summary>
        public void ClearVarEditor()
        {
            manualPayEditor = false;
            IsChoosingConditionsChange = false;
            ClearPendingEmploymentRepair();
            IsAddingVar = false;
            IsEditingVar = false;
            IsChangingVarDate = false;
            VarEffectiveDate = DateTime.Today;
            VarNewEffectiveDate = DateTime.Today;
            VarTaxType = TaxTypeOptions.FirstOrDefault() ?? "res";
            VarEmploymentBasis = EmploymentBasisOptions.FirstOrDefault() ?? "C";
            VarClassificationLevel = ClassificationLevelOptions.FirstOrDefault() ?? "Level 1";
            VarHourlyRateBase = null;
            RaiseVarEditorProperties();
        }

        private void ClearPendingEmploymentRepair()
        {
            pendingConditionsRepair = null;
            EmploymentRepairMessage = null;
            EmploymentRepairActionText = null;
        }

        /// <summary>
        /// Virtual records exist only for display and cannot be targeted by server commands.
        /// </summary>
        private bool CanUseSelectedRecord() => SelectedRecord != null && !SelectedRecord.IsVirtual && !IsAdding;
        /// <summary>
        /// Terminating and fixing the contractor need only employment permission. Adding, changing
        /// the start, or saving with no editor open need both permissions.
        /// </summary>
        private bool CanSaveEditor() => IsFixingContractor ? canModifyEmployment : IsTerminating ? canModifyEmployment : canModifyEmployment && canModifyPay;
        /// <summary>
        /// Each attention action needs the permissions of the write it performs. Review needs none,
        /// and None or an unmatched value disables the button.
        /// </summary>
        private bool CanExecuteEmploymentAttention() => primaryAttentionAction switch
        {
            EmploymentAttentionAction.BeginEmployment => canModifyEmployment && canModifyPay,
            EmploymentAttentionAction.SetInitialConditions => canModifyPay,
            EmploymentAttentionAction.AdjustEmploymentStart => canModifyEmployment && canModifyPay,
            EmploymentAttentionAction.ExtendEmployment => canModifyEmployment && canModifyPay,
            EmploymentAttentionAction.RepairInitialPayAnchor => canModifyPay,
            EmploymentAttentionAction.RemoveRedundantPayTransition => canModifyPay,
            EmploymentAttentionAction.MaterializeLegacyEmployment => canModifyEmployment && canModifyPay,
            EmploymentAttentionAction.CorrectEmploymentAssignment => canModifyEmployment,
            EmploymentAttentionAction.ReviewEmploymentHistory => true,
            _ => false
        };
        /// <summary>
        /// Employment with any payslips cannot be deleted here.
        /// </summary>
        private bool CanDeleteSelectedRecord() => CanUseSelectedRecord() && SelectedRecord.PayslipCount == 0;
        private bool CanUseSelectedVar() => SelectedVar != null && !SelectedVar.IsVirtual && !IsAddingVar;
        private bool CanClearSelectedVarRate() => CanUseSelectedVar() && SelectedVar.HourlyRateBase.HasValue;

        /// <summary>
        /// Advanced adding copies the selected row, guided adding copies the current conditions;
        /// both start from today.
        /// </summary>
        private void ExecuteAddVar(bool isAdvancedManualAction)
        {
            ClearVarEditor();
            manualPayEditor = isAdvancedManualAction;
            var basis = isAdvancedManualAction ? SelectedVar : CurrentPayConditions;
            if (basis != null)
            {
                VarTaxType = basis.TaxType;
                VarEmploymentBasis = basis.EmploymentBasis;
                VarClassificationLevel = basis.ClassificationLevel;
                VarHourlyRateBase = basis.HourlyRateBase;
            }
            VarEffectiveDate = DateTime.Today;
            IsAddingVar = true;
            RaiseVarEditorProperties();
        }

        private void ExecuteChooseEmployerChange()
        {
            IsChoosingConditionsChange = false;
            IsChoosingEmployerChange = true;
        }

        private void ExecuteChooseConditionsChange()
        {
            IsChoosingEmployerChange = false;
            IsChoosingConditionsChange = true;
        }

        /// <summary>
        /// While the initial anchor is missing, a later change is refused and the user is told to
        /// initialise first.
        /// </summary>
        private void ExecuteBeginNewConditions()
        {
            IsChoosingConditionsChange = false;
            if (primaryAttentionAction == EmploymentAttentionAction.SetInitialConditions)
            {
                FeedbackMessage = "Initial conditions are missing. Initialise them first, then add the later change.";
                return;
            }
            ExecuteAddVar(isAdvancedManualAction: false);
        }

        /// <summary>
        /// Selecting the current row loads its values into the editor before the guided edit opens.
        /// </summary>
        private void ExecuteCorrectCurrentConditions()
        {
            IsChoosingConditionsChange = false;
            if (CurrentPayConditions is not { IsVirtual: false }) return;
            SelectedVar = CurrentPayConditions;
            ExecuteEditVar(isAdvancedManualAction: false);
        }

        private async void ExecuteClearCurrentConditionsRate()
        {
            IsChoosingConditionsChange = false;
            if (!employeeId.HasValue || CurrentPayConditions is not { IsVirtual: false, HourlyRateBase: not null }) return;
            await SendAndReload(
                new UseConfiguredEmploymentRateCommand(Guid.NewGuid(), employeeId.Value, CurrentPayConditions.EffectiveDate),
                "Clearing custom rate...");
        }

        /// <summary>
        /// Clearing first resets the mode flags; loading then refills the fields from the selected
        /// row.
        /// </summary>
        private void ExecuteEditVar(bool isAdvancedManualAction)
        {
            if (SelectedVar == null) return;
            ClearVarEditor();
            manualPayEditor = isAdvancedManualAction;
            LoadSelectedVar();
            IsEditingVar = true;
        }

        private void ExecuteChangeVarDate()
        {
            if (SelectedVar == null) return;
            ClearVarEditor();
            manualPayEditor = true;
            LoadSelectedVar();
            IsChangingVarDate = true;
        }

        /// <summary>
        /// Raises the unnotified editor properties and re-evaluates Save, whose CanExecute depends
        /// on the editor mode.
        /// </summary>
        private void RaiseEditorProperties()
        {
            RaisePropertyChanged(nameof(SelectedContractorId));
            RaisePropertyChanged(nameof(StartDate));
            RaisePropertyChanged(nameof(NewStartDate));
            RaisePropertyChanged(nameof(TerminationDate));
            SaveCommand?.RaiseCanExecuteChanged();
        }

        private void RaiseVarEditorProperties()
        {
            RaisePropertyChanged(nameof(VarEffectiveDate));
            RaisePropertyChanged(nameof(VarNewEffectiveDate));
            RaisePropertyChanged(nameof(VarTaxType));
            RaisePropertyChanged(nameof(VarEmploymentBasis));
            RaisePropertyChanged(nameof(VarClassificationLevel));
            RaisePropertyChanged(nameof(VarHourlyRateBase));
        }

        /// <summary>
        /// Raises every command whose CanExecute reads SelectedRecord, plus the attention command.
        /// </summary>
        private void RaiseCommandStates()
        {
            TerminateCommand.RaiseCanExecuteChanged();
            ChangeStartCommand.RaiseCanExecuteChanged();
            FixContractorCommand.RaiseCanExecuteChanged();
            DeleteCommand.RaiseCanExecuteChanged();
            CorrectCurrentEmploymentCommand.RaiseCanExecuteChanged();
            EndCurrentEmploymentCommand.RaiseCanExecuteChanged();
            EmploymentAttentionCommand.RaiseCanExecuteChanged();
        }

        private void RaiseVarCommandStates()
        {
            EditVarCommand.RaiseCanExecuteChanged();
            ChangeVarDateCommand.RaiseCanExecuteChanged();
            DeleteVarCommand.RaiseCanExecuteChanged();
            ClearVarRateCommand.RaiseCanExecuteChanged();
            CorrectCurrentConditionsCommand.RaiseCanExecuteChanged();
            ClearCurrentConditionsRateCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Closes each open-ended record the day before the next strictly later start. Example: A
        /// from 1 Jan and B from 1 Jun, both open, show A ending 31 May. Records sharing a start
        /// date do not close each other, and fewer than two records are returned unchanged.
        /// </summary>
        private static EmploymentRecord[] NormalizeDisplayRecords(EmploymentRecord[] records)
        {
            if (records == null || records.Length < 2) return records ?? Array.Empty<EmploymentRecord>();
            var ordered = records.OrderBy(a => a.StartDate).ToArray();
            var displayed = new EmploymentRecord[ordered.Length];
            for (int index = 0; index < ordered.Length; index++)
            {
                var current = ordered[index];
                var next = ordered.FirstOrDefault(candidate => candidate.StartDate.Date > current.StartDate.Date);
                if (!current.TerminationDate.HasValue && next != null)
                    current = current with { TerminationDate = next.StartDate.AddDays(-1) };
                displayed[index] = current;
            }
            return displayed;
        }

        /// <summary>
        /// Finds the records in effect on a date: those with the latest start on or before it that
        /// are still open then. Duplicate starts return several; a date before every start, or
        /// after the latest record ended, returns none.
        /// </summary>
        private static EmploymentRecord[] EffectiveDisplayMatches(IReadOnlyCollection<EmploymentRecord> records, DateTime date)
        {
            DateTime day = date.Date;
            EmploymentRecord[] starts = records.Where(record => record.StartDate.Date <= day).ToArray();
            if (starts.Length == 0) return Array.Empty<EmploymentRecord>();
            DateTime latestStart = starts.Max(record => record.StartDate.Date);
            return starts.Where(record => record.StartDate.Date == latestStart &&
                (!record.TerminationDate.HasValue || record.TerminationDate.Value.Date >= day)).ToArray();
        }

        /// <summary>
        /// The end shown is the earlier of the record's own termination and the day before the next
        /// later start. An open record with no successor stays open.
        /// </summary>
        private static DateTime? EffectiveDisplayEnd(IReadOnlyCollection<EmploymentRecord> records, EmploymentRecord record)
        {
            DateTime? supersededEnd = records
                .Where(candidate => candidate.StartDate.Date > record.StartDate.Date)
                .Select(candidate => (DateTime?)candidate.StartDate.Date)
                .OrderBy(date => date)
                .Select(date => date?.AddDays(-1))
                .FirstOrDefault();
            DateTime? ownEnd = record.TerminationDate?.Date;
            return !ownEnd.HasValue || (supersededEnd.HasValue && supersededEnd.Value < ownEnd.Value)
                ? supersededEnd
                : ownEnd;
        }

        /// <summary>
        /// A null left side yields right; otherwise the earlier date, with time removed.
        /// </summary>
        private static DateTime? MinDate(DateTime? left, DateTime right)
        {
            return left.HasValue && left.Value.Date < right.Date ? left.Value.Date : right.Date;
        }
        /// <summary>
        /// One entry per Host and required repair date.
        /// </summary>
        private sealed record HostRepairTarget(
            string OrganisationCode,
            string DisplayName,
            int EmployerId,
            DateTime RequiredDate);
        /// <summary>
        /// Links a queued command's message id back to its target so status results can be reported
        /// under the Host's name.
        /// </summary>
        private sealed record QueuedHostRepair(HostRepairTarget Target, Guid CommandGuid);
    }
}
