/*
 * Describes a field for one year, identified by FieldYear and FieldNumber together, and serialized
 * by protobuf-net through its public members, with the cultivar name and display name left out.
 * NameCultivar fills CultivarName from a cultivar list. GetDisplayName falls back to "Field n"
 * when no name is set.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.List;

namespace Yummy.Agronomy
{
    /// <summary>
    /// Member numbers are assigned implicitly rather than fixed by attributes, so adding or
    /// renaming a public member can change the serialized layout.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class Field
    {
        private Field()
        {
        }

        public Field(int fieldYear, int fieldNumber, Guid? cultivarId, DateTime? plantedAt, int? numPlants,
            Guid? growerId, int? location, string name)
        {
            FieldYear = fieldYear;
            FieldNumber = fieldNumber;
            CultivarId = cultivarId;
            PlantedAt = plantedAt;
            NumPlants = numPlants;
            GrowerId = growerId;
            Location = location;
            Name = name;
        }

        public int FieldYear { get; private set; }

        public int FieldNumber { get; private set; }

        public Guid? CultivarId { get; private set; }

        public DateTime? PlantedAt { get; private set; }

        public int? NumPlants { get; private set; }

        public Guid? GrowerId { get; private set; }

        public int? Location { get; private set; }

        public string Name { get; private set; }

        [ProtoIgnore]
        public string CultivarName { get; private set; }

        [ProtoIgnore]
        public string DisplayName => GetDisplayName(Name, FieldNumber);

        /// <summary>
        /// The first matching cultivar wins, and no match sets "unknown"; the name is not
        /// serialized, so it must be filled again after deserialization.
        /// </summary>
        public void NameCultivar(IEnumerable<Cultivar> cults)
        {
            var cult = cults.FirstOrDefault(a => a.CultivarGuid == CultivarId);

            CultivarName = cult is null ? "unknown" : cult.Description;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            var field = (Field)obj;
            // Only year and number form the key, and GetHashCode below uses the same two members.
            return FieldNumber == field.FieldNumber && FieldYear == field.FieldYear;
        }

        public override int GetHashCode()
        {
            return ((unchecked(-2078628104 * -1521134295) + FieldYear.GetHashCode()) * -1521134295) + FieldNumber.GetHashCode();
        }

        public static string GetDisplayName(string name, int fieldNumber) =>
            string.IsNullOrEmpty(name) ? $"Field {fieldNumber}" : name;

        public static string GetDisplayName(int fieldNumber, IEnumerable<Field> fields)
        {
            // Picks the latest year with that number. Example: field 7 named "North" in 2022 and
            // unnamed in 2023 gives the 2023 record, so the result is "Field 7"; no match at all
            // also gives "Field 7".
            var field = fields.Where(a => a.FieldNumber == fieldNumber).OrderByDescending(f => f.FieldYear).FirstOrDefault();

            return GetDisplayName(field?.Name, fieldNumber);
        }
    }
}
