using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Agronomy;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Performance;
using Yummy.Picking;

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

        /// <summary>
        /// One picker day for each employee who weighed in on the day: what was picked of each unit
        /// in each field from the weigh-ins that are not rubbish, rubbish kilograms from those that
        /// are, clocked hours from the picker times, and the day's warnings counted. Lunch starts
        /// at 0 until set.
        /// </summary>
        public static IEnumerable<PerfPickerUnits> FromWeighIns(DateTime workDate, IEnumerable<PickingWeighInStats> weighins,
            IEnumerable<PickerTime> times, IEnumerable<EmployeeSummary> employees, IEnumerable<Contractor> contractors,
            IEnumerable<Field> fields, IEnumerable<Warning> warnings)
        {
            return weighins.GroupBy(w => w.EmployeeId).Select(picker =>
            {
                var employee = employees.FirstOrDefault(e => e.EmployeeId == picker.Key);
                var contractor = contractors.FirstOrDefault(c => c.Id == employee?.ContractorId);
                var units = picker.Where(w => !w.IsRubbish)
                    .GroupBy(w => (w.FieldNumber, w.UnitName))
                    .Select(g => new PerfPickerUnit(Field.GetDisplayName(g.Key.FieldNumber, fields), g.Key.UnitName,
                        g.Sum(w => (decimal)w.NetWeight), g.Sum(w => w.ContainerCount), g.Sum(w => w.InnerCount)));
                return new PerfPickerUnits(picker.Key, employee?.DisplayName, employee?.ContractorId, contractor?.ContractorName, workDate,
                    times.Where(t => t.EmployeeId == picker.Key && t.FinishedAt > t.StartedAt).Sum(t => (t.FinishedAt - t.StartedAt).TotalHours),
                    0, picker.Where(w => w.IsRubbish).Sum(w => (decimal)w.NetWeight),
                    warnings.Count(a => a.EmployeeId == picker.Key), units);
            }).OrderBy(p => p.EmployeeName).ToArray();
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
