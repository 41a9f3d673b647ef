/*
 * Declares a performance event: record id, time, unit name and its quantity variants.
 */
namespace Yummy.Performance;

public interface IPerfEvent
{
    int RecordId { get; }
    
    DateTime RecordedAt { get; }
    
    string UnitName { get; }
    
    IEnumerable<QuantityVariant> Quantities { get; }
}
