using Yummy.Picking;

namespace ZensaRix.Performance
{
    /// <summary>
    /// One row of the daily picking grid: a day's picking of one unit at one location and division.
    /// </summary>
    public record DailyPickingDto(DateTime WorkDate, string LocationName, string DivisionCode, string UnitName,
        decimal? Rate, decimal KgsPicked, decimal OutersPicked, decimal InnersPicked, decimal Cost)
    {
        /// <summary>
        /// One row for each unit of each day's stats. The rate is the day's cost per kilogram
        /// picked, e.g. 450 over 600 kg gives 0.75; null when nothing was picked.
        /// </summary>
        public static IEnumerable<DailyPickingDto> FromStats(IEnumerable<DailyPickingStats> stats)
            => stats.SelectMany(day => day.UnitStats.Select(u => new DailyPickingDto(day.WorkDate, day.LocationName, day.DivisionCode,
                u.UnitName, u.KgsPicked == 0 ? null : u.Cost / u.KgsPicked, u.KgsPicked, u.OutersPicked, u.InnersPicked, u.Cost)));
    }
}
