/*
 * Builds a fresh set of block-cell data parts on each Create call: a datastore opened at dbPath, a
 * memory store, a web query, a local query and a sync slave. The local query and the sync slave
 * receive the same datastore and memory store instances, so what the slave writes is what the
 * query reads. Both stores and the slave get keepWindow, and only the slave gets the offline
 * limit, refresh period, web query and title.
 */
using System;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Client.Sync;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Agronomy
{
public class BlockCellDataFactory : ISimpleDataFactory<BlockCell, int>
{
    private string dbPath;
    private YummyWebApiClient apiClient;
    private Logging.ILoggerFacade logger;
    private TimeSpan maxTimeOffline;
    private TimeSpan refreshPeriod;
    private readonly TimeSpan keepWindow;
    private readonly string thingTitle;
    private BlockCellLocalQuery? localQuery;

    public BlockCellDataFactory(string dbPath, YummyWebApiClient apiClient, Logging.ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, string thingTitle = "Block cells")
    {
        this.dbPath = dbPath;
        this.apiClient = apiClient;
        this.logger = logger;
        this.maxTimeOffline = maxTimeOffline;
        this.refreshPeriod = refreshPeriod;
        this.keepWindow = keepWindow;
        this.thingTitle = thingTitle;
    }

    public (SimpleLocalQuery<BlockCell, int> query, ISyncSlave slave) Create()
    {
        var datastore = new Yummy.Client.DataStore.BlockCellDatastore(dbPath, logger, keepWindow);
        var memcache = new BlockCellMemoryStore(keepWindow);
        var webQry = new BlockCellWebQuery(apiClient, logger);
        // Overwritten on every Create call, so this field holds only the most recently built local
        // query.
        localQuery = new BlockCellLocalQuery(datastore, memcache);
        var syncSlave = new BlockCellSyncSlave(datastore, memcache, apiClient, webQry, logger, maxTimeOffline, refreshPeriod, keepWindow, thingTitle);
        return (localQuery, syncSlave);
    }
}
}
