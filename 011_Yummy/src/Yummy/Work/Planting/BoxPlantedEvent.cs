/*
 * Event recording that a planting box was planted, holding its id, its planting record and an
 * activity id. Its envelope, unlike the weather messages, also receives the event's own id.
 */
using System;
using Yummy.Types;

namespace Yummy.Work.Planting
{
    public class BoxPlantedEvent : IYummyEvent
    {
        readonly Guid _id;
        readonly int _activityId;
        readonly PlantingRecord _record;

        public System.Guid Id => _id;
        public PlantingRecord Record => _record;
        public int ActivityId => _activityId;
        /// <summary>
        /// Settable only inside the class, and the constructor always assigns 30.
        /// </summary>
        public int EventStream { get; private set; }

        public BoxPlantedEvent(Guid id, PlantingRecord record, int activityId, int eventStream = 30)
        {
            _id = id;
            _record = record;
            _activityId = activityId;
            EventStream = 30;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName) => Yummy.Types.Envelope<BoxPlantedEvent>.Create(this, orgCode, username, stationName, _id);

    }
}
