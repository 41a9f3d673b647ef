namespace Talredex;

/// <summary>
/// An event of the worker aggregate, keyed by the worker's Guid.
/// </summary>
public interface IWorkerEvent : IEvent
{
}
