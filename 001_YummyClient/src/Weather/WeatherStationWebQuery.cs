/*
 * Reads weather stations from the web API under the weatherstations path and returns the client's
 * GetAsync result.
 */
using System;
using System.Net.Http;
using Yummy.Weather;

namespace Yummy.Client.Weather
{
    public class WeatherStationWebQuery : IWeatherStationQuery
    {
        private const string path = "weatherstations";
        private readonly YummyWebApiClient webapi;

        public WeatherStationWebQuery(YummyWebApiClient api)
        {
            webapi = api;
        }
        public async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<WeatherStation>> GetAllAsync()
        {
            return await webapi.GetAsync<System.Collections.Generic.IEnumerable<WeatherStation>>($"{path}");
        }

        /// <summary>
        /// Requests weatherstations/{id}, for example weatherstations/5, and still expects a
        /// collection back rather than a single station.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<WeatherStation>> GetStationAsync(int id)
        {
            return await webapi.GetAsync<System.Collections.Generic.IEnumerable<WeatherStation>>($"{path}/{id}");
        }

    }
}
