using System.Collections.ObjectModel;
using Prism.Commands;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Client.Work;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.People;

namespace ZensaRix.App;

/// <summary>
/// The people screen's express page: a new employee's names, date of birth and passport, for the
/// contractor (and recruiter) chosen, sent as 011's CreateExpressEmployeeCommand through the farm's
/// message stream, whose command client posts it to the server.
/// </summary>
public class ExpressViewModel : NavigationViewModelBase, IPeoplePage
{
    private readonly IMessageStream messageStream;
    private readonly IContractorQuery contractorQuery;
    private Contractor? selectedContractor;
    private string? firstName;
    private string? lastName;
    private string? message;

    public ExpressViewModel(FarmAppSettings farmApp, IMessageStream messageStream, IEmployeeClient employeeQuery, IContractorQuery contractorQuery)
    {
        this.messageStream = messageStream;
        this.contractorQuery = contractorQuery;
        CreateCommand = new DelegateCommand(async () => await CreateAsync(), CanCreate);
    }

    public override string Title { get; protected set; } = "Express";

    public ObservableCollection<Contractor> Contractors { get; } = new();
    public ObservableCollection<Contractor> Recruiters { get; } = new();

    public Contractor? SelectedContractor
    {
        get => selectedContractor;
        set { selectedContractor = value; RaisePropertyChanged(); CreateCommand.RaiseCanExecuteChanged(); }
    }

    public Contractor? SelectedRecruiter { get; set; }

    public string? FirstName
    {
        get => firstName;
        set { firstName = value; RaisePropertyChanged(); CreateCommand.RaiseCanExecuteChanged(); }
    }

    public string? LastName
    {
        get => lastName;
        set { lastName = value; RaisePropertyChanged(); CreateCommand.RaiseCanExecuteChanged(); }
    }

    public string? KnownAs { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public string? PassportNumber { get; set; }

    public string? Message
    {
        get => message;
        private set { message = value; RaisePropertyChanged(); }
    }

    public DelegateCommand CreateCommand { get; }

    /// <summary>
    /// Archived contractors are not offered; recruiters are listed apart from employers.
    /// </summary>
    public async Task LoadAsync()
    {
        var all = (await contractorQuery.GetAllAsync()).Where(a => !a.Archived).OrderBy(a => a.ContractorName).ToList();
        Contractors.Clear();
        Recruiters.Clear();
        foreach (var contractor in all)
        {
            (contractor.IsRecruiter ? Recruiters : Contractors).Add(contractor);
        }
    }

    private bool CanCreate() => SelectedContractor != null && !string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(LastName);

    /// <summary>
    /// A failed send keeps the entry and shows why; a sent one clears the person for the next.
    /// </summary>
    private async Task CreateAsync()
    {
        var command = new CreateExpressEmployeeCommand(Guid.NewGuid(), FirstName!.Trim(), LastName!.Trim(), KnownAs?.Trim() ?? "",
            SelectedContractor!.Id, DateOfBirth, SelectedRecruiter?.Id, PassportNumber?.Trim());
        Message = "Saving...";
        var reply = await messageStream.SendAsync(command);
        if (!reply.Success)
        {
            Message = string.IsNullOrWhiteSpace(reply.Message) ? "Request failed, try again" : reply.Message;
            return;
        }
        FirstName = null;
        LastName = null;
        KnownAs = null;
        DateOfBirth = null;
        PassportNumber = null;
        RaisePropertyChanged(nameof(KnownAs));
        RaisePropertyChanged(nameof(DateOfBirth));
        RaisePropertyChanged(nameof(PassportNumber));
        Message = $"Sent {command.FirstName} {command.LastName}";
    }
}

/// <summary>
/// The people screen's tag number page: loading it pulls the workers' tag numbers; the selected
/// one opens in the tag editor, whose add, edit and remove come back into the list.
/// </summary>
public class TagNumberSetupVM : NavigationViewModelBase, IPeoplePage
{
    private readonly TagNumberWebQuery tagNumberQuery;
    private readonly IEmployeeClient employeeQuery;
    private TagNumberDisplayVM? selectedTag;

    public TagNumberSetupVM(FarmAppSettings farmApp, IMessageStream messageStream, TagNumberWebQuery tagNumberQuery,
        ILocationQuery locationQuery, IEmployeeClient employeeQuery)
    {
        this.tagNumberQuery = tagNumberQuery;
        this.employeeQuery = employeeQuery;
        EditVM = new TagNumberEditVM(employeeQuery);
        EditVM.TagAdded.Subscribe(tag => TagNumbers.Add(TagNumberDisplayVM.From(tag, EditVM.EmployeeName)));
        EditVM.TagUpdated.Subscribe(tag => TagNumbers.FirstOrDefault(a => a.Id == tag.Id)?.Update(tag.EmployeeId, EditVM.EmployeeName));
        EditVM.TagRemoved.Subscribe(tag =>
        {
            var row = TagNumbers.FirstOrDefault(a => a.Id == tag.Id);
            if (row != null) TagNumbers.Remove(row);
            EditVM.Clear();
        });
    }

    public override string Title { get; protected set; } = "Tag numbers";

    public ObservableCollection<TagNumberDisplayVM> TagNumbers { get; } = new();

    public TagNumberEditVM EditVM { get; }

    /// <summary>
    /// Opens the tag in the editor; no selection empties it.
    /// </summary>
    public TagNumberDisplayVM? SelectedTag
    {
        get => selectedTag;
        set
        {
            selectedTag = value;
            RaisePropertyChanged();
            if (value is null) EditVM.Clear();
            else EditVM.Edit(value);
        }
    }

    public string? Message { get; private set; }

    /// <summary>
    /// A failed pull keeps the tag numbers already shown and says why.
    /// </summary>
    public async Task LoadAsync()
    {
        var result = await tagNumberQuery.PullAllAsync();
        if (!result.Success)
        {
            Message = result.Message;
            RaisePropertyChanged(nameof(Message));
            return;
        }
        TagNumbers.Clear();
        foreach (var tag in result.Result.OrderBy(a => a.Region).ThenBy(a => a.Number))
        {
            var employee = await employeeQuery.GetAsync(tag.EmployeeId);
            TagNumbers.Add(TagNumberDisplayVM.From(tag, employee?.DisplayName));
        }
        Message = null;
        RaisePropertyChanged(nameof(Message));
    }
}
