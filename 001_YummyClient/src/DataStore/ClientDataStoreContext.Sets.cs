using Microsoft.EntityFrameworkCore;
using Yummy.Agronomy;
using Yummy.List;
using Yummy.Picking;
using Yummy.Work;

namespace Yummy.Client.DataStore;

/// <summary>
/// The typed record sets of the local farm database, one table each, read and written by the typed
/// datastores (mostly through their own SQL). The pick sequence and block sets are in their own
/// files.
/// </summary>
public partial class ClientDataStoreContext
{
    public DbSet<PickRecord> PickRecord { get; set; }
    public DbSet<PickTray> PickTray { get; set; }
    public DbSet<RawTimesheetRecord> TimeSheet { get; set; }
    public DbSet<BlockRowDto> BlockRow { get; set; }
    public DbSet<BlockCell> BlockCell { get; set; }
    public DbSet<TrayDefinition> TrayDefinition { get; set; }
    public DbSet<Location> Location { get; set; }

    partial void OnModelCreatingSets(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<PickRecord>().ToTable("PickRecord").HasKey(a => a.PickRecordGuid);
        modelBuilder.Entity<PickTray>().ToTable("PickTray").HasKey(a => a.PickTrayGuid);
        modelBuilder.Entity<RawTimesheetRecord>().ToTable("TimeSheet").HasKey(a => a.TimeSheetId);
        // A row's cells are their own table, joined by RowId in the datastores (SetCells).
        modelBuilder.Entity<BlockRowDto>(e => { e.ToTable("BlockRow").HasKey(a => a.RowId); e.Ignore(a => a.Cells); });
        modelBuilder.Entity<BlockCell>().ToTable("BlockCell").HasKey(a => a.CellId);
        modelBuilder.Entity<TrayDefinition>().ToTable("TrayDefinition").HasKey(a => a.Id);
        modelBuilder.Entity<Location>().ToTable("Location").HasKey(a => a.Id);
    }
}
