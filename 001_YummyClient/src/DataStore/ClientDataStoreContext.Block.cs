using Microsoft.EntityFrameworkCore;
using Yummy.Agronomy;

namespace Yummy.Client.DataStore;

/// <summary>
/// The block set of the local farm database (the Block table); rows and cells are joined to it by
/// the block datastore.
/// </summary>
public partial class ClientDataStoreContext
{
    public DbSet<BlockDto> Block { get; set; }

    partial void OnModelCreatingBlock(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<BlockDto>(e => { e.ToTable("Block").HasKey(a => a.BlockId); e.Ignore(a => a.Rows); });
    }
}
