// Stand-in for Prism.Events.IEventAggregator and EventAggregator (Prism library). 004_ZensaRix only
// creates one per farm and hands it to its screens; no event is published or subscribed through it.
namespace Prism.Events;

public interface IEventAggregator
{
}

public class EventAggregator : IEventAggregator
{
}
