/*
 * Reads and writes this store's synchronisation time and version by delegating to DbSyncHelper
 * under the fixed entry name, each call on a fresh context. The time, clear and version-setting
 * calls take the shared lock. Reads return null whenever the helper reports no success, so a store
 * never synced and a failed lookup look the same to the caller.
 */
using Microsoft.EntityFrameworkCore;
using Yummy.Types;
using Yummy.Agronomy;

namespace Yummy.Client.DataStore
{
    public partial class BlockRowDatastore
    {
        public async Task<DateTimeOffset?> GetSyncTimeAsync()
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    var tup = await DbSyncHelper.GetSyncTimeAsync(db, syncEntryName);
                    // default for the nullable DateTimeOffset is null, which is what an
                    // unsuccessful lookup yields.
                    return tup.Success ? tup.Result : default;
                }
            }
        }

        public async Task SetSyncTimeAsync(DateTimeOffset time)
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    await DbSyncHelper.SetSyncTimeAsync(db, time, syncEntryName);
                }
            }
        }

        public async Task<ResultMessage> ClearSyncInfo()
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    return await DbSyncHelper.ClearSyncInfo(db, syncEntryName);
                }
            }
        }

        public async Task<long?> GetSyncVersionAsync()
        {
            using (var db = new ClientDataStoreContext(fullPath))
            {
                var tup = await DbSyncHelper.GetSyncVersionAsync(db, syncEntryName);
                return tup.Success ? tup.Result : default;
            }
        }

        /// <summary>
        /// Time and version are written together in one helper call for the same entry.
        /// </summary>
        public async Task SetSyncVersionAsync(DateTimeOffset time, long version)
        {
            using (await mutex.LockAsync())
            {
                using (var db = new ClientDataStoreContext(fullPath))
                {
                    await DbSyncHelper.SetSyncVersionAsync(db, time, version, syncEntryName);
                }
            }
        }
    }
}
