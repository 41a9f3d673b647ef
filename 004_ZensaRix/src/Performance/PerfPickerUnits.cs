using System;
using System.Collections.Generic;
using System.Linq;

namespace ZensaRix.Performance
{
    /// <summary>
    /// A picker's work day on the old picking screen: clocked hours, lunch, rubbish and warnings,
    /// and what was picked of each unit in each field.
    /// </summary>
    public class PerfPickerUnits
    {
        public PerfPickerUnits(int employeeId, string employeeName, int? contractorId, string contractorName, DateTime workDate,
            double hoursClocked, float lunchTime, decimal rubbishWeight, int numWarnings, IEnumerable<PerfPickerUnit> pickUnits)
        {
            EmployeeId = employeeId;
            EmployeeName = employeeName;
            ContractorId = contractorId;
            ContractorName = contractorName;
            WorkDate = workDate;
            HoursClocked = hoursClocked;
            LunchTime = lunchTime;
            RubbishWeight = rubbishWeight;
            NumWarnings = numWarnings;
            PickUnits = pickUnits.ToArray();
        }

        public int EmployeeId { get; }
        public string EmployeeName { get; }
        public int? ContractorId { get; }
        public string ContractorName { get; }
        public DateTime WorkDate { get; }
        public double HoursClocked { get; }
        public float LunchTime { get; private set; }
        public decimal RubbishWeight { get; }
        public int NumWarnings { get; }
        public IEnumerable<PerfPickerUnit> PickUnits { get; }

        /// <summary>
        /// Clocked hours less lunch, floored at zero: 8.5 clocked with 0.5 lunch gives 8.
        /// </summary>
        public double HoursPicking => Math.Max(0, HoursClocked - LunchTime);

        public decimal PickedWeight => PickUnits.Sum(a => a.qty);
        public float OuterCount => PickUnits.Sum(a => a.outer_units);
        public float InnerCount => PickUnits.Sum(a => a.inner_units);

        /// <summary>
        /// Rubbish kilograms over kilograms picked; 0 when nothing was picked.
        /// </summary>
        public decimal RubbishRatio => PickedWeight == 0 ? 0 : RubbishWeight / PickedWeight;

        /// <summary>
        /// Kilograms picked a tray, e.g. 90 kg over 40 trays gives 2.25; 0 without trays.
        /// </summary>
        public decimal KgsPerTray => OuterCount == 0 ? 0 : PickedWeight / (decimal)OuterCount;

        public void SetLunch(float lunch)
        {
            LunchTime = lunch;
        }
    }

    /// <summary>
    /// What a picker picked of one unit in one field: kilograms (qty, also read as ounits, the
    /// quantity of pay-by 0), outer containers (outer_units, which the report shows as the paid
    /// container count) and inner containers (inner_units, shown for units paid by the inner).
    /// </summary>
    public record PerfPickerUnit(string field, string unitName, decimal qty, float outer_units, float inner_units)
    {
        public decimal ounits => qty;
        public float payedNetWeightPercent => outer_units;
        public float ActualNetWeight => inner_units;

        /// <summary>
        /// The pick history's unit row: name, kilograms, outers, and the two container counts.
        /// </summary>
        public static implicit operator (string UnitName, decimal KgsPicked, decimal OutersPicked, float PI, float AI)(PerfPickerUnit u)
            => (u.unitName, u.qty, (decimal)u.outer_units, u.payedNetWeightPercent, u.ActualNetWeight);
    }
}
