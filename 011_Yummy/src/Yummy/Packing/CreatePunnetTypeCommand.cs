/*
 * Describes a request to add a punnet type with its pay rate, and turns it into the matching
 * created event. Accept copies the id, type and rate into a PunnetTypeCreatedEvent. Envelop wraps
 * the command with the org, user and station, and also passes the command's id to Envelope.Create.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing
{
    public class CreatePunnetTypeCommand : IYummyCommand
    {
        readonly Guid id;
        readonly PunnetType punnetType;
        readonly decimal punnetPayRate;

        public Guid Id => id;
        public PunnetType PunnetType => punnetType;
        public decimal PunnetPayRate => punnetPayRate;

        public CreatePunnetTypeCommand(Guid id, PunnetType  punnetType, decimal punnetPayRate)
        {
            this.id = id;
            this.punnetType = punnetType;
            this.punnetPayRate = punnetPayRate;
        }

        public PunnetTypeCreatedEvent Accept()
        {
            return new PunnetTypeCreatedEvent(id, punnetType, punnetPayRate, 50);
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<CreatePunnetTypeCommand>.Create(this, orgCode, username, stationName, id);
        }
    }
}
