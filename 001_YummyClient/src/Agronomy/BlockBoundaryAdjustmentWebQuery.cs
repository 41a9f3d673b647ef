using System;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Yummy.Agronomy;
using Yummy.Logging;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Agronomy
{
	/// <summary>
	/// Read-only query for the boundary preview endpoint. This call does not create a sync backlog
	/// message and does not mutate local agronomy data.
	/// </summary>
	public sealed class BlockBoundaryAdjustmentWebQuery
	{
		private readonly YummyWebApiClient webapi;
		private readonly ILoggerFacade logger;

		public BlockBoundaryAdjustmentWebQuery(YummyWebApiClient webapi, ILoggerFacade logger)
		{
			this.webapi = webapi;
			this.logger = logger;
		}

		/// <summary>
		/// Only the date part of proposedBoundary goes into the path, so two proposals on the same
		/// day send the same request.
		/// </summary>
		public async Task<ResultMessage<BlockBoundaryAdjustmentPreview>> GetPreviewAsync(int previousBlockId, int targetBlockId, DateTime proposedBoundary)
		{
			try
			{
				return await webapi.GetExpectResultMessageAsync<BlockBoundaryAdjustmentPreview>(
					$"block/boundary-preview/{previousBlockId}/{targetBlockId}/{proposedBoundary:yyyy-MM-dd}", SerializationMethod.IRI)
					.ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// The logger may be null here. Any exception, including a network failure, comes
				// back as a failed result instead of being thrown.
				logger?.Error(ex);
				return ResultMessage<BlockBoundaryAdjustmentPreview>.Fail(ex.Message);
			}
		}
	}
}
