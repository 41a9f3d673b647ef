/*
 * Protobuf-serializable summary of a field for one year. Equality and hashing use only the year
 * and field number. Every public property is serialized implicitly except CultivarName and
 * DisplayName, which are local. CultivarName stays empty until NameCultivar is called with a
 * cultivar list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Yummy.List;

namespace Yummy.Agronomy
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class FieldSummary
    {
        /// <summary>
        /// Lets protobuf-net create an instance before it fills the properties.
        /// </summary>
        private FieldSummary()
        {
        }

        public FieldSummary(int fieldYear, int fieldNumber, Guid? cultivarId, int? location, string name)
        {
            FieldYear = fieldYear;
            FieldNumber = fieldNumber;
            CultivarId = cultivarId;
            Location = location;
            Name = name;
        }

        public int FieldYear { get; private set; }
        public int FieldNumber { get; private set; }
        public Guid? CultivarId { get; private set; }
        public int? Location { get; private set; }
        public string Name { get; private set; }

        [ProtoIgnore]
        public string CultivarName { get; private set; }

        [ProtoIgnore]
        public string DisplayName => GetDisplayName(Name, FieldNumber);

        /// <summary>
        /// Falls back to "Field N" when the name is null or empty; for example, field 12 shows as
        /// "Field 12". A whitespace-only name is returned unchanged.
        /// </summary>
        public static string GetDisplayName(string name, int fieldNumber)
        {
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }

            return $"Field {fieldNumber}";
        }

        public void NameCultivar(IEnumerable<Cultivar> cults)
        {
            // Takes the first cultivar whose guid matches; if none matches, the name becomes
            // "unknown".
            var cult = cults.FirstOrDefault(a => a.CultivarGuid == CultivarId);
            CultivarName = cult == null ? "unknown" : cult.Description;
        }

        public static FieldSummary From(Field field)
        {
            return new FieldSummary(field.FieldYear, field.FieldNumber, field.CultivarId, field.Location, field.Name);
        }

        /// <summary>
        /// Two summaries are equal when the year and number match, even if name, cultivar or
        /// location differ. GetHashCode uses the same two values, so hashed collections stay
        /// consistent with Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            FieldSummary other = (FieldSummary)obj;


            return FieldNumber == other.FieldNumber
                && FieldYear == other.FieldYear;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = -2078628104;
                hashCode = hashCode * -1521134295 + FieldYear.GetHashCode();
                hashCode = hashCode * -1521134295 + FieldNumber.GetHashCode();
                return hashCode;
            }
        }
    }
}
