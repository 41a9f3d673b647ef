/*
 * Builds display rows for a set of batches and looks up division, location, grower and cultivar
 * names in the supplied lists. FromBatches walks the batches newest start first. It marks as
 * current the first batch started today for each division and pack location pair. A name not found
 * in its list comes back null from FirstOrDefault. When the batch has a contract grower, the row's
 * source location joins the grower and location names.
 */
namespace Yummy.Packing;

using Yummy.List;

public class BatchNumberDisplayVM(
    BatchNumber batch,
    bool isCurrent,
    string divisionName,
    string sourceLocation,
    string cultivar,
    string packLocation,
    string displayCode)
{
    public BatchNumber Batch { get; private set; } = batch;
    public bool IsCurrent { get; private set; } = isCurrent;
    public string DivisionName { get; private set; } = divisionName;
    public string SourceLocation { get; private set; } = sourceLocation;
    public string Cultivar { get; private set; } = cultivar;
    public string PackLocation { get; private set; } = packLocation;
    public string DisplayCode { get; private set; } = displayCode;

    public static IEnumerable<BatchNumberDisplayVM> FromBatches(IEnumerable<BatchNumber> batches, IEnumerable<Division> divisions, IEnumerable<Location> locations, IEnumerable<ContractGrower> growers, IEnumerable<Cultivar> cultivars)
    {
        List<BatchNumberDisplayVM> displayedBatches = [];
        List<(string, int)> divisionLocationBatches = [];
        // the first batch for every location an shows as current
        DateTime now = DateTime.Today;
        // Newest-first ordering makes the first match for each pair the latest one. For example,
        // two batches started today for division A at pack location 3, at 07:00 and 11:00, mark
        // only the 11:00 one current.
        foreach (var batch in batches.OrderByDescending(a => a.StartTime))
        {
            BatchNumberDisplayVM item;
            bool isCurrent = false;
            // A batch from an earlier day is never current, even when it is the newest for its
            // pair.
            if (batch.StartTime.Date == now
                && !divisionLocationBatches.Contains((batch.DivisionCode, batch.PackLocationId)))
            {
                divisionLocationBatches.Add((batch.DivisionCode, batch.PackLocationId));
                isCurrent = true;
            }

            var sourceLocation = locations.Where(a => a.Id == batch.SourceLocationId).Select(a => a.LocationName).FirstOrDefault();
            var contractGrower = growers.Where(a => a.Id == batch.ContractGrowerId).Select(a => a.Name).FirstOrDefault();
            // A grower named "Grower A" at location "Field 2" gives "Grower A - Field 2". An
            // unmatched grower interpolates as empty, giving " - Field 2".
            string contractGrowerLocation = batch.ContractGrowerId != null ? $"{contractGrower} - {sourceLocation}" : sourceLocation;

            // Only a null DisplayCode falls back, to "B-" plus the Id or to "B-???" when there is
            // no Id. An empty DisplayCode is kept as it is.
            var code = batch.DisplayCode ?? (batch.Id != null ? $"B-{batch.Id}" : "B-???");

            item = new BatchNumberDisplayVM(
                batch: batch,
                isCurrent: isCurrent,
                divisionName: divisions.Where(a => a.DivisionCode == batch.DivisionCode).Select(a => a.Name).FirstOrDefault(),
                sourceLocation: contractGrowerLocation,
                cultivar: cultivars.Where(a => a.CultivarId == batch.CultivarId).Select(a => a.Description).FirstOrDefault(),
                packLocation: locations.Where(a => a.Id == batch.PackLocationId).Select(a => a.LocationName).FirstOrDefault(),
                displayCode: code);
            displayedBatches.Add(item);
        }
        return displayedBatches;
    }
}
