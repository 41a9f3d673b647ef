using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Types;

namespace Yummy.Performance;

/// <summary>
/// A unit of work produced in a session (all workers together): its quantities in each pay
/// variant, and its cost once priced, paid on the variant chosen by PayBy.
/// </summary>
public class WorkSessionUnit(int unitId, string? unitName, PayVariantQuantity[] payVariants, int payBy, decimal? Cost) : ISessionStatsUnit
{
    private readonly decimal? cost = Cost;

    public int UnitId { get; private set; } = unitId;
    public string? UnitName { get; private set; } = unitName;
    public PayVariantQuantity[] PayVariants { get; private set; } = payVariants;
    public int PayBy { get; private set; } = payBy;

    /// <summary>
    /// The cost per payable unit; null while unpriced or with nothing payable.
    /// </summary>
    public decimal? Rate => PayableQty == 0 ? null : cost / PayableQty;

    public decimal PayableQty => PayVariants.FirstOrDefault(a => a.PayById == PayBy)?.Quantity ?? 0;
    public string? PayableVariantName => PayVariants.FirstOrDefault(a => a.PayById == PayBy)?.Name;
    public decimal Cost => cost ?? 0;

    /// <summary>
    /// Quantities of the same variant (id and name) added together, in the order first met.
    /// </summary>
    public static IEnumerable<PayVariantQuantity> Group(IEnumerable<PayVariantQuantity> variants)
        => variants.GroupBy(a => new { a.PayById, a.Name })
            .Select(g => new PayVariantQuantity(g.Key.PayById, g.Key.Name, g.Sum(a => a.Quantity)));

    /// <summary>
    /// Units of the same name become one: quantities and costs added, the smallest id and the first
    /// unit's PayBy kept. The cost stays unpriced when any unit has no rate.
    /// </summary>
    public static IEnumerable<WorkSessionUnit> GroupByUnit(IEnumerable<ISessionStatsUnit> units)
        => units.GroupBy(a => a.UnitName)
            .Select(g => new WorkSessionUnit(
                g.Min(a => a.UnitId),
                g.Key,
                Group(g.SelectMany(a => a.PayVariants)).ToArray(),
                g.First().PayBy,
                g.All(a => a.Rate.HasValue) ? g.Sum(a => a.Cost) : null));
}

public static class WorkSessionUnitExtensions
{
    public static IEnumerable<WorkSessionUnit> GroupByUnit(this IEnumerable<ISessionStatsUnit> units)
        => WorkSessionUnit.GroupByUnit(units);
}

/// <summary>
/// A session unit whose rate is being set: a new rate is announced on RateChanged. BaseRate is
/// the rate approved before for such a session.
/// </summary>
public class WorkSessionUnitVM : BindableBase, ISessionStatsUnit
{
    private readonly Subject<WorkSessionUnitVM> rateChangedSubject = new();
    private decimal? rate;

    public WorkSessionUnitVM(ISessionStatsUnit unit)
    {
        UnitId = unit.UnitId;
        UnitName = unit.UnitName;
        PayVariants = unit.PayVariants;
        PayBy = unit.PayBy;
        rate = unit.Rate;
    }

    public int UnitId { get; private set; }
    public string? UnitName { get; private set; }
    public PayVariantQuantity[] PayVariants { get; private set; }
    public int PayBy { get; private set; }
    public decimal? BaseRate { get; private set; }

    public decimal? Rate
    {
        get => rate;
        set
        {
            if (SetProperty(ref rate, value))
            {
                OnPropertyChanged(nameof(Cost));
                rateChangedSubject.OnNext(this);
            }
        }
    }

    /// <summary>
    /// The rate as typed: text that reads as a number sets Rate, anything else clears it.
    /// </summary>
    public string? RateInput
    {
        get => rate?.ToString("0.00##");
        set
        {
            Rate = decimal.TryParse(value, out var r) ? r : null;
            OnPropertyChanged(nameof(RateInput));
        }
    }

    public IObservable<WorkSessionUnitVM> RateChanged => rateChangedSubject.AsObservable();

    /// <summary>
    /// The session's pay groups priced at this unit's rate, and the group paid as the primary one;
    /// the performance page fills them once a unit is loaded.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<PieceRatePayGroupDisplay> RatioedPayGroups { get; } = new();
    public PieceRatePayGroupDisplay? PrimaryPayGroup { get; set; }

    public decimal PayableQty => PayVariants.FirstOrDefault(a => a.PayById == PayBy)?.Quantity ?? 0;
    public string? PayableVariantName => PayVariants.FirstOrDefault(a => a.PayById == PayBy)?.Name;
    public decimal Cost => (PayableQty * Rate) ?? 0;

    public void SetBaseRate(decimal? baseRate)
    {
        BaseRate = baseRate;
        OnPropertyChanged(nameof(BaseRate));
    }

    /// <summary>
    /// Moves to the next pay variant (after the last, back to the first) keeping the unit's cost,
    /// so the rate becomes cost over the new quantity, rounded to the places given.
    /// </summary>
    public void TogglePayBy(int rounding)
    {
        var i = Array.FindIndex(PayVariants, a => a.PayById == PayBy);
        var next = PayVariants.Length == 0 ? PayBy : PayVariants[(i + 1) % PayVariants.Length].PayById;
        var cost = PayableQty * rate;
        PayBy = next;
        rate = PayableQty == 0 || cost is null ? null : Math.Round(cost.Value / PayableQty, rounding);
        OnPropertyChanged(nameof(PayBy));
        OnPropertyChanged(nameof(Rate));
        OnPropertyChanged(nameof(PayableQty));
        OnPropertyChanged(nameof(PayableVariantName));
    }
}
