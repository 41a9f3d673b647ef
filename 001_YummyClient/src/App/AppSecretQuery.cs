/*
 * Fetches secrets from the web API under the secrets path and decodes each reply as a Protobuf
 * result message. The reply is either a dictionary for an application domain or a single named
 * value.
 */
using Yummy.App;
using Yummy.Types;

namespace Yummy.Client.App
{
    public class AppSecretQuery
    {
        readonly YummyWebApiClient webapi;
        readonly string secretPath = "secrets";
        public AppSecretQuery(YummyWebApiClient webapi)
        {
            this.webapi = webapi;
        }

        public async Task<ResultMessage<Dictionary<string, string>>> RequestStandardSecretsAsync(ApplicationDomain application)
        {
            // The domain goes into the path as its integer value, so a domain numbered 3 requests
            // secrets/3.
            return await webapi.GetExpectResultMessageAsync<Dictionary<string, string>>($"{secretPath}/{(int)application}", Serialisation.SerializationMethod.Protobuf);
        }

        public async Task<ResultMessage<string>> RequestSecretAsync(string name)
        {
            return await webapi.GetExpectResultMessageAsync<string>(secretPath + "/" + name, Serialisation.SerializationMethod.Protobuf);
        }
    }
}
