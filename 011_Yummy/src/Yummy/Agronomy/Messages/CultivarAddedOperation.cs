/*
 * Operation carrying an Id and the cultivar that was added. Envelop passes this instance to
 * Envelope.Create for this type, together with the organisation code, user name and station name.
 * Both fields are readonly and set only in the constructor.
 */
using System;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Agronomy.Messages
{
    public class CultivarAddedOperation : IYummyOperation
    {
        private readonly Guid guid;
        private readonly Cultivar cultivar;

        public Guid Id => this.guid;

        public Cultivar Cultivar => this.cultivar;

        public CultivarAddedOperation(Guid guid, Cultivar cultivar)
        {
            this.guid = guid;
            this.cultivar = cultivar;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<CultivarAddedOperation>.Create(this, orgCode, username, stationName);
        }
    }
}
