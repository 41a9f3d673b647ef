/*
 * Requests a new per-tray packing rate for one punnet type, and converts it into a
 * PackingRatePerTrayEditedEvent with the same id, type and rate.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing
{

    public class EditPackingRatePerTrayCommand : IYummyCommand
    {
        readonly Guid id;
        readonly PunnetType punnetType;
        /// <summary>
        /// Nullable: a null rate passes through Accept into the event unchanged, so whatever reads
        /// the event must handle a missing rate.
        /// </summary>
        readonly decimal? newRate;

        public Guid Id => id;
        public PunnetType PunnetType => punnetType;
        public decimal? NewRate => newRate;

        public PackingRatePerTrayEditedEvent Accept()
        {
            return new PackingRatePerTrayEditedEvent(id, punnetType, newRate, 90);
        }

        public EditPackingRatePerTrayCommand(Guid id, PunnetType punnetType, decimal? newRate)
        {
            this.id = id;
            this.punnetType = punnetType;
            this.newRate = newRate;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<EditPackingRatePerTrayCommand>.Create(this, orgCode, username, stationName, id);
        }
    }
}
