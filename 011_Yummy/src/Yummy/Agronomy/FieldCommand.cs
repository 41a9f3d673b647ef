/*
 * Field commands for deleting, editing and migrating fields each keep a Guid and their payload in
 * readonly fields that are set once in the constructor. Accept builds the matching event from
 * those same values, and Envelop wraps the command with organisation, user and station. Of the
 * three, only the migrate command passes its id to the envelope.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public class DeleteFieldCommand : IYummyCommand
    {
        private readonly Guid id;
        /// <summary>
        /// The field as it was before deletion; the deleted event receives this same object.
        /// </summary>
        private readonly Field field;

        public Guid Id => id;

        public Field Field => this.field;

        public DeleteFieldCommand(Guid id, Field field)
        {
            this.id = id;
            this.field = field;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<DeleteFieldCommand>.Create(this, orgCode, username, stationName);

        public FieldDeletedEvent Accept() => new(this.id, this.field);
    }

    public class EditFieldCommand : IYummyCommand
    {
        private readonly Guid id;
        /// <summary>
        /// Old and new data both go into the edited event, which keeps the before and after state
        /// of the edit.
        /// </summary>
        private readonly Field oldFieldData;
        private readonly Field newFieldData;

        public Guid Id => id;
        public Field OldFieldData => oldFieldData;
        public Field NewFieldData => newFieldData;

        public EditFieldCommand(Guid id,
                                Field oldFieldData,
                                Field newFieldData)
        {
            this.id = id;
            this.oldFieldData = oldFieldData;
            this.newFieldData = newFieldData;
        }

        public FieldEditedEvent Accept()
            => new(this.id, this.oldFieldData, this.newFieldData);
        
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<EditFieldCommand>.Create(
                this, orgCode, username, stationName);
    }

    public class MigrateFieldsCommand : IYummyCommand
    {
        private readonly Guid id;
        private readonly int year;
        /// <summary>
        /// Keeps the caller's list without copying it, so later changes to that list show through
        /// Fields and in what Accept passes to the event.
        /// </summary>
        private readonly List<int> fields;

        public Guid Id => id;
        public int Year => year;
        public List<int> Fields => fields;

        public MigrateFieldsCommand(Guid id, int year, List<int> fields)
        {
            this.id = id;
            this.year = year;
            this.fields = fields;
        }
        
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<MigrateFieldsCommand>.Create(this, orgCode, username, stationName, Id);

        public FieldsMigratedEvent Accept() => new(id, year, fields);
    }
}
