/*
 * Builds the pack waste local query from a database store using keepWindow and a memory store
 * using keepInMemoryWindow. It pairs the query with an EmptySyncSlave and later subscribes it to
 * weigh events. Create must run before RegisterEvents, because localQuery stays null until Create
 * assigns it.
 */
using Yummy.Client.DataStore;
using Yummy.Client.Sync;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Packing.Waste;

public class PackWasteDataFactory(string dbPath, YummyWebApiClient apiClient, Yummy.Logging.ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, TimeSpan keepInMemoryWindow, string thingTitle = "Packing waste")
{
    private readonly string dbPath = dbPath;
    private readonly YummyWebApiClient apiClient =  apiClient;
    private readonly Yummy.Logging.ILoggerFacade logger = logger;
    private readonly TimeSpan maxTimeOffline = maxTimeOffline;
    private readonly TimeSpan refreshPeriod = refreshPeriod;
    private readonly TimeSpan keepWindow = keepWindow;
    private readonly TimeSpan keepInMemoryWindow = keepInMemoryWindow;
    private readonly string thingTitle = thingTitle;
    private PackWasteLocalQuery? localQuery;

    public (SeriousLocalQuery<Yummy.Packing.Waste.PackWaste, Guid>, ISyncSlave) Create()
    {
        var  ds = new PackWasteDatastore(dbPath, logger, keepWindow);
        var  ms = new PackWasteMemoryStore(keepInMemoryWindow);
        // Stored in a field so that RegisterEvents can subscribe this same instance.
        localQuery = new PackWasteLocalQuery(ds, ms);
                var syncSlave = new EmptySyncSlave();

        return (localQuery, syncSlave);
    }
    
    public void RegisterEvents(IMessageStream mediator)
    {
        // Subscribes whichever query the most recent Create call built.
        mediator.Subscribe<Yummy.Packing.Waste.PackWasteWeighedEvent>(localQuery);
    }
}
