using System;
using Yummy.Types;

namespace Yummy.Agronomy
{
    /// <summary> Command to add a field</summary>
    public class AddFieldCommand : IYummyCommand, IMessage
    {
        private readonly Guid id;
        private readonly Field field;

        ///FieldId of the command they are logically grouped into fields
        public Guid Id { get { return id; } }

        /// the field to add
        public Field Field { get { return this.field; } }

        /// <summary>
        /// addFieldcommand constructor
        /// </summary>
        /// <param name="id">Fieldid of the command</param>
        /// <param name="field">the field to add</param>
        public AddFieldCommand(Guid id, Field field)
        {
            this.id = id;
            this.field = field;
        }

        /// <summary>
        /// Unlike the cultivar command, no id is passed to the envelope here.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<AddFieldCommand>.Create(this, orgCode, username, stationName);
        }

        /// <summary>
        /// The event carries the command's id and field unchanged.
        /// </summary>
        public FieldAddedEvent Accept()
        {
            return new FieldAddedEvent(id, field);
        }
    }
}
