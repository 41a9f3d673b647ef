/*
 * Cultivar delete and edit commands each carry a Guid and the cultivar data. Accept turns the
 * command into its matching event, and Envelop wraps it with organisation, user and station for
 * sending. Both pass their own id as the envelope's last argument, so the envelope and the event
 * share one identity.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public class DeleteCultivarCommand : IYummyCommand
    {
        /// <summary>
        /// The cultivar as it stands before deletion, handed unchanged to the deleted event.
        /// </summary>
        private readonly Guid id;
        private readonly Cultivar cultivar;

        public Guid Id => id;
        public Cultivar Cultivar => cultivar;

        public DeleteCultivarCommand(Guid id, Cultivar cultivar)
        {
            this.id = id;
            this.cultivar = cultivar;
        }

        public CultivarDeletedEvent Accept() => new(id, cultivar, 102);
        
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<DeleteCultivarCommand>.Create(
                this, orgCode, username, stationName, id);
    }

    public class EditCultivarCommand : IYummyCommand
    {
        private readonly Guid id;
        /// <summary>
        /// Both snapshots go into the edited event, so anyone reading it sees the values before and
        /// after the change.
        /// </summary>
        private readonly Cultivar oldCultivar;
        private readonly Cultivar newCultivar;

        public Guid Id => id;
        public Cultivar OldCultivar => oldCultivar;
        public Cultivar NewCultivar => newCultivar;

        public EditCultivarCommand(Guid id,
                                Cultivar oldCultivar,
                                Cultivar newCultivar)
        {
            this.id = id;
            this.oldCultivar = oldCultivar;
            this.newCultivar = newCultivar;
        }

        public CultivarEditedEvent Accept()
            => new(this.id, this.oldCultivar, this.newCultivar, 102);
        
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<EditCultivarCommand>.Create(
                this, orgCode, username, stationName, id);
    }
}
