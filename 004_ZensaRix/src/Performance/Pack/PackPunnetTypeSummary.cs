/*
 * Immutable per-punnet-type stock balance, with a Packed figure derived from the stored counts.
 */
namespace ZensaRix.Performance.Pack;

public class PackPunnetTypeSummary(int punnetTypeId, string punnetType, int openings, int issued, int closings)
{
    public int PunnetTypeId { get; } = punnetTypeId;
    public string PunnetType { get; } = punnetType;
    public int Openings { get; } = openings;
    public int Issued { get; } = issued;

    /// <summary>
    /// Computed on each read and never stored, so 20 openings + 100 issued − 30 closings gives 90.
    /// </summary>
    public int Packed
    {
        get { return Openings + Issued - Closings; }
    }

    public int Closings { get; } = closings;
}
