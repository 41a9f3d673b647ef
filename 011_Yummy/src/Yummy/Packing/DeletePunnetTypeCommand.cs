/*
 * Carries a request to remove a punnet type. Accept turns it into a PunnetTypeDeletedEvent with
 * the same id and type, so the event can be matched back to the command. Envelop also passes that
 * id to Envelope.Create.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing
{
    public class DeletePunnetTypeCommand : IYummyCommand
    {
        readonly Guid id;
        readonly PunnetType punnetType;

        public Guid Id => id;
        public PunnetType PunnetType => punnetType;

        public DeletePunnetTypeCommand(Guid id, PunnetType punnetType)
        {
            this.id = id;
            this.punnetType = punnetType;
        }

        public PunnetTypeDeletedEvent Accept()
        {
            return new PunnetTypeDeletedEvent(id, punnetType, 50);
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<DeletePunnetTypeCommand>.Create(this, orgCode, username, stationName, id);
        }
    }
}
