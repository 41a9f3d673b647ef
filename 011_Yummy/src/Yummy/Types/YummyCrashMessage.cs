/*
 * Message reporting a failure, holding its details, the error text and a fresh random id per
 * instance.
 */
using System;

namespace Yummy.Types
{
    public class YummyCrashMessage : IMessage
    {
        public Guid Id { get; private set; }
        public string MessageDetails { get; private set; }
        public string ErrorMessage { get; private set; }

        public YummyCrashMessage(string messageDetails, string errorMessage)
        {
            Id = Guid.NewGuid();
            this.MessageDetails = messageDetails;
            this.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Enveloped with no aggregate id and the current local time.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<YummyCrashMessage>.Create(this, orgCode, username, stationName, null);
    }
}
