using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.List;
using Yummy.Performance;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// One packer's punnet issue day at a location: opening, issued and closing counts per punnet
/// type, and packed derived from them (opening plus issues less closing). A count typed over
/// becomes an event, applied here and announced on Changed for the caller to send.
/// </summary>
public class PackerPunnetIssueDay
{
    private readonly string currentUser;
    private readonly string currentStation;
    private readonly string currentOrg;
    private readonly int locationId;
    private readonly decimal packedByScans;
    private readonly Subject<IEnvelope<IYummyEvent>> changedSubject = new();

    public PackerPunnetIssueDay(DateTime workDate, int employeeId, string employeeName, string contractorName, int locationId,
        PunnetCountViewModel[] openings, PunnetCountViewModel[] issues, PunnetCountViewModel[] closings, decimal packedByScans,
        string currentUser, string currentStation, string currentOrg)
    {
        if (issues.Length != openings.Length || closings.Length != openings.Length)
            throw new ArgumentException("punnet count mismatch");
        WorkDate = workDate.Date;
        EmployeeId = employeeId;
        EmployeeName = employeeName;
        ContractorName = contractorName;
        this.locationId = locationId;
        Openings = openings;
        Issues = issues;
        Closings = closings;
        this.packedByScans = packedByScans;
        this.currentUser = currentUser;
        this.currentStation = currentStation;
        this.currentOrg = currentOrg;
        Packed = Enumerable.Range(0, openings.Length)
            .Select(i => new PackedCountViewModel(openings[i].PunnetTypeId, openings[i].PunnetDescription, packed(i)))
            .ToArray();
        foreach (var vm in openings) vm.Overridden.Subscribe(v => apply(new PunnetBalanceOpenedEvent(Guid.NewGuid(), EmployeeId, WorkDate.AddHours(1), v.PunnetTypeId, v.Override, locationId)));
        // An issue typed over is recorded as the difference, so 30 typed as 25 issues -5.
        foreach (var vm in issues) vm.Overridden.Subscribe(v => apply(new PunnetsIssuedEvent(Guid.NewGuid(), EmployeeId, issueTime(), v.PunnetTypeId, v.Override - v.Count, locationId, null)));
        foreach (var vm in closings) vm.Overridden.Subscribe(v => close(v.PunnetTypeId, v.Override));
    }

    public DateTime WorkDate { get; }
    public int EmployeeId { get; }
    public string EmployeeName { get; }
    public string ContractorName { get; }
    public PunnetCountViewModel[] Openings { get; }
    public PunnetCountViewModel[] Issues { get; }
    public PunnetCountViewModel[] Closings { get; }
    public PackedCountViewModel[] Packed { get; }
    public IObservable<IEnvelope<IYummyEvent>> Changed => changedSubject.AsObservable();

    /// <summary>
    /// What the packer holds of each type before closing: opening plus issues.
    /// </summary>
    public int Held(int i) => Openings[i].Count + Issues[i].Count;

    /// <summary>
    /// Checks a quit first: every type the packer holds punnets of needs its closing (the punnets
    /// handed back) entered.
    /// </summary>
    public ResultMessage QuitTest()
    {
        var missing = Enumerable.Range(0, Openings.Length).Where(i => Held(i) > 0 && !Closings[i].Events.Any()).Select(i => Openings[i].PunnetDescription).ToArray();
        return missing.Length > 0
            ? ResultMessage.Fail($"Enter what {EmployeeName} hands back of {string.Join(", ", missing)} first.")
            : ResultMessage.Succeed($"Quit {EmployeeName}? Click again to close their balances.");
    }

    /// <summary>
    /// The packer leaves: every type is closed at the closing entered (none entered closes at 0).
    /// </summary>
    public ResultMessage Quit()
    {
        var test = QuitTest();
        if (!test.Success) return test;
        for (int i = 0; i < Closings.Length; i++)
            close(Closings[i].PunnetTypeId, Closings[i].Count);
        return ResultMessage.Succeed($"{EmployeeName} quit");
    }

    /// <summary>
    /// An absent packer packed nothing: every type is closed at what they hold, so packed is 0.
    /// Refused when the packing scans show the packer packed today.
    /// </summary>
    public ResultMessage MarkAsAbsent()
    {
        if (packedByScans > 0)
            return ResultMessage.Fail($"{EmployeeName} packed {packedByScans:0} punnets today.");
        for (int i = 0; i < Closings.Length; i++)
            close(Closings[i].PunnetTypeId, Held(i));
        return ResultMessage.Succeed($"{EmployeeName} absent");
    }

    private int packed(int i) => Openings[i].Count + Issues[i].Count - Closings[i].Count;

    // Closings are stamped 23:00 on the day, after the day's issues.
    private void close(int punnetTypeId, int quantity)
        => apply(new PunnetBalanceClosedEvent(Guid.NewGuid(), EmployeeId, WorkDate.AddHours(23), punnetTypeId, quantity, locationId));

    // Issues on a past day are stamped at noon; today's at the time they are made.
    private DateTimeOffset issueTime() => WorkDate == DateTime.Today ? DateTimeOffset.Now : WorkDate.AddHours(12);

    /// <summary>
    /// The event is applied to the counts before it is announced, so listeners see the new counts.
    /// </summary>
    private void apply(IYummyEvent evt)
    {
        var envelope = evt.Envelop(currentOrg, currentUser, currentStation);
        var punnet = PackingPunnet.From(envelope);
        foreach (var vm in Openings.Concat(Issues).Concat(Closings).Where(v => v.PunnetTypeId == punnet.PunnetTypeId))
        {
            if ((punnet.IsOpening() && Openings.Contains(vm)) || (punnet.IsIssue() && Issues.Contains(vm)) || (punnet.IsClosing() && Closings.Contains(vm)))
                vm.Apply(punnet);
        }
        for (int i = 0; i < Packed.Length; i++)
            Packed[i].UpdateCount(packed(i));
        changedSubject.OnNext((IEnvelope<IYummyEvent>)envelope);
    }

    /// <summary>
    /// One day a packer for each packer with events today, a previous closing or packing scans.
    /// Today's openings count where there are any; otherwise the last previous closing of a type
    /// carries over as the opening. Names and employers come from the packers' performance records.
    /// </summary>
    public static IEnumerable<PackerPunnetIssueDay> FromEvents(PunnetType[] punnetSet, IEnumerable<PackingPunnet> dayEvents,
        IEnumerable<PackingPunnet> previousClosings, IEnumerable<IPerfWorker> packers, string currentUser, string currentStation,
        string currentOrg, int locationId)
    {
        var events = dayEvents.ToArray();
        var closes = previousClosings.ToArray();
        var perfs = packers.ToArray();
        var workDate = events.Select(e => e.WorkDate).DefaultIfEmpty(DateTime.Today).Min();
        var ids = events.Select(e => e.EmployeeId).Concat(closes.Select(c => c.EmployeeId)).Concat(perfs.Select(p => p.EmployeeId)).Distinct();
        foreach (var id in ids)
        {
            var mine = events.Where(e => e.EmployeeId == id).ToArray();
            var perf = perfs.FirstOrDefault(p => p.EmployeeId == id);
            var openings = punnetSet.Select(p =>
            {
                var today = mine.Where(e => e.IsOpening() && e.PunnetTypeId == p.PunnetTypeId).ToArray();
                var carried = closes.Where(c => c.EmployeeId == id && c.PunnetTypeId == p.PunnetTypeId).OrderBy(c => c.IssuedAt).TakeLast(1);
                return new PunnetCountViewModel(p, today.Length > 0 ? today : carried);
            }).ToArray();
            yield return new PackerPunnetIssueDay(workDate, id, perf?.EmployeeName ?? $"#{id}", perf?.EmployerName, locationId,
                openings,
                PunnetCountViewModel.GetIssues(mine, punnetSet),
                PunnetCountViewModel.GetClosings(mine, punnetSet),
                perf?.GetQty(2) ?? 0,
                currentUser, currentStation, currentOrg);
        }
    }
}
