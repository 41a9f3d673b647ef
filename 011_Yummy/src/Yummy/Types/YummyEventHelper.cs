/*
 * Wraps an event in an envelope stamped now, without aggregate id.
 */
namespace Yummy.Types
{
    public static class YummyEventHelper
    {
        public static IEnvelope Envelop<T>(this T msg, string orgCode, string username, string stationName) where T : IYummyEvent =>
            Envelope<T>.Create(msg, orgCode, username, stationName, null);
    }
}
