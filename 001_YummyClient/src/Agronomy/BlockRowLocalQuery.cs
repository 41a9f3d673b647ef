/*
 * A local block-row query that relies on the base class to read from the datastore and memory
 * store.
 */
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Types;

namespace Yummy.Client.Agronomy
{
	public class BlockRowLocalQuery : SimpleLocalQuery<BlockRow, int>
	{
		public BlockRowLocalQuery(IBasicDatastore<BlockRow> datastore, IMemoryStore<BlockRow, int> memstore)
			: base(datastore, memstore)
		{

		}
	}
}
