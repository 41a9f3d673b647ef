/*
 * Exposes a pool of ints, a nullable next-number grab and an EnsurePlenty call returning a result,
 * and consumes PalletPackedEvent messages.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Packing;
using Yummy.Types;

namespace Yummy.Central;

public interface IClientCentralPalletNumberStore : IAsyncMessageConsumer<PalletPackedEvent>
{
	int? GrabNextCentralPalletNumber();

	Task<ResultMessage> EnsurePlenty();

	IEnumerable<int> Pool { get; }
}
