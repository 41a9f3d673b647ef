/*
 * Extends the session header with hours, averages, pay totals and piece-rate figures for the
 * loaded workers. LoadSession sets the blurb and the payable variant name, and LoadPerformance
 * passes that name to the calculator, so the session must be loaded before performance.
 * LoadPerformance fills the worker totals first. Given a calculator and at least one record, it
 * then works out a fair price per unit for one filtered set of workers and for a second,
 * piece-rate-eligible set. Recalculate derives cost figures from the current worker collection and
 * runs after every load or clear.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Yummy.App;
using Yummy.List;
using Yummy.Performance;

namespace ZensaRix.Performance;

public class HeaderStatsViewModel : Yummy.Types.BindableBase, IPerfSessionHeader
{
    private readonly IAppSettingsQuery settingsQuery;

    /// <summary>
    /// Parameterless form with the fixed title Pick; settingsQuery stays null.
    /// </summary>
    public HeaderStatsViewModel()
    {
        Title = "Pick";
    }

    public HeaderStatsViewModel(string title, IAppSettingsQuery settingsQuery)
    {
        Title = title;
        this.settingsQuery = settingsQuery;

    }
    
    public string Title { get; set; }

    public string HeaderBlurb { get; private set; }
    public ISessionStats SelectedSession { get; private set; }

    public decimal? TotalCost { get; private set; }


    public decimal? UnitCost { get; private set; }
    public decimal? TopUp { get; private set; }

    public string PayableVariantName { get; private set; }

    public decimal? TargetHourlyRate { get; private set; }

    public int? TotalWorkers { get; private set; }
    public decimal? TotalQty { get; private set; }
    public decimal? TotalHours { get; private set; }
    public decimal? TotalAvgHours { get; private set; }
    public decimal? AvgUnitsPerHour { get; private set; }

    public int? XpWorkers { get; private set; }
    public decimal? XpQty { get; private set; }
    public decimal? XpHours { get; private set; }
    public decimal? XpAvgHours { get; private set; }
    public decimal? XpUnitsPerHour { get; private set; }
    public decimal? FairPricePerUnit { get; private set; }

    public decimal? RateForAll { get; private set; }

    public ObservableCollection<PerfWorkerPay> PerfWorkers { get; private set; } =
        new ObservableCollection<PerfWorkerPay>();

    public ObservableCollection<WorkSessionUnit> WorkUnitTotals { get; private set; } =
        new ObservableCollection<WorkSessionUnit>();

    
    
    /// <summary>
    /// Calls Clear first, so any loaded workers and computed figures are discarded before the new
    /// session's blurb and payable variant name are set.
    /// </summary>
    public void LoadSession(ISessionStats? session)
    {
        Clear();
        SelectedSession = session;

        if (session == null)
        {
            HeaderBlurb = "No session selected";
        }
        else if (!string.IsNullOrEmpty(session.SessionTitle))
        {
            HeaderBlurb = $"{session.ActivityName} {session.DivisionName} ({session.SessionTitle}) at {session.LocationName}, {session.WorkDate:dddd MMM d}";
        }
        else
        {
            HeaderBlurb =
                $"{session.ActivityName} {PunnetType.Pluralise(session.DivisionName)} at {session.LocationName}, {session.WorkDate:dddd MMM d}";
        }

        if (SelectedSession is WorkSessionVM sessionVM)
        {
            PayableVariantName = sessionVM.PayableVariantName;
        }
        else
        {
            PayableVariantName = "Quantity";
        }

        raise();
        Recalculate();
    }

    public void LoadPerformance(IEnumerable<PerfWorkerPay> perfRecords, HortAward2022 calculator)
    {

        
        // A null sequence is treated as empty and null entries are dropped. Copying to an array
        // means the counts and sums below all read the same items.
        var records = (perfRecords ?? Enumerable.Empty<PerfWorkerPay>()).Where(record =>  record is not null).ToArray();

        PerfWorkers.Clear();
        foreach (var record in records)
        {
            PerfWorkers.Add(record);
        }

        TotalWorkers = records.Length;
        TotalQty = records.Sum(a => a.Perf.PayableQty);
        TotalHours = (decimal)records.Sum(a => a.Perf.HoursWorked);
        
        // Averages become null rather than dividing by zero: 4 workers with 30 total hours give
        // TotalAvgHours 7.5, and 120 units over those 30 hours give AvgUnitsPerHour 4.
        TotalAvgHours = TotalWorkers is null or  0 ? null: TotalHours / TotalWorkers;
        AvgUnitsPerHour = TotalHours is null or <= 0 ? null : TotalQty / TotalHours;

        // Calculator results are reset first, so the early return below leaves them null instead
        // of showing figures from an earlier load.
        XpWorkers = null;
        XpQty = null;
        XpHours = null;
        XpAvgHours = null;
        XpUnitsPerHour = null;
        TargetHourlyRate = null;
        FairPricePerUnit = null;
        RateForAll = null;

        if (calculator is null || records.Length == 0)
        {
            raise();
            Recalculate();
            return;
        }

        // Runs two calculations over the same records. The subset kept by ApplyFilter feeds the Xp
        // figures and the fair price. The subset kept by ApplyPieceRateEligibilityFilter feeds
        // RateForAll.
        var eligibleCalculation = calculator.CalculateRate(calculator.ApplyFilter(records.Select(a => a.Perf)), PayableVariantName);
        var everyoneCalculation = calculator.CalculateRate(
            calculator.ApplyPieceRateEligibilityFilter(records.Select(a => a.Perf)),
            PayableVariantName);

        XpWorkers = eligibleCalculation.WorkerCount;
        XpQty = eligibleCalculation.Quantity;
        XpHours = eligibleCalculation.Hours;
        // Guards against an empty eligible set, which would otherwise divide by zero.
        XpAvgHours = eligibleCalculation.WorkerCount == 0 ? null : eligibleCalculation.Hours / eligibleCalculation.WorkerCount;
        XpUnitsPerHour = eligibleCalculation.UnitsPerHour;
        // The target rate is the calculator's reference hourly rate scaled by PieceRateFactor; the
        // same product is the target passed to both price-per-unit calculations.
        TargetHourlyRate = calculator.ReferenceHourlyRate * HortAward2022.PieceRateFactor;
        FairPricePerUnit = eligibleCalculation.GetPricePerUnit(calculator.ReferenceHourlyRate * HortAward2022.PieceRateFactor);
        RateForAll = everyoneCalculation.GetPricePerUnit(calculator.ReferenceHourlyRate * HortAward2022.PieceRateFactor);

        raise();
        Recalculate();
    }

    /// <summary>
    /// Resets every figure to null and the variant name to Quantity; Title and HeaderBlurb keep
    /// their values.
    /// </summary>
    public void Clear()
    {
        SelectedSession = null;
        PerfWorkers.Clear();

        PayableVariantName = "Quantity";
        TotalWorkers = null;
        TotalQty = null;
        TotalHours = null;
        TotalAvgHours = null;
        AvgUnitsPerHour = null;

        XpWorkers = null;
        XpQty = null;
        XpHours = null;
        XpAvgHours = null;
        XpUnitsPerHour = null;
        TargetHourlyRate = null;
        FairPricePerUnit = null;
        RateForAll = null;
        raise();
        Recalculate();
    }


    void raise()
    {
        RaisePropertyChanged(nameof(HeaderBlurb));
        RaisePropertyChanged(nameof(SelectedSession));
        RaisePropertyChanged(nameof(PayableVariantName));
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
        RaisePropertyChanged(nameof(TargetHourlyRate));
        RaisePropertyChanged(nameof(FairPricePerUnit));
        RaisePropertyChanged(nameof(RateForAll));
    }

    /// <summary>
    /// Works from PerfWorkers rather than the loaded records. With 900 total pay over 300 units,
    /// UnitCost is 3. A zero quantity gives null, and a null TotalQty also yields null through
    /// lifted division.
    /// </summary>
    public void Recalculate()
    {
        TotalCost = PerfWorkers.Sum(a => a.Pay);
        UnitCost = TotalQty == 0 ? null : TotalCost / TotalQty;
        TopUp = PerfWorkers.Sum(a => a.TopUp);

        RaisePropertyChanged(nameof(TotalCost));
        RaisePropertyChanged(nameof(UnitCost));
        RaisePropertyChanged(nameof(TopUp));
    }
}
