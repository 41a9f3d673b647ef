/*
 * Keeps employee summaries in the Records table keyed by EmployeeId, and applies both server sync
 * batches and station messages to them. Each write goes through run, which logs any exception and
 * returns false. The deactivation and activation handlers read the stored summary, apply the
 * change and write it back; express creation merges a new summary instead. The sync version is
 * read and written through a fresh ClientDataStoreContext and DbSyncHelper under EmployeeSummary's
 * full name.
 */
using Yummy.Client.Employees;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.DataStore;

/// <summary>
/// The local employee summaries, kept as JSON records keyed by employee id, merged from the
/// server's change-tracking records (an 'I' or 'U' stores the summary, a 'D' removes it) and kept in
/// step with the activation, deactivation and express-creation messages seen on this station.
/// </summary>
public class EmployeeDataStore : IEmployeeLocalStore,
    IAsyncMessageConsumer<DeactivateEmployeeCommand>, IAsyncMessageConsumer<EmployeeActivatedEvent>, IAsyncMessageConsumer<ExpressEmployeeCreatedOperation>
{
    private readonly string fullPath;
    private readonly SqliteDataStore store;
    private readonly ILoggerFacade logger;

    public EmployeeDataStore(string fullPath, ILoggerFacade logger)
    {
        this.fullPath = fullPath;
        this.store = new SqliteDataStore(fullPath, logger);
        this.logger = logger;
    }

    public Task<IEnumerable<EmployeeSummary>> GetAllAsync() => store.GetRecordsAsync<EmployeeSummary>();

    /// <summary>
    /// The ! hides a possible null for an unknown id; change checks for it.
    /// </summary>
    public async Task<EmployeeSummary> Get(int employeeId) => (await store.GetAsync<EmployeeSummary>(employeeId))!;

    public Task<bool> InsertManyAsync(IEnumerable<EmployeeSummary> things)
        => run(() => store.InsertManyAsync(SqliteLocalRecord.FromMany(things, a => a.EmployeeId)));

    public Task<bool> MergeAsync(IEnumerable<EmployeeSummary> things)
        => run(() => store.MergeAsync(things, a => a.EmployeeId));

    public Task<bool> MergeAsync(IEnumerable<ChangeTrackingRecord<EmployeeSummary>> trackingRecord)
        => run(async () =>
        {
            // Materialised once, as the batch is filtered twice below.
            var records = trackingRecord.ToArray();
            // All inserts and updates are merged before any delete, so a batch holding both an
            // update and a delete for one employee ends with that employee removed, whatever their
            // order in the batch.
            await store.MergeAsync(records.Where(a => a.Operation != 'D').Select(a => a.Value), a => a.EmployeeId);
            // Deletes run one by one after the merge; an exception here leaves the merge applied
            // and the call returns false.
            foreach (var deleted in records.Where(a => a.Operation == 'D'))
            {
                await store.DeleteAsync<EmployeeSummary>(deleted.Value.EmployeeId);
            }
        });

    public Task<bool> UpdateAsync(EmployeeSummary thing) => run(() => store.UpdateAsync(thing, thing.EmployeeId));

    public Task<bool> RemoveAsync(EmployeeSummary thing) => run(() => store.DeleteAsync<EmployeeSummary>(thing.EmployeeId));

    public Task<bool> ClearAsync() => run(() => store.DeleteRecordsAsync<EmployeeSummary>());

    public Task<DateTimeOffset?> GetSyncTimeAsync() => store.GetSyncTimeAsync<EmployeeSummary>();

    public Task SetSyncTimeAsync(DateTimeOffset time) => store.SetSyncTimeAsync<EmployeeSummary>(time);

    public Task<ResultMessage> ClearSyncInfo() => store.ClearSyncInfo(typeof(EmployeeSummary).FullName!);

    public async Task<long?> GetSyncVersionAsync()
    {
        // A new context per call; a failed lookup reads as no version.
        using var db = new ClientDataStoreContext(fullPath);
        var version = await DbSyncHelper.GetSyncVersionAsync(db, typeof(EmployeeSummary).FullName!);
        return version.Success ? version.Result : null;
    }

    public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
    {
        using var db = new ClientDataStoreContext(fullPath);
        await DbSyncHelper.SetSyncVersionAsync(db, time, version, typeof(EmployeeSummary).FullName!);
    }

    /// <summary>
    /// The command's Accept() result, not the command itself, is applied to the stored summary.
    /// </summary>
    public Task ConsumeAsync(IEnvelope<DeactivateEmployeeCommand> message)
        => change(message.TBody.EmployeeId, a => a.Apply(message.TBody.Accept()));

    public Task ConsumeAsync(IEnvelope<EmployeeActivatedEvent> message)
        => change(message.TBody.EmployeeId, a => a.Apply(message.TBody));

    /// <summary>
    /// The summary built from the operation is merged under its EmployeeId through the plain
    /// MergeAsync.
    /// </summary>
    public Task ConsumeAsync(IEnvelope<ExpressEmployeeCreatedOperation> message)
        => MergeAsync(new[] { message.TBody.GetEmployeeSummary() });

    private async Task change(int employeeId, Action<EmployeeSummary> apply)
    {
        // An employee not held locally is skipped without error.
        var employee = await Get(employeeId);
        if (employee == null) { return; }
        apply(employee);
        // The bool from UpdateAsync is discarded, so a failed write is only logged.
        await UpdateAsync(employee);
    }

    /// <summary>
    /// Shared by all writes: true once the change completes, false after logging any exception it
    /// throws.
    /// </summary>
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
