using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Agronomy
{
    /// <summary> Add a Cultivarcommand</summary>
    public class AddCultivarCommand : IYummyCommand, IMessage
    {
        private readonly Guid id;
        private readonly Cultivar cultivar;

        ///CultivarId of the command they are logically grouped into Cultivars
        public Guid Id { get { return id; } }

        /// the cultivar to add
        public Cultivar Cultivar { get { return cultivar; } }

        /// <summary>
        /// AddCultivarcommand constructor
        /// </summary>
        /// <param name="id">Cultivarid of the command</param>
        /// <param name="cultivar">the cultivar to add</param>
        public AddCultivarCommand(Guid id, Cultivar cultivar)
        {
            this.id = id;
            this.cultivar = cultivar;
        }

        /// <summary>
        /// Builds the added event from the same id and cultivar, with no validation here.
        /// </summary>
        public CultivarAddedEvent Accept()
        {
            return new CultivarAddedEvent(id, cultivar);
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            // The command id is passed to the envelope as well.
            return Envelope<AddCultivarCommand>.Create(this, orgCode, username, stationName, id);
        }
    }
}
