/*
 * Fetches an organisation's connection set from the central API at connection/{orgCode}. It
 * decodes a MemoryPack dictionary and wraps it in a Connections object.
 */
using System.Collections.Generic;
using Yummy.Central;

namespace Yummy.Client.Central
{
    public class ConnectionsWebQuery : IConnectionQuery
    {
        readonly YummyWebApiClient centralApiClient;
        readonly string path = "connection";

        public ConnectionsWebQuery(YummyWebApiClient centralApiClient)
        {
            this.centralApiClient = centralApiClient;
        }

        public async Task<Connections> GetConnectionsAsync(string orgCode)
        {
            // This uses the plain GetAsync rather than a result-message call.
            // ConnectionManager.AreWeLive wraps this method in a try block and turns any exception
            // into a failure result.
            var dic = await centralApiClient.GetAsync<Dictionary<string, string>>(path + "/" + orgCode, Serialisation.SerializationMethod.MemoryPack);
            
            return new Connections(dic);
        }

        public Task<string> GetFarmBlobTokenAsync(string orgCode)
        {
            throw new System.NotImplementedException();
        }

        public Task<string> GetPassportOCRBlobTokenAsync(string orgCode)
        {
            throw new System.NotImplementedException();
        }

        public Task<string> GetWorkerBlobTokenAsync(long workerId)
        {
            throw new System.NotImplementedException();
        }
    }
}
