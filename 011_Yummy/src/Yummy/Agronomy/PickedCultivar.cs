/*
 * Totals harvest figures per cultivar and derives yield per plant, a rubbish ratio and a score
 * relative to a supplied maximum. FromProduction builds the instances from picking days, cultivars
 * and fields. ProductionScore stays 0 until SetProductionScore is called.
 */
using System.Collections.Generic;
using System.Linq;
using Yummy.List;

namespace Yummy.Agronomy
{
    public class PickedCultivar
    {
        public PickedCultivar(Cultivar cultivar, int plants, double pickedWeight, double rubbishWeight)
        {
            this.score = 0;
            this.Cultivar = cultivar;
            this.Plants = plants;
            this.PickedWeight = pickedWeight;
            this.RubbishWeight = rubbishWeight;
        }

        public Cultivar Cultivar { get; private set; }

        public int Plants { get; private set; }

        public double PickedWeight { get; private set; }

        public double RubbishWeight { get; private set; }

        /// <summary>
        /// Weights are in kilograms because FromProduction passes PickedKgs, so 2.5 kg over 10
        /// plants gives 2500 / 10 = 250 grams. With zero plants the result is infinity, or NaN if
        /// nothing was picked.
        /// </summary>
        public double GramsPerPlant => this.PickedWeight*1000/this.Plants;

        public double RubbishRatio => this.RubbishWeight/this.PickedWeight;

        public bool WasPicked => this.PickedWeight > 0;

        public double WasPickedIndicator => this.PickedWeight > 0 ? 1.0 : 0.0;

        private double score;

        public double ProductionScore => this.score;

        public void SetProductionScore(double maxGramsPerPlant)
        {
            // Scales the yield against the given maximum: 250 / 500 = 0.5. Passing this instance's
            // own GramsPerPlant gives 1.
            this.score = this.GramsPerPlant/maxGramsPerPlant;
        }

        public static IEnumerable<PickedCultivar> FromProduction(IEnumerable<PickedFieldsDay> prod, IEnumerable<Cultivar> cultivars, IEnumerable<Field> fields)
        {
            // Collects the distinct cultivar ids from the picked fields of every day and matches
            // each id to the first cultivar with that guid. Ids with no matching cultivar are
            // dropped.
            IEnumerable<Cultivar> cultivarsInProd =
                from cg in prod.SelectMany(p => p.PickFields.Select(pf => pf.Field.CultivarId)).Distinct()
                select cultivars.FirstOrDefault(c => c.CultivarGuid == cg)
                    into a
                where a != null
                select a;
            List<PickedCultivar> pickedCultivars = new List<PickedCultivar>();
            foreach (Cultivar cult in cultivarsInProd)
            {
                // The plant count sums every field of this cultivar, not only the picked ones, and
                // counts a null NumPlants as 0.
                int num = fields.Where(f => f.CultivarId == cult.CultivarGuid).Sum(f => f.NumPlants.GetValueOrDefault());
                IEnumerable<PickedField> source = from a in prod.SelectMany(p => p.PickFields)
                           where a.Field.CultivarId == cult.CultivarGuid
                           select a;
                double pickedKgs = source.Sum(a => a.PickedKgs);
                double rubbishKgs = source.Sum(a => a.RubbishKgs);
                pickedCultivars.Add(new PickedCultivar(cult, num, pickedKgs, rubbishKgs));
            }
            return pickedCultivars;
        }
    }
}
