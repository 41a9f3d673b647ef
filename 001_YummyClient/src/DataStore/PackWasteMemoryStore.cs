namespace Yummy.Client.DataStore;

/// <summary>
/// Caches pack waste in memory keyed by PackWasteGuid, so a repeated guid replaces the earlier entry.
/// </summary>
public class PackWasteMemoryStore(TimeSpan keep) : SeriousMemoryStore<Yummy.Packing.Waste.PackWaste>(packWaste => packWaste.PackWasteGuid, packWaste => packWaste.WeighedAt, packWaste => packWaste.EmployeeId, keep)
{
   
}
