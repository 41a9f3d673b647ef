/*
 * A local block-cell query that adds nothing to the base query; it serves reads from the datastore
 * and memory store.
 */
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Types;

namespace Yummy.Client.Agronomy
{
	public class BlockCellLocalQuery : SimpleLocalQuery<BlockCell, int>
	{
		public BlockCellLocalQuery(IBasicDatastore<BlockCell> datastore, IMemoryStore<BlockCell, int> memstore)
			: base(datastore, memstore)
		{

		}
	}
}
