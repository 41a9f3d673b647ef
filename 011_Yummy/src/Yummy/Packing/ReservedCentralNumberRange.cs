namespace Yummy.Packing;

/// <summary>
/// The block of central pallet numbers reserved for an organisation.
/// </summary>
public class ReservedCentralNumberRange
{
    public string OrgCode { get; set; }
    public int RangeStart { get; set; }
    public int RangeEnd { get; set; }
}
