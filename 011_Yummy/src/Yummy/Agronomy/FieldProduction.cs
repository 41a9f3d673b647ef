/*
 * Holds production totals by week or day for single fields, single farms, and parallel arrays of
 * fields or locations, and derives packable weight and per-plant figures. Packable weight is total
 * weight minus rubbish weight. In each matrix, index i of every array refers to the same field or
 * location. Per-plant values scale weight by 1000 before dividing by the plant count.
 */
using System;
using System.Linq;
using Yummy.Types;

namespace Yummy.Agronomy
{
    public class FieldProductionWeek
    {
        public FieldProductionWeek(YummyWeek week, int fieldNumber, Double weight, Double rubbishWeight)
        {
            Week = week;
            FieldNumber = fieldNumber;
            Weight = weight;
            RubbishWeight = rubbishWeight;
        }

        public YummyWeek Week { get; private set; }

        public int FieldNumber { get; private set; }

        public Double Weight { get; private set; }

        public Double RubbishWeight { get; private set; }

        /// <summary>
        /// Computed on each read; for example, Weight 120 and RubbishWeight 15 give 105.
        /// </summary>
        public Double PackableWeight
        { get { return Weight - RubbishWeight; } }
    }

    public class FarmProductionWeek
    {
        public FarmProductionWeek(YummyWeek week, int farmNumber, string farmName, Double weight, Double rubbishWeight)
        {
            Week = week;
            FarmNumber = farmNumber;
            FarmName = farmName;
            Weight = weight;
            RubbishWeight = rubbishWeight;
        }

        public YummyWeek Week { get; private set; }

        public int FarmNumber { get; private set; }

        public string FarmName { get; private set; }

        public Double Weight { get; private set; }

        public Double RubbishWeight { get; private set; }

        public Double PackableWeight
        { get { return Weight - RubbishWeight; } }
    }

    /// <summary>
    /// One day's production across an array of fields. PackableArray and RubbishArray line up with
    /// Fields by index, and Zip pairs them only up to the shorter array.
    /// </summary>
    public class FieldProductionDayMatrix
    {
        public FieldProductionDayMatrix(int day, Field[] fieldArray, Double[] packableArray, Double[] rubbishArray)
        {
            Day = day;
            Fields = fieldArray;
            PackableArray = packableArray;
            RubbishArray = rubbishArray;
        }

        public int Day { get; private set; }
        public Field[] Fields { get; private set; }
        public Double[] PackableArray { get; private set; }
        public Double[] RubbishArray { get; private set; }

        /// <summary>
        /// Each entry is weight × 1000 / NumPlants; for example, 2.5 over 500 plants gives 5. A
        /// field with no plant count divides by int.MaxValue, which gives a value near zero instead
        /// of an error.
        /// </summary>
        public Double[] GetPackableGramsPerPlantArray() =>
            Fields.Zip(
                PackableArray,
                (a, b) => b * 1000 / (a.NumPlants.HasValue ? a.NumPlants.Value : int.MaxValue)
            ).ToArray();

        public Double[] GetRubbishGramsPerPlantArray()
        {
            return Fields.Zip(
                RubbishArray,
                (a, b) => b * 1000 / (a.NumPlants.HasValue ? a.NumPlants.Value : int.MaxValue)
            ).ToArray();
        }



        public Double TotalPackable => PackableArray.Sum();
        public Double TotalRubbish => RubbishArray.Sum();
        /// <summary>
        /// Fields without a plant count add nothing to this total.
        /// </summary>
        public int TotalPlants => Fields.Sum(a => a.NumPlants.HasValue ? a.NumPlants.Value : 0);
        /// <summary>
        /// If no field has a plant count, TotalPlants is 0 and this double division gives infinity
        /// or NaN rather than throwing.
        /// </summary>
        public Double PackableGramsPerPlant => TotalPackable * 1000 / TotalPlants;
        public Double RubbishGramsPerPlant => TotalRubbish * 1000 / TotalPlants;
    }

    /// <summary>
    /// Weekly counterpart of the day matrix, with the same per-field and total calculations keyed
    /// by YummyWeek.
    /// </summary>
    public class FieldProductionWeekMatrix
    {
        public FieldProductionWeekMatrix(
            YummyWeek week,
            Field[] fieldArray,
            Double[] packableArray,
            Double[] rubbishArray)
        {
            Week = week;
            Fields = fieldArray;
            PackableArray = packableArray;
            RubbishArray = rubbishArray;
        }

        public YummyWeek Week { get; private set; }
        public Field[] Fields { get; private set; }
        public Double[] PackableArray { get; private set; }
        public Double[] RubbishArray { get; private set; }

        public Double[] GetPackableGramsPerPlantArray() =>
            Fields.Zip(
                PackableArray,
                (a, b) => b * 1000 / (a.NumPlants.HasValue ? a.NumPlants.Value : Int32.MaxValue)
            ).ToArray();

        public Double[] GetRubbishGramsPerPlantArray()
        {
            return Fields.Zip(
                RubbishArray,
                (a, b) => b * 1000 / (a.NumPlants.HasValue ? a.NumPlants.Value : Int32.MaxValue)
            ).ToArray();
        }

        public Double TotalPackable => PackableArray.Sum();
        public Double TotalRubbish => RubbishArray.Sum();
        public int TotalPlants => Fields.Sum(a => a.NumPlants.HasValue ? a.NumPlants.Value : 0);
        public Double PackableGramsPerPlant => TotalPackable * 1000 / TotalPlants;
        public Double RubbishGramsPerPlant => TotalRubbish * 1000 / TotalPlants;
    }

    /// <summary>
    /// Per-location weekly totals in which plant counts come from a separate array rather than from
    /// Field records.
    /// </summary>
    public class FarmProductionWeekMatrix
    {
        public FarmProductionWeekMatrix(
            YummyWeek week,
            Yummy.List.Location[] locations,
            Double[] packableArray,
            Double[] rubbishArray,
            int[] plants)
        {
            // Enforces the parallel-array rule: all four arrays must match the length of
            // locations. A null array throws NullReferenceException at this check.
            if (locations.Length != packableArray.Length ||
                locations.Length != rubbishArray.Length ||
                locations.Length != plants.Length)
            {
                throw new ArgumentException(
                    $"array lengths need to match");
            }

            Week = week;
            Locations = locations;
            PackableArray = packableArray;
            RubbishArray = rubbishArray;
            Plants = plants;
        }

        public YummyWeek Week { get; private set; }
        public Yummy.List.Location[] Locations { get; private set; }
        public Double[] PackableArray { get; private set; }
        public Double[] RubbishArray { get; private set; }
        public int[] Plants { get; private set; }

        /// <summary>
        /// Uses packable weight only: packable × 1000 / plants per location. Because b is a double,
        /// a location with zero plants gives infinity.
        /// </summary>
        public Double[] GetGramsPerPlantArray() =>
            Plants.Zip(
                PackableArray,
                (a, b) => b * 1000 / a
            ).ToArray();

        public Double TotalPackable => PackableArray.Sum();
        public Double TotalRubbish => RubbishArray.Sum();
        public int TotalPlants => Plants.Sum();
        /// <summary>
        /// Unlike the field matrices, this adds rubbish back in. For example, 90 packable plus 10
        /// rubbish over 2000 plants gives 100 × 1000 / 2000 = 50.
        /// </summary>
        public Double GrossGramsPerPlant => (TotalPackable + TotalRubbish) * 1000 / TotalPlants;
        public Double RubbishPerPlant => TotalRubbish * 1000 / TotalPlants;
    }
}
