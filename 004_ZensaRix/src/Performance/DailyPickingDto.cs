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
        /// One row for each unit of each day's stats.
        /// </summary>
        public static IEnumerable<DailyPickingDto> FromStats(IEnumerable<DailyPickingStats> stats)
            => stats.SelectMany(day => day.UnitStats.Select(u => new DailyPickingDto(day.WorkDate, day.LocationName, day.DivisionCode,
                u.UnitName, u.Rate, u.KgsPicked, u.OutersPicked, u.InnersPicked, u.Cost)));
    }
}
