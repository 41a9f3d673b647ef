/*
 * Holds one field's picked and rubbish kilograms and derives good kilograms, grams per plant and a
 * rubbish ratio from them. The production score starts at zero and changes only through
 * SetProductionScore. The static SetProductionScores calls it for every field of every day,
 * against one shared maximum of grams per plant.
 */
using System.Collections.Generic;
using System.Linq;
using Yummy.Agronomy;

namespace Yummy.Agronomy
{
    public class PickedField
    {
        private double score;
        public PickedField(Field field, double pickedKgs, double rubbishKgs)
        {
            Field = field;
            PickedKgs = pickedKgs;
            RubbishKgs = rubbishKgs;
            score = 0;
        }

        public Field Field { get; private set; }
        public double PickedKgs { get; private set; }
        public double RubbishKgs { get; private set; }

        public double GoodKgs => PickedKgs - RubbishKgs;
        /// <summary>
        /// A null plant count falls back to 100000; e.g. 50 kg with no count gives 50000 / 100000 =
        /// 0.5 g per plant.
        /// </summary>
        public double GramsPerPlant => (PickedKgs * 1000) / (Field.NumPlants ?? 100000);
        public double GramsPerPlantGood => (PickedKgs - RubbishKgs) * 1000 / (Field.NumPlants ?? 100000);
        public double GramsPerPlantRubbish => (RubbishKgs * 1000) / (Field.NumPlants ?? 100000);

        /// <summary>
        /// This is double division, so zero picked kilograms gives NaN or infinity instead of
        /// throwing.
        /// </summary>
        public double RubbishRatio => RubbishKgs / PickedKgs;

        public bool WasPicked => PickedKgs > 0;
        public double WasPickedIndicator
        {
            get { return PickedKgs > 0 ? 1 : 0; }
        }

        public double ProductionScore => this.score;


        public void SetProductionScore(double maxGramsPerPlant)
        {
            this.score = GramsPerPlant / maxGramsPerPlant;
        }

        public static void SetProductionScores(IEnumerable<PickedFieldsDay> production)
        {
            // Only fields with more than one plant feed the maximum. With none, Max would throw on
            // an empty sequence, so every score is left at zero.
            if (production.SelectMany(p => p.PickFields.Where(f => f.Field.NumPlants > 1)).Any() == false)
                return;

            double MaxData = production.SelectMany(a => a.PickFields.Where(f => f.Field.NumPlants > 1)).Max(b => b.GramsPerPlant);

            foreach (var prod in production)
            {
                foreach (var field in prod.PickFields)
                {
                    // Every field is scored against that maximum, including fields left out of it;
                    // e.g. 40 g per plant against an 80 g maximum gives 0.5.
                    field.SetProductionScore(MaxData);
                }
            }
        }
    }

}
