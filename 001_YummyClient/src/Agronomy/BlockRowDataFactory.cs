/*
 * Builds block-row components for each Create call: a datastore at dbPath and a memory store, both
 * limited by keepWindow, shared by a local query and a sync slave. The query reads what the slave
 * stores. The slave alone also receives a BlockRowWebQuery, the offline limit, the refresh period
 * and the title "Block rows" unless another is passed. Fresh instances are made on every call.
 */
using System;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Client.Sync;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Agronomy
{
public class BlockRowDataFactory : ISimpleDataFactory<BlockRow, int>
{
    private string dbPath;
    private YummyWebApiClient apiClient;
    private Logging.ILoggerFacade logger;
    private TimeSpan maxTimeOffline;
    private TimeSpan refreshPeriod;
    private readonly TimeSpan keepWindow;
    private readonly string thingTitle;
    private BlockRowLocalQuery? localQuery;

    public BlockRowDataFactory(string dbPath, YummyWebApiClient apiClient, Logging.ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, string thingTitle = "Block rows")
    {
        this.dbPath = dbPath;
        this.apiClient = apiClient;
        this.logger = logger;
        this.maxTimeOffline = maxTimeOffline;
        this.refreshPeriod = refreshPeriod;
        this.keepWindow = keepWindow;
        this.thingTitle = thingTitle;
    }

    public (SimpleLocalQuery<BlockRow, int> query, ISyncSlave slave) Create()
    {
        var datastore = new Yummy.Client.DataStore.BlockRowDatastore(dbPath, logger, keepWindow);
        var memcache = new BlockRowMemoryStore(keepWindow);
        var webQry = new BlockRowWebQuery(apiClient, logger);
        // Replaces any query from an earlier Create call.
        localQuery = new BlockRowLocalQuery(datastore, memcache);
        var syncSlave = new BlockRowSyncSlave(datastore, memcache, apiClient, webQry, logger, maxTimeOffline, refreshPeriod, keepWindow, thingTitle);
        return (localQuery, syncSlave);
    }
}
}
