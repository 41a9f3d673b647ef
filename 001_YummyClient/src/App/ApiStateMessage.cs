/*
 * Wraps an API status code with a message. OK holds only for the Good status, and Online is false
 * just for the network-error and not-connected statuses.
 */
using Yummy.Types;

namespace Yummy.Client.App
{
    public class ApiStateMessage
    {
        public ApiStateMessage(ApiStatusCode status, string message)
        {
            this.Status = status;
            this.Message = message;
        }

        public ApiStatusCode Status { get; private set; }

        public string Message { get; private set; }

        public bool OK { get => Status == ApiStatusCode.Good; }

        public bool Online { get { return Status != ApiStatusCode.NetworkError && Status != ApiStatusCode.NotConnected; } }
    }
}
