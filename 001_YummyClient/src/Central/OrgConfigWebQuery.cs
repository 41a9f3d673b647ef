/*
 * Reads the organisation configuration in effect on a given date from the orgconfig endpoint, and
 * the GST and super rates are taken from that configuration.
 */
using Newtonsoft.Json;
using System.Net.Http;
using Yummy.Types;
using Yummy.Central;
using System.Collections.Frozen;

namespace Yummy.Client.Central
{
    public class OrgConfigWebQuery : IOrgConfigQuery
    {
        readonly YummyWebApiClient apiClient;
        readonly string path = "orgconfig";

        public OrgConfigWebQuery(YummyWebApiClient apiClient)
        {
            this.apiClient = apiClient;
        }

        public async Task<OrgConfig> GetCurrentConfig(DateTime asOfDate)
        {
            // The date is written as yyyy-MM-dd, with the time dropped. A failed result gives null
            // instead of an exception.
            var result = await apiClient.GetResultMessageAsync<OrgConfig>($"{path}/{asOfDate.ToString("yyyy-MM-dd")}");
            if(result.Success)
                return result.Result;
            else
                return null;
        }

        public async Task<decimal> GetGSTRateAsync(DateTime asOfDate)
        {
            var config = await GetCurrentConfig(asOfDate);
            return config.GovernmentGST;            
        }

        public async Task<decimal> GetSuperRateAsync(DateTime asOfDate)
        {
            var config = await GetCurrentConfig(asOfDate);
            // A missing super rate gives 0 through GetValueOrDefault.
            return config.SuperRate.GetValueOrDefault();   
        }
    }
}
