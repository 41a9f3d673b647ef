/*
 * Declares two projection shapes: one names the aggregate types it reads, the other tracks a
 * single aggregate's position and type.
 */
namespace Talredex.EventSource
{
    public interface IReadableProjection
    {
        string[] GetAggregateTypes();
    }

    public interface IAggregateProjection
    {
        DomainVersion Position { get; }
        string GetAggregateType();
    }
}
