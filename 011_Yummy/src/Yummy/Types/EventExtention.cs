/*
 * Wraps a message in an envelope reusing another envelope's metadata.
 */
namespace Yummy.Types
{
    public static class EventExtention
    {
        public static IEnvelope<T> Envelop<T>(this T ev, IEnvelope old) where T : IMessage => Envelope<T>.Create(ev, old);
    }


}
