/*
 * Holds one recorded piece of work: when it was recorded, its unit, its quantities per pay variant
 * and its source table. Every property is set once from constructor arguments. QuantityVariant
 * passes its quantity through Normalize before storing it.
 */
using Talredex;

namespace Yummy.Performance;


public class PerfEventRecord (
        int recordId,
        DateTime recordedAt,
        int unitId, string unitName,
        IEnumerable<QuantityVariant> quantities,
        WorkSourceTable table) : IPerfEvent, IPieceOfWork
{
    public int RecordId { get; private set; } = recordId;
    public DateTime RecordedAt { get; private set; } = recordedAt;
    public int UnitId { get; private set; } = unitId;
    public string UnitName { get; private set; } = unitName;

    public IEnumerable<QuantityVariant> Quantities { get; private set; } = quantities;
    public WorkSourceTable Table { get; private set; } = table;
}

public class QuantityVariant(int payById, decimal quantity)
{
    public int PayById { get; private set; } = payById;

    public decimal Quantity { get; private set; } = quantity.Normalize();
}
