/*
 * Stores a base rate for a punnet type, with an optional effective date and a PayBy value, as a
 * protobuf-net contract.
 */
using System;

using ProtoBuf;

namespace Yummy.Packing
{
    [ProtoContract]
    public record PunnetTypeBaseRate
    {
        public PunnetTypeBaseRate(int punnetTypeId, decimal rate, DateTime? effectiveDate, int payBy)
        {
            PunnetTypeId = punnetTypeId;
            Rate = rate;
            EffectiveDate = effectiveDate;
            PayBy = payBy;
        }

        private PunnetTypeBaseRate()
        {
        }

        /// <summary>
        /// Field numbers 1 to 4 identify each value in serialized data, so renumbering them breaks
        /// reading data written earlier.
        /// </summary>
        [ProtoMember(1)]
        public int PunnetTypeId { get; init; }

        [ProtoMember(2)]
        public decimal Rate { get; init; }

        [ProtoMember(3)]
        public DateTime? EffectiveDate { get; init; }

        [ProtoMember(4)]
        public int PayBy { get; init; }
    }
}
