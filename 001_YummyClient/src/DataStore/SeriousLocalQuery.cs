namespace Yummy.Client.DataStore;

/// <summary>
/// A local query over a time-windowed datastore with a memory store in front. The memory store
/// holds the recent window only, so a read that starts before its WindowStart goes to the
/// datastore.
/// </summary>
public class SeriousLocalQuery<T, PK> : SimpleLocalQuery<T, PK> where T : class where PK : IEquatable<PK>
{
    private readonly ISeriousDatastore<T> seriousDatastore;
    private readonly ISeriousMemoryStore<T, PK> seriousMemstore;

    public SeriousLocalQuery(ISeriousDatastore<T> datastore, ISeriousMemoryStore<T, PK> memstore) : base(datastore, memstore)
    {
        this.seriousDatastore = datastore;
        this.seriousMemstore = memstore;
    }

    /// <summary>
    /// The start of what the local datastore keeps: now minus its keep window.
    /// </summary>
    protected DateTimeOffset KeepLocalWindowStart => DateTimeOffset.Now - seriousDatastore.KeepWindow;

    public async Task<IEnumerable<T>> GetSinceAsync(DateTimeOffset since, int? employeeId = null)
    {
        await initMemstore();
        if (seriousMemstore.WindowStart <= since)
        {
            return seriousMemstore.GetSince(since, employeeId);
        }
        return await seriousDatastore.GetSinceAsync(since, employeeId);
    }

    public async Task<IEnumerable<T>> GetPeriodAsync(DateTimeOffset start, DateTimeOffset end, int? employeeId = null)
    {
        await initMemstore();
        if (seriousMemstore.WindowStart <= start)
        {
            return seriousMemstore.GetPeriod(start, end, employeeId);
        }
        return await seriousDatastore.GetPeriodAsync(start, end, employeeId);
    }
}
