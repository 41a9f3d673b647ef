/*
 * Drives a panel that acts on one selected employee as a worker: upgrading them to a worker, and
 * placing them on other (host) organisations. Load fetches the worker's current employment record
 * for the contractor's employer. It fills Workplaces, and fills EmployerOrgs with the employer's
 * linked orgs that are effective today and not yet workplaces. Placing on a host either goes
 * straight to PlaceOnHost, when the host farm has exactly one contractor for the employer, or
 * fills HostContractorOptions so the user picks one. A failed placement that returns an intake
 * outcome becomes PendingResolution, and the follow-up commands re-post the placement to the same
 * host and contractor with different option flags. IsWorking is the busy gate shared by every
 * command, and the commands do nothing until Load has stored an employee id.
 */
using Talredex;
using Talredex.Central;
using Talredex.Client;
using Talredex.Worker;
using Talredex.Workplace;
using Prism.Commands;
using Yummy.Types;
using System.Collections.ObjectModel;
using Yummy;
using Yummy.App;
using Yummy.Central;
using IOrganisationQuery = Yummy.Central.IOrganisationQuery;
using Yummy.Client;
using Yummy.Employees;

namespace ZensaRix.People.Employees;

/// <summary>
/// Holds the state of one selected employee at a time; Load or Clear replaces it.
/// </summary>
public class WorkerOpsViewModel : BindableBase
{
    /// <summary>
    /// commander posts write commands; the two queries and the factory read central and host-farm
    /// data; farmApp.Org.Code is the current organisation, compared against the worker's HomeDb.
    /// </summary>
    private readonly Commander commander;
    private readonly IOrganisationQuery organisationQuery;
    private readonly IWorkerQuery workerQuery;
    private readonly IWorkplaceQueryFactory workplaceQueryFactory;
    private readonly FarmAppSettings farmApp;
    /// <summary>
    /// employee, contractor and employeeId are stored together by Load, either at once for a
    /// non-worker or only after the employment query succeeds. While employeeId is null, every
    /// action returns silently.
    /// </summary>
    private Yummy.Employees.OrgEmployeeDto? employee;
    private Contractor? contractor;
    private int? employeeId;
    /// <summary>
    /// Id of the employee whose Load is in flight. After each await it is compared again, so if
    /// Load(A) is still waiting when Load(B) starts, A's continuation sees B's id and drops its
    /// result.
    /// </summary>
    private int? loadingId;
    /// <summary>
    /// While null, HasWorkerLogin and WorkerAppUsernameIsNotEmail are both false.
    /// </summary>
    private WorkerInfo? workerInfo;
    private WorkerEmploymentRecord? employmentRecord;
    /// <summary>
    /// Set only from a failed placement that returned an intake outcome, and cleared before every
    /// new placement attempt.
    /// </summary>
    private WorkerHostPlacementResolution? pendingResolution;
    private bool sendInvite;
    private bool isWorking;
    private string? message;
    private bool loaded;
    /// <summary>
    /// Workplaces lists orgs the worker is already linked to, EmployerOrgs lists candidate host
    /// orgs, and HostContractorOptions is filled only when a host has several contractors.
    /// </summary>
    private ObservableCollection<OrgWorkerLink> workplaces = new ObservableCollection<OrgWorkerLink>();
    private ObservableCollection<EmployerOrgLink> employerOrgs = new ObservableCollection<EmployerOrgLink>();
    private ObservableCollection<HostContractorOption> hostContractorOptions = new ObservableCollection<HostContractorOption>();

    public WorkerOpsViewModel(Commander commander, IOrganisationQuery organisationQuery, IWorkerQuery workerQuery, IWorkplaceQueryFactory workplaceQueryFactory, FarmAppSettings farmApp)
    {
        this.commander = commander;
        this.organisationQuery = organisationQuery;
        this.workerQuery = workerQuery;
        this.workplaceQueryFactory = workplaceQueryFactory;
        this.farmApp = farmApp;
        // Every command is disabled while IsWorking is true; the extra conditions below are ANDed
        // onto that gate.
        SendLinkCommand = new DelegateCommand(ExecuteSendLink, CanExecute);
        InviteCommand = new DelegateCommand(ExecuteInvite, CanExecute);
        UpgradeCommand = new DelegateCommand(ExecuteUpgrade, CanExecute);
        // The host code comes in as the command parameter; a null or blank code keeps the command
        // disabled.
        AddToHostCommand = new DelegateCommand<string>(ExecuteAddToHost, (string h) => CanExecute() && !string.IsNullOrWhiteSpace(h));
        AddToHostContractorCommand = new DelegateCommand<HostContractorOption>(ExecuteAddToHostContractor, (HostContractorOption? h) => CanExecute() && h != null);
        // Switch and Retry need a pending resolution that carries a host contractor id; their
        // handlers check this again before acting.
        SwitchHostContractorCommand = new DelegateCommand(ExecuteSwitchHostContractor, () => CanExecute() && PendingResolution?.HostContractorId.HasValue == true);
        UpdateHostEmployeeAndCreateEmploymentCommand = new DelegateCommand(ExecuteUpdateHostEmployeeAndCreateEmployment, () => CanExecute() && ShowSafeHostEmployeeUpdateAction);
        CreateHostEmploymentRecordCommand = new DelegateCommand(ExecuteCreateHostEmploymentRecord, () => CanExecute() && ShowCreateHostEmploymentAction);
        AddAsNewHostEmployeeCommand = new DelegateCommand(ExecuteAddAsNewHostEmployee, () => CanExecute() && ShowAddAsNewHostEmployeeAction);
        RetryPendingResolutionCommand = new DelegateCommand(ExecuteRetryPendingResolution, () => CanExecute() && PendingResolution?.HostContractorId.HasValue == true);
        // Clearing a resolution is allowed even while busy, and needs only a resolution to exist.
        ClearPendingResolutionCommand = new DelegateCommand(ClearPendingResolution, () => PendingResolution != null);
    }

    /// <summary>
    /// Besides its own change, the setter raises the change notifications of the three read-only
    /// flags computed from WorkerInfo.
    /// </summary>
    public WorkerInfo? WorkerInfo
    {
        get
        {
            return workerInfo;
        }
        set
        {
            workerInfo = value;
            RaisePropertyChanged("WorkerInfo");
            RaisePropertyChanged("IsWorker");
            RaisePropertyChanged("HasWorkerLogin");
            RaisePropertyChanged("WorkerAppUsernameIsNotEmail");
        }
    }

    /// <summary>
    /// IsWorker is computed from this record, so it is re-raised here.
    /// </summary>
    public WorkerEmploymentRecord? EmploymentRecord
    {
        get
        {
            return employmentRecord;
        }
        set
        {
            employmentRecord = value;
            RaisePropertyChanged("EmploymentRecord");
            RaisePropertyChanged("IsWorker");
        }
    }

    public ObservableCollection<OrgWorkerLink> Workplaces
    {
        get
        {
            return workplaces;
        }
        set
        {
            workplaces = value;
            RaisePropertyChanged("Workplaces");
        }
    }

    public ObservableCollection<EmployerOrgLink> EmployerOrgs
    {
        get
        {
            return employerOrgs;
        }
        set
        {
            employerOrgs = value;
            RaisePropertyChanged("EmployerOrgs");
        }
    }

    /// <summary>
    /// Adding to or clearing the collection does not raise HasHostContractorOptions, so code that
    /// changes the items raises it by hand.
    /// </summary>
    public ObservableCollection<HostContractorOption> HostContractorOptions
    {
        get
        {
            return hostContractorOptions;
        }
        set
        {
            hostContractorOptions = value;
            RaisePropertyChanged("HostContractorOptions");
            RaisePropertyChanged("HasHostContractorOptions");
        }
    }

    /// <summary>
    /// Evaluated on every read from the current items.
    /// </summary>
    public bool HasHostContractorOptions => HostContractorOptions.Any();

    /// <summary>
    /// The setter refreshes every derived Show flag and the CanExecute state of the six resolution
    /// commands, so their buttons appear or disappear as soon as a resolution is set or cleared.
    /// </summary>
    public WorkerHostPlacementResolution? PendingResolution
    {
        get
        {
            return pendingResolution;
        }
        set
        {
            pendingResolution = value;
            RaisePropertyChanged("PendingResolution");
            RaisePropertyChanged("HasPendingResolution");
            RaisePropertyChanged("ShowCreateHostEmploymentAction");
            RaisePropertyChanged("ShowAddAsNewHostEmployeeAction");
            RaisePropertyChanged("ShowSafeHostEmployeeUpdateAction");
            SwitchHostContractorCommand.RaiseCanExecuteChanged();
            UpdateHostEmployeeAndCreateEmploymentCommand.RaiseCanExecuteChanged();
            CreateHostEmploymentRecordCommand.RaiseCanExecuteChanged();
            AddAsNewHostEmployeeCommand.RaiseCanExecuteChanged();
            RetryPendingResolutionCommand.RaiseCanExecuteChanged();
            ClearPendingResolutionCommand.RaiseCanExecuteChanged();
        }
    }

    public bool HasPendingResolution => PendingResolution != null;

    /// <summary>
    /// The Show flags all read false when there is no pending resolution.
    /// </summary>
    public bool ShowSafeHostEmployeeUpdateAction => PendingResolution?.CanUpdateSameWorkerHostEmployee ?? false;

    /// <summary>
    /// Hidden whenever the update action is offered. For example, if the resolution allows both
    /// updating and creating, only the update action shows.
    /// </summary>
    public bool ShowCreateHostEmploymentAction => (PendingResolution?.CanCreateHostEmploymentRecord ?? false) && !ShowSafeHostEmployeeUpdateAction;

    public bool ShowAddAsNewHostEmployeeAction => PendingResolution?.CanAddAsNewHostEmployee ?? false;

    public bool SendInvite
    {
        get
        {
            return sendInvite;
        }
        set
        {
            sendInvite = value;
            RaisePropertyChanged("SendInvite");
        }
    }

    /// <summary>
    /// raise() refreshes every command's CanExecute, so toggling busy enables or disables all
    /// buttons together.
    /// </summary>
    public bool IsWorking
    {
        get
        {
            return isWorking;
        }
        set
        {
            isWorking = value;
            RaisePropertyChanged("IsWorking");
            raise();
        }
    }

    /// <summary>
    /// A worker here means an employment record was loaded, not just that the DTO has a WorkerId.
    /// </summary>
    public bool IsWorker => EmploymentRecord != null;

    public bool HasWorkerLogin => WorkerInfo != null && !string.IsNullOrWhiteSpace(WorkerInfo!.LoginUsername);

    /// <summary>
    /// Plain string comparison, so a null username with a non-null email also counts as "not
    /// email".
    /// </summary>
    public bool WorkerAppUsernameIsNotEmail => WorkerInfo != null && WorkerInfo!.LoginUsername != WorkerInfo.LoginEmail;

    public string? Message
    {
        get
        {
            return message;
        }
        set
        {
            message = value;
            RaisePropertyChanged("Message");
        }
    }

    public DelegateCommand UpgradeCommand { get; private set; }

    public DelegateCommand<string> AddToHostCommand { get; private set; }

    public DelegateCommand<HostContractorOption> AddToHostContractorCommand { get; private set; }

    public DelegateCommand SwitchHostContractorCommand { get; private set; }

    public DelegateCommand UpdateHostEmployeeAndCreateEmploymentCommand { get; private set; }

    public DelegateCommand CreateHostEmploymentRecordCommand { get; private set; }

    public DelegateCommand AddAsNewHostEmployeeCommand { get; private set; }

    public DelegateCommand RetryPendingResolutionCommand { get; private set; }

    public DelegateCommand ClearPendingResolutionCommand { get; private set; }

    public DelegateCommand InviteCommand { get; private set; }

    public DelegateCommand SendLinkCommand { get; private set; }

    /// <summary>
    /// Busy or no loaded employee returns silently; missing email, missing date of birth, or an
    /// email that fails validation each stop with a message, checked in that order.
    /// </summary>
    private async void ExecuteUpgrade()
    {
        if (IsWorking)
        {
            return;
        }

        if (!employeeId.HasValue)
        {
            return;
        }

        if (employee!.Email == null)
        {
            Message = "EMAIL is required";
            return;
        }

        if (!employee.DateOfBirth.HasValue)
        {
            Message = "DATE OF BIRTH is required";
            return;
        }

        // Item1 of the validation tuple is used as the pass flag.
        if (!Talredex.Employee.ValidateEmail(employee.Email).Item1)
        {
            Message = "EMAIL does not look right";
            return;
        }

        Message = "upgrading...";
        IsWorking = true;
        // A fresh Guid is made on every post.
        UpgradeToWorkerCommand upgrade = new UpgradeToWorkerCommand(Guid.NewGuid(), employeeId.Value, false, null);
        CommandResult res = await commander.Post(upgrade);
        if (res.Success)
        {
            Message = "Upgraded. You should reload.";
            // Reloads with the same stored DTO and contractor. If that DTO still has no WorkerId,
            // Load takes its early path and this message stays.
            await Load(employee, contractor!);
        }
        else
        {
            Message = "problem: " + res.Message;
        }

        // Load may already have cleared the busy flag; it is cleared again here for the failure
        // branch.
        IsWorking = false;
    }

    private bool CanExecute()
    {
        return !IsWorking;
    }

    /// <summary>
    /// Starts a placement on the host whose code is passed in, first choosing the contractor on
    /// that host.
    /// </summary>
    private async void ExecuteAddToHost(string? hostCode)
    {
        if (IsWorking)
        {
            return;
        }

        if (!employeeId.HasValue)
        {
            return;
        }

        if (hostCode == null)
        {
            Message = "host is missing";
            return;
        }

        if (!employee!.WorkerId.HasValue)
        {
            Message = "upgrade employee first";
            return;
        }

        // An employment record is needed for its HomeDb and EmployerId.
        if (EmploymentRecord == null)
        {
            Message = "no employment record loaded";
            return;
        }

        // Placement has to be issued from the worker's home database.
        if (EmploymentRecord!.HomeDb != farmApp.Org.Code)
        {
            Message = "you can only do this on the HomeDb (" + EmploymentRecord.HomeDb + ")";
            return;
        }

        IsWorking = true;
        // Old contractor choices and any old resolution are cleared before the new lookup, so
        // stale buttons do not act on the new host.
        ClearHostContractorOptions();
        ClearPendingResolution();
        Yummy.Central.Organisation hostOrg = await organisationQuery.GetAsync(hostCode);
        // Builds a query against the host organisation's data and asks for that host's contractors
        // linked to this worker's employer.
        Result<IEnumerable<Contractor>> result = await workplaceQueryFactory.CreateEmployeeQuery(hostOrg.ToTalredexOrg()).GetContractors(EmploymentRecord.EmployerId);
        if (result.FailedOrNull)
        {
            // Each early exit after IsWorking was set true must clear it itself, because the final
            // reset is skipped.
            Message = result.Message;
            IsWorking = false;
            return;
        }

        // Non-archived contractors come first (false sorts before true), newest first within each
        // group. For example, archived A, older active B and newer active C sort as C, B, A.
        Contractor[] contractorOptions = result.Value.OrderBy((Contractor c) => c.Archived).ThenByDescending((Contractor c) => c.CreatedAt).ToArray();
        if (contractorOptions.Length == 0)
        {
            Message = "No contractor is linked to that employer on the host farm.";
            IsWorking = false;
            return;
        }

        if (contractorOptions.Length > 1)
        {
            // Archived contractors are passed !Archived as false and get an "Archived" tag.
            foreach (Contractor contractor in contractorOptions)
            {
                HostContractorOptions.Add(new HostContractorOption(hostCode, contractor.ContractorId, contractor.EmployerId, contractor.ContractorName, contractor.BusinessName, contractor.ABN, contractor.Archived, !contractor.Archived, contractor.Archived ? new string[1] { "Archived" } : Array.Empty<string>()));
            }

            RaisePropertyChanged("HasHostContractorOptions");
            Message = "Choose the contractor on " + hostCode + ".";
            IsWorking = false;
            return;
        }

        // Exactly one contractor, so it is placed directly with every option flag false.
        await PlaceOnHost(hostCode, contractorOptions[0].ContractorId, false, false, false, false, false);
        IsWorking = false;
    }

    /// <summary>
    /// Places the employee on the host and contractor the user picked from HostContractorOptions.
    /// </summary>
    private async void ExecuteAddToHostContractor(HostContractorOption? option)
    {
        if (IsWorking)
        {
            return;
        }

        if (option == null)
        {
            return;
        }

        if (!employeeId.HasValue)
        {
            return;
        }

        if (!employee!.WorkerId.HasValue)
        {
            Message = "upgrade employee first";
            return;
        }

        IsWorking = true;
        // Clearing the options hides the picker before the post.
        ClearHostContractorOptions();
        ClearPendingResolution();
        await PlaceOnHost(option.OrgCode, option.LocalContractorId, false, false, false, false, false);
        IsWorking = false;
    }

    /// <summary>
    /// Each resolution handler copies PendingResolution to a local before clearing it, so the host
    /// code and contractor id survive the clear.
    /// </summary>
    private async void ExecuteSwitchHostContractor()
    {
        WorkerHostPlacementResolution pendingResolution = PendingResolution!;
        if (pendingResolution == null || !pendingResolution.HostContractorId.HasValue || IsWorking)
        {
            return;
        }

        IsWorking = true;
        ClearPendingResolution();
        // Retry with only the switch-existing-host-employee flag set.
        await PlaceOnHost(pendingResolution.HostOrgCode, pendingResolution.HostContractorId.Value, true, false, false, false, false);
        IsWorking = false;
    }

    private async void ExecuteCreateHostEmploymentRecord()
    {
        WorkerHostPlacementResolution pendingResolution = PendingResolution!;
        if (pendingResolution == null || !pendingResolution.HostContractorId.HasValue || IsWorking)
        {
            return;
        }

        IsWorking = true;
        ClearPendingResolution();
        // Retry with only the create-host-employment-record flag set.
        await PlaceOnHost(pendingResolution.HostOrgCode, pendingResolution.HostContractorId.Value, false, true, false, false, false);
        IsWorking = false;
    }

    private async void ExecuteUpdateHostEmployeeAndCreateEmployment()
    {
        WorkerHostPlacementResolution pendingResolution = PendingResolution!;
        if (pendingResolution == null || !pendingResolution.HostContractorId.HasValue || IsWorking)
        {
            return;
        }

        IsWorking = true;
        ClearPendingResolution();
        // Retry with create-employment, overwrite-details and require-matching-worker-id set
        // together.
        await PlaceOnHost(pendingResolution.HostOrgCode, pendingResolution.HostContractorId.Value, false, true, false, true, true);
        IsWorking = false;
    }

    private async void ExecuteAddAsNewHostEmployee()
    {
        WorkerHostPlacementResolution pendingResolution = PendingResolution!;
        if (pendingResolution == null || !pendingResolution.HostContractorId.HasValue || IsWorking)
        {
            return;
        }

        IsWorking = true;
        ClearPendingResolution();
        // Retry with only the add-as-new-host-employee flag set.
        await PlaceOnHost(pendingResolution.HostOrgCode, pendingResolution.HostContractorId.Value, false, false, true, false, false);
        IsWorking = false;
    }

    private async void ExecuteRetryPendingResolution()
    {
        WorkerHostPlacementResolution pendingResolution = PendingResolution!;
        if (pendingResolution == null || !pendingResolution.HostContractorId.HasValue || IsWorking)
        {
            return;
        }

        IsWorking = true;
        ClearPendingResolution();
        // Same flags as the first attempt, all false, for a retry after the problem was dealt with
        // elsewhere.
        await PlaceOnHost(pendingResolution.HostOrgCode, pendingResolution.HostContractorId.Value, false, false, false, false, false);
        IsWorking = false;
    }

    /// <summary>
    /// Expects Load to have set employee and EmploymentRecord. The five trailing flags are passed
    /// through to PlaceEmployeeOnHost in the same order.
    /// </summary>
    private async Task PlaceOnHost(string hostCode, int hostContractorId, bool switchExistingHostEmployee, bool createHostEmploymentRecord, bool addAsNewHostEmployee, bool overwriteHostEmployeeDetails, bool requireMatchingHostWorkerId)
    {
        // The progress text follows the first true flag in the order switch, create, add-as-new.
        // The update action sets create, so it shows "creating employment record...".
        Message = (switchExistingHostEmployee ? "switching contractor..." : (createHostEmploymentRecord ? "creating employment record..." : (addAsNewHostEmployee ? "adding as new employee..." : "adding...")));
        // Sent with the current org as home, plus the host and its contractor, the employer, the
        // local employee id and the worker id.
        PlaceEmployeeOnHost cmd = new PlaceEmployeeOnHost(Guid.NewGuid(), farmApp.Org.Code, hostCode, hostContractorId, EmploymentRecord!.EmployerId, employee!.EmployeeId!.Value, EmploymentRecord.WorkerId, switchExistingHostEmployee, createHostEmploymentRecord, addAsNewHostEmployee, overwriteHostEmployeeDetails, requireMatchingHostWorkerId);
        CommandResult res = await commander.Post(cmd);
        if (res.Success)
        {
            ClearPendingResolution();
            WorkerIntakeCommandOutcome? outcome = res.GetWorkerIntakeOutcome();
            // The placed host is looked up among the candidate orgs for the local UI update below.
            EmployerOrgLink? link = EmployerOrgs.FirstOrDefault((EmployerOrgLink o) => o.OrgCode == hostCode);
            if (link != null && outcome?.HostEmployeeId.HasValue == true)
            {
                int value = outcome!.HostEmployeeId!.Value;
                EmployerOrgs.Remove(link);
                // When the host was a candidate and the outcome gives a host employee id, the org
                // moves from EmployerOrgs to Workplaces so the panel updates without a reload. The
                // new link uses id 0 and the org code for all three name fields.
                Workplaces.Add(new OrgWorkerLink(0L, EmploymentRecord!.WorkerId, EmploymentRecord.EmployerId, link.OrgCode, link.OrgCode, link.OrgCode, "", EmploymentRecord.EmployerShortCode, link.EmployerName, value));
            }

            // If the outcome has no message, the fallback text asks for a reload.
            Message = outcome?.Message ?? "Added. Reload to confirm the Host employee ID.";
        }
        else
        {
            await HandlePlaceOnHostProblem(hostCode, hostContractorId, res);
        }
    }

    /// <summary>
    /// Without an intake outcome only the raw message is shown. With one, the outcome becomes
    /// PendingResolution for the same host and contractor, and that enables the matching follow-up
    /// commands.
    /// </summary>
    private async Task HandlePlaceOnHostProblem(string hostCode, int hostContractorId, CommandResult result)
    {
        WorkerIntakeCommandOutcome? outcome = result.GetWorkerIntakeOutcome();
        if (outcome == null)
        {
            Message = "problem: " + result.Message;
        }
        else
        {
            Message = outcome!.Message;
            PendingResolution = WorkerHostPlacementResolution.FromOutcome(hostCode, hostContractorId, outcome);
        }
    }

    /// <summary>
    /// Same email checks as ExecuteUpgrade without the date-of-birth check; the result goes only to
    /// Message and nothing is posted.
    /// </summary>
    private async void ExecuteInvite()
    {
        if (IsWorking)
        {
            return;
        }

        if (!employeeId.HasValue)
        {
            return;
        }

        if (employee!.Email == null)
        {
            Message = "EMAIL is required";
        }
        else if (!Talredex.Employee.ValidateEmail(employee.Email).Item1)
        {
            Message = "EMAIL does not look right";
        }
        else
        {
            Message = "currently broken";
        }
    }

    /// <summary>
    /// Same checks as ExecuteInvite; it only sets Message.
    /// </summary>
    private async void ExecuteSendLink()
    {
        if (IsWorking)
        {
            return;
        }

        if (!employeeId.HasValue)
        {
            return;
        }

        if (employee!.Email == null)
        {
            Message = "EMAIL is required";
        }
        else if (!Talredex.Employee.ValidateEmail(employee.Email).Item1)
        {
            Message = "EMAIL does not look right";
        }
        else
        {
            Message = "send them to app.example";
        }
    }

    private async Task LoadLists()
    {
        if (!loaded)
        {
            loaded = true;
        }
    }

    /// <summary>
    /// Per-employee state is reset first, so the previous employee's lists and resolution never
    /// show while loading.
    /// </summary>
    public async Task Load(Yummy.Employees.OrgEmployeeDto e, Contractor contractor)
    {
        loadingId = e.EmployeeId;
        WorkerInfo = null;
        EmploymentRecord = null;
        EmployerOrgs.Clear();
        workplaces.Clear();
        ClearHostContractorOptions();
        ClearPendingResolution();
        // A non-worker, or a contractor without an employer, is stored at once so Upgrade can run,
        // and nothing is queried.
        if (!e.WorkerId.HasValue || !contractor.EmployerId.HasValue)
        {
            employeeId = e.EmployeeId;
            employee = e;
            this.contractor = contractor;
            IsWorking = false;
            raise();
            return;
        }

        IsWorking = true;
        Message = $"Loading {e.WorkerId}";
        Result<WorkerEmploymentRecord?> currentDetailsResult = await workerQuery.FindCurrentEmployment(e.WorkerId.Value, contractor.EmployerId.Value);
        // A newer Load or Clear has replaced loadingId; return without touching IsWorking or
        // Message, which the newer call owns.
        if (e.EmployeeId != loadingId)
        {
            return;
        }

        // On failure the employee fields are not updated to e.
        if (currentDetailsResult.FailedOrNull)
        {
            Message = "load failed. " + currentDetailsResult.Message;
            IsWorking = false;
            return;
        }

        employeeId = e.EmployeeId;
        employee = e;
        this.contractor = contractor;
        WorkerEmploymentRecord workerEmploymentRecord = currentDetailsResult.Value;
        EmploymentRecord = workerEmploymentRecord;
        // Workplaces are shown sorted by organisation code.
        foreach (OrgWorkerLink item in workerEmploymentRecord.Workplaces.OrderBy((OrgWorkerLink a) => a.OrganisationCode))
        {
            Workplaces.Add(item);
        }

        Result<IEnumerable<EmployerOrgLink>> orgsResult = await workerQuery.GetEmployerOrgsAsync([contractor.EmployerId.Value]);
        if (e.EmployeeId != loadingId)
        {
            return;
        }

        // The employment record and Workplaces loaded above are kept when this second query fails.
        if (orgsResult.FailedOrNull)
        {
            Message = "Problem loading employer linked orgs. " + orgsResult.Message;
            IsWorking = false;
            raise();
            return;
        }

        // Keeps orgs effective today that are not already workplaces. For example, if X and Y are
        // effective and Y is a workplace, EmployerOrgs becomes [X].
        foreach (EmployerOrgLink orgLink in orgsResult.Value.Where((EmployerOrgLink a) => a.IsEffectiveOn(DateTime.Today)))
        {
            if (!workerEmploymentRecord.Workplaces.Any((OrgWorkerLink wp) => wp.OrganisationCode == orgLink.OrgCode))
            {
                EmployerOrgs.Add(orgLink);
            }
        }

        Message = null;
        IsWorking = false;
        raise();
    }

    /// <summary>
    /// Nulling loadingId makes an in-flight Load for an employee with an id drop its result.
    /// Workplaces and EmployerOrgs are left for the next Load to clear.
    /// </summary>
    public void Clear()
    {
        loadingId = null;
        employeeId = null;
        employee = null;
        WorkerInfo = null;
        EmploymentRecord = null;
        ClearHostContractorOptions();
        ClearPendingResolution();
        Message = null;
        IsWorking = false;
    }

    /// <summary>
    /// Clearing the collection does not notify the computed flag, so it is raised here.
    /// </summary>
    private void ClearHostContractorOptions()
    {
        HostContractorOptions.Clear();
        RaisePropertyChanged("HasHostContractorOptions");
    }

    private void ClearPendingResolution()
    {
        PendingResolution = null;
    }

    /// <summary>
    /// Refreshes every computed flag and every command's CanExecute; it is called from the
    /// IsWorking setter and at the end of Load.
    /// </summary>
    private void raise()
    {
        RaisePropertyChanged("IsWorker");
        RaisePropertyChanged("HasHostContractorOptions");
        RaisePropertyChanged("HasPendingResolution");
        RaisePropertyChanged("ShowCreateHostEmploymentAction");
        RaisePropertyChanged("ShowAddAsNewHostEmployeeAction");
        RaisePropertyChanged("ShowSafeHostEmployeeUpdateAction");
        InviteCommand.RaiseCanExecuteChanged();
        SendLinkCommand.RaiseCanExecuteChanged();
        UpgradeCommand.RaiseCanExecuteChanged();
        AddToHostCommand.RaiseCanExecuteChanged();
        AddToHostContractorCommand.RaiseCanExecuteChanged();
        SwitchHostContractorCommand.RaiseCanExecuteChanged();
        UpdateHostEmployeeAndCreateEmploymentCommand.RaiseCanExecuteChanged();
        CreateHostEmploymentRecordCommand.RaiseCanExecuteChanged();
        AddAsNewHostEmployeeCommand.RaiseCanExecuteChanged();
        RetryPendingResolutionCommand.RaiseCanExecuteChanged();
        ClearPendingResolutionCommand.RaiseCanExecuteChanged();
    }
}
