/*
 * Declares the band kinds and read statuses for season windows, plus a read-only production query.
 * The query returns field and block-unit production per day, either for a whole season or for a
 * start and end date within it. It also returns season-window reads, either whole or as a single
 * band.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Packing;
using Yummy.Picking;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public enum SeasonWindowBandKind
    {
        ColdHistory,
        WarmRecent,
        HotToday,
    }

    public enum HarvestSeasonWindowReadStatus
    {
        Fresh,
        Stale,
        Assembling,
    }

    /// <summary>
    /// Queries that return agronomic data. No writes.
    /// </summary>
    public interface IProductionQuery
    {
        Task<IEnumerable<FieldProductionDay>> GetFieldProductionAsync(YummySeason season);
        Task<IEnumerable<FieldProductionDay>> GetFieldProductionAsync(YummySeason season, DateTime startDate, DateTime endDate);
        Task<HarvestSeasonWindowRead> GetHarvestSeasonWindowAsync(YummySeason season);

        /// <summary>
        /// The band kind picks which of the three bands comes back; refresh defaults to false.
        /// </summary>
        Task<HarvestSeasonWindowBand> GetHarvestSeasonWindowBandAsync(
            YummySeason season,
            SeasonWindowBandKind kind,
            bool refresh = false);

        Task<BlockUnitProductionSeasonWindowRead> GetBlockUnitProductionSeasonWindowAsync(
            YummySeason season);

        /// <summary>
        /// Mirrors the harvest band read for block-unit production, with the same kind and refresh
        /// arguments.
        /// </summary>
        Task<BlockUnitProductionSeasonWindowBand> GetBlockUnitProductionSeasonWindowBandAsync(
            YummySeason season,
            SeasonWindowBandKind kind,
            bool refresh = false);

        Task<IEnumerable<BlockUnitProductionDay>> GetBlockUnitProductionAsync(YummySeason season);
        Task<IEnumerable<BlockUnitProductionDay>> GetBlockUnitProductionAsync(YummySeason season, DateTime startDate, DateTime endDate);
    }
}
