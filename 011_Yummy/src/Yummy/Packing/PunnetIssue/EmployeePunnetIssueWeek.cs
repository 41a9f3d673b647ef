/*
 * Holds one employee's punnet balance for a week: opening counts per punnet type, issue counts for
 * each day, closing counts, and derived packed counts (opening plus issued minus closing). The
 * constructor subscribes to every count's Overridden stream. When a count is overridden, the
 * matching handler builds an opening, issue or closing event and applies it to that count. The
 * handler then recalculates the packed counts in place and publishes the enveloped event on
 * Changed. FromEvents builds one instance per packer from the week's events, leaving out openings
 * and closings that belong to other weeks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing.PunnetIssue;

public class EmployeePunnetIssueWeek
{
    private string currentUser;
    private string currentStation;
    private string currentOrg;
    private PackedCountViewModel[]? packed;
    /// <summary>
    /// Publishes each event created by an override; a subscriber sees only the events raised after
    /// it subscribes.
    /// </summary>
    private Subject<IEnvelope<IYummyEvent>> changedSubject = new Subject<IEnvelope<IYummyEvent>>();

    public EmployeePunnetIssueWeek(DateTime weekStarting, int employeeId, string employeeName, string contractorName, PunnetCountViewModel[] openings, DailyIssueViewModel[] dailyIssues, PunnetCountViewModel[] closings, string currentUser, string currentStation, string currentOrg)
    {
        WeekStarting = weekStarting;
        EmployeeId = employeeId;
        EmployeeName = employeeName;
        ContractorName = contractorName;
        Openings = openings;
        IssueDays = dailyIssues;
        Closings = closings;
        this.currentOrg = currentOrg;
        this.currentStation = currentStation;
        this.currentUser = currentUser;
        // All collections are indexed in parallel by punnet-type position, so each day's issues
        // and the closings must be as long as openings. Only the lengths are checked, not that
        // index i is the same type in each.
        int punnetcount = openings.Length;
        if (!IssueDays.All(a => a.Issues.Length == punnetcount) || closings.Length != punnetcount)
        {
            throw new ArgumentException("punnet count mismatch");
        }
        // ToArray forces the lazy Select to run, so the subscriptions really happen; the
        // subscription handles are not kept.
        Openings.Select(a => a.Overridden.Subscribe(onOpenCountOverridden)).ToArray();
        IssueDays.SelectMany(a => a.Issues.Select(b => b.Overridden.Subscribe(onIssueCountOverridden))).ToArray();
        Closings.Select(a => a.Overridden.Subscribe(onCloseCountOverridden)).ToArray();
    }
    public DateTime WeekStarting { get; private set; }
    public int EmployeeId { get; private set; }
    public string EmployeeName { get; private set; }
    public string ContractorName { get; private set; }
    public PunnetCountViewModel[] Openings { get; private set; }
    public DailyIssueViewModel[] IssueDays { get; private set; }
    public PunnetCountViewModel[] Closings { get; private set; }
    /// <summary>
    /// Built on first read and cached; later overrides change the counts of these same objects
    /// through updatePacked.
    /// </summary>
    public PackedCountViewModel[] Packed => packed is null ? packed = getPacked() : packed;
    public IObservable<IEnvelope<IYummyEvent>> Changed => changedSubject.AsObservable();

    private PackedCountViewModel[] getPacked()
    {
        var p = new PackedCountViewModel[Openings.Length];
        for (int i = 0; i < Openings.Length; i++)
        {
            // Packed equals the opening plus that type's issues summed over all days, minus the
            // closing; for example, 10 opened, 5+3 issued and 4 closed gives 14.
            var size = Openings[i].Count + IssueDays.Sum(a => a.Issues[i].Count) - Closings[i].Count;
            p[i] = new PackedCountViewModel(Openings[i].PunnetTypeId, Openings[i].PunnetDescription, size);
        }
        return p;
    }

    private void updatePacked()
    {
        // Reading Packed builds the array if it was never read; after that, only each item's count
        // changes.
        var p = Packed;
        for(int i = 0; i < Openings.Length; i++)
        {
            var size = Openings[i].Count + IssueDays.Sum(a => a.Issues[i].Count) - Closings[i].Count;
            p[i].UpdateCount(size);
        }
    }

    private void onOpenCountOverridden(PunnetCountViewModel vm)
    {
        // The override is the new opening balance itself, not a difference.
        int quantity = vm.Override;
        // Opening events are stamped 01:00 on the first day of the week.
        var now = new DateTimeOffset(WeekStarting.Date.AddHours(1));
        var evt = new PunnetBalanceOpenedEvent(
            Guid.NewGuid(),
            EmployeeId,
            now,
            vm.PunnetTypeId,
            quantity,
            null);
        var envt = evt.Envelop(currentOrg, currentUser, currentStation);
        vm.Apply(PackingPunnet.From(envt));
        updatePacked();
        changedSubject.OnNext((IEnvelope<IYummyEvent>)envt);
    }

    private void onIssueCountOverridden(PunnetCountViewModel vm)
    {
        // Issues add up over events, so the event carries only the difference: an override of 12
        // on a current count of 8 issues 4, and lowering the count gives a negative issue.
        int quantity = vm.Override - vm.Count;
        // Finds the day whose issue array holds this count; First throws if no day holds it.
        var date = IssueDays.First(a => a.Issues.Contains(vm)).Date;
        DateTime now;
        // Today's overrides use the current time. Earlier days use noon, moved on one second at a
        // time past any timestamp already on this count; if 12:00:00 and 12:00:01 are taken, it
        // uses 12:00:02.
        if (date == DateTime.Today)
        {
            now = DateTime.Now;
        }
        else
        {
            var issuedAts = vm.Events.Select(a => a.IssuedAt);
            now = date.Date.AddHours(12);
            while (issuedAts.Contains(now))
            {
                now = now.AddSeconds(1);
            }
        }
        var evt = new PunnetsIssuedEvent(Guid.NewGuid(), EmployeeId, now, vm.PunnetTypeId, quantity, null, null);
        var envt = evt.Envelop(currentOrg, currentUser, currentStation);
        vm.Apply(PackingPunnet.From(envt));
        updatePacked();
        changedSubject.OnNext((IEnvelope<IYummyEvent>)envt);
    }

    private void onCloseCountOverridden(PunnetCountViewModel vm)
    {
        // As with openings, the closing override is the absolute balance.
        int quantity = vm.Override;
        // Closings are stamped 23:00 on the week's seventh day, one hour before the next week
        // starts.
        var weekEnding = new DateTimeOffset(WeekStarting.Date.AddDays(7).AddHours(-1));
        var evt = new PunnetBalanceClosedEvent(
            Guid.NewGuid(),
            EmployeeId,
            weekEnding,
            vm.PunnetTypeId,
            quantity,
            null);
        var envt = evt.Envelop(currentOrg, currentUser, currentStation);
        vm.Apply(PackingPunnet.From(envt));
        updatePacked();
        changedSubject.OnNext((IEnvelope<IYummyEvent>)envt);
    }
    
    public static IEnumerable<EmployeePunnetIssueWeek> FromEvents(PunnetIssuePayRunConfig config, IEnumerable<PackingPunnet> pissues, IEnumerable<Contractor> allContractors, string currentUser, string currentStation, string currentOrg)
    {
        // These queries are deferred and run again for each packer below.
        var openeds = pissues.Where(a => a.IsOpening());
        var issueds = pissues.Where(a => a.IsIssue());
        //take only the closing of the current week
        var closeds = pissues.Where(a => a.IsClosing() && a.IssuedAt > config.WeekStarting);

        // Returned lazily, so each enumeration builds new instances with fresh subscriptions.
        return config.Packers.Select(packer =>
        {
            var dayPackerOpens = openeds.Where(a => a.EmployeeId == packer.EmployeeId);
            var packerIssues = issueds.Where(a => a.EmployeeId == packer.EmployeeId);
            var dayPackerCloses = closeds.Where(a => a.EmployeeId == packer.EmployeeId);

            //opened in the current week but not reissued in this week
            //reissued in this week but only closed in a previous week
            var opens = dayPackerOpens
            .Where(o => packerIssues.Where(i => i.PunnetTypeId == o.PunnetTypeId).All(i => i.WorkDate >= o.WorkDate))
            .Where(o => dayPackerCloses.Where(i => i.PunnetTypeId == o.PunnetTypeId).All(i => i.IssuedAt > o.IssuedAt));

            //closed in the current week but only reissued in a following week
            //reissued in a previous week but only closed in this week
            var closes = dayPackerCloses
            .Where(c => packerIssues.Where(i => i.PunnetTypeId == c.PunnetTypeId).All(i => i.WorkDate <= c.WorkDate))
            .Where(c => dayPackerOpens.Where(i => i.PunnetTypeId == c.PunnetTypeId).All(i => i.IssuedAt < c.IssuedAt));

            // The filters above keep an opening only if no issue of its type has an earlier work
            // date and every closing of its type comes after it. Closings are filtered the other
            // way round. A type with no issues or closings passes, because All is true on empty
            // input.
            var openings = PunnetCountViewModel.GetOpenings(opens, config.PunnetTypes);
            var issues = DailyIssueViewModel.GetDailyIssues(packerIssues, config.DaySet, config.PunnetTypes);
            var closings = PunnetCountViewModel.GetClosings(closes, config.PunnetTypes);
            // ContractorName ends up null when no contractor has the packer's ContractorId.
            var contractor = allContractors.Where(a => a.Id == packer.ContractorId).Select(c => c.ContractorName);

            return new EmployeePunnetIssueWeek(config.WeekStarting, packer.EmployeeId, packer.DisplayName, contractor.FirstOrDefault(), openings, issues, closings, currentUser, currentStation, currentOrg);
        });
    }
}
