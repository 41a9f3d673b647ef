/*
 * Drives an employee edit screen. LoadAsync fills the dropdown lists and summary fields from an
 * EmployeeSummary, then fetches the full employee record, photo and work-day summary, checking
 * targetLoadId after each await so that a newer load or a Clear stops an older one from writing.
 * Save, activate, deactivate, photo, work-day and second-visa actions are not carried out here but
 * published on Rx subjects for a subscriber, and ReadInput turns the form back into an
 * OrgEmployeeDto. Four child view models load only while their Show flag is on, and the ID card
 * layout choice is kept in LocalConfig under a key per org code.
 */
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Printing;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Talredex.Client;
using Yummy.Central;
using Yummy.Employees;
using System.IO;
using Yummy.Types;
using Yummy.Payroll;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Talredex.Worker;
using Yummy.Work;
using Yummy.Contractors;
using Yummy.Client.UI;
using Yummy.Client.Employees;
using Yummy.App;
using ZensaRix.Utils;
using Yummy.Reporter.Payroll;
using ZensaRix.Printing;
// ReSharper disable StringLiteralTypo

namespace ZensaRix.People
{
    /// <summary>
    /// Disposable because it owns seven Rx subjects, a CollectionView event handler and photo
    /// streams. Dispose completes each subject so subscribers see every stream end.
    /// </summary>
    public class EmployeeEditViewModel : NavigationViewModelBase, IDisposable
    {
        private readonly Commander commander;
        private readonly IOrganisationQuery orgQuery;
        /// <summary>
        /// Assigned from the employeeClient constructor argument, which also supplies
        /// employeeImageQuery, so employee data and face images come from the same client object.
        /// </summary>
        private readonly IEmployeeQuery employeeQuery; // must be non-null
        private readonly IWorkerQuery workerQuery;
        private readonly IPayslipQuery payslipQuery;
        private readonly IEmployeeImageQuery employeeImageQuery; // must be non-null
        private readonly IMessageStream mediator;
        /// <summary>
        /// Read in one place, ExecuteValidateBSB, where a thrown exception is turned into an
        /// Unavailable state instead of reaching the caller.
        /// </summary>
        private readonly BSBValidationQuery validationQuery;
        private readonly FarmAppSettings farmApp;
        /// <summary>
        /// Has the org code appended to it in EmployeeEditPrintLayoutSettingKey, so each org keeps
        /// its own remembered card layout in the shared local config.
        /// </summary>
        private const string EmployeeEditPrintLayoutSettingKeyPrefix = "employeeEditPrintLayout";

        /// <summary>
        /// Makes Dispose idempotent: a second call returns at once instead of completing and
        /// disposing subjects that are already disposed.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Starting layout before RestorePrintLayoutDefault runs; the parameterless constructor
        /// never calls that method, so an instance made that way keeps HardPortrait until the
        /// setter changes it.
        /// </summary>
        private IdCardLayout selectedPrintLayout = IdCardLayout.HardPortrait;

        /// <summary>
        /// Set true at the start of LoadAsync and set back to false once the employee record is
        /// applied, when the record fetch fails for the current target, or at the end of the load.
        /// </summary>
        private bool isLoading; // this prevents changes during lead time
        private bool modifyPermitted;
        private bool payrollPermitted;
        private bool isEditingContractor;
        /// <summary>
        /// Photo handed to the ID card. After a successful load Image points at this same frozen
        /// bitmap, and both have their StreamSource disposed when a new load starts and in Dispose.
        /// </summary>
        private BitmapImage? idCardImage;
        /// <summary>
        /// Lookup used only to turn the employee's main job id into a name and division; LoadAsync
        /// clears and refills it and no view wraps it.
        /// </summary>
        private ObservableCollection<TimesheetActivity> allActivities;
        private ObservableCollection<Contractor> contractorList;
        /// <summary>
        /// After each LoadAsync its first item is noRecruiter, followed by the recruiters sorted by
        /// name, so the recruiter dropdown offers an empty choice ahead of the real ones.
        /// </summary>
        private ObservableCollection<Contractor> recruiterList;
        private DateTime? visaExpiry;
        private string? bsb;
        private bool? bsbValid;
        private string? bsbState;
        
        /// <summary>
        /// Refilled in place with Clear and Add rather than reassigned, so bindings to this
        /// collection stay attached; ManyTagNumbers and AnyTagNumbers read its count and raise()
        /// refreshes them.
        /// </summary>
        public ObservableCollection<TagNumber> TagNumbers { get; private set; } = new();
        private bool showEmploymentHistory = true;
        /// <summary>
        /// Carries every ShowMessage and ShowError call; isCorrect is true for messages and false
        /// for errors, so a subscriber can style them differently.
        /// </summary>
        private readonly Subject<(string message, bool isCorrect)> messageSubject = new();
        private readonly Subject<int> deactivatedSubject = new();
        private readonly Subject<int> activatedSubject = new();
        private readonly Subject<OrgEmployeeDto> savedSubject = new();
        /// <summary>
        /// Published only by ExecuteSaveSecondVisaForm, which sends the current EmployeeId, the
        /// parsed approve flag and false for isCurrent.
        /// </summary>
        private readonly Subject<(int employeeId, bool approve, bool isCurrent)> secondVisaFormRequested = new();
        private readonly Subject<int> generateWorkDaysRequested = new();
        private readonly Subject<int> photoRequested = new();
        /// <summary>
        /// Held while LoadAsync clears and refills collections, copies record fields and swaps in
        /// the photo; no await runs inside any of these blocks.
        /// </summary>
        private object loadLock = new object();
        /// <summary>
        /// Id of the most recent load request. LoadAsync sets it first and compares against it
        /// after each await, and Clear resets it to -1. Example: loading employee 7 and then 9
        /// leaves it at 9, so the continuations of the load for 7 return false instead of writing
        /// 7's data.
        /// </summary>
        private int targetLoadId = -1;
        /// <summary>
        /// Sets both permissions to true and creates empty collections only; commands, collection
        /// views and child view models are left unset by this constructor.
        /// </summary>
        public EmployeeEditViewModel()
        {
            ModifyPermitted = true;
            PayrollPermitted = true;
            allActivities = new ObservableCollection<TimesheetActivity>();
            contractorList = new ObservableCollection<Contractor>();
            recruiterList = new ObservableCollection<Contractor>();
            taxTypes = new ObservableCollection<TaxTableType>();
        }

        /// <summary>
        /// Reads both permissions from the signed-in user, builds every command, wraps each list in
        /// a ListCollectionView for binding and creates the four child view models.
        /// EmploymentHistoryVM receives the permission values as they are at this moment, not a
        /// live link to the properties.
        /// </summary>
        public EmployeeEditViewModel(
            FarmAppSettings farmApp,
            Commander commander,
            IOrganisationQuery orgQuery,
            IEmployeeClient employeeClient,
            IWorkerQuery workerQuery,
            Talredex.Workplace.IWorkplaceQueryFactory workplaceQueryFactory,
            IPayslipQuery payslipQuery,
            IMessageStream mediator,
            BSBValidationQuery validationQuery)
        {
            this.farmApp = farmApp;
            this.commander = commander;
            this.orgQuery = orgQuery; // not in use
            this.employeeQuery = employeeClient;
            this.workerQuery = workerQuery; // not in use
            this.employeeImageQuery = employeeClient;
            this.payslipQuery = payslipQuery;
            this.mediator = mediator;
            this.validationQuery = validationQuery;
            // Checked once here; the permission properties are not re-read from the user
            // afterwards, so a change of the user's rights shows only in a new instance.
            ModifyPermitted = farmApp.YummyUser.HasPermission("people.modify");
            PayrollPermitted = farmApp.YummyUser.HasPermission("people.payroll");

            // CanSave reads IsDOBValid and IsVisaExpiryDateValid, which is why the DateOfBirth and
            // VisaExpiry setters call RaiseCanExecuteChanged on this command.
            SaveCommand = new DelegateCommand(ExecuteSave, CanSave);
            DeactivateCommand = new DelegateCommand(ExecuteDeactivate, CanDeactivate);
            ActivateCommand = new DelegateCommand(ExecuteActivate, CanActivate);
            PrintIdCommand = new DelegateCommand(ExecutePrintId, CanPrint);
            PrintHardIdCommand = new DelegateCommand(ExecutePrintHardId, CanPrint);
            ChangePhotoCommand = new DelegateCommand(ExecuteChangePhoto);
            ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
            // CanExportPayrollHistory depends on EmployeeId and PayrollPermitted; LoadAsync and
            // Clear re-query it when the id changes, since raise() does not include this command.
            ExportPayrollHistoryCommand = new DelegateCommand(ExecuteExportPayrollHistory, CanExportPayrollHistory);
            ShowChangeContractorCommand = new DelegateCommand(ExecuteShowChangeContractor);
            CancelChangeContractorCommand = new DelegateCommand(ExecuteCancelChangeContractor);
            JustSwitchContractorCommand = new DelegateCommand(ExecuteJustSwitchContractor);
            ValidateBSBCommand = new DelegateCommand(ExecuteValidateBSB);
            GenerateWorkDaysCommand = new DelegateCommand(ExecuteGenerateWorkDays);
            // Generic commands receive the XAML command parameter: a bool string for the second
            // visa form and a section name for ShowRelated.
            RequestSaveSecondVisaFormCommand = new DelegateCommand<string>(ExecuteSaveSecondVisaForm);
            ShowRelatedCommand = new DelegateCommand<string>(ExecuteShowRelated);
            RotateID = false;
            // Needs farmApp, assigned above, to build the config key. It writes the backing field
            // directly, so restoring does not trigger the setter's save back to the config.
            RestorePrintLayoutDefault();

            // Each ListCollectionView wraps the exact collection created here, so LoadAsync must
            // Clear and Add on these objects; assigning new collections would leave the views
            // showing the old ones.
            allActivities = new ObservableCollection<TimesheetActivity>();
            contractorList = new ObservableCollection<Contractor>();
            ContractorsCV = new ListCollectionView(contractorList);
            recruiterList = new ObservableCollection<Contractor>();
            RecruitersCV = new ListCollectionView(recruiterList);
            employmentBases = new ObservableCollection<EmploymentBasis>();
            EmploymentBasisCV = new ListCollectionView(employmentBases);
            classificationLevels = new ObservableCollection<ClassificationLevel>();
            ClassificationLevelCV = new ListCollectionView(classificationLevels);
            taxTypes = new ObservableCollection<TaxTableType>();
            TaxTypesCV = new ListCollectionView(taxTypes);
            // IsWorkingHolidayVisa is computed from the current tax type, so any change of
            // selection must raise its notification through this handler; Dispose removes it
            // again.
            TaxTypesCV.CurrentChanged += TaxTypesCV_CurrentChanged;

            // The child view models share the employee client and message stream; LoadAsync clears
            // all four before a new employee is shown.
            DeductionsVM = new Employees.EmployeeDeductionsVM(employeeQuery, payslipQuery, mediator);
            // deepScanQuery is null when the client does not implement
            // IEmployeeEmploymentDeepScanQuery, because the as cast yields null rather than
            // throwing.
            EmploymentHistoryVM = new Employees.EmployeeEmploymentHistoryVM(
                employeeQuery,
                mediator,
                deepScanQuery: employeeQuery as IEmployeeEmploymentDeepScanQuery,
                commander,
                farmApp.Org.Code,
                ModifyPermitted,
                PayrollPermitted);
            EntitlementsVM = new Employees.EmployeeEntitlementsVM(employeeQuery, mediator);
            WorkerOpsVM = new Employees.WorkerOpsViewModel(commander, orgQuery, workerQuery, workplaceQueryFactory, farmApp);
        }
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public bool ModifyPermitted
        {
            get => modifyPermitted;
            set
            {
                modifyPermitted = value;
                OnPropertyChanged(nameof(ModifyPermitted));
            }
        }
        public bool PayrollPermitted
        {
            get => payrollPermitted;
            set
            {
                payrollPermitted = value;
                OnPropertyChanged(nameof(PayrollPermitted));
            }
        }
        public bool IsEditingContractor
        {
            get => isEditingContractor;
            set
            {
                isEditingContractor = value;
                OnPropertyChanged(nameof(IsEditingContractor));
            }
        }
        // ReSharper disable once InconsistentNaming
        public bool RotateID { get; set; }
        public string? IDMarginText { get; set; } = null;
        /// <summary>
        /// Notifies both bool views of the layout so bindings on PrintHardCard and PrintPaperFold
        /// stay in step, and saves each real change to LocalConfig at once. The equality check
        /// skips both the notifications and the save when the same layout is set again.
        /// </summary>
        public IdCardLayout SelectedPrintLayout
        {
            get => selectedPrintLayout;
            set
            {
                if (selectedPrintLayout == value) return;
                selectedPrintLayout = value;
                OnPropertyChanged(nameof(SelectedPrintLayout));
                OnPropertyChanged(nameof(PrintHardCard));
                OnPropertyChanged(nameof(PrintPaperFold));
                SavePrintLayoutDefault();
            }
        }
        /// <summary>
        /// Setting false does nothing; only setting true switches the layout, so this and
        /// PrintPaperFold behave as a pair of exclusive options.
        /// </summary>
        public bool PrintHardCard
        {
            get => SelectedPrintLayout == IdCardLayout.HardPortrait;
            set { if (value) SelectedPrintLayout = IdCardLayout.HardPortrait;}
        }
        public bool PrintPaperFold
        {
            get => SelectedPrintLayout == IdCardLayout.FoldableA4;
            set { if (value) SelectedPrintLayout = IdCardLayout.FoldableA4;}
        }
        /// <summary>
        /// Plain auto-property without notification: code that changes it must raise
        /// OnPropertyChanged(nameof(Image)) itself, as LoadAsync does after the photo step.
        /// </summary>
        public BitmapImage? Image { get; set; }
        public ZensaRix.People.Employees.EmployeeImagePickerVM ImagePicker { get; set; }
        public EmployeeSummary summary { get; private set; }
        public bool ImageLoading { get; set; }

        /// <summary>
        /// Lifted comparison on a nullable int: a null EmployeeId gives false, as do 0 and negative
        /// ids.
        /// </summary>
        public bool GotSomeone => EmployeeId > 0;
        string? message;
        public string? Message
        {
            get => message;
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        public long? WorkerId { get; private set; }
        /// <summary>
        /// Recomputed from WorkerId on every read and null when there is no worker; raise()
        /// notifies it alongside WorkerId.
        /// </summary>
        public string? WorkerCode => WorkerId is { } w ? EmployeeSummary.GetWorkerCode(w) : null;
        public int? EmployeeId { get; private set; }
        /// <summary>
        /// The collection does not notify these counts itself; raise() refreshes both after
        /// TagNumbers is refilled in LoadAsync.
        /// </summary>
        public bool ManyTagNumbers => TagNumbers.Count > 1;
        public bool AnyTagNumbers => TagNumbers.Count > 0;
        public string? PersonTitle { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? KnownAs { get; set; }

        /// <summary>
        /// Fixed when the instance is created, so a long-lived instance keeps the bound from that
        /// day; IsDOBValid requires a date strictly after it.
        /// </summary>
        private readonly DateTime minDob = DateTime.Today.AddYears(-100);
        public int? Age { get; set; }
        public string? Nationality { get; set; }

        DateTime? dateOfBirth;
        /// <summary>
        /// Notifies IsDOBValid and re-queries SaveCommand so an out-of-range date disables saving
        /// as soon as it is entered. Age is not recalculated here; that happens only in LoadAsync.
        /// </summary>
        public DateTime? DateOfBirth 
        {
            get => dateOfBirth;
            set
            {
                dateOfBirth = value;
                OnPropertyChanged(nameof(DateOfBirth));
                OnPropertyChanged(nameof(IsDOBValid));
                SaveCommand.RaiseCanExecuteChanged();
            }
        }


        public string? Gender { get; set; }

        public ListCollectionView ContractorsCV { get; private set; } = null!;
        public ListCollectionView RecruitersCV { get; private set; } = null!;
        public string? EmployerName { get; set; }
        /// <summary>
        /// Follows currentContractor, not the list selection, so it changes only when
        /// JustSwitchContractor, LoadAsync or Clear sets currentContractor.
        /// </summary>
        public string? ContractorName => currentContractor?.ContractorName;
        /// <summary>
        /// The contractor held from the load or chosen through JustSwitchContractor. ReadInput
        /// prefers ContractorsCV.CurrentItem and falls back to this when nothing is selected.
        /// </summary>
        Contractor? currentContractor;
        Contractor? currentRecruiter { get; set; }
        /// <summary>
        /// Placeholder with Id -1 placed first in the recruiter list. ReadInput turns any recruiter
        /// Id of 0 or below into no recruiter, so picking it saves a null recruiter. Static, so
        /// every instance shares this one object.
        /// </summary>
        private static readonly Contractor noRecruiter = Contractor.CreateEmptyRecruiter(-1, "");
        public bool IsActive { get; set; }
        public string? AccessCard { get; private set; }
        public string? Mobile { get; set; }
        public string? Email { get; set; }
        public string? AddrStreet { get; set; }
        public string? AddrSuburb { get; set; }
        public string? AddrState { get; set; }
        public string? AddrPostcode { get; set; }
        public string? AddrCountry { get; set; }
        public string? EmergencyContactName { get; set; }
        public string? EmergencyContactPhone { get; set; }
        public string? EmergencyContactRelationship { get; set; }
        public string? EmergencyContactNotes { get; set; }
        /// <summary>
        /// Filled by LoadAsync from the caller's list; EmploymentBasisCV and EmploymentHistoryVM
        /// both read it.
        /// </summary>
        public ObservableCollection<EmploymentBasis> employmentBases { get; private set; }
        public ListCollectionView EmploymentBasisCV { get; private set; }
        /// <summary>
        /// LoadAsync selects an item here by the record's ClassificationLevel id, and ReadInput
        /// sends back the Id of the current item.
        /// </summary>
        public ObservableCollection<ClassificationLevel> classificationLevels { get; private set; }
        public ListCollectionView ClassificationLevelCV { get; private set; }
        public decimal? PayRate { get; set; }
        public decimal? HoursPerWeek { get; set; }
        public bool PieceRateEnabled { get; set; }
        public bool ToilEnabled { get; set; }
        public bool FlexEnabled { get; set; }
        /// <summary>
        /// Kept so ReadInput can send the main job back unchanged; the name and division shown are
        /// looked up in allActivities and are null when the id has no match there.
        /// </summary>
        int? mainJobId;
        public string? MainJobName { get; private set; }
        public string? MainJobDivision { get; private set; }
        public string? Activities { get; private set; }
        public bool ActivityLock { get; private set; }
        public bool OvertimeAllowed { get; set; }
        public string? PayrollId { get; set; }
        public decimal? TFN { get; set; }
        public ObservableCollection<TaxTableType> taxTypes { get; private set; }
        public ListCollectionView TaxTypesCV { get; private set; }
        public string? PassportNumber { get; set; }
        public string? DriversLicense { get; set; }
        /// <summary>
        /// Same pattern as DateOfBirth: notifies IsVisaExpiryDateValid and re-queries SaveCommand
        /// so an out-of-range expiry disables saving immediately.
        /// </summary>
        public DateTime? VisaExpiry 
        {
            get => visaExpiry;
            set
            {
                visaExpiry = value;
                OnPropertyChanged(nameof(VisaExpiry));
                OnPropertyChanged(nameof(IsVisaExpiryDateValid));
                SaveCommand.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Exclusive bounds for IsVisaExpiryDateValid; the upper one is fixed at construction to
        /// fifty years after that day.
        /// </summary>
        private readonly DateTime minVisaExpiry = new DateTime(2000, 1, 1);
        private readonly DateTime maxVisaExpiry = DateTime.Today.AddYears(50);
        /// <summary>
        /// True only when the selected tax type's code equals "whm"; with no selection the
        /// null-conditional gives null and the comparison is false.
        /// </summary>
        public bool IsWorkingHolidayVisa =>
            (TaxTypesCV.CurrentItem as TaxTableType)?.TaxType == "whm";

        public string? BankName { get; set; }
        public string? AccountName { get; set; }
        /// <summary>
        /// Clearing BSBValid and BSBState on every set means an edited or newly loaded number shows
        /// as unchecked until ExecuteValidateBSB runs again.
        /// </summary>
        public string? BSB
        {
            get => bsb;
            set
            {
                bsb = value;
                BSBValid = null;
                BSBState = null;
                OnPropertyChanged(nameof(BSB));
            }
        }
        /// <summary>
        /// Three states: null when unchecked or the check was unavailable, false when the service
        /// answered Invalid, true for any other answer.
        /// </summary>
        public bool? BSBValid
        {
            get => bsbValid;
            set
            {
                bsbValid = value;
                OnPropertyChanged(nameof(BSBValid));
            }
        }
        public string? BSBState
        {
            get => bsbState;
            set
            {
                bsbState = value;
                OnPropertyChanged(nameof(BSBState));
            }
        }
        public string? AccountNumber { get; set; }
        public string? FundName { get; set; }
        public string? USI { get; set; }
        public string? MemberNumber { get; set; }
        public string? Notes { get; set; }
        public DateTimeOffset? CreatedAt { get; private set; }
        public string? Creator { get; private set; }
        public DateTimeOffset? ModifiedAt { get; private set; }
        public string? Modifier { get; private set; }
        public DateTime? EmploymentStartDate { get; private set; }
        public DateTime? DateFirstWorked { get; private set; }
        public DateTime? FirstPayslipStartDate { get; private set; }
        public DateTime? EmployeeCreatedDate { get; private set; }
        public DateTime? DateFirstSeen { get; private set; }
        public DateTime? StartDate { get; private set; }
        public DateTime? LastWorked { get; private set; }
        public DateTime? CessationDate { get; private set; }
        /// <summary>
        /// Counts calendar days between today and LastWorked. Example: when LastWorked is a date
        /// two days back, TotalDays is 2 and the text is "2 days ago"; 0 and 1 give Today and
        /// Yesterday, and no value gives N/A.
        /// </summary>
        public string LastWorkedInterpretation
        {
            get
            {
                if (!LastWorked.HasValue) return "N/A";
                var daysAgo = (DateTime.Now.Date - LastWorked.Value).TotalDays;
                return daysAgo switch
                {
                    0.0 => "Today",
                    1.0 => "Yesterday",
                    _ => $"{daysAgo} days ago"
                };
            }
        }
        public int? DaysWorked { get; private set; }
        public int? PayslipCount { get; private set; }
        public string? EntityTitle { get; private set; }
        /// <summary>
        /// Loading starts only on a change to true, and the task is discarded with _, so failures
        /// are reported through ShowError inside the loader rather than thrown here.
        /// </summary>
        public bool ShowEmploymentHistory
        {
            get => showEmploymentHistory;
            set
            {
                if (showEmploymentHistory == value)
                    return;

                showEmploymentHistory = value;
                RaisePropertyChanged(nameof(ShowEmploymentHistory));
                if (showEmploymentHistory)
                    _ = LoadEmploymentHistoryAsync(EmployeeId);
            }
        }
        /// <summary>
        /// Loads the same EmploymentHistoryVM as ShowEmploymentHistory, so turning on either flag
        /// fetches the same history data.
        /// </summary>
        public bool ShowEmploymentVars
        {
            get => showEmploymentVars;
            set
            {
                if (showEmploymentVars == value)
                    return;

                showEmploymentVars = value;
                RaisePropertyChanged(nameof(ShowEmploymentVars));
                if (showEmploymentVars)
                    _ = LoadEmploymentHistoryAsync(EmployeeId);
            }
        }
        /// <summary>
        /// Loads deductions for the current employee only when switched on; switching off leaves
        /// the loaded data in place.
        /// </summary>
        public bool ShowDeductions
        {
            get => showDeductions;
            set
            {
                if (showDeductions == value)
                    return;

                showDeductions = value;
                RaisePropertyChanged(nameof(ShowDeductions));
                if (showDeductions)
                    _ = LoadDeductionsAsync(EmployeeId);
            }
        }
        public bool ShowEntitlements
        {
            get => showEntitlements;
            set
            {
                if (showEntitlements == value)
                    return;

                showEntitlements = value;
                RaisePropertyChanged(nameof(ShowEntitlements));
                if (showEntitlements)
                    _ = LoadEntitlementsAsync(EmployeeId);
            }
        }
        /// <summary>
        /// Besides a current employee, WorkerOpsVM also needs a current contractor; with none the
        /// loader returns without loading.
        /// </summary>
        public bool ShowWorkerOps
        {
            get => showWorkerOps;
            set
            {
                if (showWorkerOps == value)
                    return;

                showWorkerOps = value;
                RaisePropertyChanged(nameof(ShowWorkerOps));
                if (showWorkerOps)
                    _ = LoadWorkerOpsAsync(EmployeeId);
            }
        }
        public ZensaRix.People.Employees.EmployeeEmploymentHistoryVM EmploymentHistoryVM { get; private set; } = null!;
        public ZensaRix.People.Employees.EmployeeDeductionsVM DeductionsVM { get; private set; } = null!;
        public ZensaRix.People.Employees.EmployeeEntitlementsVM EntitlementsVM { get; private set; } = null!;
        public ZensaRix.People.Employees.WorkerOpsViewModel WorkerOpsVM { get; private set; } = null!;
        private bool showEmploymentVars;
        private bool showDeductions;
        private bool showEntitlements;
        private bool showWorkerOps;
        /// <summary>
        /// AsObservable hides each Subject so subscribers can listen but not push values; all seven
        /// public streams follow this pattern.
        /// </summary>
        public IObservable<(string message, bool isCorrect)> MessageAnnounced => messageSubject.AsObservable();
        public IObservable<int> EmployeeDeactivated => deactivatedSubject.AsObservable();
        public IObservable<int> EmployeeActivated => activatedSubject.AsObservable();
        public IObservable<OrgEmployeeDto> EmployeeSaved => savedSubject.AsObservable();
        public IObservable<(int employeeId, bool approve, bool isCurrent)> SecondVisaFormRequested => secondVisaFormRequested.AsObservable();
        public IObservable<int> GenerateWorkDaysRequested => generateWorkDaysRequested.AsObservable();
        public IObservable<int> PhotoRequested => photoRequested.AsObservable();

        private void TaxTypesCV_CurrentChanged(object? sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsWorkingHolidayVisa));
        }

        #region Commands

        public DelegateCommand SaveCommand { get; private set; } = null!;
        public DelegateCommand DeactivateCommand { get; private set; } = null!;
        public DelegateCommand ActivateCommand { get; private set; } = null!;
        public DelegateCommand PrintIdCommand { get; private set; } = null!;
        public DelegateCommand PrintHardIdCommand { get; private set; } = null!;
        public DelegateCommand ChangePhotoCommand { get; private set; } = null!;
        public DelegateCommand ChoosePrinterCommand { get; private set; } = null!;
        public DelegateCommand ExportPayrollHistoryCommand { get; private set; } = null!;
        public DelegateCommand ShowChangeContractorCommand { get; private set; } = null!;
        public DelegateCommand CancelChangeContractorCommand { get; private set; } = null!;
        public DelegateCommand JustSwitchContractorCommand { get; private set; } = null!;
        public DelegateCommand ValidateBSBCommand { get; private set; } = null!;
        public DelegateCommand GenerateWorkDaysCommand { get; private set; } = null!;
        public DelegateCommand<string?> RequestSaveSecondVisaFormCommand { get; private set; } = null!;
        public DelegateCommand<string?> ShowRelatedCommand { get; private set; } = null!;

        /// <summary>
        /// Requires a contractor either selected in the list or held from the load, otherwise it
        /// reports an error and publishes nothing. Persisting is done by whoever subscribes to
        /// EmployeeSaved; this method only snapshots the form through ReadInput.
        /// </summary>
        private void ExecuteSave()
        {
            if (ContractorsCV.CurrentItem is not Contractor && currentContractor is null)
            {
                ShowError("Choose the contractor first");
                return;
            }
            var emp = ReadInput();
            savedSubject.OnNext(emp);
        }
        /// <summary>
        /// Publishes the id first, then sets IsActive locally and notifies it; nothing here waits
        /// for a reply from the subscriber.
        /// </summary>
        void ExecuteDeactivate()
        {
            if (this.EmployeeId > 0)
            {
                deactivatedSubject.OnNext(this.EmployeeId!.Value);
                IsActive = false;
                // ReSharper disable once InvertIf
                OnPropertyChanged(nameof(IsActive));
            }
        }
        /// <summary>
        /// Same test as GotSomeone: a null or non-positive id disables the command.
        /// </summary>
        bool CanDeactivate()
        {
            return EmployeeId > 0;
        }
        /// <summary>
        /// Both checks treat null as valid, so an empty date of birth or visa expiry does not block
        /// saving.
        /// </summary>
        bool CanSave()
        {
            return IsDOBValid && IsVisaExpiryDateValid;
        }

        void ExecuteActivate()
        {
            if (this.EmployeeId > 0)
            {
                activatedSubject.OnNext(EmployeeId!.Value);
                IsActive = true;
                OnPropertyChanged(nameof(IsActive));
            }
        }
        bool CanActivate()
        {
            return EmployeeId > 0;
        }
        /// <summary>
        /// Asks IdCardPrintPlanner whether printing is allowed, builds the card view model from the
        /// current fields, fetches the worker's farm ids when there is a worker, and prints with
        /// the layout reduced to one of two styles.
        /// </summary>
        async void ExecutePrintId()
        {
            if (!EmployeeId.HasValue) return;

            // Three flags are fixed here and only the id checks vary with the loaded record;
            // ContractorHasEmployerId is also true whenever there is a WorkerId, even if the
            // contractor has no employer id.
            var plan = IdCardPrintPlanner.Plan(new IdCardPrintPlanningContext
            {
                HasEmployeeId = EmployeeId.HasValue && EmployeeId.Value > 0,
                HasWorkerId = WorkerId.HasValue,
                ContractorHasEmployerId = currentContractor?.EmployerId.HasValue == true || WorkerId.HasValue,
                IsEmployerHomeDb = false,
                HostPlacementsComplete = true,
                AllowTemporaryLocalEmployeeIdForNonHomeEmployer = true
            });

            // A refusal shows the planner's message and stops before any query or print call.
            if (!plan.IsAllowed)
            {
                ShowError(plan.Message);
                return;
            }
            // Resolves the four names shown on the card from the local config, the contractor and
            // recruiter names and the org name passed as the farm name.
            var (contractorName, recruiterName, farmName, employerName) = EmployeeCardPrintOptionsVM.GetCardPrintOptions(
                farmApp.LocalConfig,
                currentContractor!.ContractorName,
                currentRecruiter?.ContractorName,
                farmApp.Org.Name);

            // Stays null when there is no worker, so the card is built without farm ids.
            List<Talredex.Worker.WorkerFarmId>? workerFarms = null;
            if (WorkerId.HasValue)
            {
                workerFarms = (await employeeQuery.GetWorkerFarms(WorkerId.Value)).ToList();
            }

            var vm = new EmployeeCardVM(EmployeeId!.Value, this.WorkerId, this.FirstName, this.LastName, this.KnownAs,
                contractorName, recruiterName, farmName, idCardImage, PassportNumber, employerName, workerFarms);

            // Maps the chosen layout onto the two layouts the print path uses: FoldableA4 stays
            // FoldableA4 and every other layout becomes HardPortrait.
            var resultLayout = SelectedPrintLayout == IdCardLayout.FoldableA4 ? IdCardLayout.FoldableA4 : IdCardLayout.HardPortrait;
            // Reads plan.Encoding with .Value, so an allowed plan is expected to carry an
            // encoding.
            var style = IdCardPrintPlanner.ToWpfStyle(resultLayout, plan.Encoding!.Value);
            // Rotation applies only to the foldable layout; with the hard card RotateID is
            // ignored.
            await IdCardTool.Print(vm,
                style,
                farmApp,
                resultLayout == IdCardLayout.FoldableA4 && RotateID);
        }
        /// <summary>
        /// Setting SelectedPrintLayout also saves HardPortrait as the remembered default before
        /// printing; ExecutePrintId is async void, so it is started here and not awaited.
        /// </summary>
        private void ExecutePrintHardId()
        {
            SelectedPrintLayout = IdCardLayout.HardPortrait;
            ExecutePrintId();
        }
        bool CanPrint()
        {
            return this.GotSomeone;
        }
        /// <summary>
        /// Publishes the id for a subscriber to handle; nothing happens when no employee is loaded.
        /// </summary>
        private async void ExecuteChangePhoto()
        {
            if (!this.EmployeeId.HasValue) return;
            this.photoRequested.OnNext(this.EmployeeId.Value);
        }
        /// <summary>
        /// Creates a printer helper named IDCardPrinter with the local config and logger and waits
        /// for the user's choice.
        /// </summary>
        private async void ExecuteChoosePrinter()
        {
            var pp = new ZensaRix.Printing.RegularPrinter("IDCardPrinter", farmApp.LocalConfig, farmApp.Logger);
            await pp.ChoosePrinter();
        }
        /// <summary>
        /// Covers a year ending today: startDate is one year back plus one day, so the range spans
        /// exactly twelve months without counting the same calendar day twice. A failed query or an
        /// empty result goes to ShowError; otherwise the CSV is written under the output folder and
        /// opened.
        /// </summary>
        private async void ExecuteExportPayrollHistory()
        {
            if (EmployeeId is not { } employeeId)
                return;

            var endDate = DateTime.Today;
            var startDate = endDate.AddYears(-1).AddDays(1);
            var ytdResult = await payslipQuery.GetPayslipYtds(startDate, endDate, employeeId);
            if (!ytdResult.SuccessWithValue)
            {
                ShowError(ytdResult.Message);
                return;
            }

            if (ytdResult.Result.Count == 0)
            {
                ShowError("No payslips were found for this employee in the last 12 months.");
                return;
            }

            var stream = await EmployeePayrollHistoryReport.CreateCsvAsync(
                startDate,
                endDate,
                ytdResult.Result);

            // Embeds the employee id and both dates in ISO format, so exports for different people
            // or days get distinct names.
            var fileName = $"Employee payroll {employeeId} {startDate:yyyy-MM-dd} to {endDate:yyyy-MM-dd}.csv";
            var path = Yummy.Reporter.FileTool.PrepareOutputFilePath(fileName, farmApp.OutputFolder, "Employee payroll reports");
            // await using closes the file before the shell opens it, so the viewer reads the
            // complete content.
            await using (var file = File.Create(path))
            {
                await stream.CopyToAsync(file);
            }

            // UseShellExecute lets the operating system open the file with the program registered
            // for .csv.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
        }
        private bool CanExportPayrollHistory()
        {
            // The pattern EmployeeId is > 0 is false for null, so an empty form cannot export.
            return PayrollPermitted && EmployeeId is > 0;
        }
        /// <summary>
        /// Concatenating a null org code adds nothing, so without farmApp or Org the key is the
        /// bare prefix.
        /// </summary>
        private string EmployeeEditPrintLayoutSettingKey =>
            EmployeeEditPrintLayoutSettingKeyPrefix + farmApp?.Org?.Code;
        /// <summary>
        /// Any stored value other than FoldableA4, including a missing, blank or unparseable one,
        /// restores HardPortrait. Writing the field directly avoids the setter, which would save
        /// the value straight back.
        /// </summary>
        private void RestorePrintLayoutDefault()
        {
            if (farmApp?.LocalConfig is null)
                return;

            var savedLayout = farmApp.LocalConfig.Get(EmployeeEditPrintLayoutSettingKey);
            selectedPrintLayout = !string.IsNullOrWhiteSpace(savedLayout) &&
                                  Enum.TryParse<IdCardLayout>(savedLayout, out var layout) &&
                                  layout == IdCardLayout.FoldableA4
                ? IdCardLayout.FoldableA4
                : IdCardLayout.HardPortrait;

            OnPropertyChanged(nameof(SelectedPrintLayout));
            OnPropertyChanged(nameof(PrintHardCard));
            OnPropertyChanged(nameof(PrintPaperFold));
        }
        /// <summary>
        /// Writes and saves the config on each layout change; without LocalConfig the choice lasts
        /// only for this instance.
        /// </summary>
        private void SavePrintLayoutDefault()
        {
            if (farmApp?.LocalConfig is null)
                return;

            farmApp.LocalConfig.Set(EmployeeEditPrintLayoutSettingKey, SelectedPrintLayout.ToString());
            farmApp.LocalConfig.Save();
        }
        /// <summary>
        /// Only shows the contractor picker; the choice is applied by JustSwitchContractor or
        /// undone by ExecuteCancelChangeContractor.
        /// </summary>
        private void ExecuteShowChangeContractor()
        {
            IsEditingContractor = true;
        }
        /// <summary>
        /// Changes only the in-memory contractor and employer name; nothing is sent until Save,
        /// hence the prompt at the end. Choosing the contractor already held is rejected with an
        /// error.
        /// </summary>
        private async void ExecuteJustSwitchContractor()
        {
            if (ContractorsCV.CurrentItem is not Contractor selected)
            {
                ShowError("Choose the contractor first");
                return;
            }
            if (currentContractor?.Id == selected.Id)
            {
                ShowError("You've chosen the same contractor!");
                return;
            }

            currentContractor = selected;
            // Recomputed from the new contractor and the unchanged recruiter so the header shows
            // the new employer before saving.
            EmployerName = EmployeeSummary.GetEmployerName(currentContractor?.ContractorName, currentRecruiter?.ContractorName);
            IsEditingContractor = false;
            OnPropertyChanged(nameof(IsEditingContractor));
            raiseSummary();
            ShowMessage("Press save to apply changes");
        }

        /// <summary>
        /// Moves the list selection back to the held contractor; with none, FirstOrDefault gives
        /// null and the selection is cleared.
        /// </summary>
        private void ExecuteCancelChangeContractor()
        {
            ContractorsCV.MoveCurrentTo(contractorList.FirstOrDefault(a => a.Id == currentContractor?.Id));
            IsEditingContractor = false;
            OnPropertyChanged(nameof(IsEditingContractor));
        }
        /// <summary>
        /// Empty input resets both values without calling the service. A reply equal to "Invalid"
        /// sets BSBValid false and any other reply sets it true; an exception shows Unavailable and
        /// leaves validity unknown.
        /// </summary>
        private async void ExecuteValidateBSB()
        {
            if (string.IsNullOrEmpty(BSB))
            {
                BSBState = null;
                BSBValid = null;
                return;
            }
            try
            {
                BSBState = await validationQuery.ValidateBSB(this.BSB);
                BSBValid = BSBState != "Invalid";
            }
            catch (Exception)
            {
                BSBState = "Unavailable";
                BSBValid = null;
            }

        }
        /// <summary>
        /// Publishes the current id; the command has no CanExecute, so EmployeeId is expected to be
        /// set when it runs.
        /// </summary>
        private void ExecuteGenerateWorkDays()
        {
            this.generateWorkDaysRequested.OnNext(EmployeeId!.Value);
        }
        /// <summary>
        /// The command parameter goes through bool.Parse, so it must read True or False in any
        /// letter case; the result becomes the approve flag.
        /// </summary>
        private void ExecuteSaveSecondVisaForm(string? param)
        {
            var isApprove = bool.Parse(param!);
            this.secondVisaFormRequested.OnNext((EmployeeId!.Value, isApprove, false));
        }
        /// <summary>
        /// Only the "employment history" parameter is handled. If the section is already shown the
        /// history is reloaded; otherwise setting the flag starts the load through its setter, so
        /// one request loads it once.
        /// </summary>
        private async void ExecuteShowRelated(string? related)
        {
            if (!EmployeeId.HasValue)
                return;

            if (related == "employment history")
            {
                if (ShowEmploymentHistory)
                    await LoadEmploymentHistoryAsync(EmployeeId);
                else
                    ShowEmploymentHistory = true;
            }
        }

        /// <summary>
        /// True only when the id is set, equals the shown EmployeeId and equals the latest
        /// targetLoadId. After Clear, targetLoadId is -1, so every pending child load is dropped.
        /// </summary>
        private bool IsCurrentEmployeeLoad(int? employeeId)
        {
            return employeeId.HasValue && EmployeeId == employeeId && targetLoadId == employeeId;
        }

        /// <summary>
        /// Passes a fresh ToEmployee snapshot along with the shared lookup lists. An error is shown
        /// only if the same employee is still current, so a slow failure for a previous person
        /// stays silent.
        /// </summary>
        private async Task LoadEmploymentHistoryAsync(int? employeeId)
        {
            if (!IsCurrentEmployeeLoad(employeeId) || EmploymentHistoryVM is null) return;
            try
            {
                await EmploymentHistoryVM.Load(
                    employeeId!.Value,
                    contractorList,
                    ToEmployee(),
                    employmentBases,
                    taxTypes,
                    classificationLevels);
            }
            catch (Exception e)
            {
                if (IsCurrentEmployeeLoad(employeeId))
                    ShowError(e.Message);
            }
        }

        /// <summary>
        /// Same guard and error rule as the history loader; entitlements also receive the
        /// contractor list.
        /// </summary>
        private async Task LoadEntitlementsAsync(int? employeeId)
        {
            if (!IsCurrentEmployeeLoad(employeeId) || EntitlementsVM is null) return;
            try
            {
                await EntitlementsVM.Load(employeeId!.Value, contractorList);
            }
            catch (Exception e)
            {
                if (IsCurrentEmployeeLoad(employeeId))
                    ShowError(e.Message);
            }
        }

        /// <summary>
        /// Same guard and error rule as the other section loaders; only the id is passed.
        /// </summary>
        private async Task LoadDeductionsAsync(int? employeeId)
        {
            if (!IsCurrentEmployeeLoad(employeeId) || DeductionsVM is null) return;
            try
            {
                await DeductionsVM.Load(employeeId!.Value);
            }
            catch (Exception e)
            {
                if (IsCurrentEmployeeLoad(employeeId))
                    ShowError(e.Message);
            }
        }

        /// <summary>
        /// Needs currentContractor to build the Talredex contractor; without one it returns
        /// quietly.
        /// </summary>
        private async Task LoadWorkerOpsAsync(int? employeeId)
        {
            if (!IsCurrentEmployeeLoad(employeeId) || WorkerOpsVM is null || currentContractor is null)
                return;

            try
            {
                await WorkerOpsVM.Load(ToEmployee(), currentContractor.ToTalredexContractor());
            }
            catch (Exception e)
            {
                if (IsCurrentEmployeeLoad(employeeId))
                    ShowError(e.Message);
            }
        }

        /// <summary>
        /// Returns false when superseded by a later LoadAsync or Clear, or when the record fetch
        /// fails; returns true otherwise, including when the record comes back null, in which case
        /// only the summary fields from es are shown.
        /// </summary>
        public async Task<bool> LoadAsync(
            EmployeeSummary es,
            IEnumerable<Contractor> contractors,
            IEnumerable<EmploymentBasis> employmentBasisList,
            IEnumerable<TaxTableType> taxTypesList,
            IEnumerable<TimesheetActivity> activityList,
            IEnumerable<TagNumber> tagList
        ) 
        {
            // Set before anything else so every later check can tell whether a newer load has
            // started.
            targetLoadId = es.EmployeeId;

            IsEditingContractor = false;
            this.IsLoading = true;
            #region prepare dropdowns
            OrgEmployeeDto? emp;
            // Make sure nobody can make changes to tasks and tags
            lock (loadLock)
            {
                // Clearing in place keeps the ListCollectionViews attached, and the child view
                // models are emptied so nothing from the previous employee remains while the new
                // one loads.
                contractorList.Clear();
                recruiterList.Clear();
                employmentBases.Clear();
                taxTypes.Clear();
                allActivities.Clear();
                DeductionsVM.Clear();
                EmploymentHistoryVM.Clear();
                EntitlementsVM.Clear();
                WorkerOpsVM.Clear();

                #region Contractors + Recruiters
                // Splits the input by IsRecruiter and sorts each part by name. Example: B, A
                // (recruiter) and C give a contractor list of B, C and a recruiter list of the
                // placeholder followed by A.
                foreach(var b in contractors.Where(a=>a.IsRecruiter==false).OrderBy(b=>b.ContractorName))
                    contractorList.Add(b);

                var list = contractors.Where(a => a.IsRecruiter).OrderBy(b => b.ContractorName);
                recruiterList.Add(noRecruiter);
                foreach(var b in list)
                    recruiterList.Add(b);
                #endregion

                foreach (var a in employmentBasisList)
                {
                    employmentBases.Add(a);
                }
                foreach (var a in taxTypesList)
                {
                    taxTypes.Add(a);
                }
                foreach (var a in activityList)
                {
                    allActivities.Add(a);
                }
                #endregion

                // EmployeeId changes before any await, so the export command is re-queried now
                // rather than after the record arrives.
                EmployeeId = es.EmployeeId;
                ExportPayrollHistoryCommand?.RaiseCanExecuteChanged();
                FirstName = es.FirstName;
                LastName = es.LastName;
                KnownAs = es.KnownAs;
                EntityTitle = es.DisplayName;

                #region Contractors (Employer and Group/Host)
                // currentContractor is looked up in the full input, while the list selection uses
                // only non-recruiters; t1 is null when the id is not a non-recruiter, which clears
                // the selection.
                currentContractor = contractors.Where(a => a.Id == es.ContractorId).FirstOrDefault();
                var t1 = contractorList.Where(a => a.Id == es.ContractorId).FirstOrDefault();
                ContractorsCV.MoveCurrentTo(t1);
                currentRecruiter = contractors.Where(a => a.Id == es.RecruiterId).FirstOrDefault();
                // Falls back to noRecruiter when the employee has no recruiter or its id is not in
                // the list, so the dropdown shows the empty choice instead of nothing.
                var t2 = recruiterList.Where(a => a.Id == es.RecruiterId).FirstOrDefault()
                    ?? noRecruiter;
                RecruitersCV.MoveCurrentTo(t2);
                EmployerName = EmployeeSummary.GetEmployerName(currentContractor?.ContractorName, currentRecruiter?.ContractorName);
                #endregion

                IsActive = es.IsActive;
                // Disposes the previous photo's stream before the new photo arrives; the photo
                // area stays empty until idPhotoTask completes.
                if (Image is not null)
                {
                    Image.StreamSource.Dispose();
                    Image = null!;
                }
                if (idCardImage is not null)
                {
                    idCardImage.StreamSource.Dispose();
                    idCardImage = null;
                }
                raiseSummary();
                OnPropertyChanged(nameof(Image));
            }
            // Leaves early if another load has taken over.
            if (es.EmployeeId != targetLoadId)
                return false;

            #region ask for contacts and photo
            // All three requests start together; only the record is awaited first, while the photo
            // and work summary are awaited later so they overlap with it.
            Task<OrgEmployeeDto?> empTask = employeeQuery.GetEmployeeDto(es.EmployeeId);
            Task<ResultMessage<byte[]>> idPhotoTask = employeeImageQuery.GetFace(es.EmployeeId);

            Task<SecondVisaWorkSummary?> daysWorkedTask = employeeQuery.GetSecondVisaWorkSummary(es.EmployeeId);
            try
            {
                // A failure of the record fetch ends the load; photo and work summary failures are
                // handled separately below.
                await Task.WhenAll(empTask);
            }
            catch (Exception e)
            {
                if (es.EmployeeId == targetLoadId)
                {
                    ShowError(e.Message);
                    IsLoading = false;
                }
                return false;
            }
            // The task has already completed, so this just returns its value.
            emp = await empTask;

            if (emp is not null)
            {
                lock (loadLock)
                {
                    // Re-checked inside the lock because the await above let another load start
                    // and change the target.
                    if (es.EmployeeId != targetLoadId)
                        return false;


                    // Tags come from the caller's list, filtered to this employee's id.
                    TagNumbers.Clear();
                    foreach(var tag in tagList.Where(a=>a.EmployeeId==emp.EmployeeId))
                    {
                        TagNumbers.Add(tag);
                    }
                    WorkerId = emp.WorkerId;
                    PersonTitle = emp.Title;
                    Nationality = emp.Nationality;
                    DateOfBirth = emp.DateOfBirth;
                    // Whole years first, then one less if this year's birthday is still ahead.
                    // Example: born in year Y, today in year Y+30 before the birthday gives 30 and
                    // then 29.
                    if (DateOfBirth is not null)
                    {
                        var today = DateTime.Today;
                        Age = today.Year - DateOfBirth.Value.Year;
                        if (today < DateOfBirth.Value.AddYears(Age.Value)) Age--;
                    }
                    else
                        Age = null;
                    
                    Gender = emp.Gender;
                    AccessCard = emp.AccessCard;
                    Mobile = emp.PhoneMobile;
                    Email = emp.Email;
                    AddrStreet = emp.AddrHomeStreet;
                    AddrSuburb = emp.AddrHomeSuburb;
                    AddrState = emp.AddrHomeState;
                    AddrPostcode = emp.AddrHomePostcode;
                    AddrCountry = emp.AddrHomeCountry;
                    EmergencyContactName = emp.EmergencyContactName;
                    EmergencyContactPhone = emp.EmergencyContactPhone;
                    EmergencyContactRelationship = emp.EmergencyContactRelationship;
                    EmergencyContactNotes = emp.EmergencyContactNotes;
                    // A null basis selects the first item; an id with no match selects nothing,
                    // since FirstOrDefault returns null.
                    if (emp.EmploymentBasis is not null)
                    {
                        EmploymentBasisCV.MoveCurrentTo(employmentBases.FirstOrDefault(a => a.Id == emp.EmploymentBasis));
                    }
                    else
                    {
                        EmploymentBasisCV.MoveCurrentToFirst();
                    }
                    if (emp.ClassificationLevel is not null)
                    {
                        ClassificationLevelCV.MoveCurrentTo(classificationLevels.FirstOrDefault(a => a.Id == emp.ClassificationLevel));
                    }
                    else
                    {
                        ClassificationLevelCV.MoveCurrentToFirst();
                    }
                    PayRate = emp.PayRateHourly;
                    HoursPerWeek = emp.HoursPerWeek;
                    PieceRateEnabled = emp.PieceRateEnabled;
                    ToilEnabled = emp.ToilEnabled;
                    FlexEnabled = emp.FlexEnabled;
                    mainJobId = emp.MainJob;
                    MainJobName = allActivities.FirstOrDefault(a => a.Id == emp.MainJob)?.Description;
                    MainJobDivision = allActivities.FirstOrDefault(a => a.Id == emp.MainJob)?.DivisionCode;
                    Activities = emp.Activities;
                    ActivityLock = emp.ActivityLock;
                    OvertimeAllowed = emp.Overtime;
                    PayrollId = emp.PayrollId;
                    TFN = emp.TaxFileNumber;
                    // A null TaxType leaves TaxTypesCV on whatever item it points at after the
                    // refill above.
                    if(emp.TaxType is not null)
                    {
                        TaxTypesCV.MoveCurrentTo(taxTypes.FirstOrDefault(a => a.TaxType == emp.TaxType));
                    }
                    PassportNumber = emp.PassportNumber;
                    DriversLicense = emp.DriversLicense;
                    VisaExpiry = emp.VisaExpiry;
                    BankName = emp.BankName;
                    AccountName = emp.BankAccountName;
                    // Assigning through the property also resets the validation state for the new
                    // employee.
                    BSB = emp.BankBSB;
                    AccountNumber = emp.BankAccountNumber;
                    FundName = emp.SuperFundName;
                    USI = emp.SuperFundUSI;
                    MemberNumber = emp.SuperFundMemberNumber;
                    Notes = emp.Notes;
                    CreatedAt = emp.Created;
                    Creator = emp.Creator;
                    ModifiedAt = emp.Modified;
                    Modifier = emp.Modifier;
                    // Takes the first of six dates that is set.
                    EmploymentStartDate = ResolveEmploymentStartDate(emp);
                    DateFirstWorked = emp.DateFirstWorked;
                    FirstPayslipStartDate = emp.FirstPayslipStartDate;
                    EmployeeCreatedDate = emp.EmployeeCreatedDate;
                    // Falls back to StartDate when the record has no first-seen date.
                    DateFirstSeen = emp.DateFirstSeen ?? emp.StartDate;
                    StartDate = emp.StartDate;
                    LastWorked = emp.LastWorked;
                    CessationDate = emp.CessationDate;
                
                    // Cleared as soon as the record is shown, before the photo and work summary
                    // arrive; ImageLoading then covers the photo wait.
                    IsLoading = false;
                    DaysWorked = null;
                    
                    // The auto-properties above are set without notifications, so this single
                    // raise() refreshes all bindings in one pass.
                    raise();
                    ImageLoading = true;
                    OnPropertyChanged(nameof(ImageLoading));
                }
                try
                {
                    // DaysWorked was set to null above and is filled here, so the view shows
                    // nothing until the summary arrives; a failure leaves it null.
                    var result = await daysWorkedTask;
                    if (es.EmployeeId != targetLoadId)
                        return false;
                    DaysWorked = result?.DaysWorked;
                    raise();
                }
                catch (Exception e)
                {
                    if (es.EmployeeId == targetLoadId)
                        ShowError(e.Message);
                }
                try
                {
                    var result = await idPhotoTask;
                    if (es.EmployeeId != targetLoadId)
                        return false;
                    lock (loadLock)
                    {
                        ImageLoading = false;
                        OnPropertyChanged(nameof(ImageLoading));
                        // A failed or empty result leaves no photo rather than building a bitmap
                        // from nothing. Freeze makes the bitmap read-only, which lets WPF use it
                        // across threads.
                        if (result.Success && result.Result.Length > 0)
                        {
                            idCardImage = ImageTool.MakeBitmap(result.Result);
                            Image = idCardImage;
                            idCardImage.Freeze();
                        }
                        else
                        {
                            idCardImage = null;
                            Image = null;
                        }
                        // Reports ok after the photo step whether or not a photo was found.
                        ShowMessage("ok");
                    }
                }
                catch (Exception e)
                {
                    if (es.EmployeeId == targetLoadId)
                    {
                        ShowError(e.Message);
                        Image = null;
                        idCardImage = null;
                    }
                }
                // Last supersede check before notifying the photo and touching the child view
                // models.
                if (es.EmployeeId != targetLoadId)
                    return false;
                OnPropertyChanged(nameof(Image));
                IsEditingContractor = false;
                try
                {
                    // Only the sections currently shown are loaded, one after another; hidden ones
                    // load when their flag turns on.
                    if (ShowEmploymentHistory || ShowEmploymentVars)
                        await LoadEmploymentHistoryAsync(es.EmployeeId);

                    if (ShowDeductions)
                        await LoadDeductionsAsync(es.EmployeeId);
                    if (ShowEntitlements)
                        await LoadEntitlementsAsync(es.EmployeeId);
                    if (ShowWorkerOps)
                        await LoadWorkerOpsAsync(es.EmployeeId);
                }
                catch (Exception e)
                {
                    if (es.EmployeeId == targetLoadId)
                        ShowError(e.Message);
                }
            }
            #endregion
            // Reaches here with IsLoading already false unless the record came back null.
            if (es.EmployeeId == targetLoadId)
                IsLoading = false;
            return true;
        }
        
        /// <summary>
        /// Builds a new DTO on each call, trimming most text fields. The modified time is always
        /// the current time, while the created fields are passed back as loaded.
        /// </summary>
        private OrgEmployeeDto ReadInput()
        {
            var recruiter = RecruitersCV.CurrentItem as Contractor;
            // Falls back to currentContractor when nothing is selected; ExecuteSave checks that
            // one of the two exists before calling this.
            var contractor = ContractorsCV.CurrentItem as Contractor ?? currentContractor;
            // Lifted comparison: a null recruiter gives false and stays null, while the
            // placeholder with Id -1 is turned into null here.
            if (recruiter?.Id <= 0)
                recruiter = null;

            var recruiterId = recruiter?.Id;
            var recruiterName = recruiter?.ContractorName;

            return new OrgEmployeeDto(
                WorkerId,
                EmployeeId,
                PersonTitle?.Trim(),
                FirstName?.Trim(),
                LastName?.Trim(),
                KnownAs?.Trim(),
                Nationality?.Trim(),
                DateOfBirth,
                Gender,
                contractor.Id,
                contractor.ContractorName,
                recruiterId, //Host Employer
                recruiterName, //Host Employer Name
                IsActive,
                AccessCard,
                Mobile?.Trim(),
                Email?.Trim(),
                AddrStreet?.Trim(),
                AddrSuburb?.Trim(),
                AddrState?.Trim(),
                AddrPostcode?.Trim(),
                AddrCountry?.Trim(),
                EmergencyContactName?.Trim(),
                EmergencyContactPhone?.Trim(),
                EmergencyContactRelationship?.Trim(),
                EmergencyContactNotes,
                (EmploymentBasisCV.CurrentItem as EmploymentBasis)?.Id,
                PayRate,
                mainJobId,
                Activities,
                ActivityLock,
                OvertimeAllowed,
                TFN,
                (TaxTypesCV.CurrentItem as TaxTableType)?.TaxType,
                PassportNumber?.Trim(),
                DriversLicense?.Trim(),
                VisaExpiry,
                BankName?.Trim(),
                AccountName?.Trim(),
                BSB?.Trim(),
                AccountNumber?.Trim(),
                FundName?.Trim(),
                USI?.Trim(),
                MemberNumber?.Trim(),
                Notes?.Trim(),
                CreatedAt,
                Creator,
                DateTimeOffset.Now,
                Modifier,
                StartDate,
                LastWorked,
                PayrollId,
                (ClassificationLevelCV.CurrentItem as ClassificationLevel)?.Id,
                CessationDate,
                HoursPerWeek,
                PieceRateEnabled,
                ToilEnabled,
                FlexEnabled,
                EmploymentStartDate,
                DateFirstWorked,
                FirstPayslipStartDate,
                EmployeeCreatedDate,
                DateFirstSeen
            );
        }
        /// <summary>
        /// Public alias for ReadInput, used to hand child view models the current form state.
        /// </summary>
        public OrgEmployeeDto ToEmployee() => ReadInput();

        /// <summary>
        /// Takes the first date that is set, in the order shown. Example: with no employment start
        /// or first worked date but a first payslip date, that payslip date is used.
        /// </summary>
        private static DateTime? ResolveEmploymentStartDate(OrgEmployeeDto employee)
        {
            return employee.EmploymentStartDate
                ?? employee.DateFirstWorked
                ?? employee.FirstPayslipStartDate
                ?? employee.EmployeeCreatedDate
                ?? employee.DateFirstSeen
                ?? employee.StartDate;
        }
        /// <summary>
        /// Sets Message for binding and publishes it with isCorrect true.
        /// </summary>
        private void ShowMessage(string msg)
        {
            Message = msg;
            messageSubject.OnNext((msg, true));
        }
        /// <summary>
        /// Sets Message for binding and publishes it with isCorrect false.
        /// </summary>
        private void ShowError(string message)
        {
            Message = message;
            messageSubject.OnNext((message, false));
        }

        /// <summary>
        /// Exclusive range: a date equal to today or to minDob is invalid, and null is valid.
        /// </summary>
        public bool IsDOBValid
        {
            get
            {
                return DateOfBirth is null || ((DateOfBirth > minDob) && (DateOfBirth < DateTime.Today));
            }
        }
        /// <summary>
        /// Exclusive range between minVisaExpiry and maxVisaExpiry; null passes.
        /// </summary>
        public bool IsVisaExpiryDateValid
        {
            get
            {
                return VisaExpiry is null || ((VisaExpiry > minVisaExpiry) && (VisaExpiry < maxVisaExpiry));
            }
        }
        /// <summary>
        /// Resetting targetLoadId to -1 first makes every pending LoadAsync and section load treat
        /// itself as stale, so nothing from it lands on the cleared form. PieceRateEnabled resets
        /// to true, unlike the other flags.
        /// </summary>
        public void Clear()
        {
            targetLoadId = -1;
            WorkerId = null;
            EmployeeId = null;
            ExportPayrollHistoryCommand?.RaiseCanExecuteChanged();
            TagNumbers.Clear();
            PersonTitle = null;
            FirstName = null;
            LastName = null;
            KnownAs = null;
            Nationality = null;
            DateOfBirth = null;
            Age = null;
            Gender = null;
            // MoveCurrentTo(null) leaves each view with no current item, so ReadInput would see no
            // selection.
            ContractorsCV.MoveCurrentTo(null);
            RecruitersCV.MoveCurrentTo(null);
            currentContractor = null;
            currentRecruiter = null;
            EmployerName = null;
            IsActive = false;
            AccessCard = null;
            Mobile = null;
            Email = null;
            AddrStreet = null;
            AddrSuburb = null;
            AddrState = null;
            AddrPostcode = null;
            AddrCountry = null;
            EmergencyContactName = null;
            EmergencyContactPhone = null;
            EmergencyContactRelationship = null;
            EmergencyContactNotes = null;
            EmploymentBasisCV.MoveCurrentTo(null);
            ClassificationLevelCV.MoveCurrentTo(null);
            PayRate = null;
            HoursPerWeek = null;
            PieceRateEnabled = true;
            ToilEnabled = false;
            FlexEnabled = false;
            mainJobId = null;
            MainJobName = null;
            MainJobDivision = null;
            Activities = null;
            ActivityLock = false;
            OvertimeAllowed = false;
            PayrollId = null;
            TFN = null;
            TaxTypesCV.MoveCurrentTo(null);
            PassportNumber = null;
            DriversLicense = null;
            VisaExpiry = null;
            BankName = null;
            AccountName = null;
            // Goes through the property, so the BSB validation state is reset too.
            BSB = null;
            AccountNumber = null;
            FundName = null;
            USI = null;
            MemberNumber = null;
            Notes = null;
            CreatedAt = null;
            Creator = null;
            ModifiedAt = null;
            Modifier = null;
            EmploymentStartDate = null;
            DateFirstWorked = null;
            FirstPayslipStartDate = null;
            EmployeeCreatedDate = null;
            DateFirstSeen = null;
            StartDate = null;
            LastWorked = null;
            CessationDate = null;
            DaysWorked = null;
            PayslipCount = null;
            EntityTitle = null;
            IsEditingContractor = false;
            EmploymentHistoryVM?.Clear();
            EntitlementsVM?.Clear();
            Message = null;
            raiseSummary();
            raise();
        }



        /// <summary>
        /// Notifies only the header fields; used when the contractor changes and when a load
        /// starts, before the full record is fetched.
        /// </summary>
        private void raiseSummary()
        {
            OnPropertyChanged(nameof(EmployeeId));
            OnPropertyChanged(nameof(EntityTitle));
            OnPropertyChanged(nameof(FirstName));
            OnPropertyChanged(nameof(LastName));
            OnPropertyChanged(nameof(KnownAs));
            OnPropertyChanged(nameof(EmployerName));
            OnPropertyChanged(nameof(ContractorName));
            OnPropertyChanged(nameof(GotSomeone));
            
        }
        /// <summary>
        /// Notifies every form field and the derived ones such as WorkerCode and
        /// LastWorkedInterpretation, then re-queries five commands; the export command is
        /// re-queried separately wherever EmployeeId is set.
        /// </summary>
        private void raise()
        {
            OnPropertyChanged(nameof(WorkerId));
            OnPropertyChanged(nameof(WorkerCode));
            OnPropertyChanged(nameof(EmployeeId));
            OnPropertyChanged(nameof(AnyTagNumbers));
            OnPropertyChanged(nameof(ManyTagNumbers));
            OnPropertyChanged(nameof(EntityTitle));
            OnPropertyChanged(nameof(PersonTitle));
            OnPropertyChanged(nameof(FirstName));
            OnPropertyChanged(nameof(LastName));
            OnPropertyChanged(nameof(KnownAs));
            OnPropertyChanged(nameof(Nationality));
            OnPropertyChanged(nameof(DateOfBirth));
            OnPropertyChanged(nameof(Age));
            OnPropertyChanged(nameof(Gender));
            OnPropertyChanged(nameof(EmployerName));
            OnPropertyChanged(nameof(ContractorName));
            OnPropertyChanged(nameof(IsActive));
            OnPropertyChanged(nameof(AccessCard));
            OnPropertyChanged(nameof(Mobile));
            OnPropertyChanged(nameof(Email));
            OnPropertyChanged(nameof(AddrStreet));
            OnPropertyChanged(nameof(AddrSuburb));
            OnPropertyChanged(nameof(AddrState));
            OnPropertyChanged(nameof(AddrPostcode));
            OnPropertyChanged(nameof(AddrCountry));
            OnPropertyChanged(nameof(EmergencyContactName));
            OnPropertyChanged(nameof(EmergencyContactPhone));
            OnPropertyChanged(nameof(EmergencyContactRelationship));
            OnPropertyChanged(nameof(EmergencyContactNotes));
            OnPropertyChanged(nameof(PayRate));
            OnPropertyChanged(nameof(HoursPerWeek));
            OnPropertyChanged(nameof(PieceRateEnabled));
            OnPropertyChanged(nameof(ToilEnabled));
            OnPropertyChanged(nameof(FlexEnabled));
            OnPropertyChanged(nameof(MainJobName));
            OnPropertyChanged(nameof(MainJobDivision));
            OnPropertyChanged(nameof(Activities));
            OnPropertyChanged(nameof(ActivityLock));
            OnPropertyChanged(nameof(OvertimeAllowed));
            OnPropertyChanged(nameof(PayrollId));
            OnPropertyChanged(nameof(TFN));
            OnPropertyChanged(nameof(PassportNumber));
            OnPropertyChanged(nameof(DriversLicense));
            OnPropertyChanged(nameof(VisaExpiry));
            OnPropertyChanged(nameof(IsWorkingHolidayVisa));
            OnPropertyChanged(nameof(BankName));
            OnPropertyChanged(nameof(AccountName));
            OnPropertyChanged(nameof(BSB));
            OnPropertyChanged(nameof(AccountNumber));
            OnPropertyChanged(nameof(FundName));
            OnPropertyChanged(nameof(USI));
            OnPropertyChanged(nameof(MemberNumber));
            OnPropertyChanged(nameof(Notes));
            OnPropertyChanged(nameof(CreatedAt));
            OnPropertyChanged(nameof(Creator));
            OnPropertyChanged(nameof(ModifiedAt));
            OnPropertyChanged(nameof(Modifier));
            OnPropertyChanged(nameof(EmploymentStartDate));
            OnPropertyChanged(nameof(DateFirstWorked));
            OnPropertyChanged(nameof(FirstPayslipStartDate));
            OnPropertyChanged(nameof(EmployeeCreatedDate));
            OnPropertyChanged(nameof(DateFirstSeen));
            OnPropertyChanged(nameof(StartDate));
            OnPropertyChanged(nameof(LastWorked));
            OnPropertyChanged(nameof(LastWorkedInterpretation));
            OnPropertyChanged(nameof(DaysWorked));
            OnPropertyChanged(nameof(GotSomeone));
            SaveCommand.RaiseCanExecuteChanged();
            DeactivateCommand.RaiseCanExecuteChanged();
            ActivateCommand.RaiseCanExecuteChanged();
            PrintIdCommand.RaiseCanExecuteChanged();
            PrintHardIdCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Unhooks the tax-type handler, completes and then disposes each subject so subscribers
        /// receive OnCompleted, releases the photo streams and disposes the child view models.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            isDisposed = true;

            if (TaxTypesCV is not null)
                TaxTypesCV.CurrentChanged -= TaxTypesCV_CurrentChanged;

            messageSubject.OnCompleted();
            messageSubject.Dispose();
            deactivatedSubject.OnCompleted();
            deactivatedSubject.Dispose();
            activatedSubject.OnCompleted();
            activatedSubject.Dispose();
            savedSubject.OnCompleted();
            savedSubject.Dispose();
            secondVisaFormRequested.OnCompleted();
            secondVisaFormRequested.Dispose();
            generateWorkDaysRequested.OnCompleted();
            generateWorkDaysRequested.Dispose();
            photoRequested.OnCompleted();
            photoRequested.Dispose();
            
            // Uses null-conditional access on StreamSource, so a bitmap without a stream is
            // released without error.
            if (Image is not null)
            {
                Image.StreamSource?.Dispose();
                Image = null!;
            }

            if (idCardImage is not null)
            {
                idCardImage.StreamSource?.Dispose();
                idCardImage = null;
            }

            // Each child view model is disposed only if it implements IDisposable; the as cast
            // skips the others.
            ImagePicker?.Dispose();
            (DeductionsVM as IDisposable)?.Dispose();
            (EmploymentHistoryVM as IDisposable)?.Dispose();
            (EntitlementsVM as IDisposable)?.Dispose();
            (WorkerOpsVM as IDisposable)?.Dispose();
        }
        #endregion
    }

}
