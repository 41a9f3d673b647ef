/*
 * Backs the pick-session header panel. LoadSession resets state, then derives the title blurb,
 * payable quantity and good and rubbish kilograms from the selected session. LoadPerformance then
 * takes per-worker pay records, totals them and prices a fair per-unit rate through the award
 * calculator. For pick sessions it also crunches block, picker and station statistics, using
 * reference lists fetched once through the injected queries. Recalculate derives the cost figures
 * from the current workers and quantities and reruns after each load. StationPoint carries each
 * station bar's name and colour for the chart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Yummy.Agronomy;
using Yummy.App;
using Yummy.Contractors;
using Yummy.Employees;
using System.Linq;
using Yummy.List;
using Yummy.Picking;
using Yummy.Performance;
using Yummy.Picking.Crunch;
using Yummy.Types;
using Yummy.Work;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.Themes;
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore.Defaults;


namespace ZensaRix.Performance.PerfPage {

    /// <summary>
    /// Switches a timesheet row between its edit and display templates depending on the record's
    /// IsEditing flag.
    /// </summary>
    public class WorkerTimeTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        /// <summary>
        /// Both templates are looked up with FindResource from the container, so their keys must be
        /// reachable from the container's resource scope; a missing key returns null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var timesheetRecord = item as TimesheetRecordVM;
            var element = container as FrameworkElement;

            if (timesheetRecord.IsEditing)
            {
                return element.FindResource("WorkerTimeEditTemplate") as DataTemplate;
            }
            else
            {
                return element.FindResource("WorkerTimeDisplayTemplate") as DataTemplate;
            }
        }
    }

    public partial class PickHeaderVM : CommunityToolkit.Mvvm.ComponentModel.ObservableObject, IPerfSessionHeader
    {
        private readonly IBlockQuery blockQuery;
        private readonly IDivisionQuery divisionQuery;
        private readonly IRunnerGrowerQuery growerQuery;
        private readonly ICultivarQuery cultivarQuery;
        private readonly IEmployeeQuery employeeQuery;
        private readonly IContractorQuery contractorQuery;
        /// <summary>
        /// Supplies the organisation passed to the session cruncher.
        /// </summary>
        private readonly FarmAppSettings farmApp;

        /// <summary>
        /// Reference lists for the cruncher, filled by loadLists; blocks doubles as the marker that
        /// loading already succeeded.
        /// </summary>
        private IEnumerable<Block> blocks;
        private IEnumerable<EmployeeSummary> employees;
        private IEnumerable<Contractor> contractors;
        private IEnumerable<Cultivar> cultivars;
        private IEnumerable<RunnerGrower> growers;

        public ObservableCollection<PerfWorkerPay> PerfWorkers { get; private set; } = new();
        public ObservableCollection<WorkSessionUnit> WorkUnitTotals { get; private set; } = new();
        public ObservableCollection<BlockSessionPerfStats> BlockStats { get; private set; } = new();
        public ObservableCollection<PickerSessionPerfStats> PickerStats { get; private set; } = new();
        public ObservableCollection<StationSessionPerfStats> StationStats { get; private set; } = new();

        /// <summary>
        /// Fixed at construction; when false, LoadPerformance skips rate pricing and leaves
        /// RateForAll and FairPricePerUnit null.
        /// </summary>
        public bool ShowCostStatistics { get; } = true;

        /// <summary>
        /// Leaves every query and farmApp null, so any load that reaches loadLists or the cruncher
        /// throws and ends in LoadPerformance's catch branch.
        /// </summary>
        public PickHeaderVM()
        {}

        public PickHeaderVM(string title, IBlockQuery blockQuery, ICultivarQuery cultivarQuery,
            IRunnerGrowerQuery growerQuery, FarmAppSettings farmApp, IEmployeeQuery employeeQuery,
            IContractorQuery contractorQuery, bool showCostStatistics = true)
        {
            Title = title;
            this.blockQuery = blockQuery;
            this.cultivarQuery = cultivarQuery;
            this.growerQuery = growerQuery;
            this.farmApp = farmApp;
            this.employeeQuery = employeeQuery;
            this.contractorQuery = contractorQuery;
            ShowCostStatistics = showCostStatistics;
        }

        public string Title { get; set; }
        public string HeaderBlurb { get; private set; }
        public WorkSessionVM SelectedSession { get; private set; }
        public PickSession SelectedPickSession { get; private set; }
        public PickSessionPerfStats SessionStats { get; private set; }
        
        /// <summary>
        /// The station chart is shown only when there are at least two stations to compare.
        /// </summary>
        public bool ShowStationStats => this.StationPoints.Count > 1;

        public int? TotalWorkers { get; private set; }
        public decimal? TotalQty { get; private set; }
        public decimal? GoodKgs { get; private set; }
        public decimal? RubbishKgs { get; private set; }
        /// <summary>
        /// Share of rubbish in all picked kilograms, e.g. 90 good and 10 rubbish gives 10 / 100 *
        /// 100 = 10.
        /// </summary>
        public decimal? RubbishPercent { get; private set; }
        public bool HasRubbish => RubbishKgs.HasValue && RubbishKgs.Value != 0;
        public decimal? TotalCost { get; private set; }
        public decimal? UnitCost { get; private set; }

        public decimal? GoodKgCost { get; private set; }
        public decimal? TopUp { get; private set; }

        public string PayableVariantName { get; private set; }
        public decimal? FairPricePerUnit { get; private set; }
        public decimal? RateForAll { get; private set; }


        // Chart things:
        public ObservableCollection<StationPoint> StationPoints { get; private set; } = new();

        /// <summary>
        /// Label callback for the station chart; the chart hands it each ChartPoint.
        /// </summary>
        public Func<ChartPoint, string> StationLabelsFormatter { get; set; } = GetStationName;

        private static string GetStationName(ChartPoint point)
        {
            // The point's data source is the StationPoint added in LoadPoints; a null source
            // yields an empty label.
            var item = (StationPoint) point.Context.DataSource;
            return item?.Name ?? string.Empty;
        }

        

        /// <summary>
        /// Turns StationStats into chart points, each with its own palette colour.
        /// </summary>
        private void LoadPoints()
        {
            // Colours are assigned by position in StationStats, which loadCrunchStats sorts by
            // kilograms descending, so the heaviest station takes the first palette colour.
            var paints = Enumerable.Range(0, this.StationStats.Count)
                .Select(i => new SolidColorPaint(LiveChartsSkiaSharp.AsSKColor(ColorPalletes.MaterialDesign500[i]))).ToArray();
            // Points are then sorted ascending by value, so their order differs from the colour
            // order; each point keeps its own paint, so colours stay with their stations.
            foreach(var item in this.StationStats.Select((s, i) => 
                        new StationPoint(s.StationName, (double)s.KgsPicked, paints[i % paints.Length])).OrderBy(a=>a.Value)) {
                this.StationPoints.Add(item);
            }

            // StationPoints changed, so the visibility flag that depends on its count must be
            // re-raised.
            OnPropertyChanged(nameof(ShowStationStats));
        }

        /// <summary>
        /// Chart event when a point has been plotted.
        /// </summary>
        /// <param name="point"></param>
        [RelayCommand]
        public void OnPointMeasured(ChartPoint point)
        {
            // Applies the StationPoint's own paint to the drawn visual, since the series itself
            // has no per-point colour.
            var item = (StationPoint)point.Context.DataSource;
            if (point.Context.Visual == null || item is null) return;
            ((dynamic)point.Context.Visual).Fill = item.Paint;
        }

        /// <summary>
        /// Starts a fresh header for the given session; LoadPerformance is expected to follow with
        /// the worker records.
        /// </summary>
        public void LoadSession(ISessionStats session)
        {
            // Wipes the stats, workers and pick session from any previous session before anything
            // new is read.
            Clear();

            this.SelectedSession = session as WorkSessionVM;
            if (this.SelectedSession is not null)
            {
                // Only pick-type contractor sessions are kept; the first daily pick session
                // becomes the one that is crunched, or null if there is none.
                var contSessions = SelectedSession.ContractorSessions.OfType<PickSession>();
                this.SelectedPickSession = PickSession.GetDailySessions(contSessions).FirstOrDefault();
            }
      
            if (session is null)
            {
                this.HeaderBlurb = "No session selected";
            }
            else if(!String.IsNullOrEmpty(session.SessionTitle))
            {
                this.HeaderBlurb = $"{session.ActivityName} {session.DivisionName} ({session.SessionTitle}) at {session.LocationName}, {session.WorkDate:dddd MMM d}";
            }
            else
            {
                this.HeaderBlurb = $"{session.ActivityName} {PunnetType.Pluralise(session.DivisionName)} at {session.LocationName}, {session.WorkDate:dddd MMM d}";
            }
            // Falls back to "Quantity" when the session is not a WorkSessionVM, matching Clear.
            this.PayableVariantName = this.SelectedSession is null ? "Quantity" : this.SelectedSession.PayableVariantName;
            
            // Provisional total; loadPerformanceInner replaces it with the sum over the worker
            // records.
            this.TotalQty = this.SelectedSession?.PayableQty;
            this.GoodKgs = this.SelectedPickSession?.KgsPicked;
            this.RubbishKgs = this.SelectedPickSession?.RubbishKgs;
            // Null when there are no kilograms or either value is null, since the lifted
            // comparison is then false; this also avoids dividing by zero.
            this.RubbishPercent = this.GoodKgs + this.RubbishKgs > 0 
                ? this.RubbishKgs / (this.GoodKgs + this.RubbishKgs) * 100 : null;
           
            raise();
            Recalculate();
        }

        /// <summary>
        /// Errors cannot propagate from this async void method, so they are caught here and
        /// surfaced through the header blurb with the statistics cleared.
        /// </summary>
        public async void LoadPerformance(IEnumerable<PerfWorkerPay> perfRecords, HortAward2022 calculator)
        {
            try {
                // Null input becomes empty, and records without Perf are dropped because every
                // later step reads Perf.
                var records = (perfRecords ?? Array.Empty<PerfWorkerPay>())
                    .Where(record => record?.Perf is not null)
                    .ToArray();

                loadPerformanceInner(records, calculator);

                // Totals and rates are still shown for non-pick sessions; only the crunch needs a
                // pick session.
                if(this.SelectedPickSession is null) return;

                // The reference lists are fetched on the first pick session and reused after that.
                if (this.blocks is null)
                    await loadLists();

                this.loadCrunchStats(records);
            } catch (Exception ex) {
                this.HeaderBlurb = "Pick stats unavailable: " + ex.Message;
                this.SessionStats = null;
                this.BlockStats.Clear();
                this.PickerStats.Clear();
                this.StationStats.Clear();
                this.StationPoints.Clear();
                this.raise();
            }
        }

        /// <summary>
        /// Replaces the worker list, recomputes totals and prices the per-unit rate from the award
        /// calculator.
        /// </summary>
        private void loadPerformanceInner(IEnumerable<PerfWorkerPay> perfRecords, HortAward2022 calculator)
        {
            var pp = perfRecords.ToArray();
            this.PerfWorkers.Clear();
            foreach (var p in pp) this.PerfWorkers.Add(p);

            this.TotalWorkers = pp.Length;
            this.TotalQty = pp.Sum(a => a.Perf.PayableQty);

            // Runs before pricing so cost figures are current even when the method returns early.
            Recalculate();

            this.RateForAll = FairPricePerUnit = null;

            if (!this.ShowCostStatistics || calculator is null || pp.Length == 0)
            {
                raise();
                return;
            }

            // Two rates are priced at the same reference hourly rate times the piece-rate factor:
            // one over the size-filtered records and one over the piece-rate-eligible records.
            var filteredBySize = calculator.ApplyFilter(pp.Select(a => a.Perf));
            var rateCalc = calculator.CalculateRate(
                filteredBySize,
                this.PayableVariantName);

            var rateCalcPieceRateEligible = calculator.CalculateRate(
                calculator.ApplyPieceRateEligibilityFilter(pp.Select(a => a.Perf)),
                this.PayableVariantName);

            this.RateForAll = rateCalcPieceRateEligible.GetPricePerUnit(calculator.ReferenceHourlyRate * HortAward2022.PieceRateFactor);
            var specialRate = rateCalc.GetPricePerUnit(calculator.ReferenceHourlyRate * HortAward2022.PieceRateFactor);
            
            // The size-filtered rate is preferred; when it yields no value, the rate for all
            // eligible records is used instead.
            this.FairPricePerUnit = specialRate.HasValue ? specialRate : this.RateForAll;
            raise();
            Recalculate();
        }


        /// <summary>
        /// Rebuilds the block, picker and station statistics for the selected pick session using
        /// the cached reference lists.
        /// </summary>
        private void loadCrunchStats(IEnumerable<PerfWorkerPay> perfRecords)
        {
            this.SessionStats = null;
            this.BlockStats.Clear();
            this.PickerStats.Clear();
            this.StationStats.Clear();
            this.StationPoints.Clear();
            // Stamped with the current time; on a failed result the collections stay empty and
            // SessionStats stays null.
            var res = PickSessionCruncher.LoadSession(farmApp.Org, SelectedPickSession, perfRecords, employees, contractors, blocks, cultivars, growers, DateTimeOffset.Now);
            if (res.SuccessWithValue)
            {
                var crunchy = res.Result;
                SessionStats = crunchy.SessionPerfStats;
                foreach (var block in crunchy.BlockSessionPerfStats)
                    this.BlockStats.Add(block);
                foreach (var picker in crunchy.PickerSessionPerfStats)
                    this.PickerStats.Add(picker);
                foreach (var station in crunchy.StationPerfStats.OrderByDescending(s=>s.KgsPicked))
                    this.StationStats.Add(station);
                LoadPoints();
            }
            this.raise();
        }

        /// <summary>
        /// All queries are started before any is awaited, so they run concurrently; a null grower
        /// query gives an empty grower list.
        /// </summary>
        private async Task loadLists()
        {
            var tBlocks = blockQuery.GetAll();
            var tg = growerQuery?.GetAllAsync();
            var tc = cultivarQuery.GetAllAsync();
            var te = this.employeeQuery.GetAllAsync();
            var tcon = this.contractorQuery.GetAllAsync();

            var loadedBlocks = (await tBlocks);
            this.growers = tg is not null ? (await tg) : new List<RunnerGrower>();
            this.cultivars = await tc;
            this.employees = await te;
            this.contractors = await tcon;
            // Assigned last, so blocks stays null unless every await succeeded, and the next
            // LoadPerformance retries the whole load.
            this.blocks = loadedBlocks;
        }


        /// <summary>
        /// Resets session, workers and statistics; the kilogram figures and blurb are overwritten
        /// by LoadSession right after it.
        /// </summary>
        public void Clear()
        {
            this.SelectedSession = null;
            this.SelectedPickSession = null;
            PerfWorkers.Clear();
            this.SessionStats = null;
            this.BlockStats.Clear();
            this.PickerStats.Clear();
            this.StationStats.Clear();
            this.StationPoints.Clear();
            this.PayableVariantName = "Quantity";
            this.TotalWorkers = null;
            this.TotalQty = null;
            raise();
            Recalculate();
        }

        /// <summary>
        /// Raises change notifications for the values set during loading; the cost figures are
        /// raised by Recalculate.
        /// </summary>
        private void raise()
        {
            OnPropertyChanged(nameof(HeaderBlurb));
            OnPropertyChanged(nameof(SelectedSession));
            OnPropertyChanged(nameof(SessionStats));
            OnPropertyChanged(nameof(PayableVariantName));
            OnPropertyChanged(nameof(TotalWorkers));
            OnPropertyChanged(nameof(TotalQty));
            OnPropertyChanged(nameof(GoodKgs));
            OnPropertyChanged(nameof(GoodKgCost));
            OnPropertyChanged(nameof(RubbishKgs));
            OnPropertyChanged(nameof(RubbishPercent));
            OnPropertyChanged(nameof(HasRubbish));
            OnPropertyChanged(nameof(FairPricePerUnit));
            OnPropertyChanged(nameof(RateForAll));
            OnPropertyChanged(nameof(ShowStationStats));
        }

        /// <summary>
        /// Cost figures are derived from the current workers and quantities; a null or zero divisor
        /// gives null instead of a value.
        /// </summary>
        public void Recalculate()
        {
            this.TotalCost = this.PerfWorkers.Sum(a => a.Pay);
            // For example, a pay total of 500 over a quantity of 200 gives 2.5; a TotalQty of 0
            // gives null, and a null TotalQty also yields null.
            this.UnitCost = this.TotalQty == 0 ? null : this.TotalCost / this.TotalQty;
            this.TopUp = this.PerfWorkers.Sum(a => a.TopUp);

            this.GoodKgCost = this.GoodKgs > 0 ? this.TotalCost / this.GoodKgs : null;

            OnPropertyChanged(nameof(TotalCost));
            OnPropertyChanged(nameof(UnitCost));
            OnPropertyChanged(nameof(GoodKgCost));
            OnPropertyChanged(nameof(TopUp));
        }

    }

    /// <summary>
    /// Bar value for the station chart, carrying the station name for labels and the paint applied
    /// in OnPointMeasured.
    /// </summary>
    public class StationPoint : ObservableValue {
        public StationPoint(string name, double? value, SolidColorPaint paint) {
            this.Name = name;
            this.Paint = paint;
            this.Value = value;
        }
        public string Name { get; set; }
        public SolidColorPaint Paint { get; set; }
    }
}
