/*
 * Answers block lookups from the local stores. Each lookup loads every block through the base
 * query and then filters in memory with Block's period or single-date helpers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Types;

namespace Yummy.Client.Agronomy
{
	public class BlockLocalQuery : SimpleLocalQuery<Block, int>, IBlockQuery
	{
		public BlockLocalQuery(IBasicDatastore<Block> datastore, IMemoryStore<Block, int> memstore)
			: base(datastore, memstore)
		{

		}

		public Task<IEnumerable<Block>> GetAll()
		{
			return base.GetAllAsync();
		}
		public async Task<IEnumerable<Block>> GetBlocks(IDateRange range)
		{
			var all = await base.GetAllAsync();
			return Block.FindActiveDuringPeriod(all, range.StartDate, range.EndDate);
		}
		public async Task<IEnumerable<Block>> GetCurrent(DateTime asOfDate)
		{
			var all = await base.GetAllAsync();
			return Block.FindActiveOnDate(all, asOfDate);
		}

		/// <summary>
		/// The season is passed on as a date range, so only its StartDate and EndDate affect the
		/// result.
		/// </summary>
		public Task<IEnumerable<Block>> GetSeason(YummySeason season)
		{
			return GetBlocks(season);
		}
	}
}
