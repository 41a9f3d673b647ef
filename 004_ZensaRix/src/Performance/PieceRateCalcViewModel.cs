/*
 * Computes pay and rate figures for one session's worker records for display. LoadSession resets
 * all state, records the session and its payable variant name, and copies the records. It then
 * uses the first record's calculator, cast to HortAward2022, to build two rate calculations from
 * differently filtered sets of those records. The Total* and Xp* properties only read those two
 * calculations and have no setters, so raise() must be called after they change. Recalculate sums
 * pay, payable quantity and top-up over the stored records and derives a unit cost. Clear returns
 * every figure to its empty state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Yummy.Types;
using Yummy.List;
using Yummy.Performance;
using ZensaRix.Shell;

namespace ZensaRix.Performance
{
    #region public class PieceRateCalcViewModel : BindableBase, ISessionAction

    public class PieceRateCalcViewModel : BindableBase, ISessionAction
    {
        /// <summary>
        /// The records copied in by LoadSession; Recalculate sums over this collection, so cost
        /// figures reflect its current contents.
        /// </summary>
        private ObservableCollection<PerfWorkerPay> PerfWorkers = new ObservableCollection<PerfWorkerPay>();

        #region constructor

        public PieceRateCalcViewModel()
        {
            // Default title when none is given.
            this.Title = "Rates";
        }

        public PieceRateCalcViewModel(string title)
        {
            this.Title = title;
        }

        #endregion

        public string Title { get; set; }

        public PieceRateCalculation RateCalculationXp { get; private set; }

        public PieceRateCalculation RateCalculationAll { get; private set; }

        public ISessionStats SelectedSession { get; private set; }

        public decimal? TotalCost { get; private set; }

        public decimal? UnitCost { get; private set; }

        public decimal? TopUp { get; private set; }

        public string PayableVariantName { get; private set; }

        public decimal? TargetHourlyRate { get; private set; }

        #region total figures

        public int? TotalWorkers => this.RateCalculationAll?.WorkerCount;

        public decimal? TotalQty => this.RateCalculationAll?.Quantity;

        public decimal? TotalHours => this.RateCalculationAll?.Hours;

        public decimal? TotalAvgHours => this.RateCalculationAll?.AvgHours;

        public decimal? AvgUnitsPerHour => this.RateCalculationAll?.UnitsPerHour;

        #endregion

        #region XP figures

        public int? XpWorkers => this.RateCalculationXp?.WorkerCount;

        public decimal? XpQty => this.RateCalculationXp?.Quantity;

        public decimal? XpHours => this.RateCalculationXp?.Hours;

        public decimal? XpAvgHours => this.RateCalculationXp?.AvgHours;

        public decimal? XpUnitsPerHour => this.RateCalculationXp?.UnitsPerHour;

        #endregion

        #region private void loadSession(ISessionStats session)

        private void loadSession(ISessionStats session)
        {
            // Clearing first drops the previous records and calculations, so no stale figures
            // survive into the new session.
            this.Clear();
            this.SelectedSession = session;
            if (this.SelectedSession is WorkSessionVM ws)
            {
                this.PayableVariantName = ws.PayableVariantName;
            }
            else
            {
                // "Quantity" is the fallback variant name when the session is not a WorkSessionVM,
                // matching the value Clear sets.
                this.PayableVariantName = "Quantity";
            }

            this.raise();
            // PerfWorkers is empty at this point, so TotalCost and TopUp become 0 and UnitCost
            // becomes null until records are added.
            this.Recalculate();
        }

        #endregion

        #region public void LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> perfRecords)

        /// <summary>
        /// The method is marked async but contains no await, so it runs to completion synchronously
        /// and returns an already finished task.
        /// </summary>
        public async Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> perfRecords)
        {
            this.loadSession(session);

            this.PerfWorkers.Clear();
            foreach (PerfWorkerPay item in perfRecords)
            {
                this.PerfWorkers.Add(item);
            }

            // First() throws on an empty perfRecords, and the explicit cast throws if the first
            // record's calculator is not a HortAward2022, so callers must pass at least one such
            // record.
            HortAward2022 calculator = (HortAward2022) perfRecords.First().Calculator;

            // The Xp figures come from the records passing ApplyFilter, while the overall figures
            // below come from those passing ApplyPieceRateEligibilityFilter. Both are rated
            // against the same payable variant name.
            this.RateCalculationXp = calculator.CalculateRate(calculator.ApplyFilter(perfRecords.Select(a => a.Perf)), this.PayableVariantName);

            this.RateCalculationAll = calculator.CalculateRate(calculator.ApplyPieceRateEligibilityFilter(perfRecords.Select(a => a.Perf)), this.PayableVariantName);

            // Notifications are raised again because both calculations were assigned after the
            // earlier raise in loadSession.
            this.raise();
            this.Recalculate();
        }

        #endregion

        #region public void Clear()

        public void Clear()
        {
            this.SelectedSession = null;
            this.PerfWorkers.Clear();
            this.PayableVariantName = "Quantity";
        
            // Nulling both calculations makes every Total* and Xp* property null as well.
            this.RateCalculationAll = null;
            this.RateCalculationXp  = null;
            this.TargetHourlyRate   = null;
            this.raise();
            this.Recalculate();
        }

        #endregion

        /// <summary>
        /// Raises change notifications for each piece of loaded state and for every computed Total*
        /// and Xp* figure, since those read-only properties cannot notify themselves.
        /// </summary>
        private void raise()
        {
            RaisePropertyChanged(nameof(SelectedSession));
            RaisePropertyChanged(nameof(PayableVariantName));
            RaisePropertyChanged(nameof(TargetHourlyRate));

            RaisePropertyChanged(nameof(RateCalculationXp));
            RaisePropertyChanged(nameof(RateCalculationAll));

            RaisePropertyChanged(nameof(TotalWorkers));
            RaisePropertyChanged(nameof(TotalQty));
            RaisePropertyChanged(nameof(TotalHours));
            RaisePropertyChanged(nameof(TotalAvgHours));
            RaisePropertyChanged(nameof(AvgUnitsPerHour));

            RaisePropertyChanged(nameof(XpWorkers));
            RaisePropertyChanged(nameof(XpQty));
            RaisePropertyChanged(nameof(XpHours));
            RaisePropertyChanged(nameof(XpAvgHours));
            RaisePropertyChanged(nameof(XpUnitsPerHour));
        }

        public void Recalculate()
        {
            // Example: pays of 300 and 200 with payable quantities 100 and 150 give TotalCost 500,
            // qty 250 and UnitCost 2. With no records, both sums are 0.
            this.TotalCost = this.PerfWorkers.Sum(a => a.Pay);
            decimal qty = this.PerfWorkers.Sum(a => a.Perf.PayableQty);
            // A zero quantity yields null instead of dividing by zero.
            this.UnitCost  = qty == 0 ? null : (this.TotalCost / qty);
            this.TopUp     = this.PerfWorkers.Sum(a => a.TopUp);

            RaisePropertyChanged(nameof(TotalCost));
            RaisePropertyChanged(nameof(UnitCost));
            RaisePropertyChanged(nameof(TopUp));
        }
    }

    #endregion
}
