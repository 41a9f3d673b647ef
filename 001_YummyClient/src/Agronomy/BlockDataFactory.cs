/*
 * Builds, per Create call, new block components that share storage: a datastore at dbPath and a
 * memory store, both bounded by keepWindow, feed a local query for reads and a sync slave that
 * refreshes them. The sync slave also gets a BlockWebQuery for server pulls, plus the offline
 * limit, refresh period and display title. Calling Create twice yields two independent sets that
 * share no instances.
 */
using System;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Client.Sync;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Agronomy
{
public class BlockDataFactory : ISimpleDataFactory<Block, int>
{
    private string dbPath;
    private YummyWebApiClient apiClient;
    private Logging.ILoggerFacade logger;
    private TimeSpan maxTimeOffline;
    private TimeSpan refreshPeriod;
    private readonly TimeSpan keepWindow;
    private readonly string thingTitle;
    private BlockLocalQuery? localQuery;

    public BlockDataFactory(string dbPath, YummyWebApiClient apiClient, Logging.ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, string thingTitle = "Blocks")
    {
        this.dbPath = dbPath;
        this.apiClient = apiClient;
        this.logger = logger;
        this.maxTimeOffline = maxTimeOffline;
        this.refreshPeriod = refreshPeriod;
        this.keepWindow = keepWindow;
        this.thingTitle = thingTitle;
    }

    public (SimpleLocalQuery<Block, int> query, ISyncSlave slave) Create()
    {
        var datastore = new Yummy.Client.DataStore.BlockDatastore(dbPath, logger, keepWindow);
        var memcache = new BlockMemoryStore(keepWindow);
        var webQry = new BlockWebQuery(apiClient, logger);
        // Reassigned on each Create, so only the latest query is kept in the field.
        localQuery = new BlockLocalQuery(datastore, memcache);
        var syncSlave = new BlockSyncSlave(datastore, memcache, apiClient, webQry, logger, maxTimeOffline, refreshPeriod, keepWindow, thingTitle);
        return (localQuery, syncSlave);
    }
}
}
