/*
 * Messages that carry weather station details or a single weather reading, each paired with a Guid
 * id. All three report the same fixed stream number. Each wraps itself for transport by handing
 * this instance, plus an org code, user name and station name, to Envelope of its own type. The
 * create and update commands hold identical data, so only the class type tells them apart.
 */
using System;
using Yummy.Types;

namespace Yummy.Weather
{
    public class WeatherStationCreateCommand :  IYummyCommand
    {
        /// <summary>
        /// Readonly fields behind get-only properties fix the id and the payload once constructed;
        /// the station object is held by reference, not copied.
        /// </summary>
        readonly Guid _id;
        readonly WeatherStation _weatherStationInfo;

        public WeatherStationCreateCommand(Guid id, WeatherStation weatherStationInfo)
        {
            _id = id;
            _weatherStationInfo = weatherStationInfo;
        }

        /// <summary>
        /// The generic argument must be this class's own type, so a copied Envelop method has to be
        /// edited to match its new class.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName) => Yummy.Types.Envelope<WeatherStationCreateCommand>.Create(this, orgCode, username, stationName);
 
        public int EventStream => 0x38;
        public Guid Id => _id;
        public WeatherStation WeatherStationInfo => _weatherStationInfo;
    }

    public class WeatherStationUpdateCommand : IYummyCommand
    {
        readonly Guid _id;
        readonly WeatherStation _weatherStationInfo;

        public WeatherStationUpdateCommand(Guid id, WeatherStation weatherStationInfo)
        {
            _id = id;
            _weatherStationInfo = weatherStationInfo;
        }
        public int EventStream => 0x38;
        public Guid Id => _id;
        public WeatherStation WeatherStationInfo => _weatherStationInfo;
        public IEnvelope Envelop(string orgCode, string username, string stationName) => Yummy.Types.Envelope<WeatherStationUpdateCommand>.Create(this, orgCode, username, stationName);
    }

    public class WeatherDataAcquiredEvent : IYummyEvent 
    {
        readonly Guid _id;
        readonly WeatherRecord _info;

        public WeatherDataAcquiredEvent(Guid id, WeatherRecord info)
        {
            _id = id;
            _info = info;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName) => Yummy.Types.Envelope<WeatherDataAcquiredEvent>.Create(this, orgCode, username, stationName);

        public int EventStream => 0x38;
        public Guid Id => _id;
        public WeatherRecord Info => _info;
    }
}
