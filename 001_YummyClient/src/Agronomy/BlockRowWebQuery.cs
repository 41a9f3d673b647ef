using Yummy.Agronomy;
using Yummy.Logging;

namespace Yummy.Client.Agronomy
{
	/// <summary>
	/// The server's block rows (the block/row endpoint), as the block row sync pulls them.
	/// </summary>
	public class BlockRowWebQuery(YummyWebApiClient apiClient, ILoggerFacade logger) : BlockPartWebQuery<BlockRow>(apiClient, logger, "block/row");
}
