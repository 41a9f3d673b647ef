/*
 * Immutable data types for weather readings and station details. A reading ties a station id and
 * timestamp to a set of optional measurements, and a station ties the same kind of id to its
 * descriptive text. Every setter is private, so both are filled only through their public
 * constructors. The two types are linked only by the matching station id value and hold no
 * reference to each other.
 */
using System;

namespace Yummy.Weather
{
    public class WeatherRecord
    {
        /// <summary>
        /// This constructor is private, so outside code can only build a reading through the full
        /// constructor below.
        /// </summary>
        private WeatherRecord()
        { }

        /// <summary>
        /// Each measurement is nullable, so any single value can be absent; a null stays null and
        /// is not turned into zero.
        /// </summary>
        public WeatherRecord(
          int stationId, DateTime timestamp, double? outdoorTemperature, double? outdoorHumidity, double? dewPoint,
          double? heatIndex, double? windChill, double? barometricPressure, double? rain, double? windSpeed,
          double? windAverage, double? peakWind, double? windDirection, double? indoorTemperature, double? indoorHumidity)
        {
            StationId = stationId;
            Timestamp = timestamp;
            OutdoorTemperature = outdoorTemperature;
            OutdoorHumidity = outdoorHumidity;
            DewPoint = dewPoint;
            HeatIndex = heatIndex;
            WindChill = windChill;
            BarometricPressure = barometricPressure;
            Rain = rain;
            WindSpeed = windSpeed;
            WindAverage = windAverage;
            PeakWind = peakWind;
            WindDirection = windDirection;
            IndoorTemperature = indoorTemperature;
            IndoorHumidity = indoorHumidity;
        }


        /// <summary>
        /// The only link to a WeatherStation; nothing here checks that a station with this id
        /// exists.
        /// </summary>
        public int StationId { get; private set; }
        public DateTime Timestamp { get; private set; }
        public double? OutdoorTemperature { get; private set; }
        public double? OutdoorHumidity { get; private set; }
        public double? DewPoint { get; private set; }
        public double? HeatIndex { get; private set; }
        public double? WindChill { get; private set; }
        public double? BarometricPressure { get; private set; }
        public double? Rain { get; private set; }
        public double? WindSpeed { get; private set; }
        public double? WindAverage { get; private set; }
        public double? PeakWind { get; private set; }
        public double? WindDirection { get; private set; }
        public double? IndoorTemperature { get; private set; }
        public double? IndoorHumidity { get; private set; }
    }

    public class WeatherStation
    {
        /// <summary>
        /// Private, as in WeatherRecord, so instances come only from the full constructor.
        /// </summary>
        private WeatherStation() { }

        public WeatherStation(int stationId, string make, string model, string timeZone, string friendlyName)
        {
            StationId = stationId;
            Make = make;
            Model = model;
            TimeZone = timeZone;
            FriendlyName = friendlyName;
        }

        public int StationId { get; private set; }
        public string Make { get; private set; }
        public string Model { get; private set; }
        public string TimeZone { get; private set; }
        public string FriendlyName { get; private set; }
    }
}
