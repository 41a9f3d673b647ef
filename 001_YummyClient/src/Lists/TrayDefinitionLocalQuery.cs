using Yummy.Client.DataStore;
using Yummy.Picking;

namespace Yummy.Client.Lists;

/// <summary>
/// Tray definitions read from the local store, keyed by their id. The memory store is the one the
/// tray definition syncer refreshes, so reads see each sync.
/// </summary>
public class TrayDefinitionLocalQuery(IBasicDatastore<TrayDefinition> datastore, IMemoryStore<TrayDefinition, int> memstore)
    : SimpleLocalQuery<TrayDefinition, int>(datastore, memstore)
{
}
