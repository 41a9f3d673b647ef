/*
 * Shows contractors and recruiters as two filtered lists from one query and loads the selected
 * record into one of two reusable edit view models. LoadAsync splits the query result by
 * IsRecruiter, sorts it by Id, reads today's FMS settings and clears the selection. Settings must
 * be loaded before a contractor is selected, because setEmployer reads its gross-only flags from
 * them. The edit view models report saves, STP enabling and option changes through observables.
 * The handlers send commands through the message stream, reload on success and show a status
 * message that clears after a delay. Dispose unhooks the list events and releases the
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talredex.Super;
using Yummy.Client.UI;
using Yummy.Client.Employees;
using Yummy.Contractors;
using Yummy.Types;
using Prism.Commands;
using System.Windows.Data;
using Yummy.App;
using System.Collections.ObjectModel;
using System.Linq;

namespace ZensaRix.People;

public class ContractorVM : NavigationViewModelBase, IPeoplePage, INavigationAware, IDisposable
{
    readonly IMessageStream mediator;
    readonly IContractorQuery contractorQuery;
    /// <summary>
    /// These optional services may be null and are only passed on to ContractorEditVM.
    /// </summary>
    readonly IContractorPaydaySuperStatusQuery? paydaySuperStatusQuery;
    readonly IContractorPaydaySuperVerificationClient? paydaySuperVerificationClient;
    readonly IContractorPaydaySuperSetupClient? paydaySuperSetupClient;
    readonly BSBValidationQuery bsbQuery;
    readonly FarmAppSettings farmApp;
    /// <summary>
    /// Stays null until LoadAsync completes; ExecuteNew does nothing while it is null, and
    /// setEmployer and the option handlers read it directly.
    /// </summary>
    FMSAppSettings settings;

    public ListCollectionView Contractors { get; private set; }
    public ListCollectionView Recruiters { get; private set; }

    /// <summary>
    /// Keeps every observable subscription made in the constructor so Dispose can release it.
    /// </summary>
    private readonly List<IDisposable> subscriptions = new();

    /// <summary>
    /// Sets up only the contractor collection and an empty editor with a "Loading..." message.
    /// Services, the recruiter collection, commands and event hooks stay unset.
    /// </summary>
    public ContractorVM()
    {
        Message = "Loading...";
        this.Title = "Contractor";

        contractorVM = new ContractorEditVM();

        CurrentContractor = contractorVM;

        contractorList = new ObservableCollection<Contractor>();
        Contractors = new ListCollectionView(contractorList);



    }






    public ContractorVM(IMessageStream mediator, IContractorQuery contractorQuery, BSBValidationQuery bsbQuery, FarmAppSettings farmApp, IContractorPaydaySuperStatusQuery? paydaySuperStatusQuery = null, IContractorPaydaySuperVerificationClient? paydaySuperVerificationClient = null, IContractorPaydaySuperSetupClient? paydaySuperSetupClient = null)
    {
        this.mediator = mediator;
        this.contractorQuery = contractorQuery;
        this.paydaySuperStatusQuery = paydaySuperStatusQuery;
        this.paydaySuperVerificationClient = paydaySuperVerificationClient;
        this.paydaySuperSetupClient = paydaySuperSetupClient;
        this.bsbQuery = bsbQuery;
        this.farmApp = farmApp;



        // Each edit view model is created once and reused: selecting a record calls Load on it and
        // deselecting calls Clear.
        contractorVM = new ContractorEditVM(bsbQuery, paydaySuperStatusQuery, paydaySuperVerificationClient, paydaySuperSetupClient);
        recruiterVM = new RecruiterEditVM(bsbQuery);

        this.Title = "Contractor";

        contractorList = new ObservableCollection<Contractor>();
        recruiterList = new ObservableCollection<Contractor>();

        Contractors = new ListCollectionView(contractorList);
        Recruiters = new ListCollectionView(recruiterList);

        NewCommand = new DelegateCommand(ExecuteNew);
        NewRecruiterCommand = new DelegateCommand(ExecuteNewRecruiter);

        // Selection in either list drives which editor is shown; both lists share one filter, so
        // search and the archive toggle apply to both.
        Contractors.CurrentChanged += Contractors_CurrentChanged;
        Recruiters.CurrentChanged += Recruiters_CurrentChanged;
        Contractors.Filter = FindMatches;
        Recruiters.Filter = FindMatches;

        subscriptions.Add(contractorVM.Updated.Subscribe(current_Updated));
        subscriptions.Add(recruiterVM.Updated.Subscribe(current_Updated));
        subscriptions.Add(contractorVM.Added.Subscribe(current_Added));
        subscriptions.Add(recruiterVM.Added.Subscribe(current_Added));
        subscriptions.Add(contractorVM.StpWasEnabled.Subscribe(current_StpEnabled));
        subscriptions.Add(contractorVM.WorkcoverCalculationChanged.Subscribe(current_WorkcoverCalculationChanged));
        subscriptions.Add(contractorVM.PayrollTaxCalculationChanged.Subscribe(current_PayrollTaxCalculationChanged));

    }

    string message;
    public string Message
    {
        get { return message; }
        set
        {
            message = value;
            OnPropertyChanged("Message");
            OnPropertyChanged("GotMessage");
        }
    }

    /// <summary>
    /// Is true while status text is set; the handlers set Message back to null after a delay to
    /// hide it.
    /// </summary>
    public bool GotMessage => message != null ? true : false;

    public ContractorEditVM CurrentContractor { get; private set; }
    public RecruiterEditVM CurrentRecruiter { get; private set; }

    public bool GotContractor => CurrentContractor != null;
    public bool GotRecruiter => CurrentRecruiter != null;

    public DelegateCommand NewCommand { get; private set; }
    public DelegateCommand NewRecruiterCommand { get; private set; }

    public async Task LoadAsync()
    {
        // Moving off the current item first raises CurrentChanged with no item, which clears the
        // matching editor before its collection is emptied.
        Contractors.MoveCurrentTo(null);
        Recruiters.MoveCurrentTo(null);

        contractorList.Clear();
        recruiterList.Clear();

        // Both lists end up in ascending Id order, because items are added in the order of this
        // sort.
        var list = (await contractorQuery.GetAllAsync()).ToList().OrderBy(a => a.Id);

        foreach (var contractor in list)
        {
            if (contractor.IsRecruiter)
                recruiterList.Add(contractor);
            else
                contractorList.Add(contractor);
        }

        var res = await farmApp.AppSettingsQuery.GetFMSSettings(DateTime.Today);
        settings = res.Result;

        // Leaves nothing selected after every reload, including the reloads made after a save.
        clearEmployer();
    }

    /// <summary>
    /// Ignored until settings are loaded, since setEmployer reads the gross-only flags from them
    /// for a non-recruiter.
    /// </summary>
    private void ExecuteNew() { if (settings != null) setEmployer(Contractor.CreateEmpty(-1, "")); }

    private void ExecuteNewRecruiter() => setEmployer(Contractor.CreateEmptyRecruiter(-1, ""));

    /// <summary>
    /// The duplicate check covers only contractorList and skips the record with the same Id.
    /// Example: with "Acme" stored as Id 5, adding a new "Acme" is rejected and the message shows
    /// for 4 s, while re-saving Id 5 as "Acme" passes.
    /// </summary>
    async void current_Added(AddContractorCommand msg)
    {
        if (contractorList.Any(a => a.ContractorName == msg.Contractor.ContractorName && a.Id != msg.Contractor.Id))
        {
            Message = "Contractor with this name already exists";
            await Task.Delay(4000);
            Message = null;
            return;
        }

        // On success the lists reload, which also drops the selection.
        var result = await mediator.SendAsync(msg);
        if (result.Success)
        {
            await LoadAsync();
            clearEmployer();
            Message = "Contractor saved";
        }
        else
        {
            Message = "Error: " + result.Message;
        }
        OnPropertyChanged("Message");

        await Task.Delay(3000);
        Message = null;
        OnPropertyChanged("Message");
    }

    /// <summary>
    /// Same flow as the add handler, but the status stays for 5 s and is also copied into an
    /// editor.
    /// </summary>
    async void current_Updated(UpdateContractorCommand msg)
    {
        var result = await mediator.SendAsync(msg);
        if (result.Success)
        {
            await LoadAsync();
            clearEmployer();
            Message = "Contractor details updated";
        }
        else
        {
            Message = "Error: " + result.Message;
        }
        OnPropertyChanged("Message");

        // The status goes to the contractor editor when the record is licensed and to the
        // recruiter editor otherwise.
        if (msg.Contractor.IsLicensed)
            contractorVM.Message = Message;
        else
            recruiterVM.Message = Message;

        await Task.Delay(5000);
        Message = null;
        OnPropertyChanged("Message");
    }

    /// <summary>
    /// Shows a progress message while the command runs; only success triggers a reload.
    /// </summary>
    async void current_StpEnabled(EnableEmployerSTPCommand msg)
    {
        Message = "Enabling STP...";
        var res = await mediator.SendAsync(msg);
        if (res.Success)
        {
            Message = "STP Enabled for " + msg.TradingName;
            await LoadAsync();
            clearEmployer();
        }
        else
            Message = "Request failed";
        OnPropertyChanged("Message");

        await Task.Delay(3000);
        Message = null;
        OnPropertyChanged("Message");
    }

    /// <summary>
    /// Saves the workcover flag in the global settings under the selected contractor's id. It then
    /// updates the cached list item's first option and keeps its payroll tax option as it was.
    /// Nothing happens when the editor has no id.
    /// </summary>
    void current_WorkcoverCalculationChanged(bool val)
    {
        if (CurrentContractor.ContractorId is int contractorId)
        {
            settings.GlobalAppSettings.SetWorkcoverGrossOnly(contractorId, val);
            var contractor = contractorList.FirstOrDefault(a => a.Id == contractorId);
            if (contractor != null)
            {
                var currentPt = contractor.GetOptions().Item2;
                contractor.SetOptions(val, currentPt);
            }
        }
    }

    /// <summary>
    /// Saves the setting only when the editor has an id. With a null id the list lookup matches no
    /// item, so the cached options stay unchanged.
    /// </summary>
    void current_PayrollTaxCalculationChanged(bool val)
    {
        int? contractorId = CurrentContractor.ContractorId;
        if (contractorId.HasValue)
            settings.GlobalAppSettings.SetPayrollTaxGrossOnly(contractorId.Value, val);
        var contractor = contractorList.FirstOrDefault(a => a.Id == contractorId);
        if (contractor != null)
        {
            var currentWc = contractor.GetOptions().Item1;
            contractor.SetOptions(currentWc, val);
        }
    }

    public ContractorEditVM contractorVM;
    public RecruiterEditVM recruiterVM;

    /// <summary>
    /// Clearing the recruiter selection raises Recruiters_CurrentChanged with no item, which clears
    /// that editor before this one is loaded.
    /// </summary>
    private void Contractors_CurrentChanged(object sender, EventArgs e)
    {
        Contractor contractor = Contractors.CurrentItem as Contractor;

        if (contractor != null)
        {
            Recruiters.MoveCurrentTo(null);
            setEmployer(contractor);
        }
        else
        {
            contractorVM.Clear();
            CurrentContractor = null;
        }

        OnPropertyChanged("CurrentContractor");
        OnPropertyChanged("GotContractor");
    }
    private void Recruiters_CurrentChanged(object sender, EventArgs e)
    {
        Contractor recruiter = Recruiters.CurrentItem as Contractor;

        if (recruiter != null)
        {
            Contractors.MoveCurrentTo(null);
            setEmployer(recruiter);
        }
        else
        {
            recruiterVM.Clear();
            CurrentRecruiter = null;
        }

        OnPropertyChanged("CurrentRecruiter");
        OnPropertyChanged("GotRecruiter");
    }

    /// <summary>
    /// Acts as the filter for both views: it hides non-Contractor items, and archived records
    /// unless ShowArchivedContractors is set.
    /// </summary>
    bool FindMatches(object contractor)
    {
        var obj = contractor as Contractor;
        if (obj == null)
            return false;

        if (!ShowArchivedContractors && obj.Archived)
            return false;

        if (string.IsNullOrEmpty(SearchSeed))
            return true;

        // Text with any letter is matched word by word against the two names. Text without letters
        // is matched as a substring of the Id.
        if (SearchSeed.Any(a => char.IsLetter(a)))
        {
            var matchCount = 0;
            // Splitting on spaces and dropping empty parts lets repeated spaces through without
            // creating blank words.
            var parts = SearchSeed.Split(' ').Where(a => !string.IsNullOrEmpty(a)).ToArray();
            foreach (string part in parts)
            {
                if (obj.ContractorName != null && obj.ContractorName.ToLower().Contains(part.ToLower()))
                    matchCount++;
                if (obj.BusinessName != null && obj.BusinessName.ToLower().Contains(part.ToLower()))
                    matchCount++;
            }
            // Each word adds one for each of the two names it appears in. Example: "bob farm" on
            // name "Bob Jones", business "Jones Farms" gives 1 + 1 = 2, which is at least 2 parts,
            // so it matches.
            return matchCount >= parts.Length;
        }
        // Example: search "12" matches Ids 12, 112 and 120.
        var comp = obj.Id;
        if (comp.ToString().Contains(SearchSeed))
            return true;

        return false;
    }
    private string searchSeed;
    public string SearchSeed
    {
        get { return searchSeed; }
        set
        {
            searchSeed = value;
            OnPropertyChanged("SearchSeed");
            // Refresh re-runs FindMatches on every item, so the visible rows and possibly the
            // current item change.
            Contractors.Refresh();
            Recruiters.Refresh();
        }
    }

    bool showArchivedContractors;
    public bool ShowArchivedContractors
    {
        get { return showArchivedContractors; }
        set
        {
            showArchivedContractors = value;
            OnPropertyChanged("ShowArchivedContractors");
            Contractors.Refresh();
            Recruiters.Refresh();
        }
    }

    /// <summary>
    /// Recruiters load as they are. Contractors first take their workcover and payroll tax
    /// gross-only flags from the global settings for their Id. Either way the other editor is
    /// unset, so only one is shown.
    /// </summary>
    private void setEmployer(Contractor c)
    {
        if (c.IsRecruiter)
        {
            recruiterVM.Load(c);
            CurrentRecruiter = recruiterVM;
            CurrentContractor = null;
        }
        else
        {
            var wcFlag = settings.GlobalAppSettings.GetWorkcoverGrossOnly(c.Id);
            var ptFlag = settings.GlobalAppSettings.GetPayrollTaxGrossOnly(c.Id);

            c.SetOptions(wcFlag, ptFlag);

            contractorVM.Load(c);
            CurrentContractor = contractorVM;
            CurrentRecruiter = null;
        }
        OnPropertyChanged("CurrentContractor");
        OnPropertyChanged("CurrentRecruiter");
        OnPropertyChanged("GotContractor");
        OnPropertyChanged("GotRecruiter");
    }
    /// <summary>
    /// Empties both editors and raises change notices so the view hides both panels.
    /// </summary>
    private void clearEmployer()
    {
        recruiterVM.Clear();
        contractorVM.Clear();
        CurrentContractor = null;
        CurrentRecruiter = null;
        OnPropertyChanged("CurrentContractor");
        OnPropertyChanged("CurrentRecruiter");
        OnPropertyChanged("GotContractor");
        OnPropertyChanged("GotRecruiter");
    }
    ObservableCollection<Contractor> contractorList;
    ObservableCollection<Contractor> recruiterList;

    bool isDisposed;

    /// <summary>
    /// The isDisposed flag makes repeat calls do nothing. Removing the handlers and filters
    /// detaches this object from the collection views before the subscriptions and the editors are
    /// disposed.
    /// </summary>
    public void Dispose()
    {
        if (isDisposed)
            return;

        isDisposed = true;

        if (Contractors != null)
        {
            Contractors.CurrentChanged -= Contractors_CurrentChanged;
            Contractors.Filter = null;
        }

        if (Recruiters != null)
        {
            Recruiters.CurrentChanged -= Recruiters_CurrentChanged;
            Recruiters.Filter = null;
        }

        foreach (var subscription in subscriptions)
            subscription?.Dispose();
        subscriptions.Clear();

        (contractorVM as IDisposable)?.Dispose();
        (recruiterVM as IDisposable)?.Dispose();
    }
}
