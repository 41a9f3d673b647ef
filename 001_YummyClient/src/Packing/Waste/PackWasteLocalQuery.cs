/*
 * Serves pack waste reads through the base query and stores each weighed record, writing to the
 * datastore first and then to the memory store.
 */
using Yummy.Client.DataStore;
using Yummy.Packing.Waste;
using Yummy.Types;

namespace Yummy.Client.Packing.Waste;

public class PackWasteLocalQuery(ISeriousDatastore<PackWaste> datastore, ISeriousMemoryStore<PackWaste, Guid> memstore)
    : SeriousLocalQuery<PackWaste, Guid>(datastore, memstore),
        IAsyncMessageConsumer<PackWasteWeighedEvent>
{
    public async Task ConsumeAsync(IEnvelope<PackWasteWeighedEvent> message)
    {
        var thingToInsert = message.TBody.PackWaste;
        // Wrapped in a one-item collection for InsertManyAsync; if the insert throws, the memory
        // store is not updated.
        await datastore.InsertManyAsync([thingToInsert]);
        memstore.AddOrUpdate(thingToInsert);
    }
}
