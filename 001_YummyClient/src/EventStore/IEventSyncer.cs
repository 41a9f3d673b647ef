/*
 * Event consumer that syncs between Start and Stop and can sync everything on demand.
 */
using Yummy.Types;

namespace Yummy.Client.EventStore
{
	public interface IEventSyncer: IAsyncMessageConsumer<IYummyEvent>
	{
		int Unsynced { get; }
		DateTimeOffset? EventTimeOfLastSyncedEvent { get; }
		DateTimeOffset? LastSyncTime { get; }
		void Start();
		void Stop();
		Task<ResultMessage> SyncAllNow(bool forceAccess = false);
	}
}
