namespace Yummy.Client.DataStore;

/// <summary>
/// Caches pack waste in memory keyed by PackWasteId, so a repeated id replaces the earlier entry.
/// </summary>
public class PackWasteMemoryStore(TimeSpan keep) : SeriousMemoryStore<Yummy.Packing.Waste.PackWaste>(packWaste => packWaste.PackWasteId, keep)
{
   
}
