/*
 * Computes per-unit piece rates for one work session from its workers' performance records.
 * LoadSession picks the first HortAward2022 calculator among the records, builds the payable
 * measures and resolves start, finish and break times. Edits to the times, break or work hours
 * keep these inputs consistent with each other, and the adjustingInputs flag stops the setters
 * from re-deriving one another in a loop. Recalculate divides the measure's total quantity by
 * total worker-hours to get a target output, and turns each distinct hourly rate into a rate per
 * unit. SaveAsync sends the session times and then the break through the message stream.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Yummy.App;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.Shell;

namespace ZensaRix.Performance;

public sealed class MiniPieceRateCalculatorViewModel : BindableBase, ISessionAction
{
   private readonly MiniPieceRateCalculatorConfiguration configuration;
   private readonly IMessageStream? messageStream;
   private PerfWorkerPay[] perfRecords = System.Array.Empty<PerfWorkerPay>();
   private ISessionStats? session;
   private HortAward2022? calculator;
   private DateTime? startTime;
   private DateTime? finishTime;
   private decimal? breakMinutes;
   private decimal? workHours;
   private MiniPieceRatePayableMeasure? selectedPayableMeasure;
   /// <summary>
   /// While true, the time and break setters skip recomputing hours and the WorkHours setter skips
   /// deriving a finish time, so bulk or derived assignments do not trigger each other.
   /// </summary>
   private bool adjustingInputs;
   /// <summary>
   /// Set while inputs are loaded or derived and kept across recalculations; only LoadSession and
   /// Clear reset it.
   /// </summary>
   private bool inputDataWasIgnored;
   /// <summary>
   /// Reset at the start of every Recalculate, so it reflects only the latest calculation.
   /// </summary>
   private bool calculationDataWasIgnored;
   private bool isSaving;
   private string? status;

   public MiniPieceRateCalculatorViewModel(
      MiniPieceRateCalculatorConfiguration configuration,
      IMessageStream? messageStream = null)
   {
      // A null configuration falls back to a default-constructed one.
      this.configuration = configuration ?? new MiniPieceRateCalculatorConfiguration();
      this.messageStream = messageStream;
      this.PayableMeasures = new ObservableCollection<MiniPieceRatePayableMeasure>();
      this.PieceRates = new ObservableCollection<MiniPieceRateResultRow>();
      this.SaveCommand = new DelegateCommand(this.ExecuteSave, this.CanExecuteSave);
   }

   public string Title => "Calculator";
   public ObservableCollection<MiniPieceRatePayableMeasure> PayableMeasures { get; }
   public ObservableCollection<MiniPieceRateResultRow> PieceRates { get; }
   public DelegateCommand SaveCommand { get; }

   public DateTime? StartTime
   {
      get => this.startTime;
      set
      {
         // Keeps only the time of day and moves it onto the session's work date, so 07:30 on any
         // date becomes 07:30 on the work date; with no session the value is kept unchanged.
         var normalised = this.NormaliseInputTime(value);
         if (this.SetProperty(ref this.startTime, normalised))
         {
            this.SaveCommand.RaiseCanExecuteChanged();
            // Only direct edits recompute hours; assignments made under adjustingInputs leave that
            // to the caller.
            if (!this.adjustingInputs)
               this.RecalculateHoursFromTimes();
         }
      }
   }

   public DateTime? FinishTime
   {
      get => this.finishTime;
      set
      {
         var normalised = this.NormaliseInputTime(value);
         if (this.SetProperty(ref this.finishTime, normalised))
         {
            this.SaveCommand.RaiseCanExecuteChanged();
            if (!this.adjustingInputs)
               this.RecalculateHoursFromTimes();
         }
      }
   }

   public decimal? BreakMinutes
   {
      get => this.breakMinutes;
      set
      {
         // Negative break values are clamped to zero; null stays null and later blocks saving.
         decimal? normalised = value.HasValue
            ? System.Math.Max(0m, value.Value)
            : null;
         if (this.SetProperty(ref this.breakMinutes, normalised))
         {
            this.SaveCommand.RaiseCanExecuteChanged();
            if (!this.adjustingInputs)
               this.RecalculateHoursFromTimes();
         }
      }
   }

   public decimal? WorkHours
   {
      get => this.workHours;
      set
      {
         decimal? normalised = value.HasValue
            ? System.Math.Max(0m, value.Value)
            : null;
         // Stops when the value is unchanged or when RecalculateHoursFromTimes set it, so derived
         // hours never rewrite the finish time.
         if (!this.SetProperty(ref this.workHours, normalised) ||
             this.adjustingInputs)
            return;

         this.adjustingInputs = true;
         try
         {
            // Finish is start plus hours plus break; start 07:00, 8 hours and 30 minutes of break
            // give 15:30. The FinishTime setter then moves the time onto the work date, and it
            // does not recompute hours because adjustingInputs is set.
            this.FinishTime = this.StartTime.HasValue && this.WorkHours.HasValue
               ? this.StartTime.Value.AddHours((double)(this.WorkHours.Value +
                  (this.BreakMinutes ?? 0m) / 60m))
               : null;
         }
         catch (System.Exception ex) when (
            ex is OverflowException or ArgumentOutOfRangeException)
         {
            // A finish past the DateTime range is dropped and flagged rather than kept.
            this.inputDataWasIgnored = true;
            this.FinishTime = null;
         }
         this.adjustingInputs = false;
         // Hours were entered directly, so only the results are refreshed.
         this.Recalculate();
      }
   }

   public MiniPieceRatePayableMeasure? SelectedPayableMeasure
   {
      get => this.selectedPayableMeasure;
      set
      {
         if (this.SetProperty(ref this.selectedPayableMeasure, value))
            this.Recalculate();
      }
   }

   public int WorkerCount { get; private set; }
   public decimal? TotalQuantity { get; private set; }
   public decimal? TotalHours { get; private set; }
   public decimal? TargetOutput { get; private set; }
   /// <summary>
   /// The fallback name fills the status text when no measure is selected.
   /// </summary>
   public string PayableMeasureName => this.SelectedPayableMeasure?.Name ?? "quantity";
   public string? Status
   {
      get => this.status;
      private set => this.SetProperty(ref this.status, value);
   }
   /// <summary>
   /// A null TargetOutput makes the lifted comparison false.
   /// </summary>
   public bool HasCalculation =>
      this.TargetOutput > 0m && this.PieceRates.Count > 0;
   public bool IsSaving
   {
      get => this.isSaving;
      private set => this.SetProperty(ref this.isSaving, value);
   }

   public Task LoadSession(
      ISessionStats? selectedSession,
      IEnumerable<PerfWorkerPay> records)
   {
      // The session must be stored before the times are set, because NormaliseInputTime reads its
      // work date.
      this.session = selectedSession;
      // Null records become an empty array.
      this.perfRecords = records?.ToArray() ?? System.Array.Empty<PerfWorkerPay>();
      this.calculator = this.perfRecords
         .Select(record => record?.Calculator)
         .OfType<HortAward2022>()
         .FirstOrDefault();
      // LoadPayableMeasures and ResolveTime may set this flag again. Setting the selected measure
      // inside LoadPayableMeasures triggers an early Recalculate that still uses the previous
      // times.
      this.inputDataWasIgnored = false;
      this.LoadPayableMeasures();

      // The inputs are assigned under the guard so that hours are computed once afterwards, not
      // after each assignment.
      this.adjustingInputs = true;
      this.StartTime = this.ResolveTime(
         this.configuration.StartTimeSource,
         this.configuration.StartTimeAggregation,
         true);
      this.FinishTime = this.ResolveTime(
         this.configuration.FinishTimeSource,
         this.configuration.FinishTimeAggregation,
         false);
      // Unless the break is taken from worker times, it stays null, and CanExecuteSave then
      // refuses to save until a break is entered.
      this.BreakMinutes = this.configuration.BreakTimeSource == MiniPieceRateBreakSource.WorkerTimesMedian
         ? this.MedianBreakMinutes()
         : null;
      this.adjustingInputs = false;
      this.RecalculateHoursFromTimes();
      this.SaveCommand.RaiseCanExecuteChanged();
      return Task.CompletedTask;
   }

   public void Clear()
   {
      this.session = null;
      this.perfRecords = System.Array.Empty<PerfWorkerPay>();
      this.calculator = null;
      // None of these assignments recomputes anything, and the WorkHours setter returns early.
      this.adjustingInputs = true;
      this.StartTime = null;
      this.FinishTime = null;
      this.BreakMinutes = null;
      this.WorkHours = null;
      this.adjustingInputs = false;
      this.PayableMeasures.Clear();
      this.PieceRates.Clear();
      // This may run Recalculate and set a status message; the assignment to Status below
      // overwrites it.
      this.SelectedPayableMeasure = null;
      // These properties raise no change events themselves, so RaiseResultsChanged below publishes
      // them.
      this.WorkerCount = 0;
      this.TotalQuantity = null;
      this.TotalHours = null;
      this.TargetOutput = null;
      this.Status = null;
      this.inputDataWasIgnored = false;
      this.calculationDataWasIgnored = false;
      this.IsSaving = false;
      this.RaiseResultsChanged();
      this.SaveCommand.RaiseCanExecuteChanged();
   }

   /// <summary>
   /// The command handler cannot return a Task; SaveAsync reports most failures through Status.
   /// </summary>
   private async void ExecuteSave()
   {
      await this.SaveAsync();
   }

   /// <summary>
   /// Saving needs a message stream, a session with an id, and all three inputs present.
   /// </summary>
   private bool CanExecuteSave()
   {
      return !this.IsSaving &&
             this.messageStream != null &&
             this.session?.SessionId != null &&
             this.StartTime.HasValue &&
             this.FinishTime.HasValue &&
             this.BreakMinutes.HasValue &&
             this.BreakMinutes.Value >= 0m;
   }

   internal async Task SaveAsync()
   {
      if (!this.CanExecuteSave())
      {
         this.Status = "Enter valid start, finish and break values before saving.";
         return;
      }

      // The command stays disabled while awaiting, so a second save cannot start.
      this.IsSaving = true;
      this.SaveCommand.RaiseCanExecuteChanged();
      try
      {
         // The session is captured before the awaits, so later reloads do not change the id being
         // saved.
         var savedSession = this.session!;
         var sessionId = savedSession.SessionId!.Value;
         var start = this.StartTime!.Value;
         // A finish earlier than the start is sent as the next day: start 22:00 and finish 06:00
         // save 06:00 on the following day.
         var finish = EffectiveFinishTime(start, this.FinishTime!.Value);
         var savedBreakMinutes = this.BreakMinutes!.Value;

         var timeCommand = new SetSessionTimeCommand(
            Guid.NewGuid(),
            sessionId,
            start,
            finish);
         var timeResult = await this.messageStream!.SendAsync(timeCommand);
         if (!timeResult.Success)
         {
            this.Status = $"Could not save session times: {timeResult.Message}";
            return;
         }

         var lunchCommand = new SetSessionLunchCommand(
            Guid.NewGuid(),
            sessionId,
            (float)(savedBreakMinutes / 60m));
         var lunchResult = await this.messageStream.SendAsync(lunchCommand);
         // The time command has already succeeded, so a failure here leaves the times saved
         // without the break.
         if (!lunchResult.Success)
         {
            this.Status =
               $"Session times were saved, but lunch could not be saved: {lunchResult.Message}";
            return;
         }

         // Success clears the status only if the same session is still loaded.
         if (ReferenceEquals(this.session, savedSession))
            this.Status = null;
      }
      catch (Exception ex)
      {
         this.Status = $"Could not save calculator inputs: {ex.Message}";
      }
      finally
      {
         this.IsSaving = false;
         this.SaveCommand.RaiseCanExecuteChanged();
      }
   }

   /// <summary>
   /// Rolls the finish over by at most one day.
   /// </summary>
   private static DateTime EffectiveFinishTime(DateTime start, DateTime finish)
   {
      return finish < start ? finish.AddDays(1) : finish;
   }

   private void LoadPayableMeasures()
   {
      this.PayableMeasures.Clear();
      var variants = this.SafeSessionVariants();
      // Pay-by codes 0, 1 and 2 are checked. A measure is added only when a variant or a worker
      // has a positive quantity for that code.
      for (var payBy = 0; payBy <= 2; payBy++)
      {
         string? variantName = null;
         try
         {
            // Picks the most frequent variant name for the code. GroupBy keeps first-seen order
            // and OrderByDescending is stable, so with counts tied 2–2 the name seen first wins.
            variantName = variants.Where(variant =>
                  variant is not null &&
                  variant.PayById == payBy &&
                  !string.IsNullOrWhiteSpace(variant.Name))
               .GroupBy(variant => variant.Name)
               .OrderByDescending(group => group.Count())
               .Select(group => group.Key)
               .FirstOrDefault();
         }
         catch (Exception ex) when (IsBadDataException(ex))
         {
            this.inputDataWasIgnored = true;
         }

         if (HasPositiveVariant(variants, payBy) ||
             this.HasPositiveWorkerQuantity(payBy))
         {
            this.PayableMeasures.Add(new MiniPieceRatePayableMeasure(
               payBy,
               variantName ?? (payBy == 0 ? "kg" : payBy == 1 ? "outer" : "inner")));
         }
      }

      // Prefers the configured pay-by code, then the first measure, and otherwise null. Setting it
      // runs Recalculate.
      this.SelectedPayableMeasure =
         this.PayableMeasures.FirstOrDefault(measure => measure.PayBy ==
            (int)this.configuration.PayBy) ??
         this.PayableMeasures.FirstOrDefault();
   }

   private PayVariantQuantity[] SafeSessionVariants()
   {
      try
      {
         // Flattens every unit's pay variants and skips null units and null variants. Bad data
         // yields an empty set and sets the flag.
         return (this.session?.GetUnits() ?? Array.Empty<ISessionStatsUnit>())
            .Where(unit => unit is not null)
            .SelectMany(unit => unit.PayVariants ?? Array.Empty<PayVariantQuantity>())
            .Where(variant => variant is not null)
            .ToArray();
      }
      catch (Exception ex) when (IsBadDataException(ex))
      {
         this.inputDataWasIgnored = true;
         return Array.Empty<PayVariantQuantity>();
      }
   }

   private bool HasPositiveWorkerQuantity(int payBy)
   {
      foreach (var record in this.perfRecords)
      {
         try
         {
            // A missing Perf gives null, and null > 0 is false, so such records count as having no
            // quantity.
            if (record?.Perf?.GetQty(payBy) > 0m)
               return true;
         }
         catch (Exception ex) when (IsBadDataException(ex))
         {
            this.inputDataWasIgnored = true;
         }
      }
      return false;
   }

   internal static bool HasPositiveVariant(
      IEnumerable<PayVariantQuantity>? variants,
      int payBy)
   {
      return (variants ?? Array.Empty<PayVariantQuantity>())
         .Any(variant => variant is not null &&
                         variant.PayById == payBy &&
                         variant.Quantity > 0m);
   }

   private DateTime? ResolveTime(
      MiniPieceRateTimeSource source,
      MiniPieceRateTimeAggregation aggregation,
      bool start)
   {
      var wasIgnored = false;
      var value = PerformanceTimeInputResolver.Resolve(
         this.session,
         this.perfRecords,
         source,
         aggregation,
         start,
         out wasIgnored);
      // OR-ing keeps any flag already raised by earlier steps.
      this.inputDataWasIgnored |= wasIgnored;
      return value;
   }

   private void RecalculateHoursFromTimes()
   {
      this.adjustingInputs = true;
      // Hours are computed without re-deriving the finish, because the guard makes the WorkHours
      // setter return early.
      if (!this.StartTime.HasValue || !this.FinishTime.HasValue)
      {
         this.WorkHours = null;
      }
      else
      {
         DateTime finish = this.FinishTime.Value;
         // Overnight shifts roll forward: start 22:00, finish 06:00 and a 30 minute break give 8 −
         // 0.5 = 7.5 hours. Equal times give zero hours, not 24.
         if (finish < this.StartTime.Value)
            finish = finish.AddDays(1);

         // A break longer than the span clamps hours to zero.
         this.WorkHours = Math.Max(0m,
            (decimal)(finish - this.StartTime.Value).TotalHours -
            (this.BreakMinutes ?? 0m) / 60m);
      }
      this.adjustingInputs = false;
      this.Recalculate();
   }

   private void Recalculate()
   {
      this.PieceRates.Clear();
      this.calculationDataWasIgnored = false;
      // Example: 4 eligible workers at 7.5 hours give 30 worker-hours; with 600 kg, the target is
      // 20 kg per hour.
      var workers = this.EligibleWorkers().ToArray();
      this.WorkerCount = workers.Length;
      this.TotalQuantity = this.SelectedPayableMeasure is null
         ? null
         : this.SafeQuantitySum(workers, this.SelectedPayableMeasure.PayBy);
      this.TotalHours = this.WorkHours.HasValue
         ? this.SafeMultiply(this.WorkerCount, this.WorkHours.Value)
         : null;
      // Null or zero hours leave the target null instead of dividing.
      this.TargetOutput = this.TotalHours.GetValueOrDefault() > 0m
         ? this.SafeDivide(this.TotalQuantity, this.TotalHours)
         : null;

      // The first failing check sets the status, so later checks only run once the earlier ones
      // pass.
      if (this.calculator == null)
      {
         this.Status = this.perfRecords.Length == 0
            ? "No worker performance is available."
            : "This calculator requires HortAward2022.";
      }
      else if (this.WorkerCount == 0)
      {
         this.Status = "No eligible piece workers are available for this session.";
      }
      else if (this.SelectedPayableMeasure is null)
      {
         this.Status = "No payable measure with a positive quantity is available for this session.";
      }
      else if (!this.WorkHours.HasValue)
      {
         this.Status = "Enter start and finish times, or enter work hours directly.";
      }
      else if (!this.TargetOutput.HasValue || this.TargetOutput.Value <= 0m)
      {
         this.Status = $"No {this.PayableMeasureName} target can be calculated from these inputs.";
      }
      else
      {
         // Workers whose rate lookup fails are left out of the rows but still count in WorkerCount
         // and the totals. Rows are sorted by rate, lowest first.
         foreach (var rate in this.SafeHourlyRateWorkers(workers)
            .GroupBy(item => item.HourlyRate)
            .OrderBy(group => group.Key))
         {
            // Each row's piece rate is the hourly rate times the award factor, divided by the
            // target. For example, 30 × the factor ÷ 20 per hour.
            var workingHourlyRate = this.SafeMultiply(rate.Key, HortAward2022.PieceRateFactor);
            this.PieceRates.Add(new MiniPieceRateResultRow(
               this.PayConditionName(rate.Key),
               rate.Count(),
               rate.Key,
               workingHourlyRate,
               this.SafeDivide(workingHourlyRate, this.TargetOutput)));
         }
         this.Status = null;
      }

      // The note is added only to an existing message. A successful calculation has no status, so
      // no note is shown.
      if ((this.inputDataWasIgnored || this.calculationDataWasIgnored) &&
          !string.IsNullOrWhiteSpace(this.Status))
      {
         this.Status += " Some unusable data was ignored.";
      }
      this.RaiseResultsChanged();
   }

   private string PayConditionName(decimal hourlyRate)
   {
      // Exact decimal comparison; if two levels are equal, the first check wins. Other rates are
      // shown as "$x.xx/hr".
      if (hourlyRate == this.calculator!.CasualLevel1)
         return "Casual Lvl 1";
      if (hourlyRate == this.calculator.PermanentLevel1)
         return "Permanent Lvl 1";
      if (hourlyRate == this.calculator.ReferenceHourlyRate)
         return "Reference rate";
      return $"${hourlyRate:0.00}/hr";
   }

   private DateTime? NormaliseInputTime(DateTime? value)
   {
      if (!value.HasValue || this.session == null)
         return value;
      return this.session.WorkDate.Date.Add(value.Value.TimeOfDay);
   }

   internal static DateTime? Aggregate(
      IEnumerable<DateTime> values,
      MiniPieceRateTimeAggregation aggregation)
   {
      // Values are sorted first, so First and Last are the earliest and latest, and the median can
      // be taken by position.
      var ordered = (values ?? Array.Empty<DateTime>()).OrderBy(value => value).ToArray();
      if (ordered.Length == 0)
         return null;

      return aggregation switch
      {
         MiniPieceRateTimeAggregation.Average => new DateTime(
            (long)ordered.Average(value => (decimal)value.Ticks),
            ordered[0].Kind),
         MiniPieceRateTimeAggregation.First => ordered[0],
         MiniPieceRateTimeAggregation.Last => ordered[^1],
         _ => ordered.Length % 2 == 1
            ? ordered[ordered.Length / 2]
            : new DateTime(
               ordered[ordered.Length / 2 - 1].Ticks / 2 +
               ordered[ordered.Length / 2].Ticks / 2,
               ordered[0].Kind)
      };
   }

   internal static decimal? Median(IEnumerable<decimal> values)
   {
      var ordered = (values ?? Array.Empty<decimal>()).OrderBy(value => value).ToArray();
      if (ordered.Length == 0)
         return null;

      // For an even count, the two middle values are averaged: 0.25 and 0.5 give 0.375.
      return ordered.Length % 2 == 1
         ? ordered[ordered.Length / 2]
         : ordered[ordered.Length / 2 - 1] / 2m + ordered[ordered.Length / 2] / 2m;
   }

   /// <summary>
   /// Enumerated lazily, so the flag is set while Median consumes the values. Only records with at
   /// least one time entry contribute, and negative lunch values count as zero.
   /// </summary>
   private IEnumerable<decimal> SafeLunchValues()
   {
      foreach (var record in this.perfRecords)
      {
         decimal? lunchHours = null;
         try
         {
            if (record?.Perf?.Times?.Any() == true)
               lunchHours = Math.Max(0m, record.Perf.LunchTime);
         }
         catch (Exception ex) when (IsBadDataException(ex))
         {
            this.inputDataWasIgnored = true;
         }

         if (lunchHours.HasValue)
            yield return lunchHours.Value;
      }
   }

   private decimal? MedianBreakMinutes()
   {
      var medianHours = Median(this.SafeLunchValues());
      if (!medianHours.HasValue)
         return null;

      try
      {
         // Lunch values are in hours, so the median is converted to minutes.
         return medianHours.Value * 60m;
      }
      catch (OverflowException)
      {
         this.inputDataWasIgnored = true;
         return null;
      }
   }

   /// <summary>
   /// Eligibility is checked one worker at a time, so a record that throws drops only that worker.
   /// </summary>
   private IEnumerable<IPerfWorker> EligibleWorkers()
   {
      if (this.calculator == null)
         yield break;

      foreach (var record in this.perfRecords)
      {
         IPerfWorker? worker = null;
         try
         {
            var candidate = record?.Perf;
            if (candidate != null &&
                this.calculator.ApplyPieceRateEligibilityFilter(
                   new[] { candidate }).Any())
            {
               worker = candidate;
            }
         }
         catch (Exception ex) when (IsBadDataException(ex))
         {
            this.calculationDataWasIgnored = true;
         }

         if (worker != null)
            yield return worker;
      }
   }

   private IEnumerable<(IPerfWorker Worker, decimal HourlyRate)> SafeHourlyRateWorkers(
      IEnumerable<IPerfWorker> workers)
   {
      foreach (var worker in workers)
      {
         decimal? hourlyRate = null;
         try
         {
            // A throwing lookup skips only that worker.
            hourlyRate = this.calculator!.GetHourlyRateForPieceRateRatio(worker);
         }
         catch (Exception ex) when (IsBadDataException(ex))
         {
            this.calculationDataWasIgnored = true;
         }

         if (hourlyRate.HasValue)
            yield return (worker, hourlyRate.Value);
      }
   }

   private decimal SafeQuantitySum(IEnumerable<IPerfWorker> workers, int payBy)
   {
      decimal total = 0m;
      foreach (var worker in workers)
      {
         try
         {
            // A failing quantity is skipped and the running total continues.
            total += worker.GetQty(payBy);
         }
         catch (Exception ex) when (IsBadDataException(ex))
         {
            this.calculationDataWasIgnored = true;
         }
      }
      return total;
   }

   private decimal? SafeMultiply(decimal left, decimal right)
   {
      try
      {
         return left * right;
      }
      catch (OverflowException)
      {
         this.calculationDataWasIgnored = true;
         return null;
      }
   }

   private decimal? SafeDivide(decimal? numerator, decimal? denominator)
   {
      // A null input or a zero denominator gives null instead of throwing.
      if (!numerator.HasValue || !denominator.HasValue || denominator == 0m)
         return null;
      try
      {
         return numerator.Value / denominator.Value;
      }
      catch (OverflowException)
      {
         this.calculationDataWasIgnored = true;
         return null;
      }
   }

   /// <summary>
   /// Exceptions in these families are treated as unusable data and flagged; any other exception
   /// propagates.
   /// </summary>
   private static bool IsBadDataException(Exception ex)
   {
      return ex is ArithmeticException or
         ArgumentException or
         InvalidOperationException or
         NullReferenceException or
         IndexOutOfRangeException or
         FormatException or
         System.Collections.Generic.KeyNotFoundException;
   }

   /// <summary>
   /// The result properties have plain private setters, so their change events are raised together
   /// here.
   /// </summary>
   private void RaiseResultsChanged()
   {
      this.RaisePropertyChanged(nameof(this.WorkerCount));
      this.RaisePropertyChanged(nameof(this.TotalQuantity));
      this.RaisePropertyChanged(nameof(this.TotalHours));
      this.RaisePropertyChanged(nameof(this.TargetOutput));
      this.RaisePropertyChanged(nameof(this.PayableMeasureName));
      this.RaisePropertyChanged(nameof(this.HasCalculation));
   }
}
