using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Packing.PunnetIssue;

namespace Yummy.Client.Packing.PunnetIssue;

/// <summary>
/// The local punnet issue movements (openings, issues, closings), by guid, issue time and packer,
/// within the keep window.
/// </summary>
public class PackingPunnetDatastore(string fullPath, ILoggerFacade logger, TimeSpan keepWindow)
    : SeriousDatastore<PackingPunnet>(fullPath, logger, keepWindow, a => a.PackingPunnetId, a => a.IssuedAt, a => a.EmployeeId),
      IRegularDatastore<PackingPunnet, Guid>
{
    public Task<bool> InsertManyAsync(PackingPunnet thing) => InsertManyAsync([thing]);

    public async Task<bool> DeleteAsync(IEnumerable<Guid> deletePKs)
    {
        var ids = deletePKs.ToHashSet();
        var ok = true;
        foreach (var thing in (await GetAllAsync()).Where(a => ids.Contains(a.PackingPunnetId)))
        {
            ok &= await RemoveAsync(thing);
        }
        return ok;
    }

    /// <summary>
    /// The quantity of the latest movement held for the punnet type, or null when there is none.
    /// </summary>
    public async Task<int?> GetLatestQuantityAsync(int punnetTypeId)
        => (await GetAllAsync()).Where(a => a.PunnetTypeId == punnetTypeId).OrderByDescending(a => a.IssuedAt).FirstOrDefault()?.Quantity;
}
