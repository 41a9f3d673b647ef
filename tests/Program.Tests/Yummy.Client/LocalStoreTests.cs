using Microsoft.EntityFrameworkCore;
using Yummy.Client.DataStore;
using Xunit;

namespace Program.Tests;

public class LocalStoreTests : IDisposable
{
    private readonly string dbPath = Path.Combine(Path.GetTempPath(), $"yummy-client-{Guid.NewGuid():N}.db");

    public void Dispose()
    {
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        if (File.Exists(dbPath)) File.Delete(dbPath);
    }

    // As FarmAppService.EnsureFarmDBCreatedAsync: a file made without migrations is wiped and migrated.
    [Fact]
    public async Task LegacyFileIsWipedAndMigrated()
    {
        using (var legacy = new ClientDataStoreContext(dbPath))
        {
            await legacy.Database.EnsureCreatedAsync();
            Assert.True(legacy.DatabaseExists());
            Assert.False(await legacy.IsCreatedWithMigrations());
        }

        using var db = new ClientDataStoreContext(dbPath);
        db.WipeTheDatabase();
        Assert.False(db.DatabaseExists());
        await db.Database.MigrateAsync();
        Assert.True(await db.IsCreatedWithMigrations());
        Assert.Empty(await db.Database.GetPendingMigrationsAsync());
    }

    [Fact]
    public async Task SyncTimeAndVersionAreKeptPerEntryAndCleared()
    {
        using (var db = new ClientDataStoreContext(dbPath)) await db.Database.MigrateAsync();
        var t1 = new DateTimeOffset(2025, 3, 1, 8, 0, 0, TimeSpan.FromHours(10));
        var t2 = t1.AddHours(1);

        using (var db = new ClientDataStoreContext(dbPath))
        {
            Assert.Null((await DbSyncHelper.GetSyncTimeAsync(db, "pickrecord")).Result);
            await DbSyncHelper.SetSyncVersionAsync(db, t1, 41, "pickrecord");
            await DbSyncHelper.SetSyncTimeAsync(db, t2, "pickrecord");
            await DbSyncHelper.SetSyncTimeAsync(db, t1, "picktray");
        }
        using (var db = new ClientDataStoreContext(dbPath))
        {
            Assert.Equal(t2, (await DbSyncHelper.GetSyncTimeAsync(db, "pickrecord")).Result);
            Assert.Equal(41, (await DbSyncHelper.GetSyncVersionAsync(db, "pickrecord")).Result);
            Assert.Null((await DbSyncHelper.GetSyncVersionAsync(db, "picktray")).Result);
            Assert.True((await DbSyncHelper.ClearSyncInfo(db, "pickrecord")).Success);
        }
        using (var db = new ClientDataStoreContext(dbPath))
        {
            Assert.Null((await DbSyncHelper.GetSyncTimeAsync(db, "pickrecord")).Result);
            Assert.Equal(t1, (await DbSyncHelper.GetSyncTimeAsync(db, "picktray")).Result);
        }
    }
}
