using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Yummy.Client.DataStore;

/// <summary>
/// The EF Core context of the local farm SQLite file. Each datastore opens one per call on the
/// file's full path. The schema comes from the migrations (MigrateAsync); the typed record sets
/// are declared in the ClientDataStoreContext.*.cs files.
/// </summary>
public partial class ClientDataStoreContext : DbContext
{
    private readonly string fullPath;

    public ClientDataStoreContext(string fullPath)
    {
        this.fullPath = fullPath;
    }

    /// <summary>
    /// Records kept as JSON by SqliteDataStore, keyed by record type and guid or int id.
    /// </summary>
    public DbSet<SqliteLocalRecord> Records { get; set; }

    /// <summary>
    /// The last sync time (and server version) per record type or store entry name.
    /// </summary>
    public DbSet<SqliteRecordSync> Syncs { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseSqlite($"Data Source={fullPath}");
    }

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // The datastores pass DateTimeOffset values to raw SQL through DateTimeOffsetToBinaryConverter,
        // so the columns hold that binary (INTEGER) form, which also sorts and compares in SQL.
        configurationBuilder.Properties<DateTimeOffset>().HaveConversion<DateTimeOffsetToBinaryConverter>();
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<SqliteLocalRecord>().ToTable("Records").HasKey(a => a.Id);
        modelBuilder.Entity<SqliteRecordSync>().ToTable("Syncs").HasKey(a => a.Id);
        OnModelCreatingSets(modelBuilder);
        OnModelCreatingPickSequence(modelBuilder);
        OnModelCreatingBlock(modelBuilder);
    }

    partial void OnModelCreatingSets(ModelBuilder modelBuilder);
    partial void OnModelCreatingPickSequence(ModelBuilder modelBuilder);
    partial void OnModelCreatingBlock(ModelBuilder modelBuilder);

    /// <summary>
    /// True when the database file is there.
    /// </summary>
    public bool DatabaseExists()
    {
        return Database.GetService<IRelationalDatabaseCreator>().Exists();
    }

    /// <summary>
    /// True when the database was made through migrations, that is when it holds EF's migration
    /// history table.
    /// </summary>
    public async Task<bool> IsCreatedWithMigrations()
    {
        return await Database.GetService<Microsoft.EntityFrameworkCore.Migrations.IHistoryRepository>().ExistsAsync();
    }

    /// <summary>
    /// Deletes the database file and everything in it.
    /// </summary>
    public void WipeTheDatabase()
    {
        Database.EnsureDeleted();
    }
}
