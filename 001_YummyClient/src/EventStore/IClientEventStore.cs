/*
 * Local store of event records: it consumes events, lists them per aggregate id, marks them
 * synchronised, and takes sync offers for a process id, optionally forcing permission.
 */
using Yummy.Central;
using Yummy.Types;

namespace Yummy.Client.EventStore
{
	public interface IClientEventStore : IAsyncMessageConsumer<IYummyEvent>
	{
		Task Save(EventRecord @event);
		Task<IEnumerable<EventRecord>> GetEventsFor(Guid aggregateId);
		Task MarkAsSynchronised(Guid eventId);
		Task<IEnumerable<EventRecord>> GetUnsynchronisedEvents();
		Task<bool> OfferToSynchronise(int processId, bool forcePermission = false);
	}
}
