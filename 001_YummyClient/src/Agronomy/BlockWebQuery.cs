using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Agronomy;
using Yummy.Logging;
using Yummy.Serialisation;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Agronomy
{
	/// <summary>
	/// The server's blocks (the block endpoint), as the block sync pulls them.
	/// </summary>
	public class BlockWebQuery(YummyWebApiClient apiClient, ILoggerFacade logger) : BlockPartWebQuery<Block>(apiClient, logger, "block");

	/// <summary>
	/// One kind of block record under its endpoint (block, block/row), with the deleted, period, changes and since
	/// reads that BlockCellWebQuery makes for the cells.
	/// </summary>
	public class BlockPartWebQuery<T> : IRegularQuery<T, int>, ITimeframeQuery<T> where T : class
	{
		private readonly string path;
		private readonly YummyWebApiClient webapi;
		private readonly ILoggerFacade logger;

		public BlockPartWebQuery(YummyWebApiClient apiClient, ILoggerFacade logger, string path)
		{
			this.webapi = apiClient;
			this.logger = logger;
			this.path = path;
		}

		public async Task<ResultMessage<IEnumerable<int>>> GetDeletedAsync(DateTimeOffset sinceModifiedTime)
		{
			try
			{

				//IRI IDateTime is serialized with JsonConvert.IsoDateFormat, which has fractional seconds
				//					like this:  		2017-06-07T20:07:00.123
				//However sometimes it falls on a full second, eg. 2017-06-07T20:07:00, and will yield:
				//																bad request: missing fractional seconds.
				//so we include the fractional seconds.
				//When the modifiedTime is requested in another time zone,
				//should not be converted back to UTC, as then we would be out of kilter.
				//for that reason we send the offset, and construct a new DateTimeOffset from the string, and the offset
				return await webapi.GetExpectResultMessageAsync<IEnumerable<int>>($"{path}/deleted/{sinceModifiedTime:yyyy-MM-ddTHH:mm:ss.fff}/{sinceModifiedTime.Offset.TotalHours}", SerializationMethod.IRI);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return ResultMessage<IEnumerable<int>>.Fail(ex.Message);
			}
		}

		public async Task<ResultMessage<IEnumerable<T>>> GetPeriodAsync(DateTime start, DateTime end)
		{
			try
			{
				//IRI IDateTime is serialized with JsonConvert.IsoDateFormat, which has fractional seconds
				//					like this:  		2017-06-07T20:07:00.123
				//However sometimes it falls on a full second, eg. 2017-06-07T20:07:00, and will yield:
				//																bad request: missing fractional seconds.
				//so we include the fractional seconds.
				return await webapi.GetExpectResultMessageAsync<IEnumerable<T>>($"{path}/period/{start:yyyy-MM-ddTHH:mm:ss.fff}/{end:yyyy-MM-ddTHH:mm:ss.fff}", SerializationMethod.IRI);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return ResultMessage<IEnumerable<T>>.Fail(ex.Message);
			}
		}

		public async Task<ResultMessage<IEnumerable<T>>> PullChangesAsync(DateTimeOffset sinceModifiedTime, DateTimeOffset windowStart)
		{
			try
			{
				//IRI IDateTime is serialized with JsonConvert.IsoDateFormat, which has fractional seconds
				//					like this:  		2017-06-07T20:07:00.123
				//However sometimes it falls on a full second, eg. 2017-06-07T20:07:00, and will yield:
				//																bad request: missing fractional seconds.
				//so we include the fractional seconds.
				//When the modifiedTime is requested in another time zone,
				//should not be converted back to UTC, as then we would be out of kilter.
				//for that reason we send the offset, and construct a new DateTimeOffset from the string, and the offset
				return await webapi.GetExpectResultMessageAsync<IEnumerable<T>>($"{path}/pullchanges/{sinceModifiedTime:yyyy-MM-ddTHH:mm:ss.fff}/{sinceModifiedTime.Offset.TotalHours}/{windowStart:yyyy-MM-ddTHH:mm:ss.fff}/{windowStart.Offset.TotalHours}", SerializationMethod.IRI);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return ResultMessage<IEnumerable<T>>.Fail(ex.Message);
			}
		}

		public async Task<ResultMessage<IEnumerable<T>>> PullSinceAsync(DateTimeOffset since)
		{
			try
			{
				//IRI IDateTime is serialized with JsonConvert.IsoDateFormat, which has fractional seconds
				//					like this:  		2017-06-07T20:07:00.123
				//However sometimes it falls on a full second, eg. 2017-06-07T20:07:00, and will yield:
				//																bad request: missing fractional seconds.
				//so we include the fractional seconds.
				return await webapi.GetExpectResultMessageAsync<IEnumerable<T>>($"{path}/since/{since:yyyy-MM-ddTHH:mm:ss.fff}", SerializationMethod.IRI);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return ResultMessage<IEnumerable<T>>.Fail(ex.Message);
			}
		}
	}
}
