namespace Yummy.Performance
{
    /// <summary>
    /// A work unit and the name it is paid by, within one division and activity; the key that
    /// gives the perf reports one column per unit.
    /// </summary>
    public record UnitRecord(string DivisionCode, string DivisionName, int ActivityId, string ActivityName, string UnitName, string? PayableVariantName);
}
