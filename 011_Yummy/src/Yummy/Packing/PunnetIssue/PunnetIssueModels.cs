using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Employees;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// One punnet issue movement for a packer: an opening balance, an issue (a change in the number
/// of punnets handed out) or a closing balance.
/// </summary>
public record PackingPunnet(
    Guid PackingPunnetId,
    int EmployeeId,
    DateTime IssuedAt,
    string Username,
    int PunnetTypeId,
    int Quantity,
    bool IsBalance,
    bool IsOpen,
    int? LocationId)
{
    public int PunnetTypeId { get; private set; } = PunnetTypeId;

    /// <summary>
    /// Moves an issue onto another punnet type (when a punnet type is erased into another).
    /// </summary>
    public void SwitchPunnetType(int punnetTypeId) => PunnetTypeId = punnetTypeId;

    public DateTime WorkDate => IssuedAt.Date;

    public PunnetIssueType IssueType => !IsBalance ? PunnetIssueType.Issue : IsOpen ? PunnetIssueType.Opening : PunnetIssueType.Closing;

    public bool IsOpening() => IssueType == PunnetIssueType.Opening;
    public bool IsIssue() => IssueType == PunnetIssueType.Issue;
    public bool IsClosing() => IssueType == PunnetIssueType.Closing;

    /// <summary>
    /// The movement an opened, issued or closed event records; any other message throws.
    /// </summary>
    public static PackingPunnet From(IEnvelope env) => env.GetMessage() switch
    {
        PunnetBalanceOpenedEvent e => new(e.Id, e.EmployeeId, e.OpenedAt.DateTime, env.Username, e.PunnetTypeId, e.Quantity, true, true, e.LocationId),
        PunnetsIssuedEvent e => new(e.Id, e.EmployeeId, e.IssuedAt.DateTime, env.Username, e.PunnetTypeId, e.Quantity, false, false, e.LocationId),
        PunnetBalanceClosedEvent e => new(e.Id, e.EmployeeId, e.ClosedAt.DateTime, env.Username, e.PunnetTypeId, e.Quantity, true, false, e.LocationId),
        var other => throw new ArgumentException($"{other?.GetType().Name} is not a punnet issue event", nameof(env)),
    };
}

/// <summary>
/// The count of one punnet type in one cell of a packer's week: an opening or closing balance
/// (the latest balance counts) or a day's issues (they add up). Setting Override asks for a new
/// count; the owner turns it into an event and applies it back.
/// </summary>
public class PunnetCountViewModel : BindableBase
{
    private readonly List<PackingPunnet> events;
    private readonly Subject<PunnetCountViewModel> overridden = new();
    private int @override;

    public PunnetCountViewModel(PunnetType punnetType, IEnumerable<PackingPunnet> events)
    {
        PunnetTypeId = punnetType.PunnetTypeId;
        PunnetDescription = punnetType.Description;
        this.events = events.Where(a => a.PunnetTypeId == punnetType.PunnetTypeId).OrderBy(a => a.IssuedAt).ToList();
        @override = Count;
    }

    public int PunnetTypeId { get; }
    public string PunnetDescription { get; }
    public IEnumerable<PackingPunnet> Events => events;

    public int Count => events.Count == 0 ? 0
        : events.All(a => a.IsBalance) ? events[^1].Quantity
        : events.Sum(a => a.Quantity);

    /// <summary>
    /// The count asked for; a value that differs from Count is announced on Overridden.
    /// </summary>
    public int Override
    {
        get => @override;
        set
        {
            if (!SetProperty(ref @override, value)) return;
            if (value != Count) overridden.OnNext(this);
        }
    }

    public IObservable<PunnetCountViewModel> Overridden => overridden.AsObservable();

    public void Apply(PackingPunnet punnet)
    {
        if (punnet.PunnetTypeId != PunnetTypeId) return;
        events.Add(punnet);
        events.Sort((a, b) => a.IssuedAt.CompareTo(b.IssuedAt));
        @override = Count;
        RaisePropertyChanged(nameof(Count));
        RaisePropertyChanged(nameof(Override));
    }

    public static PunnetCountViewModel[] GetOpenings(IEnumerable<PackingPunnet> events, IEnumerable<PunnetType> punnetSet) =>
        punnetSet.Select(p => new PunnetCountViewModel(p, events.Where(a => a.IsOpening()))).ToArray();

    public static PunnetCountViewModel[] GetIssues(IEnumerable<PackingPunnet> events, IEnumerable<PunnetType> punnetSet) =>
        punnetSet.Select(p => new PunnetCountViewModel(p, events.Where(a => a.IsIssue()))).ToArray();

    public static PunnetCountViewModel[] GetClosings(IEnumerable<PackingPunnet> events, IEnumerable<PunnetType> punnetSet) =>
        punnetSet.Select(p => new PunnetCountViewModel(p, events.Where(a => a.IsClosing()))).ToArray();

    public static PunnetCountViewModel[] GetEmptyCounts(IEnumerable<PunnetType> punnetSet) =>
        punnetSet.Select(p => new PunnetCountViewModel(p, [])).ToArray();
}

/// <summary>
/// The punnets of one type a packer packed in the week: opening plus issues less closing.
/// </summary>
public class PackedCountViewModel : BindableBase
{
    private int count;

    public PackedCountViewModel(int punnetTypeId, string punnetDescription, int count)
    {
        PunnetTypeId = punnetTypeId;
        PunnetDescription = punnetDescription;
        this.count = count;
    }

    public int PunnetTypeId { get; }
    public string PunnetDescription { get; }
    public int Count => count;

    public void UpdateCount(int newCount) => SetProperty(ref count, newCount, nameof(Count));
}

/// <summary>
/// What a punnet issue pay run covers: the week, its days, the punnet types and the packers.
/// </summary>
public record PunnetIssuePayRunConfig(DateTime WeekStarting, PunnetType[] PunnetTypes, EmployeeSummary[] Packers, DateTime[] DaySet);

/// <summary>
/// Punnets of one type a packer held when leaving.
/// </summary>
public record PunnetCountRecord(int PunnetTypeId, int Count);

/// <summary>
/// A packer's packed punnets over a period, per punnet type.
/// </summary>
public record PackerTotal(int EmployeeId, (int PunnetTypeId, int Count)[] PunnetPackTotals, DateTime LastWorkPeriod = default);
