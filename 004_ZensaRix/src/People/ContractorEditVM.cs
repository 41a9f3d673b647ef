/*
 * Holds one contractor record for an edit screen and turns the user's edits into add or update
 * commands that other code subscribes to; nothing is stored here. Load copies a Contractor into
 * the bindable properties, clears the BSB check and Payday Super state, and starts an async Payday
 * Super status load. ToContractorInstance builds a Contractor from those properties: Edit takes a
 * snapshot for CancelEdit to restore, and Save, Archive and Unarchive publish the result on Added
 * or Updated. The BSB lookup and the Payday Super load each get a fresh CancellationTokenSource
 * per run, so older runs drop their results. IsPaydaySuperLoading blocks the verify and setup
 * commands while a Payday Super call is running.
 */
namespace ZensaRix.People;

using System.Runtime.CompilerServices;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Prism.Commands;
using Yummy.Client.Employees;
using Yummy.Contractors;
using Yummy.Types;
using Talredex.Super;

public class ContractorEditVM : BindableBase
{
    /// <summary>
    /// The parameterless constructor sets no BSB query and no Payday Super clients.
    /// CheckBSBCommand, EnableStpCommand and the two gross-only commands stay null, which is why
    /// several setters use null-conditional calls. The verify and setup commands exist, but they
    /// can never run because their CanExecute checks need a client.
    /// </summary>
    public ContractorEditVM()
    {
        this.SaveCommand = new DelegateCommand(this.ExecuteSave, this.CanSave);
        this.EditCommand = new DelegateCommand(this.ExecuteEdit, this.CanEdit);
        this.CancelEditCommand = new DelegateCommand(this.ExecuteCancelEditing, this.CanCancelEditing);
        this.DeleteCommand = new DelegateCommand(this.ExecuteDelete, this.CanDelete);
        this.ArchiveCommand = new DelegateCommand(this.ExecuteArchive, () => this.CanArchive);
        this.UnarchiveCommand = new DelegateCommand(this.ExecuteUnarchive, () => this.CanUnarchive);
        this.VerifyPaydaySuperCommand = new DelegateCommand(this.ExecuteVerifyPaydaySuper, this.CanVerifyPaydaySuper);
        this.SavePaydaySuperSetupCommand = new DelegateCommand(this.ExecuteSavePaydaySuperSetup, this.CanSavePaydaySuperSetup);
    }

    /// <summary>
    /// The three Payday Super collaborators are optional. With no status query, status loads return
    /// at once. With no verification or setup client, the matching command stays disabled. The BSB
    /// query is used only inside checkBSB's try block.
    /// </summary>
    public ContractorEditVM(BSBValidationQuery query, IContractorPaydaySuperStatusQuery paydaySuperStatusQuery = null, IContractorPaydaySuperVerificationClient paydaySuperVerificationClient = null, IContractorPaydaySuperSetupClient paydaySuperSetupClient = null)
    {
        this.bsbQuery = query;
        this.paydaySuperStatusQuery = paydaySuperStatusQuery;
        this.paydaySuperVerificationClient = paydaySuperVerificationClient;
        this.paydaySuperSetupClient = paydaySuperSetupClient;
        this.SaveCommand = new DelegateCommand(this.ExecuteSave, this.CanSave);
        this.EditCommand = new DelegateCommand(this.ExecuteEdit, this.CanEdit);
        this.CancelEditCommand = new DelegateCommand(this.ExecuteCancelEditing, this.CanCancelEditing);
        this.DeleteCommand = new DelegateCommand(this.ExecuteDelete, this.CanDelete);
        this.ArchiveCommand = new DelegateCommand(this.ExecuteArchive, () => this.CanArchive);
        this.UnarchiveCommand = new DelegateCommand(this.ExecuteUnarchive, () => this.CanUnarchive);

        this.CheckBSBCommand = new DelegateCommand(this.ExecuteCheckBSB, this.CanCheckBSB);
        this.EnableStpCommand = new DelegateCommand(this.ExecuteEnableStp, this.CanEnableStp);
        this.SetWorkcoverGrossOnlyCommand = new DelegateCommand(this.ExecuteSetWorkcoverGrossOnly);
        this.SetPayrollTaxGrossOnlyCommand = new DelegateCommand(this.ExecuteSetPayrollTaxGrossOnly);
        this.VerifyPaydaySuperCommand = new DelegateCommand(this.ExecuteVerifyPaydaySuper, this.CanVerifyPaydaySuper);
        this.SavePaydaySuperSetupCommand = new DelegateCommand(this.ExecuteSavePaydaySuperSetup, this.CanSavePaydaySuperSetup);
    }

    /// <summary>
    /// Gets a new value on every Clear. Load leaves it unchanged.
    /// </summary>
    public Guid CreationGuid { get; private set; }

    private BSBValidationQuery bsbQuery;
    private IContractorPaydaySuperStatusQuery paydaySuperStatusQuery;
    private IContractorPaydaySuperVerificationClient paydaySuperVerificationClient;
    private IContractorPaydaySuperSetupClient paydaySuperSetupClient;
    private int? contractorId;
    private string contractorName;
    private decimal commission;
    private decimal workCover;
    private decimal payrollTax;
    private bool isInternal;
    private decimal? grossWagetrigger;
    private string contactName;
    private string contactPhone;
    private long? abn;
    private string businessName;
    private string businessStreet;
    private string businessCity;
    private string businessState;
    private int? businessPostcode;
    private string businessPhone;
    private string businessEmail;
    private string bankAccountName;
    private string bankLetterCode;
    private decimal? bankApcaNumber;
    private decimal? bankBSB;
    private string bankAccountNumber;
    private string authPerson;
    private string clearingHouseId;
    private bool ignoreSuperThreshold;
    private bool delaySuper;
    private bool isLicensed;
    private DateTimeOffset? createdAt;
    private string creator;
    private bool stpEnabled;
    private Guid? bmsIdMask;
    private bool archived;
    private DateTimeOffset? lastActive;

    // other
    private string message;
    private bool isBeingEdited;

    /// <summary>
    /// Cancelled and replaced by each BSB check and each Load, so a lookup still in flight sees
    /// cancellation and leaves BSBChecked as it was.
    /// </summary>
    private CancellationTokenSource bsbTokenSource = new();

    /// <summary>
    /// The BSB check flags and message are written only by checkBSB and reset by Load.
    /// </summary>
    private bool bsbChecked = false;
    private bool bSBCheckPassed = false;
    private string bsbMessage;

    private bool workcoverGrossOnly;
    private bool payrolltaxGrossOnly;
    private ContractorSuperProviderStatusView paydaySuperStatus;
    /// <summary>
    /// Replaced by every status load and by Clear. A load whose token is later cancelled leaves the
    /// status and the loading flag to the newer owner.
    /// </summary>
    private CancellationTokenSource paydaySuperTokenSource = new();
    private DateTime? paydaySuperBeginDate;
    private string ozediClientId;
    private string ozediAccountNumber;
    /// <summary>
    /// True maps to PaymentBankSource.ClientDirect when the setup request is built.
    /// ClearPaydaySuperSetupInputs sets it back to this default.
    /// </summary>
    private bool ozediPaymentHeldInPortal = true;
    private bool isPaydaySuperLoading;
    private string paydaySuperMessage;

    /// <summary>
    /// Snapshot taken when editing starts. CancelEdit reloads it, and Load clears it so a stale
    /// snapshot is never restored over another record.
    /// </summary>
    private Contractor? backupToRecoverFrom;
    /// <summary>
    /// These subjects are the view model's outputs. Subscribers receive each save, STP request and
    /// gross-only toggle through the read-only observables below.
    /// </summary>
    private Subject<UpdateContractorCommand> updateSubject = new();
    private Subject<AddContractorCommand> addSubject = new();
    private Subject<EnableEmployerSTPCommand> enableStpSubject = new();
    private Subject<bool> workcoverCalculationSubject = new();
    private Subject<bool> payrolltaxCalculationSubject = new();

    /// <summary>
    /// IsArchivable and both archive flags depend on the id, so the setter notifies them and
    /// re-queries the archive commands; a null or -1 id makes both unavailable.
    /// </summary>
    public int? ContractorId
    {
        get => this.contractorId;
        set
        {
            this.contractorId = value;
            this.OnPropertyChanged(nameof(this.ContractorId));
            this.OnPropertyChanged(nameof(this.IdDisplay));
            this.OnPropertyChanged(nameof(this.EntityIdDisplay));
            this.OnPropertyChanged(nameof(this.IsArchivable));
            this.OnPropertyChanged(nameof(this.CanArchive));
            this.OnPropertyChanged(nameof(this.CanUnarchive));
            this.ArchiveCommand?.RaiseCanExecuteChanged();
            this.UnarchiveCommand?.RaiseCanExecuteChanged();
        }
    }

    public string IdDisplay { get => this.ContractorId == null ? "[new]" : this.ContractorId.ToString(); }

    /// <summary>
    /// Required by ValidateInput. The setter re-queries Save and calls raise(), which updates
    /// Message and the title.
    /// </summary>
    public string ContractorName
    {
        get => this.contractorName;
        set
        {
            this.contractorName = value;
            this.OnPropertyChanged(nameof(this.ContractorName));
            this.SaveCommand.RaiseCanExecuteChanged();
            this.raise();
        }
    }

    public decimal Commission
    {
        get => this.commission;
        set
        {
            this.commission = value;
            this.OnPropertyChanged(nameof(this.Commission));
        }
    }

    public decimal WorkCover
    {
        get => this.workCover;
        set
        {
            this.workCover = value;
            this.OnPropertyChanged(nameof(this.WorkCover));
        }
    }

    public decimal PayrollTax
    {
        get => this.payrollTax;
        set
        {
            this.payrollTax = value;
            this.OnPropertyChanged(nameof(this.PayrollTax));
        }
    }

    public bool IsInternal
    {
        get => this.isInternal;
        set
        {
            this.isInternal = value;
            this.OnPropertyChanged(nameof(this.IsInternal));
        }
    }

    public decimal? GrossWageTrigger
    {
        get => this.grossWagetrigger;
        set
        {
            this.grossWagetrigger = value;
            this.OnPropertyChanged(nameof(this.GrossWageTrigger));
        }
    }

    /// <summary>
    /// The second required field; the setter does the same re-query and raise() as ContractorName.
    /// </summary>
    public string ContactName
    {
        get => this.contactName;
        set
        {
            this.contactName = value;
            this.OnPropertyChanged(nameof(this.ContactName));
            this.SaveCommand.RaiseCanExecuteChanged();
            this.raise();
        }
    }

    public string ContactPhone
    {
        get => this.contactPhone;
        set
        {
            this.contactPhone = value;
            this.OnPropertyChanged(nameof(this.ContactPhone));
            this.SaveCommand.RaiseCanExecuteChanged();
        }
    }

    public long? ABN
    {
        get => this.abn;
        set
        {
            this.abn = value;
            this.OnPropertyChanged(nameof(this.ABN));
            this.SaveCommand.RaiseCanExecuteChanged();
        }
    }

    public string BusinessName
    {
        get => this.businessName;
        set
        {
            this.businessName = value;
            this.OnPropertyChanged(nameof(this.BusinessName));
        }
    }

    public string BusinessStreet
    {
        get => this.businessStreet;
        set
        {
            this.businessStreet = value;
            this.OnPropertyChanged(nameof(this.BusinessStreet));
        }
    }

    public string BusinessCity
    {
        get => this.businessCity;
        set
        {
            this.businessCity = value;
            this.OnPropertyChanged(nameof(this.BusinessCity));
        }
    }

    public string BusinessState
    {
        get => this.businessState;
        set
        {
            this.businessState = value;
            this.OnPropertyChanged(nameof(this.BusinessState));
        }
    }

    public int? BusinessPostcode
    {
        get => this.businessPostcode;
        set
        {
            this.businessPostcode = value;
            this.OnPropertyChanged(nameof(this.BusinessPostcode));
        }
    }
    public string BusinessPhone
    {
        get => this.businessPhone;
        set
        {
            this.businessPhone = value;
            this.OnPropertyChanged(nameof(this.BusinessPhone));
        }
    }
    public string BusinessEmail
    {
        get => this.businessEmail;
        set
        {
            this.businessEmail = value;
            this.OnPropertyChanged(nameof(this.BusinessEmail));
        }
    }
    public string BankAccountName
    {
        get => this.bankAccountName;
        set
        {
            this.bankAccountName = value;
            this.OnPropertyChanged(nameof(this.BankAccountName));
        }
    }
    public string BankLetterCode
    {
        get => this.bankLetterCode;
        set
        {
            this.bankLetterCode = value;
            this.OnPropertyChanged(nameof(this.BankLetterCode));
        }
    }

    /// <summary>
    /// BankApcaInput is a text view of this same field, so it is notified here as well.
    /// </summary>
    public decimal? BankApcaNumber
    {
        get => this.bankApcaNumber;
        set
        {
            this.bankApcaNumber = value;
            this.OnPropertyChanged(nameof(this.BankApcaNumber));
            this.OnPropertyChanged(nameof(this.BankApcaInput));
        }
    }

    /// <summary>
    /// CheckBSB can run only when a BSB is present. Changing the BSB leaves BSBChecked and
    /// BSBCheckPassed from the previous check until the next check or Load. The null test covers
    /// the parameterless constructor.
    /// </summary>
    public decimal? BankBSB
    {
        get => this.bankBSB;
        set
        {
            this.bankBSB = value;
            this.OnPropertyChanged(nameof(this.BankBSB));

            if (this.CheckBSBCommand != null)
                this.CheckBSBCommand.RaiseCanExecuteChanged();
        }
    }

    public string BankAccountNumber
    {
        get => this.bankAccountNumber;
        set
        {
            this.bankAccountNumber = value;
            this.OnPropertyChanged(nameof(this.BankAccountNumber));
        }
    }
    public string AuthPerson
    {
        get => this.authPerson;
        set
        {
            this.authPerson = value;
            this.OnPropertyChanged(nameof(this.AuthPerson));
        }
    }
    public string ClearingHouseId
    {
        get => this.clearingHouseId;
        set
        {
            this.clearingHouseId = value;
            this.OnPropertyChanged(nameof(this.ClearingHouseId));
        }
    }

    public bool IgnoreSuperThreshold
    {
        get => this.ignoreSuperThreshold;
        set
        {
            this.ignoreSuperThreshold = value;
            this.OnPropertyChanged(nameof(this.IgnoreSuperThreshold));
        }
    }

    public bool DelaySuper
    {
        get => this.delaySuper;
        set
        {
            this.delaySuper = value;
            this.OnPropertyChanged(nameof(this.DelaySuper));
        }
    }

    public bool IsLicensed
    {
        get => this.isLicensed;
        set
        {
            this.isLicensed = value;
            this.OnPropertyChanged(nameof(this.IsLicensed));
        }
    }
    public DateTimeOffset? CreatedAt
    {
        get => this.createdAt;
        set
        {
            this.createdAt = value;
            this.OnPropertyChanged(nameof(this.CreatedAt));
        }
    }

    public string Creator
    {
        get => this.creator;
        set
        {
            this.creator = value;
            this.OnPropertyChanged(nameof(this.Creator));
        }
    }

    public bool StpEnabled
    {
        get => this.stpEnabled;
        set
        {
            this.stpEnabled = value;
            this.OnPropertyChanged(nameof(this.StpEnabled));
        }
    }

    public Guid? BmsIdMask
    {
        get => this.bmsIdMask;
        set
        {
            this.bmsIdMask = value;
            this.OnPropertyChanged(nameof(this.BmsIdMask));
        }
    }

    /// <summary>
    /// CanArchive and CanUnarchive both read this flag, so both are notified and both commands are
    /// re-queried.
    /// </summary>
    public bool Archived
    {
        get => this.archived;
        set
        {
            this.archived = value;
            this.OnPropertyChanged(nameof(this.Archived));
            this.OnPropertyChanged(nameof(this.CanArchive));
            this.OnPropertyChanged(nameof(this.CanUnarchive));
            this.ArchiveCommand?.RaiseCanExecuteChanged();
            this.UnarchiveCommand?.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// The private setter means only Load and Clear change this value.
    /// </summary>
    public DateTimeOffset? LastActive
    {
        get => this.lastActive;
        private set
        {
            this.lastActive = value;
            this.OnPropertyChanged(nameof(this.LastActive));
        }
    }

    public string Message
    {
        get => this.message;
        set
        {
            this.message = value;
            this.OnPropertyChanged(nameof(this.Message));
        }
    }

    /// <summary>
    /// Falls back to "[new]" whenever the name is null or empty, whatever the id.
    /// </summary>
    public string EntityTitle => string.IsNullOrEmpty(this.ContractorName) ? "[new]" : this.ContractorName;
    public int EntityIdDisplay => this.ContractorId ?? -1;

    /// <summary>
    /// Edit is enabled only while this is false and CancelEdit only while it is true, so all four
    /// edit-related commands are re-queried on every change.
    /// </summary>
    public bool IsBeingEdited
    {
        get => this.isBeingEdited;
        set
        {
            this.isBeingEdited = value;
            this.OnPropertyChanged(nameof(this.IsBeingEdited));
            this.EditCommand?.RaiseCanExecuteChanged();
            this.CancelEditCommand?.RaiseCanExecuteChanged();
            this.SaveCommand?.RaiseCanExecuteChanged();
            this.DeleteCommand?.RaiseCanExecuteChanged();
        }
    }
    public bool IsEditable => true;
    /// <summary>
    /// A missing id counts as -1. For example, null → -1 → false, 0 → false, 7 → true. The unsaved
    /// marker -1 therefore never allows archiving.
    /// </summary>
    public bool IsArchivable => (this.ContractorId ?? -1) > 0;
    public bool CanArchive => this.IsArchivable && !this.Archived;
    public bool CanUnarchive => this.IsArchivable && this.Archived;

    public bool BSBChecked
    {
        get => this.bsbChecked;
        set
        {
            this.bsbChecked = value;
            this.OnPropertyChanged(nameof(this.BSBChecked));
        }
    }

    public bool BSBCheckPassed
    {
        get => this.bSBCheckPassed;
        set
        {
            this.bSBCheckPassed = value;
            this.OnPropertyChanged(nameof(this.BSBCheckPassed));
        }
    }

    public string BSBMessage
    {
        get => this.bsbMessage;
        set
        {
            this.bsbMessage = value;
            this.OnPropertyChanged(nameof(this.BSBMessage));
        }
    }

    /// <summary>
    /// The getter pads the number to six digits, so 12345 shows as "012345" and null shows as
    /// "000000". The setter parses only strings of exactly six characters. "123456" becomes 123456,
    /// while null, "12345" or a six-character string that fails int.TryParse all store 0. It
    /// notifies only this property, not BankApcaNumber.
    /// </summary>
    public string? BankApcaInput
    {
        get => this.bankApcaNumber.GetValueOrDefault().ToString("000000");
        set
        {
            if (int.TryParse(value == null ? "0" : value.Length == 6 ? value.ToString() : "0", out var intValue))
                this.bankApcaNumber = intValue;
            else
                this.bankApcaNumber = 0;

            this.OnPropertyChanged(nameof(this.BankApcaInput));
        }
    }

    /// <summary>
    /// Set from Contractor.GetOptions in Load or flipped by its command. ToContractorInstance does
    /// not pass it on, so the change reaches subscribers only through WorkcoverCalculationChanged.
    /// </summary>
    public bool WorkcoverGrossOnly
    {
        get => this.workcoverGrossOnly;
        set
        {
            this.workcoverGrossOnly = value;
            this.OnPropertyChanged(nameof(this.WorkcoverGrossOnly));
        }
    }

    /// <summary>
    /// Same pattern as WorkcoverGrossOnly: set by Load or its command, and shared only through
    /// PayrollTaxCalculationChanged.
    /// </summary>
    public bool PayrollTaxGrossOnly
    {
        get => this.payrolltaxGrossOnly;
        set
        {
            this.payrolltaxGrossOnly = value;
            this.OnPropertyChanged(nameof(this.PayrollTaxGrossOnly));
        }
    }

    /// <summary>
    /// The three text properties and the verify command's CanExecute all read this status, so each
    /// is refreshed when it is replaced.
    /// </summary>
    public ContractorSuperProviderStatusView? PaydaySuperStatus
    {
        get => this.paydaySuperStatus;
        private set
        {
            this.paydaySuperStatus = value;
            this.OnPropertyChanged(nameof(this.PaydaySuperStatus));
            this.OnPropertyChanged(nameof(this.HasPaydaySuperStatus));
            this.OnPropertyChanged(nameof(this.PaydaySuperReadinessText));
            this.OnPropertyChanged(nameof(this.PaydaySuperEnvironmentText));
            this.OnPropertyChanged(nameof(this.PaydaySuperMissingText));
            this.VerifyPaydaySuperCommand?.RaiseCanExecuteChanged();
        }
    }

    public bool HasPaydaySuperStatus => this.PaydaySuperStatus != null;
    /// <summary>
    /// Shows "Not loaded" until a status has been loaded or after one is cleared.
    /// </summary>
    public string PaydaySuperReadinessText => this.PaydaySuperStatus?.ReadinessStatus.ToString() ?? "Not loaded";
    /// <summary>
    /// Empty when there is no status. For a test organisation the environment name gets " (test
    /// organisation)" added after it.
    /// </summary>
    public string PaydaySuperEnvironmentText => this.PaydaySuperStatus == null ? "" : this.PaydaySuperStatus.IsTestOrganisation ? $"{this.PaydaySuperStatus.OzediEnvironment} (test organisation)" : this.PaydaySuperStatus.OzediEnvironment.ToString();
    /// <summary>
    /// Puts one missing prerequisite on each line. A null or empty list shows the default sentence.
    /// </summary>
    public string PaydaySuperMissingText => this.PaydaySuperStatus?.MissingPrerequisiteMessages is { Count: > 0 } ? string.Join(Environment.NewLine, this.PaydaySuperStatus.MissingPrerequisiteMessages) : "No missing prerequisites";

    /// <summary>
    /// This and the three OZEDI inputs below feed CanSavePaydaySuperSetup, so each setter
    /// re-queries that command.
    /// </summary>
    public DateTime? PaydaySuperBeginDate
    {
        get => this.paydaySuperBeginDate;
        set
        {
            this.paydaySuperBeginDate = value;
            this.OnPropertyChanged(nameof(this.PaydaySuperBeginDate));
            this.SavePaydaySuperSetupCommand?.RaiseCanExecuteChanged();
        }
    }

    public string OzediClientId
    {
        get => this.ozediClientId;
        set
        {
            this.ozediClientId = value;
            this.OnPropertyChanged(nameof(this.OzediClientId));
            this.SavePaydaySuperSetupCommand?.RaiseCanExecuteChanged();
        }
    }

    public string OzediAccountNumber
    {
        get => this.ozediAccountNumber;
        set
        {
            this.ozediAccountNumber = value;
            this.OnPropertyChanged(nameof(this.OzediAccountNumber));
            this.SavePaydaySuperSetupCommand?.RaiseCanExecuteChanged();
        }
    }

    public bool OzediPaymentHeldInPortal
    {
        get => this.ozediPaymentHeldInPortal;
        set
        {
            this.ozediPaymentHeldInPortal = value;
            this.OnPropertyChanged(nameof(this.OzediPaymentHeldInPortal));
            this.SavePaydaySuperSetupCommand?.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Set by status loads, verification and setup saves. While it is true, both Payday Super
    /// commands are disabled.
    /// </summary>
    public bool IsPaydaySuperLoading
    {
        get => this.isPaydaySuperLoading;
        private set
        {
            this.isPaydaySuperLoading = value;
            this.OnPropertyChanged(nameof(this.IsPaydaySuperLoading));
            this.VerifyPaydaySuperCommand?.RaiseCanExecuteChanged();
            this.SavePaydaySuperSetupCommand?.RaiseCanExecuteChanged();
        }
    }

    public string PaydaySuperMessage
    {
        get => this.paydaySuperMessage;
        private set
        {
            this.paydaySuperMessage = value;
            this.OnPropertyChanged(nameof(this.PaydaySuperMessage));
        }
    }

    /// <summary>
    /// AsObservable hides the subjects, so subscribers can listen but cannot push values.
    /// </summary>
    public IObservable<UpdateContractorCommand> Updated => this.updateSubject.AsObservable();
    public IObservable<AddContractorCommand> Added => this.addSubject.AsObservable();
    public IObservable<EnableEmployerSTPCommand> StpWasEnabled => this.enableStpSubject.AsObservable();
    public IObservable<bool> WorkcoverCalculationChanged => this.workcoverCalculationSubject.AsObservable();
    public IObservable<bool> PayrollTaxCalculationChanged => this.payrolltaxCalculationSubject.AsObservable();

    public DelegateCommand SaveCommand { private set; get; }
    public DelegateCommand EditCommand { private set; get; }
    public DelegateCommand CancelEditCommand { private set; get; }
    public DelegateCommand DeleteCommand { private set; get; }
    public DelegateCommand ArchiveCommand { private set; get; }
    public DelegateCommand UnarchiveCommand { private set; get; }

    public DelegateCommand CheckBSBCommand { private set; get; }
    public DelegateCommand EnableStpCommand { private set; get; }
    public DelegateCommand MakeRecruiterCommand { private set; get; }
    public DelegateCommand SetWorkcoverGrossOnlyCommand { private set; get; }
    public DelegateCommand SetPayrollTaxGrossOnlyCommand { private set; get; }
    public DelegateCommand VerifyPaydaySuperCommand { private set; get; }
    public DelegateCommand SavePaydaySuperSetupCommand { private set; get; }

    /// <summary>
    /// If validation fails, nothing is published and edit mode stays on. On success edit mode ends
    /// first. A record with id -1 (none loaded, or a new one) goes to Added, any other to Updated,
    /// each with a fresh Guid. The id is not changed here.
    /// </summary>
    private void ExecuteSave()
    {
        var (success, msg) = this.ReadInput(out Contractor? contractor);

        if (success)
        {
            this.IsBeingEdited = false;

            if (contractor.Id == -1)
            {
                this.addSubject.OnNext(new(Guid.NewGuid(), contractor));
            }
            else
            {
                this.updateSubject.OnNext(new(Guid.NewGuid(), contractor));
            }
        }
    }

    /// <summary>
    /// Uses the same checks as ExecuteSave, so Save is enabled exactly when a save would publish;
    /// IsBeingEdited plays no part.
    /// </summary>
    private bool CanSave()
    {
        var validation = this.ValidateInput();
        return validation.Item1;
    }

    private bool CanEdit()
    {
        return !this.IsBeingEdited;
    }

    /// <summary>
    /// The snapshot is taken before the edit flag flips, so it holds the values from before the
    /// edit.
    /// </summary>
    private void ExecuteEdit()
    {
        this.backupToRecoverFrom = this.ToContractorInstance();
        this.IsBeingEdited = true;
    }

    private bool CanCancelEditing()
    {
        return this.IsBeingEdited;
    }

    /// <summary>
    /// Load restores every field, resets the BSB state and reloads Payday Super status. Load turns
    /// edit mode back on for id -1, so it is forced off afterwards. If editing began from Load
    /// rather than Edit, there is no snapshot and the fields keep their edited values.
    /// </summary>
    private void ExecuteCancelEditing()
    {
        if (this.backupToRecoverFrom != null)
        {
            this.Load(this.backupToRecoverFrom);
        }

        this.IsBeingEdited = false;
    }

    private bool CanDelete()
    {
        return false;
    }

    private void ExecuteDelete()
    {

    }

    /// <summary>
    /// The guard repeats CanArchive because the method can be reached without the command. If the
    /// save's validation fails, Archived stays true on screen but nothing is published.
    /// </summary>
    private void ExecuteArchive()
    {
        if (!this.CanArchive)
            return;

        this.Archived = true;
        this.ExecuteSave();
    }

    /// <summary>
    /// Mirrors ExecuteArchive: the flag changes locally first, and it reaches subscribers only if
    /// the save succeeds.
    /// </summary>
    private void ExecuteUnarchive()
    {
        if (!this.CanUnarchive)
            return;

        this.Archived = false;
        this.ExecuteSave();
    }

    private bool CanCheckBSB()
    {
        return this.BankBSB != null;
    }

    /// <summary>
    /// Cancelling and replacing the token source makes any earlier lookup drop its result. The
    /// lookup runs on the thread pool and is not awaited; checkBSB handles its own errors.
    /// </summary>
    private async void ExecuteCheckBSB()
    {
        if (this.bsbTokenSource != null)
        {
            this.bsbTokenSource.Cancel();
            this.bsbTokenSource = new CancellationTokenSource();
        }

        _ = Task.Run(async () => await this.checkBSB(this.bsbTokenSource.Token));
    }

    /// <summary>
    /// Returns if STP is already enabled or the record has no positive id.
    /// </summary>
    private void ExecuteEnableStp()
    {
        if (this.StpEnabled || (this.contractorId ?? -1) <= 0)
            return;

        // This runs only when CanEnableStp allowed it, so the ABN and business name are present.
        // The contractor id is set and positive, because of the check above.
        this.enableStpSubject.OnNext(new(Guid.NewGuid(), this.contractorId.Value, this.abn.GetValueOrDefault().ToString(), this.businessName, this.contractorName));
    }

    /// <summary>
    /// Needs an ABN, a non-empty business name, a positive id, and STP not yet enabled. Load and
    /// Clear re-query this command; edits to the ABN or business name do not.
    /// </summary>
    private bool CanEnableStp()
    {
        if (this.abn == null || string.IsNullOrEmpty(this.BusinessName) || (this.contractorId ?? -1) <= 0)
            return false;

        return !this.StpEnabled;
    }

    /// <summary>
    /// Works like ExecuteSave, except the Contractor is turned into a recruiter before it is
    /// published and edit mode is left unchanged.
    /// </summary>
    private void ExecuteMakeRecruiter()
    {
        var (success, msg) = this.ReadInput(out Contractor? contractor);

        if (success)
        {
            contractor.MakeIntoRecruiter();

            if (contractor.Id == -1)
            {
                this.addSubject.OnNext(new(Guid.NewGuid(), contractor));
            }
            else
            {
                this.updateSubject.OnNext(new(Guid.NewGuid(), contractor));
            }
        }
    }

    /// <summary>
    /// Flips the flag and publishes the new value. For example, false becomes true and subscribers
    /// receive true.
    /// </summary>
    private void ExecuteSetWorkcoverGrossOnly()
    {
        var newValue = !this.workcoverGrossOnly;
        this.WorkcoverGrossOnly = newValue;
        this.workcoverCalculationSubject.OnNext(newValue);
    }

    /// <summary>
    /// Same toggle-and-publish pattern for payroll tax.
    /// </summary>
    private void ExecuteSetPayrollTaxGrossOnly()
    {
        var newValue = !this.payrolltaxGrossOnly;
        this.PayrollTaxGrossOnly = newValue;
        this.payrolltaxCalculationSubject.OnNext(newValue);
    }

    /// <summary>
    /// Besides the client, an id and no call in progress, a loaded status must report every
    /// prerequisite: provider setup, begin date, OZEDI provider, client id and account number.
    /// </summary>
    private bool CanVerifyPaydaySuper()
    {
        return this.paydaySuperVerificationClient != null
            && this.ContractorId != null
            && !this.IsPaydaySuperLoading
            && this.PaydaySuperStatus != null
            && this.PaydaySuperStatus.HasProviderSetup
            && this.PaydaySuperStatus.HasPaydaySuperBeginDate
            && this.PaydaySuperStatus.IsOzediProviderSelected
            && this.PaydaySuperStatus.HasClientId
            && this.PaydaySuperStatus.HasAccountNumber;
    }

    /// <summary>
    /// Uses CancellationToken.None, so Clear and Load do not cancel it. On success the message
    /// shows the returned status, otherwise the result's message. The status is then reloaded, and
    /// exceptions become the message. The finally block releases the loading flag even after an
    /// error.
    /// </summary>
    private async void ExecuteVerifyPaydaySuper()
    {
        if (this.ContractorId == null || this.paydaySuperVerificationClient == null)
            return;

        this.IsPaydaySuperLoading = true;
        this.PaydaySuperMessage = "Verifying OZEDI setup...";

        try
        {
            var verifyResult = await this.paydaySuperVerificationClient.VerifyExistingPaydaySuperClientAsync(this.ContractorId.Value, CancellationToken.None);
            this.PaydaySuperMessage = verifyResult.Success ? verifyResult.Value?.Status.ToString() : verifyResult.Message;
            await this.LoadPaydaySuperStatusAsync();
        }
        catch (Exception ex)
        {
            this.PaydaySuperMessage = ex.Message;
        }
        finally
        {
            this.IsPaydaySuperLoading = false;
        }
    }

    /// <summary>
    /// Whitespace-only client ids or account numbers count as missing.
    /// </summary>
    private bool CanSavePaydaySuperSetup()
    {
        return this.paydaySuperSetupClient != null
            && this.ContractorId != null
            && !this.IsPaydaySuperLoading
            && this.PaydaySuperBeginDate != null
            && !string.IsNullOrWhiteSpace(this.OzediClientId)
            && !string.IsNullOrWhiteSpace(this.OzediAccountNumber);
    }

    /// <summary>
    /// Checks again because the method can be called directly. The ids are trimmed, and
    /// held-in-portal true → ClientDirect, false → OzediLimitedClearingAccount. After the call the
    /// status is reloaded, which refills the inputs from the returned setup.
    /// </summary>
    private async void ExecuteSavePaydaySuperSetup()
    {
        if (!this.CanSavePaydaySuperSetup())
            return;

        this.IsPaydaySuperLoading = true;
        this.PaydaySuperMessage = "Saving Payday Super setup...";

        try
        {
            var request = new ConfigureContractorPaydaySuperSetupRequest(this.PaydaySuperBeginDate, this.OzediClientId?.Trim(), this.OzediAccountNumber?.Trim(), this.OzediPaymentHeldInPortal ? PaymentBankSource.ClientDirect : PaymentBankSource.OzediLimitedClearingAccount, null);
            var result = await this.paydaySuperSetupClient.ConfigurePaydaySuperSetupAsync(this.ContractorId.Value, request, CancellationToken.None);
            this.PaydaySuperMessage = result.Success ? "Payday Super setup saved" : result.Message;
            await this.LoadPaydaySuperStatusAsync();
        }
        catch (Exception ex)
        {
            this.PaydaySuperMessage = ex.Message;
        }
        finally
        {
            this.IsPaydaySuperLoading = false;
        }
    }

    /// <summary>
    /// Shows the first validation error, or an empty Message when the input is valid. For example,
    /// with both name and contact blank it shows "Need a company name", because that check comes
    /// first.
    /// </summary>
    public void raise()
    {
        var validation = this.ValidateInput();

        if (validation.Item1)
        {
            this.Message = "";
        }
        else
        {
            this.Message = validation.Item2.First();
        }

        this.OnPropertyChanged(nameof(EntityTitle));
        this.OnPropertyChanged(nameof(IdDisplay));

    }

    /// <summary>
    /// Only the contractor name and the contact name are required, and whitespace counts as blank.
    /// Returns the pass flag and the messages in check order.
    /// </summary>
    private (bool, string[]) ValidateInput()
    {
        List<string> msg = new List<string>();

        if (string.IsNullOrWhiteSpace(this.ContractorName))
        {
            msg.Add("Need a company name");
        }

        if (string.IsNullOrWhiteSpace(this.ContactName))
        {
            msg.Add("Need a contact");
        }

        return (msg.Count == 0, msg.ToArray());
    }

    /// <summary>
    /// Each setter raises its own notifications. ContractorName runs raise() against the old
    /// contact, and ContactName runs it again afterwards, so Message matches the loaded record once
    /// ContactName is set.
    /// </summary>
    public void Load(Contractor c)
    {
        this.backupToRecoverFrom = null;
        if (this.bsbTokenSource != null)
        {
            this.bsbTokenSource.Cancel();
            this.bsbTokenSource = new CancellationTokenSource();
        }

        this.ContractorId = c.Id;
        this.OnPropertyChanged(nameof(this.IsArchivable));
        this.OnPropertyChanged(nameof(this.CanArchive));
        this.OnPropertyChanged(nameof(this.CanUnarchive));
        this.ContractorName = c.ContractorName;
        this.Commission = c.Commission;
        this.WorkCover = c.WorkCover;
        this.IsInternal = c.IsInternal;
        this.GrossWageTrigger = c.GrossWageTrigger;
        this.ContactName = c.ContactName;
        this.ContactPhone = c.ContactPhone;
        this.ABN = c.ABN;
        this.BusinessName = c.BusinessName;
        this.BusinessStreet = c.BusinessStreet;
        this.BusinessCity = c.BusinessCity;
        this.BusinessState = c.BusinessState;
        this.BusinessPostcode = c.BusinessPostcode;
        this.BusinessPhone = c.BusinessPhone;
        this.BusinessEmail = c.BusinessEmail;
        this.BankLetterCode = c.BankLetterCode;
        this.BankAccountName = c.BankAccountName;
        this.BankApcaNumber = c.BankApcaNumber;
        this.BankBSB = c.BankBSB;
        this.BankAccountNumber = c.BankAccountNumber;
        this.AuthPerson = c.AuthPerson;
        this.ClearingHouseId = c.ClearingHouseId;
        this.IgnoreSuperThreshold = c.IgnoreSuperThreshold;
        this.DelaySuper = c.DelaySuper;
        this.IsLicensed = c.IsLicensed;
        this.CreatedAt = c.CreatedAt;
        this.Creator = c.Creator;
        // The contractor's IsStpReady becomes the STP flag here, and ToContractorInstance passes
        // it back in the same constructor position.
        this.StpEnabled = c.IsStpReady;
        this.BmsIdMask = c.BmsIdMask;
        this.Archived = c.Archived;
        // Wraps the DateTime in a DateTimeOffset. ToContractorInstance turns it back through
        // .DateTime, which drops the offset.
        this.LastActive = c.LastActive == null ? null : new(c.LastActive.Value);
        this.PayrollTax = c.PayrollTax;

        // A new record (id -1) opens in edit mode; an existing one stays read-only until Edit.
        this.IsBeingEdited = c.Id == -1;

        // These commands depend on the values just loaded, so they are re-queried once all
        // properties are set.
        this.SaveCommand.RaiseCanExecuteChanged();
        this.CheckBSBCommand?.RaiseCanExecuteChanged();
        this.EnableStpCommand?.RaiseCanExecuteChanged();

        // reset checking
        this.BSBCheckPassed = false;
        this.BSBMessage = null;
        this.BSBChecked = false;
        // Item1 holds the workcover flag and Item2 the payroll tax flag.
        var tuple = c.GetOptions();

        this.WorkcoverGrossOnly = tuple.Item1;
        this.PayrollTaxGrossOnly = tuple.Item2;

        this.OnPropertyChanged(nameof(this.EntityTitle));
        this.OnPropertyChanged(nameof(this.IdDisplay));
        // The previous record's Payday Super values are cleared first, so they never show while
        // the new status is loading. The task is not awaited because LoadPaydaySuperStatusAsync
        // catches its own exceptions.
        this.ClearPaydaySuperSetupState();
        _ = this.LoadPaydaySuperStatusAsync();
    }

    /// <summary>
    /// Resets only the id, names, phone, ABN, archive state, last-active and edit flag, plus the
    /// Payday Super state. Bank, business and rate fields keep their previous values. Because the
    /// name and contact are cleared, Message ends up as "Need a company name". A pending status
    /// load is cancelled, but a BSB lookup is not.
    /// </summary>
    public void Clear()
    {
        if (this.paydaySuperTokenSource != null)
        {
            this.paydaySuperTokenSource.Cancel();
            this.paydaySuperTokenSource = new CancellationTokenSource();
        }

        this.CreationGuid = Guid.NewGuid();
        this.ContractorId = null;
        this.ContractorName = null;
        this.ContactPhone   =  null;
        this.ContactName    = null;
        this.ABN            = null;
        this.Archived       = false;
        this.LastActive     = null;
        this.IsBeingEdited  = false;
        this.ClearPaydaySuperSetupState();
        this.SaveCommand.RaiseCanExecuteChanged();
        this.CheckBSBCommand?.RaiseCanExecuteChanged();
        this.EnableStpCommand?.RaiseCanExecuteChanged();
        this.VerifyPaydaySuperCommand.RaiseCanExecuteChanged();
        this.SavePaydaySuperSetupCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Builds a new Contractor from the current properties. A null id becomes -1, which ExecuteSave
    /// treats as new. The licence number and the other id are always null, and the gross-only flags
    /// are not included.
    /// </summary>
    private Contractor ToContractorInstance()
    {
        int id = this.contractorId.HasValue ? this.contractorId.Value : -1;
        var contractorName = this.ContractorName;
        int? labourHireLicenseNumber = null;

        var commission = this.Commission;
        var workCover = this.WorkCover;
        var isInternal = this.IsInternal;
        var grossWageTrigger = this.GrossWageTrigger;
        var contactName = this.ContactName;
        var contactPhone = this.ContactPhone;
        var abn = this.ABN;
        // A null business name falls back to the contractor name. For example, with name "Alpha"
        // and no business name, the business name becomes "Alpha".
        var businessName = this.BusinessName == null ? this.ContractorName : this.BusinessName;
        var businessStreet = this.BusinessStreet;
        var businessCity = this.BusinessCity;
        var businessState = this.BusinessState;
        var businessPostcode = this.BusinessPostcode;
        var businessPhone = this.BusinessPhone;
        var businessEmail = this.BusinessEmail;
        // The bank account name tries the bank name first, then the business name, then the
        // contractor name. With the first two null and name "Alpha", it is "Alpha".
        var bankAccountName = this.BankAccountName == null ? this.BusinessName == null ? this.ContractorName : this.BusinessName : this.BankAccountName;
        var bankLetterCode = this.BankLetterCode;
        var bankApcaNumber = this.BankApcaNumber;
        var bankBSB = this.BankBSB;
        var bankAccountNumber = this.BankAccountNumber;
        var authPerson = this.AuthPerson;
        var clearingHouseId = this.ClearingHouseId;
        var ignoreSuperThreshold = this.IgnoreSuperThreshold;
        var delaySuper = this.DelaySuper;
        var isLicensed = this.IsLicensed;
        var createdAt = this.CreatedAt;
        var creator = this.Creator;
        var stpEnabled = this.stpEnabled;
        var bmsIdMask = this.BmsIdMask;
        var archived = this.Archived;
        var otherId = null as int?;
        var lastActive = this.lastActive == null ? null : this.lastActive.Value.DateTime as DateTime?;
        var payrollTax = this.PayrollTax;
        return new Contractor(id, contractorName, labourHireLicenseNumber, commission, workCover, isInternal, grossWageTrigger, contactName, contactPhone, abn, businessName, businessStreet, businessCity, businessState, businessPostcode, businessPhone, businessEmail, bankLetterCode, bankApcaNumber, bankBSB, bankAccountNumber, authPerson, clearingHouseId, ignoreSuperThreshold, delaySuper, isLicensed, createdAt, creator, stpEnabled, bmsIdMask, bankAccountName, archived, lastActive, otherId, payrollTax);
    }

    /// <summary>
    /// On failure the out value is null and the validation messages are returned; only a passing
    /// validation builds a Contractor.
    /// </summary>
    private (bool, string[]) ReadInput(out Contractor? contractor)
    {
        var validation = this.ValidateInput();

        if (!validation.Item1)
        {
            contractor = null;
            return validation;
        }

        contractor = this.ToContractorInstance();

        return (true, Array.Empty<string>());
    }

    /// <summary>
    /// The token is checked before and after the awaited lookup. The early returns skip the final
    /// BSBChecked = true, so a cancelled check never marks the BSB as checked. The BSB is sent
    /// formatted with the "######" pattern.
    /// </summary>
    private async Task checkBSB(CancellationToken token)
    {
        try
        {
            if (token.IsCancellationRequested)
                return;

            this.BSBMessage = "Verifying...";

            var result = await this.bsbQuery.ValidateBSB(this.BankBSB!.Value.ToString("######")).ConfigureAwait(false);

            if (token.IsCancellationRequested)
            {
                this.BSBMessage = null;
                return;
            }
            // "Invalid" fails the check. Any other reply is taken as the bank letter code and
            // copied in only when it differs from the current one.
            if (result == "Invalid")
            {
                this.BSBMessage = "Invalid BSB";
                this.BSBCheckPassed = false;
            }
            else
            {
                this.BSBMessage = null;
                this.BSBCheckPassed = true;
                if (this.BankLetterCode != result)
                {
                    this.BankLetterCode = result;
                }
            }
        }
        catch
        {
            this.BSBCheckPassed = false;
            this.BSBMessage = "Request failed";
        }

        this.BSBChecked = true;
        return;
    }

    /// <summary>
    /// Returns without changes when there is no id or no status query. The token is captured
    /// locally, so a newer load, or Clear, can cancel it. A cancelled load skips the status, the
    /// message and the loading-flag reset, leaving them to whoever cancelled it.
    /// </summary>
    private async Task LoadPaydaySuperStatusAsync()
    {
        if (this.ContractorId == null || this.paydaySuperStatusQuery == null)
            return;

        this.paydaySuperTokenSource?.Cancel();
        this.paydaySuperTokenSource = new CancellationTokenSource();
        var token = this.paydaySuperTokenSource.Token;

        this.IsPaydaySuperLoading = true;
        this.PaydaySuperMessage = "Loading Payday Super setup...";

        try
        {
            var response = await this.paydaySuperStatusQuery.GetPaydaySuperStatusAsync(this.ContractorId.Value, token);

            if (token.IsCancellationRequested)
                return;

            // On success the status, the inputs and the cleared message are applied together. On
            // failure the status is cleared but the inputs keep their values.
            if (response.Success)
            {
                this.PaydaySuperStatus = response.Value;
                this.ApplyPaydaySuperStatusToInputs(response.Value);
                this.PaydaySuperMessage = null;
                return;
            }

            this.PaydaySuperStatus = null;
            this.PaydaySuperMessage = response.Message;
        }
        catch (Exception ex)
        {
            if (!token.IsCancellationRequested)
                this.PaydaySuperMessage = ex.Message;
        }
        finally
        {
            if (!token.IsCancellationRequested)
                this.IsPaydaySuperLoading = false;
        }
    }

    /// <summary>
    /// A missing status, or one without provider setup, clears the inputs. Otherwise the begin date
    /// becomes a DateTime at midnight, and only ClientDirect counts as held in the portal; any
    /// other source gives false.
    /// </summary>
    private void ApplyPaydaySuperStatusToInputs(ContractorSuperProviderStatusView? status)
    {
        if (status == null || !status.HasProviderSetup)
        {
            this.ClearPaydaySuperSetupInputs();
            return;
        }

        this.PaydaySuperBeginDate = status.PaydaySuperBeginDate?.ToDateTime(TimeOnly.MinValue);
        this.OzediClientId = status.ClientId;
        this.OzediAccountNumber = status.AccountNumber;
        this.OzediPaymentHeldInPortal = status.PaymentBankSource == PaymentBankSource.ClientDirect;
    }

    /// <summary>
    /// Clears the status, the message and the inputs. Their setters re-query the Payday Super
    /// commands.
    /// </summary>
    private void ClearPaydaySuperSetupState()
    {
        this.PaydaySuperStatus = null;
        this.PaydaySuperMessage = null;
        this.ClearPaydaySuperSetupInputs();
    }

    /// <summary>
    /// Puts every input back to its initial value, including the held-in-portal default of true.
    /// </summary>
    private void ClearPaydaySuperSetupInputs()
    {
        this.PaydaySuperBeginDate = null;
        this.OzediClientId = null;
        this.OzediAccountNumber = null;
        this.OzediPaymentHeldInPortal = true;
    }
}
