namespace ZensaRix.Performance
{
    /// <summary>
    /// A unit's picking over a period: the kilograms and trays picked and the average tray weight.
    /// </summary>
    public class PickingUnitStatsVM(string unitName, decimal kgsPicked, decimal? outersPicked)
    {
        public string UnitName { get; } = unitName;
        public decimal KgsPicked { get; } = kgsPicked;
        public decimal? OutersPicked { get; } = outersPicked;

        /// <summary>
        /// Kilograms per tray, e.g. 900 kg over 400 trays gives 2.25; null without trays.
        /// </summary>
        public decimal? TrayAvgWeight => OutersPicked is null or 0 ? null : KgsPicked / OutersPicked;
    }
}
