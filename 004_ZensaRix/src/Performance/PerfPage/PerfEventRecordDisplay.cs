using Yummy.Performance;

namespace ZensaRix.Performance
{
    /// <summary>
    /// One recorded event shown with its session unit. Thing1 is the weight (PayById 0), Thing2
    /// the outer containers (1) and Thing3 the inner ones (2); a quantity the event lacks is null.
    /// </summary>
    public class PerfEventRecordDisplay
    {
        public PerfEventRecordDisplay(IPerfEvent record, ISessionStatsUnit unit)
        {
            Record = record;
            Unit = unit;
        }

        public IPerfEvent Record { get; }
        public ISessionStatsUnit Unit { get; }
        public string UnitName => Record.UnitName;
        public DateTime RecordedAt => Record.RecordedAt;
        public decimal? Thing1Quantity => quantity(0);
        public decimal? Thing2Quantity => quantity(1);
        public decimal? Thing3Quantity => quantity(2);
        public string? Thing2Name => Unit.PayVariants.FirstOrDefault(v => v.PayById == 1)?.Name;

        decimal? quantity(int payById) => Record.Quantities.FirstOrDefault(q => q.PayById == payById)?.Quantity;
    }

    /// <summary>
    /// What the pick record editor is doing: showing the record, or one kind of edit.
    /// </summary>
    public enum PickActionMode
    {
        View,
        EditWeight,
        EditCount,
        EditEmployeeId,
        EditContainerType,
        ConfirmDelete,
    }
}
