/*
 * Builds weather API paths under weather for several time ranges and returns the client's GetAsync
 * task directly, without awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Weather;

namespace Yummy.Client.Weather
{
    public class WeatherWebQuery : IWeatherQuery
    {
        private const string path = "weather";
        private readonly YummyWebApiClient webapi;

        public WeatherWebQuery(YummyWebApiClient api)
        {
            webapi = api;
        }
        public Task<IEnumerable<WeatherRecord>> GetAllAsync()
        {
            return webapi.GetAsync<IEnumerable<WeatherRecord>>($"{path}/allrecords");
        }

        public Task<IEnumerable<WeatherRecord>> GetAllAfterAsync(DateTime date)
        {
            // Format "o" is the round-trip ISO 8601 pattern with fractional seconds, and it
            // includes an offset or Z only when the DateTime kind carries one.
            return webapi.GetAsync<IEnumerable<WeatherRecord>>($"{path}/allafter/{date.ToString("o")}");
        }



        public Task<IEnumerable<WeatherRecord>> GetHourAsync(DateTime day, int hour)
        {
            // Unlike the other date paths, this one uses a seconds-precision pattern with no
            // offset, and the hour is sent as its own path segment.
            return webapi.GetAsync<IEnumerable<WeatherRecord>>($"{path}/allforhour/{day.ToString("yyyy-MM-ddTHH:mm:ss")}/{hour}");
        }

        public Task<IEnumerable<WeatherRecord>> GetDayAsync(DateTime day)
        {
            return webapi.GetAsync<IEnumerable<WeatherRecord>>($"{path}/allforday/{day.ToString("o")}");
        }

        public Task<IEnumerable<WeatherRecord>> GetWeekAsync(int week, int year)
        {
            // Week comes before year in this path, while GetMonthAsync puts year first.
            return webapi.GetAsync<IEnumerable<WeatherRecord>>($"{path}/allforweek/{week}/{year}");
        }

        public Task<IEnumerable<WeatherRecord>> GetMonthAsync(int year, int month)
        {
            return webapi.GetAsync<IEnumerable<WeatherRecord>>($"{path}/allformonth/{year}/{month}");
        }

        public Task<IEnumerable<WeatherRecord>> GetSeasonAsync(int seasonYear)
        {
            return webapi.GetAsync<IEnumerable<WeatherRecord>>($"{path}/allforseason/{seasonYear}");
        }
    }
}
