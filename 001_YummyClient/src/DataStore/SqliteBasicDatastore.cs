using Yummy.Logging;
using Yummy.Types;

namespace Yummy.Client.DataStore;

/// <summary>
/// A basic datastore of one record kind kept as JSON in the Records table (through
/// SqliteDataStore), with its sync time under the kind's type name. Reference lists are small, so
/// an update or removal rewrites the kind's records as a whole.
/// </summary>
public class SqliteBasicDatastore<T, PK> : IBasicDatastore<T> where PK : IEquatable<PK>
{
    private readonly SqliteDataStore store;
    private readonly ILoggerFacade logger;
    private readonly Func<T, PK> keySelector;

    public SqliteBasicDatastore(string fullPath, ILoggerFacade logger, Func<T, PK> keySelector)
    {
        this.store = new SqliteDataStore(fullPath, logger);
        this.logger = logger;
        this.keySelector = keySelector;
    }

    public Task<IEnumerable<T>> GetAllAsync() => store.GetRecordsAsync<T>();

    public Task<bool> InsertManyAsync(IEnumerable<T> things)
        => run(() => store.InsertManyAsync(things.Select(a => SqliteLocalRecord.From(a)).ToArray()));

    public Task<bool> ClearAsync() => run(() => store.DeleteRecordsAsync<T>());

    public Task<bool> RemoveAsync(T thing)
        => run(async () =>
        {
            var key = keySelector(thing);
            var all = await store.GetRecordsAsync<T>();
            await store.ReplaceAllAsync(all.Where(a => !keySelector(a).Equals(key)).ToArray());
        });

    public Task<bool> UpdateAsync(T thing)
        => run(async () =>
        {
            var key = keySelector(thing);
            var all = await store.GetRecordsAsync<T>();
            await store.ReplaceAllAsync(all.Where(a => !keySelector(a).Equals(key)).Append(thing).ToArray());
        });

    public Task<DateTimeOffset?> GetSyncTimeAsync() => store.GetSyncTimeAsync<T>();

    public Task SetSyncTimeAsync(DateTimeOffset time) => store.SetSyncTimeAsync<T>(time);

    public Task<ResultMessage> ClearSyncInfo() => store.ClearSyncInfo(typeof(T).FullName!);

    private async Task<bool> run(Func<Task> change)
    {
        try
        {
            await change();
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }
}
