/*
 * Groups the fields picked on one work date and totals their kilograms, tonnes and plant counts.
 * Day ratios and grams per plant come from these totals, not from averaging per-field values.
 */
using System;
using System.Linq;
using Yummy.Agronomy;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public class PickedFieldsDay
    {
        public PickedFieldsDay(DateTime workDate, PickedField[] pickFields)
        {
            WorkDate = workDate;
            PickFields = pickFields;
        }

        public DateTime WorkDate { get; private set; }
        public PickedField[] PickFields { get; private set; }

        public double PickedKgs => this.PickFields.Sum(a => a.PickedKgs);

        public double GoodKgs => this.PickFields.Sum(a => a.GoodKgs);

        public double PickedTonnes => this.PickedKgs / 1000;
        public double GoodTonnes => this.GoodKgs / 1000;

        public double RubbishKgs => this.PickFields.Sum(a => a.RubbishKgs);
        public double RubbishRatio => RubbishKgs / PickedKgs;

        /// <summary>
        /// A null plant count counts as 100000, as in PickedField. An empty day sums to 0, and the
        /// per-plant divisions then give NaN.
        /// </summary>
        public int Plants => this.PickFields.Sum(a => a.Field.NumPlants ?? 100000);


        public double PickedGramsPerPlant => PickedKgs * 1000 / Plants;
            
        public double RubbishGramsPerPlant => RubbishKgs * 1000 / Plants;
        /// <summary>
        /// Picked and rubbish grams share the same plant total, so their difference equals good
        /// kilograms times 1000 divided by that total.
        /// </summary>
        public double GoodGramsPerPlant => PickedGramsPerPlant - RubbishGramsPerPlant;
    }


}
