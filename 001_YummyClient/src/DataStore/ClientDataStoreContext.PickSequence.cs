using Microsoft.EntityFrameworkCore;
using Yummy.Picking;

namespace Yummy.Client.DataStore;

/// <summary>
/// The pick sequence set of the local farm database (the PickSequence table).
/// </summary>
public partial class ClientDataStoreContext
{
    public DbSet<PickSequence> PickSequence { get; set; }

    partial void OnModelCreatingPickSequence(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<PickSequence>().ToTable("PickSequence").HasKey(a => a.PickSequenceGuid);
    }
}
