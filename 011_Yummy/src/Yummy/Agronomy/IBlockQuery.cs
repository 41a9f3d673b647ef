/*
 * Read-only block queries returning all blocks, the blocks current at a date, a season's blocks,
 * or the blocks within a date range.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Agronomy;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public interface IBlockQuery
    {
        Task<IEnumerable<Block>> GetAll();
        Task<IEnumerable<Block>> GetCurrent(DateTime asOfDate);
        Task<IEnumerable<Block>> GetSeason(YummySeason season);
        Task<IEnumerable<Block>> GetBlocks(IDateRange range);
    }
}
