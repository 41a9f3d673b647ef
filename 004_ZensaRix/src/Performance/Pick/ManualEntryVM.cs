using System.Collections.ObjectModel;
using System.Windows.Data;
using Prism.Commands;
using Yummy.Agronomy;
using Yummy.App;
using Yummy.Client.Lists;
using Yummy.Employees;
using Yummy.List;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Types;
using ZensaRix.Shell;

namespace ZensaRix.Performance.Pick;

/// <summary>
/// Enters picks by hand for one division at one location on a work date: a picker, the time, a
/// block, a container type and the net kilograms. Each save sends one weigh-in of one container,
/// weighed gross (the container's empty weight plus the net).
/// </summary>
public class ManualEntryVM : BindableBase, ISessionAction
{
    private readonly IMessageStream messageStream;
    private readonly IBlockQuery blockQuery;
    private readonly IDivisionQuery divisionQuery;
    private readonly ILocationQuery locationQuery;
    private readonly ICultivarQuery cultivarQuery;
    private readonly TrayDefinitionLocalQuery trayDefinitionQuery;
    private readonly IEmployeeClient employeeQuery;
    private readonly FarmAppSettings app;
    private readonly ObservableCollection<Block> blocks = new();
    private readonly ObservableCollection<TrayDefinition> containers = new();
    private DateTime workDate;
    private string? employeeIdText;
    private string? employeeName;
    private string? timeText;
    private string? kgsText;
    private string? message;
    private bool isSaving;

    /// <summary>
    /// The punnet type query is accepted but not kept: a pick is weighed by container.
    /// </summary>
    public ManualEntryVM(IMessageStream messageStream, IBlockQuery blockQuery, IDivisionQuery divisionQuery, ILocationQuery locationQuery,
        ICultivarQuery cultivarQuery, TrayDefinitionLocalQuery trayDefinitionQuery, IPunnetTypeQuery punnetTypeQuery,
        IEmployeeClient employeeQuery, FarmAppSettings app)
    {
        this.messageStream = messageStream;
        this.blockQuery = blockQuery;
        this.divisionQuery = divisionQuery;
        this.locationQuery = locationQuery;
        this.cultivarQuery = cultivarQuery;
        this.trayDefinitionQuery = trayDefinitionQuery;
        this.employeeQuery = employeeQuery;
        this.app = app;
        BlocksCV = new ListCollectionView(blocks);
        ContainersCV = new ListCollectionView(containers);
        SaveCommand = new DelegateCommand(ExecuteSave, () => !isSaving);
    }

    public string Title => "Manual";
    public DateTime WorkDate => workDate;
    public Division? Division { get; private set; }
    public Location? Location { get; private set; }
    public ListCollectionView BlocksCV { get; }
    public ListCollectionView ContainersCV { get; }
    public string? EmployeeIdText { get => employeeIdText; set { employeeIdText = value; RaisePropertyChanged(nameof(EmployeeIdText)); _ = lookupEmployee(); } }
    public string? EmployeeName { get => employeeName; private set { employeeName = value; RaisePropertyChanged(nameof(EmployeeName)); } }
    /// <summary>
    /// The time of day on the work date, e.g. "10:30".
    /// </summary>
    public string? TimeText { get => timeText; set { timeText = value; RaisePropertyChanged(nameof(TimeText)); } }
    public string? KgsText { get => kgsText; set { kgsText = value; RaisePropertyChanged(nameof(KgsText)); } }
    public string? Message { get => message; private set { message = value; RaisePropertyChanged(nameof(Message)); } }
    public DelegateCommand SaveCommand { get; }

    /// <summary>
    /// Offers the blocks at the location that are active on the work date and grow the division's
    /// fruit, and the containers of the division or of none.
    /// </summary>
    public async Task Load(DateTime workDate, Division division, Location location)
    {
        this.workDate = workDate.Date;
        Division = division;
        Location = location;
        var tBlocks = blockQuery.GetCurrent(this.workDate);
        var tCultivars = cultivarQuery.GetAllAsync();
        var tTrays = trayDefinitionQuery.GetAllAsync();
        await Task.WhenAll(tBlocks, tCultivars, tTrays);
        var cultivars = (await tCultivars).ToArray();

        blocks.Clear();
        foreach (var block in Block.FindActiveOnDate(await tBlocks, this.workDate)
                     .Where(b => b.LocationId == location.Id && Yummy.List.Division.GetDivisionCode(cultivars, b) == division.DivisionCode)
                     .OrderBy(b => b.FieldNumber))
            blocks.Add(block);
        containers.Clear();
        foreach (var tray in (await tTrays).Where(t => !t.IsRubbish && (t.DivisionCode == division.DivisionCode || t.DivisionCode == null)))
            containers.Add(tray);
        BlocksCV.MoveCurrentToFirst();
        ContainersCV.MoveCurrentToFirst();
        RaisePropertyChanged(nameof(WorkDate));
        RaisePropertyChanged(nameof(Division));
        RaisePropertyChanged(nameof(Location));
    }

    /// <summary>
    /// Opened beside a session, the entry is for the session's day, division and location.
    /// </summary>
    public async Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> sessionRecords)
    {
        var division = (await divisionQuery.GetAllAsync()).FirstOrDefault(d => d.DivisionCode == session.DivisionCode);
        var location = (await locationQuery.GetAllAsync()).FirstOrDefault(l => l.Id == session.LocationId);
        if (division == null || location == null)
        {
            Message = "the session's division or location is unknown";
            return;
        }
        await Load(session.WorkDate, division, location);
    }

    /// <summary>
    /// Empties the inputs; the lists stay.
    /// </summary>
    public void Clear()
    {
        EmployeeIdText = null;
        EmployeeName = null;
        TimeText = null;
        KgsText = null;
        Message = null;
    }

    private async Task lookupEmployee()
    {
        EmployeeName = int.TryParse(employeeIdText, out var id) && id > 0 ? (await employeeQuery.GetAsync(id))?.DisplayName ?? "not found" : null;
    }

    private async void ExecuteSave()
    {
        var input = ReadInput(EmployeeIdText, TimeText, KgsText, workDate);
        if (input.error != null) { Message = input.error; return; }
        if (BlocksCV.CurrentItem is not Block block) { Message = "select a block"; return; }
        if (ContainersCV.CurrentItem is not TrayDefinition container) { Message = "select a container"; return; }
        if (await employeeQuery.GetAsync(input.employeeId) is null) { Message = "employee not found"; return; }

        isSaving = true;
        SaveCommand.RaiseCanExecuteChanged();
        Message = "saving...";
        var weighIn = new PickerWeighInEvent(Guid.NewGuid(), input.employeeId, new DateTimeOffset(input.time), app.StationName,
            block.FieldNumber, null, container.EmptyWeight + input.kgs, [container.RangeStart], []);
        var result = await messageStream.SendAsync(weighIn);
        // A saved pick clears the weight only, so the next pick of the same picker is quick to enter.
        if (result.Success) { Message = "saved"; KgsText = null; }
        else Message = result.Message;
        isSaving = false;
        SaveCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// The first bad input gives the error: an employee ID that is not a positive number, a time
    /// that does not read on the work date, or kilograms that are not a positive number.
    /// </summary>
    internal static (int employeeId, DateTime time, float kgs, string? error) ReadInput(string? employeeIdText, string? timeText, string? kgsText, DateTime workDate)
    {
        if (!int.TryParse(employeeIdText, out var employeeId) || employeeId <= 0)
            return (0, workDate, 0, "bad employee ID");
        if (!DateTime.TryParse($"{workDate:yyyy-MM-dd} {timeText}", out var time))
            return (employeeId, workDate, 0, "don't understand the time");
        if (!float.TryParse(kgsText, out var kgs) || kgs <= 0)
            return (employeeId, time, 0, "check the kilograms");
        return (employeeId, time, kgs, null);
    }
}
