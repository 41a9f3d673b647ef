/*
 * Declares a domain model that exposes its aggregate version positions and aggregate type name.
 */
namespace Talredex.EventSource
{
    public interface IDomainModel
    {
        AggregateVersion Positions { get; }

        string GetAggregateType();
    }
}
