/*
 * Exercises the client's SQLite stores on a fresh database file for each test. Migrated applies
 * the EF Core migrations and returns the path that each store then opens. Dispose clears the
 * connection pools and deletes the file. The tests cover wiping a file made without migrations,
 * sync time and version kept per entry, and how each store inserts, merges as upserts, trims to
 * its keep window and reads by period, picker or key.
 */
using Microsoft.EntityFrameworkCore;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.List;
using Yummy.Picking;
using Yummy.Work;
using Xunit;

namespace Program.Tests;

public class LocalStoreTests : IDisposable
{
    /// <summary>
    /// The GUID in the name keeps each test's database apart, because xUnit makes a new instance,
    /// and so a new path, for every test.
    /// </summary>
    private readonly string dbPath = Path.Combine(Path.GetTempPath(), $"yummy-client-{Guid.NewGuid():N}.db");

    public void Dispose()
    {
        // Pooled connections can hold the file open, so they are cleared before the delete.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        if (File.Exists(dbPath)) File.Delete(dbPath);
    }

    // As FarmAppService.EnsureFarmDBCreatedAsync: a file made without migrations is wiped and migrated.
    [Fact]
    public async Task LegacyFileIsWipedAndMigrated()
    {
        using (var legacy = new ClientDataStoreContext(dbPath))
        {
            // EnsureCreatedAsync builds the tables without recording any migration, which
            // IsCreatedWithMigrations reports as false.
            await legacy.Database.EnsureCreatedAsync();
            Assert.True(legacy.DatabaseExists());
            Assert.False(await legacy.IsCreatedWithMigrations());
        }

        using var db = new ClientDataStoreContext(dbPath);
        // The wipe removes the file entirely, so the migration starts from nothing and leaves no
        // migration pending.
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

        // Each block uses a new context, so the later reads come from the file and not from a
        // context's tracked state.
        using (var db = new ClientDataStoreContext(dbPath))
        {
            Assert.Null((await DbSyncHelper.GetSyncTimeAsync(db, "pickrecord")).Result);
            // Setting the version also sets a time. The next call overwrites only that time, so
            // pickrecord ends with t2 and version 41.
            await DbSyncHelper.SetSyncVersionAsync(db, t1, 41, "pickrecord");
            await DbSyncHelper.SetSyncTimeAsync(db, t2, "pickrecord");
            // picktray gets a time but no version, and it survives the clearing of pickrecord, so
            // entries are independent.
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

    async Task<string> Migrated()
    {
        using (var db = new ClientDataStoreContext(dbPath)) await db.Database.MigrateAsync();
        return dbPath;
    }

    /// <summary>
    /// The tray number range runs from id × 100 to id × 100 + 99; for example, id 2 covers 200 to
    /// 299.
    /// </summary>
    static TrayDefinition Tray(int id, string desc, float empty) =>
        new(id, id * 100, id * 100 + 99, desc, desc, empty, false, 20f, null, null, 1.5m, null, "Tray", false);

    [Fact]
    public async Task TrayDefinitionsAreInsertedUpdatedAndReadBack()
    {
        var store = new TrayDefinitionDatastore(await Migrated(), new TestLogger());

        Assert.True(await store.InsertManyAsync(new[] { Tray(1, "Small", 0.4f), Tray(2, "Large", 0.9f) }));
        // The update changes the description and empty weight of id 2, and the other fields read
        // back as given.
        Assert.True(await store.UpdateAsync(Tray(2, "Large bin", 1.1f)));

        var all = (await store.GetAllAsync()).OrderBy(a => a.Id).ToArray();
        Assert.Equal(new[] { "Small", "Large bin" }, all.Select(a => a.Description));
        Assert.Equal(1.1f, all[1].EmptyWeight);
        Assert.Equal(1.5m, all[1].FruitWeight);
        Assert.Null(all[1].DivisionCode);
    }

    [Fact]
    public async Task PickTraysMergeAsUpsertsAndAreReadByPeriodAndPicker()
    {
        var store = new PickTrayDatastore(await Migrated(), new TestLogger(), TimeSpan.FromDays(7));
        // Whole seconds: the stored binary form keeps a tenth of a millisecond.
        var now = DateTimeOffset.FromUnixTimeSeconds(DateTimeOffset.Now.ToUnixTimeSeconds()).ToLocalTime();
        // This tray has no pick tray id yet. The second merge gives it id 4 and tray number 1011
        // under the same guids, and it still counts as one row.
        var tray = new PickTray(Guid.NewGuid(), null, Guid.NewGuid(), 31, now.AddHours(-2), 1001, null);
        var other = new PickTray(Guid.NewGuid(), 5, Guid.NewGuid(), 32, now.AddHours(-1), 1002, 0.4f);
        // This tray is 8 days back, beyond the 7-day keep window, so the merge does not keep it.
        var old = new PickTray(Guid.NewGuid(), 6, Guid.NewGuid(), 31, now.AddDays(-8), 1003, 0.4f);

        Assert.True(await store.MergeAsync(new[] { tray, other, old }));
        Assert.True(await store.MergeAsync(new[] { tray with { PickTrayId = 4, TrayNumber = 1011 } }));

        Assert.Equal(2, (await store.GetAllAsync()).Count()); // the one outside the keep window is not kept
        var picker31 = Assert.Single(await store.GetPeriodAsync(now.AddDays(-1), now, 31));
        Assert.Equal((4, 1011), (picker31.PickTrayId, picker31.TrayNumber));
        // PickedAt round-trips exactly because now was cut to whole seconds.
        Assert.Equal(tray.PickedAt, picker31.PickedAt);
        Assert.True(await store.DeleteAsync(new[] { other.PickTrayGuid }));
        // Once other is deleted, only picker 31's upserted tray lies within the last day.
        Assert.Single(await store.GetSinceAsync(now.AddDays(-1)));
    }

    [Fact]
    public async Task TimesheetTimesAreKeptAndReadByPeriodAndCleared()
    {
        var store = new TimesheetDatastore(await Migrated(), new TestLogger(), TimeSpan.FromDays(28));
        // Cut to whole seconds, as in the pick tray test, so the timestamps compare exactly.
        var now = DateTimeOffset.FromUnixTimeSeconds(DateTimeOffset.Now.ToUnixTimeSeconds()).ToLocalTime();
        RawTimesheetRecord Clock(int id, int employee, DateTimeOffset at) =>
            new() { TimeSheetId = id, SequenceId = id, EmployeeId = employee, Timestamp = at, StationName = "S1", ActivityId = 3 };

        Assert.True(await store.InsertManyAsync(new[] { Clock(1, 31, now.AddHours(-3)), Clock(2, 32, now.AddHours(-2)), Clock(3, 31, now.AddDays(-30)) }));
        // Merging id 1 again moves it from 3 to 4 hours back, and id 4 is added, so picker 31 has
        // two records within the last day.
        Assert.True(await store.MergeAsync(new[] { Clock(1, 31, now.AddHours(-4)), Clock(4, 31, now.AddHours(-1)) }));

        var picker31 = (await store.GetPeriodAsync(now.AddDays(-1), now, 31))!.OrderBy(a => a.TimeSheetId).ToArray();
        Assert.Equal(new[] { now.AddHours(-4), now.AddHours(-1) }, picker31.Select(a => a.Timestamp));
        Assert.Equal(3, (await store.GetSinceAsync(now.AddDays(-1)))!.Count());
        // Record 3 is 30 days back, outside the 28-day window, and ClearOldAsync removes it,
        // leaving ids 1, 2 and 4.
        Assert.True(await store.ClearOldAsync());
        Assert.Equal(new[] { 1, 2, 4 }, (await store.GetAllAsync()).Select(a => a.TimeSheetId).OrderBy(a => a));
    }

    [Fact]
    public async Task BlockCellsMergeAndTheirVersionsAreReadByPeriod()
    {
        var store = new BlockCellDatastore(await Migrated(), new TestLogger(), TimeSpan.FromDays(365));
        var cell = new BlockCell(1, 10, 100, 1, "C1", new DateTime(2025, 1, 1), null, 50, 200);
        // This cell starts on 1 June 2025 with no end date. The period reads below show that the
        // first version stops being active from then.
        var later = new BlockCell(2, 10, 100, 1, "C1 replanted", new DateTime(2025, 6, 1), null, 50, 250);

        Assert.True(await store.MergeAsync(new[] { cell, later }));
        // Merging cell 1 again changes only its plant count, from 200 to 210, so the merge updates
        // in place.
        Assert.True(await store.MergeAsync(new[] { cell with { PlantCount = 210 } }));

        Assert.Equal(210, (await store.GetAllAsync()).Single(a => a.CellId == 1).PlantCount);
        // In March only the first version is active; the replanting ends it in June.
        var march = Assert.Single(await store.GetPeriodAsync(new DateTimeOffset(2025, 3, 1, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2025, 3, 31, 0, 0, 0, TimeSpan.Zero)));
        Assert.Equal(1, march.CellId);
        // In July only cell 2 is active.
        Assert.Equal(new[] { 2 }, (await store.GetPeriodAsync(new DateTimeOffset(2025, 7, 1, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2025, 7, 31, 0, 0, 0, TimeSpan.Zero))).Select(a => a.CellId));
    }

    [Fact]
    public async Task BlockRowsMergeAsUpsertsAndComeBackWithTheirCells()
    {
        var path = await Migrated();
        var rows = new BlockRowDatastore(path, new TestLogger(), TimeSpan.FromDays(365));
        var row = new BlockRow(10, 100, 1, "R1", new DateTime(2025, 1, 1), null, null, "A", 50, 200);
        Assert.True(await new BlockCellDatastore(path, new TestLogger(), TimeSpan.FromDays(365)).InsertManyAsync(new[] { new BlockCell(1, 10, 100, 1, "C1", new DateTime(2025, 1, 1), null, 50, 200) }));

        Assert.True(await rows.MergeAsync(new[] { row }));
        // The same row comes back with a new name, length and count. The merge replaces it instead
        // of adding a row, as the single stored row shows.
        Assert.True(await rows.MergeAsync(new[] { new BlockRow(10, 100, 1, "R1 east", new DateTime(2025, 1, 1), null, null, "A", 55, 210) }));

        var stored = Assert.Single(await rows.GetAllAsync());
        Assert.Equal(("R1 east", 55, new DateTime(2025, 1, 1)), (stored.RowName, stored.LengthM, stored.EffectiveDate));
        // GetAllAsync attaches the cells that the cell store inserted into the same file.
        Assert.Equal(1, Assert.Single(stored.Cells).CellId);
        // The beginning is the effective date of the only stored row.
        Assert.Equal(new DateTime(2025, 1, 1), await rows.GetBeginning());
    }

    [Fact]
    public async Task JsonRecordsMergeOnTheirKeyAndAListIsReplacedWhole()
    {
        var path = await Migrated();
        // SqliteDataStore holds records of any type, and each merge matches on the key the caller
        // supplies.
        var records = new SqliteDataStore(path, new TestLogger());
        var a = new Location(1, "North");
        var b = new Location(2, "South");

        await records.MergeAsync(new[] { a, b }, l => l.Id);
        // Merging record 2 again replaces its name instead of adding a third record.
        await records.MergeAsync(new[] { b with { Name = "South shed" } }, l => l.Id);
        Assert.Equal(new[] { "North", "South shed" }, (await records.GetRecordsAsync<Location>()).OrderBy(l => l.Id).Select(l => l.Name));
        Assert.Equal("North", (await records.GetAsync<Location>(1))!.Name);

        var sizes = new FruitSizeDataStore(path, new TestLogger());
        Assert.True(await sizes.InsertManyAsync(new[] { new FruitSize("S", "Small"), new FruitSize("L", "Large") }));
        Assert.True(await sizes.UpdateAsync(new FruitSize("L", "Extra large")));
        // Removal matches on the size id alone: the description given is empty, yet S is removed.
        Assert.True(await sizes.RemoveAsync(new FruitSize("S", "")));
        Assert.Equal("Extra large", Assert.Single(await sizes.GetAllAsync()).Description);
        // The fruit size store shares the file with the Location records, and its changes leave
        // those records alone.
        Assert.Equal(2, (await records.GetRecordsAsync<Location>()).Count()); // other kinds stay
    }
}
