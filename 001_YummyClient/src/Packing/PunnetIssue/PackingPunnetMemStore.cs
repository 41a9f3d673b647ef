using Yummy.Client.DataStore;
using Yummy.Packing.PunnetIssue;

namespace Yummy.Client.Packing.PunnetIssue;

/// <summary>
/// The punnet issue movements of the in-memory window, by guid.
/// </summary>
public class PackingPunnetMemStore(TimeSpan keepWindow)
    : SeriousMemoryStore<PackingPunnet>(a => a.PackingPunnetId, a => a.IssuedAt, a => a.EmployeeId, keepWindow),
      IRegularMemoryStore<PackingPunnet, Guid>
{
    public void Delete(IEnumerable<Guid> deletePKs)
    {
        foreach (var id in deletePKs) { Delete(id); }
    }
}
