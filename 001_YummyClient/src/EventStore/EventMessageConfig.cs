using Yummy.Types;

namespace Yummy.Client.EventStore
{
    public class EventMessageConfig
    {
        /// <summary>
        /// Every IYummyEvent published on the stream is saved to the local event store first, then
        /// handed to the syncer, which sends the unsynchronised events on.
        /// </summary>
        public static void RegisterConsumers(IMessageStream m, IClientEventStore eventStore, IEventSyncer syncer)
        {
            m.Subscribe<IYummyEvent>(eventStore);
            m.Subscribe<IYummyEvent>(syncer);
        }
    }
}
