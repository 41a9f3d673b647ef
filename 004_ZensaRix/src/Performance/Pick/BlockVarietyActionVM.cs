using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Agronomy;
using Yummy.App;
using Yummy.Contractors;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Picking.Crunch;
using Yummy.Types;
using Yummy.List;
using Yummy.Employees;
using LiveChartsCore.Themes;
using LiveChartsCore.Drawing;
using ZensaRix.Shell;

namespace ZensaRix.Performance.Pick {
    /// <summary>
    /// Shows a picking session's work by block and by cultivar, with a
    /// reconciliation against the session totals, cost per good kg bars and
    /// a timeline of when each block was worked.
    /// </summary>
    public class BlockVarietyActionVM : BindableBase, ISessionAction {
        private readonly IBlockQuery blockQuery;
        private readonly ICultivarQuery cultivarQuery;
        private readonly IRunnerGrowerQuery growerQuery;
        private readonly IEmployeeQuery employeeQuery;
        private readonly IContractorQuery contractorQuery;
        private readonly FarmAppSettings farmApp;
        private IEnumerable<Block> blocks;
        private IEnumerable<EmployeeSummary> employees;
        private IEnumerable<Contractor> contractors;
        private IEnumerable<Cultivar> cultivars;
        private IEnumerable<RunnerGrower> growers;
        // Cultivar names in alphabetical order, so a variety's colour
        // index stays put across loads: it keys the timeline lanes and the
        // matching productivity bar.
        private List<string> sortedCultivarNames;
        // One colour per cultivar, from a built-in palette, indexed by the
        // sorted cultivar names. Wider cultivar counts wrap.
        private static readonly System.Windows.Media.Color[] varietyPalette = ColorPalletes.MaterialDesign500.Select(c => System.Windows.Media.Color.FromRgb(c.R, c.G, c.B)).ToArray();
        private static readonly System.Windows.Media.Color unknownVarietyColor = System.Windows.Media.Color.FromRgb(136, 136, 136);

        public BlockVarietyActionVM(
            IBlockQuery blockQuery, ICultivarQuery cultivarQuery, IRunnerGrowerQuery growerQuery,
            FarmAppSettings farmApp, IEmployeeQuery employeeQuery, IContractorQuery contractorQuery) {
            this.blockQuery = blockQuery;
            this.cultivarQuery = cultivarQuery;
            this.growerQuery = growerQuery;
            this.farmApp = farmApp;
            this.employeeQuery = employeeQuery;
            this.contractorQuery = contractorQuery;
        }

        public string Title { get => "varieties"; }

        public ObservableCollection<VarietyPerfRow> VarietyRows { get; } = new ObservableCollection<VarietyPerfRow>();
        public ObservableCollection<BlockPerfRow> BlockRows { get; } = new ObservableCollection<BlockPerfRow>();
        public ObservableCollection<ReconciliationRow> ReconciliationRows { get; } = new ObservableCollection<ReconciliationRow>();

        public ObservableCollection<CostBarRow> CostBars { get; } = new ObservableCollection<CostBarRow>();
        // Fixed usable width of the bar area inside the card, so the bars
        // scale off the biggest real quantity in this session whatever the
        // window width.
        private const double costBarMaxWidth = 180d;
        private const double costLabelColumnWidth = 116d;
        private string headerBlurb;
        public string HeaderBlurb {
            get => headerBlurb;
            private set { headerBlurb = value; RaisePropertyChanged(nameof(HeaderBlurb)); }
        }
        private string message;
        public string Message {
            get => message;
            private set { message = value; RaisePropertyChanged(nameof(Message)); }
        }
        public decimal VarietyTotalHours { get => VarietyRows.Sum(a => a.HoursWorked); }
        public decimal VarietyTotalGoodKgs { get => VarietyRows.Sum(a => a.GoodKgs); }
        public decimal VarietyTotalCost { get => VarietyRows.Sum(a => a.Cost); }

        private bool hasCostBars;
        public bool HasCostBars {
            get => hasCostBars;
            private set { hasCostBars = value; RaisePropertyChanged(nameof(HasCostBars)); }
        }
        private System.Windows.Thickness costAverageMargin;
        // Left margin placing the session-average overlay at its position
        // along the bars: the fixed label column plus the average's share
        // of the bar area, the session cost over the blocks' good kgs.
        public System.Windows.Thickness CostAverageMargin {
            get => costAverageMargin;
            private set { costAverageMargin = value; RaisePropertyChanged(nameof(CostAverageMargin)); }
        }
        private System.Windows.Thickness costAverageLabelMargin;
        // Left margin of the average's text, just left of its own line.
        public System.Windows.Thickness CostAverageLabelMargin {
            get => costAverageLabelMargin;
            private set { costAverageLabelMargin = value; RaisePropertyChanged(nameof(CostAverageLabelMargin)); }
        }
        private string costAverageText;
        public string CostAverageText {
            get => costAverageText;
            private set { costAverageText = value; RaisePropertyChanged(nameof(CostAverageText)); }
        }

        private IReadOnlyList<BlockTimelineLane> timelineLanes = Array.Empty<BlockTimelineLane>();
        public IReadOnlyList<BlockTimelineLane> TimelineLanes {
            get => timelineLanes;
            // The parameterless call takes the caller's name, which is TimelineLanes.
            private set { timelineLanes = value; RaisePropertyChanged(); }
        }

        public bool HasTimeline { get => TimelineLanes.Count > 0; }

        public async Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> perfRecords) {
            // Clears first, so an early return or a failure leaves no rows from the previous
            // session on screen.
            Clear();
            // A work session holds its contractors' sessions; take the first
            // daily picking session from them.
            PickSession pickSession = session is WorkSessionVM vm
                ? PickSession.GetDailySessions(vm.ContractorSessions.Cast<PickSession>()).FirstOrDefault()
                : session as PickSession;
            if (pickSession == null) {
                Message = "This view needs a picking session.";
                return;
            }
            HeaderBlurb = $"{session.DivisionName} at {session.LocationName}, {session.WorkDate:dddd MMM d}";
            try {
                // The lookup lists load once and are reused for later sessions. A null blocks
                // field stands for "not yet loaded".
                if (blocks == null) await loadLists();
                var records = perfRecords.ToArray();
                var result = PickSessionCruncher.LoadSession(
                    farmApp.Org, pickSession, records, employees, contractors,
                    blocks, cultivars, growers, DateTimeOffset.Now);
                if (!result.SuccessWithValue) { Message = result.Message; return; }
                loadRows(result.Result, records);
            } catch (Exception e) {
                Message = "Variety stats unavailable: " + e.Message;
            }
        }

        private void loadRows(PickSessionCrunchResult result, PerfWorkerPay[] records) {
            var blockStats = result.BlockSessionPerfStats.ToList();
            // Throws if two block stats share a BlockId, so one line per block is assumed.
            var blockCultivar = blockStats.ToDictionary(b => b.BlockId, b => b.CultivarName);
            // Distinct employee and cultivar pairs, so a picker counts once per variety. A picker
            // who worked two varieties counts under both. Events on blocks outside the stats fall
            // under "Unknown cultivar".
            var workerVarieties = records.Select(a => a.Perf).OfType<PerfPicker>()
                .SelectMany(p => p.Events.Select(e =>
                    (p.EmployeeId, blockCultivar.GetValueOrDefault(e.BlockId, "Unknown cultivar"))))
                .Distinct()
                .ToList();
            // Blocks are listed by hours worked, busiest first.
            foreach (var b in blockStats.OrderByDescending(a => a.HoursWorked)) {
                BlockRows.Add(new BlockPerfRow(b.BlockName, b.CultivarName,
                    b.WorkerCount, b.HoursWorked, b.GoodKgs, b.RubbishKgs, b.Cost,
                    brushForCultivar(b.CultivarName)));
            }
            // Varieties are listed by their summed hours, busiest first.
            foreach (var g in blockStats.GroupBy(a => a.CultivarName)
                    .OrderByDescending(a => a.Sum(x => x.HoursWorked))) {
                VarietyRows.Add(new VarietyPerfRow(g.Key, g.Count(),
                    workerVarieties.Count(w => w.Item2 == g.Key),
                    g.Sum(a => a.HoursWorked), g.Sum(a => a.GoodKgs),
                    g.Sum(a => a.RubbishKgs), g.Sum(a => a.Cost),
                    brushForCultivar(g.Key)));
            }
            // Reconciliation: the block lines should add up to the session's
            // own aggregates.
            var total = result.SessionPerfStats;
            addReconciliation("Hours", total.HoursWorked.Sum(),
                blockStats.Sum(a => a.HoursWorked), "N1");
            addReconciliation("Kgs picked", total.KgsPicked.Sum(),
                blockStats.Sum(a => a.KgsPicked), "N1");
            addReconciliation("Cost", total.Cost.GetValueOrDefault(),
                blockStats.Sum(a => a.Cost), "C0");
            // The average uses the session's own cost but the blocks' good kgs, so it can differ
            // from the varieties' own cost per kg when the reconciliation is off.
            loadCostBars(total.Cost.GetValueOrDefault(),
                blockStats.Sum(a => a.GoodKgs));
            loadTimeline(records, blockStats);
            // The variety totals are computed from VarietyRows, so the bindings must be told to
            // reread them after the rows are filled.
            raise();
        }

        private void addReconciliation(string measure, decimal sessionTotal,
            decimal blockTotal, string format) {
            var delta = blockTotal - sessionTotal;
            // Flags a measure only when the blocks miss the session total by more than 1% of it.
            // For example, session hours of 200 against block hours of 203 give a delta of 3,
            // which is 1.5%, so it is flagged. A zero session total is never flagged, which also
            // avoids a division by zero.
            var isSignificant = sessionTotal != 0m && Math.Abs(delta / sessionTotal) > 0.01m;
            ReconciliationRows.Add(new ReconciliationRow(measure,
                sessionTotal.ToString(format), blockTotal.ToString(format),
                (delta < 0m ? "-" : "+") + Math.Abs(delta).ToString(format), isSignificant));
        }

        // Cost per kg goodfruit per variety, plus the reference line: the
        // session cost over the blocks' good kgs. Both scale off the larger
        // of the most expensive variety and the average, so the mark is in
        // proportion whatever the window width: the bar area is a fixed width.
        private void loadCostBars(decimal sessionCost, decimal totalGoodKgs) {
            var withAverages = VarietyRows.Where(a => a.CostPerGoodKg.HasValue).ToList();
            // Without cost or good kgs there is no average to draw. The kgs check also keeps the
            // division below from dividing by zero.
            if (withAverages.Count == 0 || sessionCost == 0m
                    || totalGoodKgs <= 0m) { HasCostBars = false; return; }
            var sessionAvg = sessionCost / totalGoodKgs;
            // Never let the session average stand taller than the widest
            // bar allows, or it overflows the card.
            var highest = Math.Max(
                withAverages.Max(a => a.CostPerGoodKg.Value), sessionAvg) * 1.15m;
            foreach (var a in withAverages) {
                CostBars.Add(new CostBarRow(a.CultivarName, a.Brush,
                    (double)(a.CostPerGoodKg.Value / highest) * costBarMaxWidth,
                    a.CostPerGoodKg.Value.ToString("C2")));
            }
            // The average's text hangs just left of its own line.
            var averageOffset = costLabelColumnWidth + (double)(sessionAvg / highest) * costBarMaxWidth;
            CostAverageMargin = new System.Windows.Thickness(averageOffset, 0, 0, 0);
            // Sits 45 units before the line, clamped at zero so a small average does not push the
            // text off the left edge.
            CostAverageLabelMargin = new System.Windows.Thickness(Math.Max(averageOffset - 45, 0), 2, 0, 0);
            CostAverageText = $"session avg {sessionAvg:C2}";
            HasCostBars = true;
        }

        // A timeline per block: when its pickers were on it, the work events
        // merged where one starts within three minutes of another's end.
        // Colour is the cultivar, so a block's lane matches its variety.
        private void loadTimeline(PerfWorkerPay[] records, List<BlockSessionPerfStats> blockStats) {
            var blockNames = blockStats.ToDictionary(b => b.BlockId, b => b.BlockName);
            var blockCultivar = blockStats.ToDictionary(b => b.BlockId, b => b.CultivarName);
            TimelineLanes = records
                .Select(a => a.Perf)
                .OfType<PerfPicker>()
                .SelectMany(p => p.GetPerformanceEvents())
                .Where(e => e.HoursWorked > 0m)
                .GroupBy(e => e.BlockId)
                .Select(g => new {
                    g,
                    cultivarName = blockCultivar.GetValueOrDefault(g.Key, "Unknown cultivar")
                })
                .Select(a => new {
                    a,
                    segments = mergeSegments(a.g)
                })
                .OrderBy(a => a.segments[0].Start)
                .Select(a => new BlockTimelineLane(
                    blockNames.GetValueOrDefault(a.a.g.Key, $"Block {a.a.g.Key}"),
                    a.a.cultivarName,
                    colorForCultivar(a.a.cultivarName),
                    a.segments))
                .ToList();
            // HasTimeline is computed from TimelineLanes, so its change is raised by hand after
            // the lanes are replaced.
            RaisePropertyChanged(nameof(HasTimeline));
        }

        // An event covers the hours worked up to when it was recorded.
        // Segments starting within three minutes of the previous end merge;
        // ones further apart stay separate.
        private static List<TimeSegment> mergeSegments(IEnumerable<PickEventPerformance> events) {
            // The start is the recorded time less the hours worked. For example, 1.5 hours
            // recorded at 10:00 gives 8:30–10:00. Sorting by start is what lets a single forward
            // pass merge the segments.
            var raw = events.Select(e => new TimeSegment(e.RecordedAt.AddHours(-(double)e.HoursWorked), e.RecordedAt))
                .OrderBy(a => a.Start).ToList();
            var merged = new List<TimeSegment>();
            // Needs at least one event. The caller only passes non-empty groups, and those come
            // from GroupBy.
            var current = raw[0];
            foreach (var next in raw.Skip(1)) {
                // A gap of up to three minutes still joins the segments. For example, 8:00–9:00
                // followed by 9:02–9:30 becomes 8:00–9:30, while a start at 9:04 opens a new
                // segment.
                if (next.Start <= current.End.AddMinutes(3)) {
                    // Keeps the later end, so a segment lying wholly inside the current one cannot
                    // shorten it.
                    current = current with { End = next.End > current.End ? next.End : current.End };
                    continue;
                }
                merged.Add(current);
                current = next;
            }
            merged.Add(current);
            return merged;
        }

        // The colour of a variety in the productivity bars and the timeline
        // lanes, both keyed by cultivar name so they agree.
        private System.Windows.Media.Color colorForCultivar(string cultivarName) {
            var index = sortedCultivarNames == null
                ? -1 : sortedCultivarNames.IndexOf(cultivarName);
            // The palette wraps by index, so cultivars beyond its length reuse earlier colours. A
            // name that is not in the sorted list, including before the lists have loaded, gets
            // grey.
            return index >= 0 ? varietyPalette[index % varietyPalette.Length] : unknownVarietyColor;
        }

        private System.Windows.Media.Brush brushForCultivar(string cultivarName) {
            var brush = new System.Windows.Media.SolidColorBrush(colorForCultivar(cultivarName));
            // A frozen brush cannot change afterwards, so the rows can share it without change
            // tracking.
            brush.Freeze();
            return brush;
        }

        public void Clear() {
            VarietyRows.Clear();
            BlockRows.Clear();
            ReconciliationRows.Clear();
            CostBars.Clear();
            HasCostBars = false;
            TimelineLanes = Array.Empty<BlockTimelineLane>();
            // As in loadTimeline, HasTimeline has no setter of its own to raise it.
            RaisePropertyChanged(nameof(HasTimeline));
            HeaderBlurb = null;
            Message = null;
            raise();
        }

        private void raise() {
            RaisePropertyChanged(nameof(VarietyTotalHours));
            RaisePropertyChanged(nameof(VarietyTotalGoodKgs));
            RaisePropertyChanged(nameof(VarietyTotalCost));
        }

        private async Task loadLists() {
            // Every query starts before any is awaited, so they run concurrently instead of one
            // after another.
            var tl = blockQuery.GetAll();
            var tg = growerQuery.GetAllAsync();
            var tc = cultivarQuery.GetAllAsync();
            var te = employeeQuery.GetAllAsync();
            var tct = contractorQuery.GetAllAsync();
            var loadedBlocks = await tl;
            growers = await tg;
            cultivars = await tc;
            employees = await te;
            contractors = await tct;
            // The palette's order alphabetically, case-blind, so a colour
            // stays steady across loads. An unknown variety stays out and
            // takes the plain grey.
            sortedCultivarNames = cultivars.Select(a=>a.Description).Where(a=>!string.IsNullOrEmpty(a))
                .Distinct()
                .OrderBy(a => a, StringComparer.OrdinalIgnoreCase).ToList();
            blocks = loadedBlocks;
        }
    }
}
