/*
 * Requests a change to the per-punnet pay rate, held as a whole PunnetPayRate with its effective
 * date, type id and both pay amounts.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing
{

    public class EditPackingRatePerPunnetCommand : IYummyCommand
    {
        readonly Guid id;
        readonly PunnetPayRate punnetPayRate;

        public Guid Id => id;
        public PunnetPayRate PunnetPayRate => punnetPayRate;

        /// <summary>
        /// The event reuses the command's id and holds the same PunnetPayRate instance, not a copy.
        /// </summary>
        public PackingRatePerPunnetEditedEvent Accept()
        {
            return new PackingRatePerPunnetEditedEvent(id, punnetPayRate, 90);
        }

        public EditPackingRatePerPunnetCommand(Guid id, PunnetPayRate punnetPayRate)
        {
            this.id = id;
            this.punnetPayRate = punnetPayRate;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<EditPackingRatePerPunnetCommand>.Create(this, orgCode, username, stationName, id);
        }
    }

}
