using Yummy.Types;

namespace Yummy.Client.DataStore;

/// <summary>
/// A local query over a datastore with a memory store in front: the memory store is filled from
/// the datastore on first use and answers every read after that.
/// </summary>
public class SimpleLocalQuery<T, PK> : IBasicQuery<T, PK> where T : class where PK : IEquatable<PK>
{
    protected readonly IBasicDatastore<T> datastore;
    protected readonly IMemoryStore<T, PK> memstore;

    public SimpleLocalQuery(IBasicDatastore<T> datastore, IMemoryStore<T, PK> memstore)
    {
        this.datastore = datastore;
        this.memstore = memstore;
    }

    public async Task<IEnumerable<T>> GetAllAsync()
    {
        await initMemstore();
        return memstore.GetAll();
    }

    public async Task<T> GetAsync(PK key)
    {
        await initMemstore();
        return memstore.Get(key);
    }

    /// <summary>
    /// Loads the memory store from the datastore when it has not been loaded yet.
    /// </summary>
    protected async Task initMemstore()
    {
        if (memstore.Initialized) { return; }
        memstore.LoadAll(await datastore.GetAllAsync());
    }
}
