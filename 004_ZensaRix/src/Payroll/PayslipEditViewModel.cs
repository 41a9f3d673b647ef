/*
 * Backs a screen for viewing and editing one payslip. Load copies a PayslipDisplayViewModel into
 * bindable properties and observable collections, wraps each line in a PayslipItemViewModel and
 * subscribes to that line's change stream; DisplayTotals then refreshes tax, super, hours and the
 * gross, net and year-to-date figures. The view model itself saves, finalises, deletes, navigates,
 * emails and exports nothing: each command pushes the payslip id, or the view model, into a
 * Subject that outside code observes through the matching IObservable property. Which commands are
 * available depends on PayslipId, IsWorking and Finalised, whose setters re-query the commands.
 * RefreshLists must supply contractors, item types, activities and locations before Load or adding
 * a line, and Clear resets the form and disposes the line subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using Yummy.Employees;
using Yummy.Contractors;
using Yummy.Payroll;
using Yummy.Payroll.Sessions;
using Yummy.List;
using Yummy.Work;
using Yummy.Types;
using Prism.Commands;
using Yummy.Central;


namespace ZensaRix.Payroll
{
    /// <summary>
    /// Current-period figures are read by casting this object to IPayCosts, with GetCosts supplying
    /// its typed lines. Year-to-date figures come from a CostBucket over ItemsYtd.
    /// </summary>
    public class PayslipEditViewModel : Yummy.Types.BindableBase, IPayCosts
    {
        private readonly IPayslipQuery payslipQuery;
        private readonly IEmployeeQuery employeeQuery;
        private readonly IOrgConfigQuery configQuery;

        /// <summary>
        /// Holds the subscriptions to each line's PayslipItemChanged stream made in Load and
        /// ExecuteAddElement, so that Clear can dispose them.
        /// </summary>
        List<IDisposable> itemsChangedDisposables = [];
        /// <summary>
        /// Starts true, so every command whose check tests IsWorking stays disabled until Load
        /// finishes and sets it to false.
        /// </summary>
        bool isWorking = true;

        /// <summary>
        /// These getters have no setter to raise change notifications, so DisplayTotals and Clear
        /// raise GrossPayAmount and NetPayAmount by name.
        /// </summary>
        public decimal GrossPayAmount => ((IPayCosts)this).GrossPay;
        public decimal NetPayAmount => ((IPayCosts)this).NetPay;

        /// <summary>
        /// DisplayTotals sets this from IPayCosts.Tax, and RecalculateTaxAndSuper and Clear set it
        /// to null.
        /// </summary>
        decimal? tax;
        public decimal? TaxAmount
        {
            get { return tax; }
            set
            {
                tax = value;
                OnPropertyChanged(nameof(TaxAmount));
            }
        }
        decimal? super;
        public decimal? Super
        {
            get { return super; }
            set
            {
                super = value;
                OnPropertyChanged(nameof(Super));
            }
        }

        // Year-to-date figures
        readonly CostBucket ytdBucket;

        // Year-to-date totals
        public decimal GrossPayYTD => ((IPayCosts)ytdBucket).GrossPay;
        /// <summary>
        /// These go through ytdBucket, which the service constructor builds over ItemsYtd;
        /// DisplayTotals and Clear raise their change notifications by name.
        /// </summary>
        public decimal NetPayYTD => ((IPayCosts)ytdBucket).NetPay;
        public decimal TaxYTD => ((IPayCosts)ytdBucket).Tax;
        public decimal SuperYTD => ((IPayCosts)ytdBucket).SuperPayable;

        private string? employeeName;
        private string? contractorName;
        private string? contractorAddress;
        private long? contractorABN;
        private int payslipId;
        private DateTime createdAt;
        private int employeeId;
        private int contractorId;
        private int? recruiterId;
        private string? recruiterName;
        private bool finalised;
        private DateTime payPeriodStart;
        private DateTime payPeriodEnd;
        private DateTime paymentDate;
        private string? notes;
        private string? superFund;
        private string? superMemberNumber;
        private decimal paidHours;
        private decimal workedHours;
        private string? employmentBasisName;
        private string? classificationLevelName;
        private string? message;
        /// <summary>
        /// Stays false while Load runs, and RecalculateTaxAndSuper does nothing until Load sets it
        /// to true at the very end.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Only creates the empty collections; the commands, the queries and the year-to-date
        /// bucket are set up by the other constructor.
        /// </summary>
        public PayslipEditViewModel()
        {
            PayslipItems = [];
            ItemsYtd = [];
            Entitlements = [];
            Accounts = [];
            PieceworkRecords = [];
        }

        /// <summary>
        /// ItemsYtd is created before ytdBucket so the bucket is built over that collection.
        /// DeletePayslipItemCommand has no can-execute predicate, and PDFPayslipCommand reuses
        /// CanSaveChanges, so export is offered only while the lines would pass save validation.
        /// </summary>
        public PayslipEditViewModel(IPayslipQuery payslipQuery, IEmployeeQuery employeeQuery, IOrgConfigQuery configQuery)
        {
            PayslipItems = [];
            ItemsYtd = [];
            ytdBucket = new CostBucket(ItemsYtd);
            Entitlements = [];
            Accounts = [];
            PieceworkRecords = [];

            this.payslipQuery = payslipQuery;
            this.employeeQuery = employeeQuery;
            this.configQuery = configQuery;

            AddElementCommand = new DelegateCommand(ExecuteAddElement, CanAddElement);
            FinaliseCommand = new DelegateCommand(ExecuteFinalisePayslip, CanFinalisePayslip);
            UnfinaliseCommand = new DelegateCommand(ExecuteUnfinalisePayslip, CanUnfinalisePayslip);
            SaveChangesCommand = new DelegateCommand(ExecuteSaveChanges, CanSaveChanges);
            DeletePayslipCommand = new DelegateCommand(ExecuteDeletePayslip, CanDeletePayslip);
            DeletePayslipItemCommand = new DelegateCommand<PayslipItemViewModel>(ExecuteDeletePayslipItem);
            NextPayslipCommand = new DelegateCommand(ExecuteNextPayslip, CanNavigate);
            PreviousPayslipCommand = new DelegateCommand(ExecutePreviousPayslip, CanNavigate);
            EmailPayslipCommand = new DelegateCommand(ExecuteEmailPayslip, CanEmailPayslip);
            PDFPayslipCommand = new DelegateCommand(ExecutePDFPayslip, CanSaveChanges);
            LoadPieceworkRecordCommand = new DelegateCommand(ExecuteLoadPieceworkRecord, CanLoadPiecework);
        }
        /// <summary>
        /// Outgoing notifications: commands and the Message setter push into these Subjects, and
        /// the IObservable properties further down expose them read-only through AsObservable.
        /// </summary>
        readonly Subject<string?> messageSubject = new();
        readonly Subject<PayslipEditViewModel> savedSubject = new();
        /// <summary>
        /// Finalise, unfinalise and delete requests carry only the payslip id; acting on them is
        /// left to subscribers.
        /// </summary>
        readonly Subject<int> finaliseSubject = new(), 
            unfinalisedSubject = new(),
            deletedSubject = new();
        readonly Subject<PayslipItemViewModel> itemDeletedSubject = new();
        readonly Subject<int> nextSubject = new(), previousSubject = new();
        /// <summary>
        /// Receives a failure from Load's catch path, or a success once Load has attached the line
        /// subscriptions.
        /// </summary>
        readonly Subject<ResultMessage> payslipLoadedSubject = new();

        readonly Subject<int> emailPayslipSubject = new();

        readonly Subject<int> pdfPayslipSubject = new();

        readonly Subject<PayslipEditViewModel> generatePieceworkRecordSubject = new();
        public string? EmployeeName 
        { 
            get => employeeName;
            set
            {
                employeeName = value;
                OnPropertyChanged(nameof(EmployeeName));
            }
        }
        public string? ContractorName 
        { 
            get => contractorName;
            private set
            {
                contractorName = value;
                OnPropertyChanged(nameof(ContractorName));
            }
        }
        public string? ContractorAddress 
        { 
            get => contractorAddress;
            set
            {
                contractorAddress = value;
                OnPropertyChanged(nameof(ContractorAddress));
            }
        }
        public long? ContractorABN 
        { 
            get => contractorABN;
            set
            {
                contractorABN = value;
                OnPropertyChanged(nameof(ContractorABN));
            }
        }
        /// <summary>
        /// Every command with a predicate tests PayslipId against 0, so each change re-queries all
        /// ten of them. Clear sets it to 0, which disables all of them.
        /// </summary>
        public int PayslipId 
        { 
            get => payslipId;
            private set
            {
                payslipId = value;
                OnPropertyChanged(nameof(PayslipId));
                FinaliseCommand.RaiseCanExecuteChanged();
                UnfinaliseCommand.RaiseCanExecuteChanged();
                SaveChangesCommand.RaiseCanExecuteChanged();
                DeletePayslipCommand.RaiseCanExecuteChanged();
                NextPayslipCommand.RaiseCanExecuteChanged();
                PreviousPayslipCommand.RaiseCanExecuteChanged();
                AddElementCommand.RaiseCanExecuteChanged();
                EmailPayslipCommand.RaiseCanExecuteChanged();
                PDFPayslipCommand.RaiseCanExecuteChanged();
                LoadPieceworkRecordCommand.RaiseCanExecuteChanged();
            }
        }
        public DateTime CreatedAt 
        { 
            get => createdAt;
            set
            {
                createdAt = value;
                OnPropertyChanged(nameof(CreatedAt));
            }
        }
        public int EmployeeId 
        { 
            get => employeeId;
            private set
            {
                employeeId = value;
                OnPropertyChanged(nameof(EmployeeId));
            }
        }
        public int ContractorId
        {
            get => contractorId;
            private set
            {
                contractorId = value;
                OnPropertyChanged(nameof(ContractorId));
            }
        }
        public int? RecruiterId
        {
            get => recruiterId;
            private set
            {
                recruiterId = value;
                OnPropertyChanged(nameof(RecruiterId));
            }
        }
        public string? RecruiterName
        {
            get => recruiterName;
            private set
            {
                recruiterName = value;
                OnPropertyChanged(nameof(RecruiterName));
            }
        }
        /// <summary>
        /// Re-queries the four commands whose checks involve Finalised. Finalise and unfinalise are
        /// offered in opposite states, email only once finalised. PDF uses CanSaveChanges, which
        /// does not read Finalised.
        /// </summary>
        public bool Finalised 
        { 
            get => finalised;
            set
            {
                finalised = value;
                OnPropertyChanged(nameof(Finalised));
                FinaliseCommand.RaiseCanExecuteChanged();
                UnfinaliseCommand.RaiseCanExecuteChanged();
                EmailPayslipCommand.RaiseCanExecuteChanged();
                PDFPayslipCommand.RaiseCanExecuteChanged();
            }
        }
        public DateTime PayPeriodStart 
        { 
            get => payPeriodStart;
            private set
            {
                payPeriodStart = value;
                OnPropertyChanged(nameof(PayPeriodStart));
            }
        }
        public DateTime PayPeriodEnd 
        { 
            get => payPeriodEnd;
            private set
            {
                payPeriodEnd = value;
                OnPropertyChanged(nameof(PayPeriodEnd));
            }
        }
        public DateTime PaymentDate 
        { 
            get => paymentDate;
            private set
            {
                paymentDate = value;
                OnPropertyChanged(nameof(PaymentDate));
            }
        }
        public string? Notes 
        { 
            get => notes;
            set
            {
                notes = value;
                OnPropertyChanged(nameof(Notes));
            }
        }
        public string? SuperFund 
        { 
            get => superFund;
            set
            {
                superFund = value;
                OnPropertyChanged(nameof(SuperFund));
            }
        }
        public string? SuperMemberNumber 
        { 
            get => superMemberNumber;
            set
            {
                superMemberNumber = value;
                OnPropertyChanged(nameof(SuperMemberNumber));
            }
        }
        public decimal PaidHours 
        { 
            get => paidHours;
            set
            {
                paidHours = value;
                OnPropertyChanged(nameof(PaidHours));
            }
        }
        public decimal WorkedHours
        {
            get => workedHours;
            set
            {
                workedHours = value;
                OnPropertyChanged(nameof(WorkedHours));
            }
        }
        public string? EmploymentBasisName 
        { 
            get => employmentBasisName;
            set
            {
                employmentBasisName = value;
                OnPropertyChanged(nameof(EmploymentBasisName));
            }
        }
        public string? ClassificationLevelName 
        { 
            get => classificationLevelName;
            set
            {
                classificationLevelName = value;
                OnPropertyChanged(nameof(ClassificationLevelName));
            }
        }
        /// <summary>
        /// Each assignment, including null, is also pushed to GotMessage subscribers, so the
        /// clearing of a message is observable as well as its arrival.
        /// </summary>
        public string? Message 
        { 
            get => message;
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
                messageSubject.OnNext(message);
            }
        }
        public ObservableCollection<PayslipItemViewModel> PayslipItems { get; private set; }
        public ObservableCollection<PayeeItemTotal> ItemsYtd { get; private set; }
        public ObservableCollection<PayeeEntitlementDisplay> Entitlements { get; private set; }
        public ObservableCollection<EmployeeAccountBalance> Accounts { get; private set; }
        public ObservableCollection<SessionPieceworkRecord> PieceworkRecords { get; private set; }

        /// <summary>
        /// raise re-queries every command because each predicate tests IsWorking; item deletion has
        /// no predicate.
        /// </summary>
        public bool IsWorking
        {
            get { return isWorking; }
            set
            {
                isWorking = value;
                OnPropertyChanged(nameof(IsWorking));
                raise();
            }
        }
        /// <summary>
        /// These are derived from the collections and raise nothing on their own; Load and Clear
        /// raise these names by hand after changing the collections.
        /// </summary>
        public bool HasEntitlements => Entitlements.Count > 0;
        public bool HasAccounts => Accounts.Count > 0;
        public bool HasPieceworkRecord => PieceworkRecords.Count > 0;

        /// <summary>
        /// True only when no piecework record is loaded and at least one line is a
        /// PayslipItemTypes.PieceRateWage or PieceRateMinFloor line. Lines with no type never
        /// match, and once any record exists the result is false whatever the lines are.
        /// </summary>
        public bool ShouldHavePieceworkRecord
        {
            get
            {
                if (PieceworkRecords.Count == 0)
                {
                    return PayslipItems.Any(p =>
                    {
                        return p.ItemType?.Id == (int)PayslipItemTypes.PieceRateWage || p.ItemType?.Id == (int)PayslipItemTypes.PieceRateMinFloor;
                    });
                }
                return false;
            }
        }

        public IObservable<string?> GotMessage
        {
            get { return messageSubject.AsObservable(); }
        }
        public IObservable<PayslipEditViewModel> PayslipSaved => savedSubject.AsObservable();
        public IObservable<int> PayslipFinalised => finaliseSubject.AsObservable();
        public IObservable<int> PayslipUnfinalised => unfinalisedSubject.AsObservable();
        public IObservable<int> PayslipDeleted => deletedSubject.AsObservable();
        public IObservable<PayslipItemViewModel> PayslipItemDeleted => itemDeletedSubject.AsObservable();
        public IObservable<int> NextPayslip => nextSubject.AsObservable();
        public IObservable<int> PreviousPayslip => previousSubject.AsObservable();
        public IObservable<ResultMessage> PayslipLoaded => payslipLoadedSubject.AsObservable();
        public IObservable<int> PayslipEmailed => emailPayslipSubject.AsObservable();
        public IObservable<int> PayslipPDFed => pdfPayslipSubject.AsObservable();
        public IObservable<PayslipEditViewModel> PieceworkRecordGenerated => generatePieceworkRecordSubject.AsObservable();
        public DelegateCommand AddElementCommand { get; private set; }
        public DelegateCommand FinaliseCommand { get; private set; }
        public DelegateCommand UnfinaliseCommand { get; private set; }
        public DelegateCommand SaveChangesCommand { get; private set; }
        public DelegateCommand DeletePayslipCommand { get; private set; }
        public DelegateCommand<PayslipItemViewModel> DeletePayslipItemCommand { get; private set; }
        public DelegateCommand NextPayslipCommand { get; private set; }
        public DelegateCommand PreviousPayslipCommand { get; private set; }
        public DelegateCommand EmailPayslipCommand { get; private set; }
        public DelegateCommand PDFPayslipCommand { get; private set; }
        public DelegateCommand LoadPieceworkRecordCommand { get; private set; }

        /// <summary>
        /// Runs for each change a subscribed line reports. Totals are always refreshed. Tax and
        /// super recalculation is skipped only for type ids 100, 101 and 120. The save command is
        /// re-queried so validation runs again.
        /// </summary>
        void PayslipItemChanged(PayslipItemViewModel item)
        {
            DisplayTotals();
            // A line with no type gives a null id, which falls to the default branch and triggers
            // recalculation.
            switch (item.ItemType?.Id)
            {
                case 101:
                case 120:
                case 100:
                    break;

                default:
                    RecalculateTaxAndSuper();
                    break;
            }
            SaveChangesCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// The new line gets the arrays stored by RefreshLists; itemTypes.ToList() throws if
        /// RefreshLists has not run. The subscription is stored for Clear, and the save check is
        /// re-queried so the new line is validated at once.
        /// </summary>
        void ExecuteAddElement()
        {
            var item = PayslipItemViewModel.CreateNew(PayslipId, itemTypes.ToList(), allActivities, allLocations);
            itemsChangedDisposables.Add(item.PayslipItemChanged.Subscribe(PayslipItemChanged));
            itemsChangedDisposables.ToList();
            PayslipItems.Add(item);
            SaveChangesCommand.RaiseCanExecuteChanged();
        }
        bool CanAddElement()
        {
            return PayslipId != 0 && !IsWorking;
        }

        void ExecuteFinalisePayslip()
        {
            finaliseSubject.OnNext(PayslipId);
        }
        /// <summary>
        /// Next and previous publish only the current id; choosing and loading the neighbouring
        /// payslip is left to subscribers.
        /// </summary>
        bool CanNavigate()
        {
            return PayslipId != 0 && !IsWorking;
        }
        void ExecuteNextPayslip()
        {
            nextSubject.OnNext(PayslipId);
        }
        void ExecutePreviousPayslip()
        {
            previousSubject.OnNext(PayslipId);
        }
        bool CanFinalisePayslip()
        {
            return !Finalised && PayslipId != 0 && !IsWorking;
        }

        void ExecuteUnfinalisePayslip()
        {
            unfinalisedSubject.OnNext(PayslipId);
        }
        bool CanUnfinalisePayslip()
        {
            return Finalised && PayslipId != 0 && !IsWorking;
        }
        void ExecuteEmailPayslip()
        {
            emailPayslipSubject.OnNext(PayslipId);
        }
        /// <summary>
        /// Email needs a finalised payslip. PDF export, below, is gated by CanSaveChanges instead
        /// and does not look at Finalised.
        /// </summary>
        bool CanEmailPayslip()
        {
            return Finalised && PayslipId != 0 && !IsWorking;
        }
        void ExecutePDFPayslip()
        {
            pdfPayslipSubject.OnNext(PayslipId);
        }
        /// <summary>
        /// Publishes the whole view model, unlike the requests that publish only an id.
        /// </summary>
        void ExecuteLoadPieceworkRecord()
        {
            generatePieceworkRecordSubject.OnNext(this);
        }
        bool CanLoadPiecework()
        {
            return PayslipId != 0 && !IsWorking;
        }

        /// <summary>
        /// Publishes the whole view model; ToPayslip is the method here that turns its current
        /// state into a Payslip.
        /// </summary>
        void ExecuteSaveChanges()
        {
            savedSubject.OnNext(this);
        }
        /// <summary>
        /// Walks every line and fails on the first that has no type, is a second Tax or
        /// SuperGuarantee line, or has a type id below 100 with a rate but no quantity, or has an
        /// empty description; an empty list passes. Each re-query that fails on the duplicate or
        /// rate case schedules its message again.
        /// </summary>
        bool CanSaveChanges()
        {
            if (PayslipId == 0 || IsWorking) return false;
            int taxCount = 0;
            int superCount = 0;
            foreach (var item in PayslipItems)
            {
                // A line with no type blocks saving without showing any message.
                if (item.ItemType == null) return false;
                // The && binds tighter than ||, so each counter only advances for its own item
                // type: Tax lines count in taxCount and SuperGuarantee lines in superCount. A
                // second item of either type fails validation.
                if (item.ItemType.Id == (int)PayslipItemTypes.Tax && ++taxCount > 1 ||
                    item.ItemType.Id == (int)PayslipItemTypes.SuperGuarantee && ++superCount > 1)
                {
                    // The message is set from a worker thread, kept for 5000 ms and then cleared;
                    // the check does not wait for this and returns false at once.
                    Task.Run(async () =>
                    {
                        Message = "There can only be one super and one tax record";
                        await Task.Delay(5000);
                        Message = null;
                    });
                    return false;
                }
                else if (item.ItemType.Id < 100)
                {
                    // Applies only to type ids below 100. For example, a rate of 25 with no
                    // quantity fails; rate and quantity both set, or no rate at all, passes this
                    // test.
                    if (item.Rate.HasValue)
                    {
                        if (!item.Quantity.HasValue)
                        {
                            Task.Run(async () =>
                            {
                                Message = "Wages can't have only rate set, set quantity or clear rate and set amount instead";
                                await Task.Delay(5000);
                                Message = null;
                            });
                            return false;
                        }
                    }
                }
                // Reached by every line that passed the checks above; a null or empty description
                // fails without a message.
                if (string.IsNullOrEmpty(item.Description)) return false;
            }

            return true;
        }
        /// <summary>
        /// Publishes the id only if the user answers Yes in the modal dialog; No does nothing.
        /// </summary>
        void ExecuteDeletePayslip()
        {
            var result = MessageBox.Show("Are you sure you want to delete this payslip?", "Important decision", MessageBoxButton.YesNo,
                MessageBoxImage.None);
            if (result == MessageBoxResult.Yes)
            {
                deletedSubject.OnNext(PayslipId);
            }
        }
        bool CanDeletePayslip()
        {
            return PayslipId != 0 && !IsWorking;
        }
        /// <summary>
        /// Removes the line, refreshes totals, blanks tax and super through RecalculateTaxAndSuper
        /// and asks the user to save. Nothing is published here.
        /// </summary>
        void ExecuteDeletePayslipItem(PayslipItemViewModel item)
        {
            PayslipItems.Remove(item);
            DisplayTotals();

            RecalculateTaxAndSuper();

            Message = "Changes detected. Click SAVE.";
            SaveChangesCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Called from the IsWorking setter; it re-queries the same ten commands as the PayslipId
        /// setter.
        /// </summary>
        void raise()
        {
            FinaliseCommand.RaiseCanExecuteChanged();
            UnfinaliseCommand.RaiseCanExecuteChanged();
            SaveChangesCommand.RaiseCanExecuteChanged();
            DeletePayslipCommand.RaiseCanExecuteChanged();
            NextPayslipCommand.RaiseCanExecuteChanged();
            PreviousPayslipCommand.RaiseCanExecuteChanged();
            AddElementCommand.RaiseCanExecuteChanged();
            EmailPayslipCommand.RaiseCanExecuteChanged();
            PDFPayslipCommand.RaiseCanExecuteChanged();
            LoadPieceworkRecordCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Must run before Load and ExecuteAddElement, which read these arrays. The array
        /// references are kept as given and reused for every later load and new line.
        /// </summary>
        public void RefreshLists(Contractor[] contractors, PayslipItemType[] payslipItemTypes, TimesheetActivity[] activities, Location[] locations)
        {
            allContractors = contractors;
            this.itemTypes = payslipItemTypes;
            this.allActivities = activities;
            this.allLocations = locations;
        }
        private Contractor[] allContractors;
        private PayslipItemType[] itemTypes;
        private TimesheetActivity[] allActivities;
        private Location[] allLocations;
        /// <summary>
        /// Declared async void, so callers cannot await it and learn the outcome from PayslipLoaded
        /// instead. IsWorking stays true and initialized false for the whole load, so commands stay
        /// disabled and recalculation is suppressed while the properties are filled.
        /// </summary>
        public async void Load(PayslipDisplayViewModel payslip)
        {
            IsWorking = true;
            initialized = false;

            // display the amounts of the payslip
            Yummy.Contractors.Contractor contractor;
            Yummy.Contractors.Contractor? recruiter;
            try
            {
                Message = "Loading...";
                // First throws when no contractor has the payslip's ContractorId, or when
                // RefreshLists has not supplied the array; the catch then clears the form and
                // reports failure.
                contractor = allContractors.First(a => a.Id == payslip.ContractorId);
                // The HasValue test makes a payslip without a recruiter match no contractor,
                // giving null.
                recruiter = allContractors.FirstOrDefault(a => a.Id == payslip.RecruiterId && payslip.RecruiterId.HasValue);
            }
            catch (Exception exception)
            {
                // Clear resets PayslipId to 0, so the commands stay disabled after a failed load.
                Clear();
                payslipLoadedSubject.OnNext(ResultMessage.Fail("Payslip load failed: " + exception.Message));
                IsWorking = false;
                return;
            }

            // populate the form with all the details
            PayslipId = payslip.PayslipId;
            ContractorId = payslip.ContractorId;
            RecruiterId = payslip.RecruiterId;

            // The business name is used unless it is null or whitespace. The address puts the
            // street on one line and the city, state and postcode on the next.
            ContractorName = string.IsNullOrWhiteSpace(contractor.BusinessName) ? contractor.ContractorName : contractor.BusinessName;
            ContractorAddress = $"{contractor.BusinessStreet}\n{contractor.BusinessCity} {contractor.BusinessState} {contractor.BusinessPostcode}";
            ContractorABN = contractor.ABN;

            CreatedAt = payslip.CreatedAt;
            EmployeeId = payslip.EmployeeId;
            EmployeeName = payslip.EmployeeName;
            Finalised = payslip.Finalised;
            Notes = payslip.Notes;
            SuperFund = payslip.SuperFund;
            SuperMemberNumber = payslip.SuperMemberNumber;
            PaymentDate = payslip.PaymentDate;
            PayPeriodStart = payslip.PayPeriodStart;
            PayPeriodEnd = payslip.PayPeriodEnd;
            EmploymentBasisName = payslip.EmploymentBasisDescription;
            ClassificationLevelName = payslip.ClassificationLevel;

            // The collections are cleared and refilled rather than replaced, so views bound to
            // them keep working.
            PayslipItems.Clear();
            ItemsYtd.Clear();
            Entitlements.Clear();
            Accounts.Clear();
            PieceworkRecords.Clear();

            foreach (var item in payslip.PayslipItems)
            {
                // Each loaded line is wrapped with the arrays from RefreshLists. No change
                // subscription exists yet, so building the list triggers no recalculation.
                var itemViewModel = new PayslipItemViewModel(item.ToPayslipItem(), itemTypes, allActivities, allLocations);
                PayslipItems.Add(itemViewModel);
            }

            foreach (var item in payslip.ItemsYtd)
            {
                ItemsYtd.Add(item);
            }

            foreach (var item in payslip.Entitlements)
            {
                Entitlements.Add(item);
            }

            foreach (var item in payslip.AccountBalances)
            {
                Accounts.Add(item);
            }

            foreach (var item in payslip.PieceworkRecords)
            {
                PieceworkRecords.Add(item);
            }

            // Adding to the collections does not notify these computed properties, so they are
            // raised by name.
            OnPropertyChanged("HasAccounts");
            OnPropertyChanged("HasEntitlements");
            OnPropertyChanged("HasPieceworkRecord");
            OnPropertyChanged("ShouldHavePieceworkRecord");

            DisplayTotals();

            // When Load is called on the WPF UI thread, the code after this await resumes there,
            // so the subscriptions and property sets below stay on that thread.
            await Task.Delay(100);

            // setup handlers to deal with changes and validate
            foreach (var item in PayslipItems)
            {
                // Each subscription is kept so Clear can dispose it.
                itemsChangedDisposables.Add(item.PayslipItemChanged
                    .Subscribe(PayslipItemChanged));
            }
            itemsChangedDisposables.ToList();

            payslipLoadedSubject.OnNext(ResultMessage.Succeed($"Loaded {PayslipId}"));

            // initialized is set after the success notice and before IsWorking clears, so only
            // edits made after this point recalculate tax and super.
            initialized = true; // indicate it's okay to recalculate
            IsWorking = false;

            Message = null;
        }
        /// <summary>
        /// TaxAmount and Super are read from IPayCosts on this object, and the hours from Payslip's
        /// static helpers over the typed lines. The Where and Select are deferred, so each helper
        /// enumerates them again and calls ToPayslipItem afresh.
        /// </summary>
        public void DisplayTotals()
        {
            var theItems = PayslipItems.Where(a => a.ItemType != null)
                .Select(a => a.ToPayslipItem());

            TaxAmount = ((IPayCosts)this).Tax;
            Super = ((IPayCosts)this).SuperPayable;
            PaidHours = Payslip.GetPaidHours(theItems);
            WorkedHours = Payslip.GetWorkedHours(theItems);

            // The gross, net and year-to-date properties are computed getters, so they are raised
            // by name to refresh their bindings.
            OnPropertyChanged("GrossPayAmount");
            OnPropertyChanged("NetPayAmount");
            OnPropertyChanged("GrossPayYTD");
            OnPropertyChanged("NetPayYTD");
            OnPropertyChanged("TaxYTD");
            OnPropertyChanged("SuperYTD");
        }

        /// <summary>
        /// Does nothing until Load has finished. Otherwise it blanks TaxAmount and Super and sets
        /// NotSure on the first Tax line and on the first SuperOld or SuperGuarantee line, if there
        /// is one; the amounts stay blank until DisplayTotals runs again.
        /// </summary>
        public void RecalculateTaxAndSuper()
        {
            if (initialized)
            {
                var items = PayslipItems.Where(a => a.ItemType != null)
                .Select(a => a.ToPayslipItem());

                TaxAmount = Super = null;
                // Both values were just set to null, so each block below runs whenever the
                // initialized check passes.
                if (TaxAmount == null)
                {
                    var item = PayslipItems.FirstOrDefault(a => a.ItemType?.Id == (int)PayslipItemTypes.Tax);
                    if (item != null)
                        item.NotSure = true;
                }
                if (Super == null)
                {
                    var item = PayslipItems.FirstOrDefault(a => a.ItemType?.Id == (int)PayslipItemTypes.SuperOld || a.ItemType?.Id == (int)PayslipItemTypes.SuperGuarantee);
                    if (item != null)
                        item.NotSure = true;
                }
            }
        }
        
        /// <summary>
        /// Unlike DisplayTotals and GetCosts, this takes every line, including any without a type.
        /// CanSaveChanges fails while such a line exists.
        /// </summary>
        public Payslip ToPayslip()
        {
            var thePayslipItems = new List<PayslipItem>();
            foreach (var item in PayslipItems)
            {
                thePayslipItems.Add(item.ToPayslipItem());
            }

            return new Payslip(
                PayslipId,
                CreatedAt,
                EmployeeId,
                ContractorId,
                RecruiterId,
                Finalised,
                PayPeriodStart,
                PayPeriodEnd,
                PaymentDate,
                Notes,
                SuperFund,
                SuperMemberNumber,
                null,
                null,
                null,
                null,
                thePayslipItems);
        }
        /// <summary>
        /// Resets the scalar properties to null, zero or DateTime.MinValue; setting PayslipId to 0
        /// re-queries the commands that test it and disables them. It then empties the collections,
        /// raises the computed properties by name and disposes every stored line subscription, so
        /// removed lines no longer reach PayslipItemChanged.
        /// </summary>
        public void Clear()
        {
            TaxAmount = Super = null;
            PaidHours = WorkedHours = 0;
            EmployeeName = null;
            ContractorName = null;
            ContractorABN = null;
            ContractorAddress = null;
            PayslipId = 0;
            CreatedAt = DateTime.MinValue;
            EmployeeId = 0;
            ContractorId = 0;
            RecruiterId = null;
            Finalised = false;
            PayPeriodStart = DateTime.MinValue;
            PayPeriodEnd = DateTime.MinValue;
            PaymentDate = DateTime.MinValue;
            Notes = null;
            SuperFund = null;
            SuperMemberNumber = null;
            EmploymentBasisName = null;
            ClassificationLevelName = null;

            PayslipItems?.Clear();
            ItemsYtd.Clear();
            Entitlements.Clear();
            Accounts.Clear();

            OnPropertyChanged("HasAccounts");
            OnPropertyChanged("HasEntitlements");
            OnPropertyChanged("HasPieceworkRecord");
            OnPropertyChanged("ShouldHavePieceworkRecord");
  
            foreach (var item in itemsChangedDisposables)
            {
                item.Dispose();
            }
            OnPropertyChanged("GrossPayAmount");
            OnPropertyChanged("NetPayAmount");
            OnPropertyChanged("GrossPayYTD");
            OnPropertyChanged("NetPayYTD");
            OnPropertyChanged("TaxYTD");
            OnPropertyChanged("SuperYTD");
        }

        /// <summary>
        /// Supplies the lines that IPayCosts works from, leaving out lines with no type.
        /// Cast&lt;ICost&gt; throws while enumerating if a line is not an ICost.
        /// </summary>
        public IEnumerable<ICost> GetCosts()
        {
            return PayslipItems.Where(a => a.ItemType != null).Cast<ICost>();
        }
    }
}
