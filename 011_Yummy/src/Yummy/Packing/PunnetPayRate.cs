/*
 * Holds the pay amounts per punnet for one punnet type as of an effective date. The setters are
 * private and only the constructor uses them, so values are fixed once built. The parameterless
 * constructor can be called only from inside the type.
 */
using System;

namespace Yummy.Packing
{
    public class PunnetPayRate
    {
        private PunnetPayRate()
        {
        }

        public PunnetPayRate(DateTime effectiveDate, int punnetTypeId, decimal payPerPunnet, decimal payPerPunnetPenalised)
        {
            EffectiveDate = effectiveDate;
            PunnetTypeId = punnetTypeId;
            PayPerPunnet = payPerPunnet;
            PayPerPunnetPenalised = payPerPunnetPenalised;
        }

        public DateTime EffectiveDate { get; private set; }
        public int PunnetTypeId { get; private set; }
        public decimal PayPerPunnet { get; private set; }
        public decimal PayPerPunnetPenalised { get; private set; }
    }
}
