using Yummy.Client.DataStore;
using Yummy.Client.Sync;
using Yummy.Logging;
using Yummy.Packing;

namespace Yummy.Client.Packing;

/// <summary>
/// Pulls the pallets packed within the keep window, keyed by pallet guid.
/// </summary>
public class PalletSyncSlave(PalletDataStore store, PalletMemoryStore memstore, YummyWebApiClient webApiClient, PalletWebQuery query, ILoggerFacade logger,
    TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, string title)
    : TimeframeSyncSlave<Pallet, Guid>(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, keepWindow, title)
{
}
