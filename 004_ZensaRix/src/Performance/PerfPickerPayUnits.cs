/*
 * Wraps one picker's PerfPickerUnits as a timesheet row, passing its hours, weights and counts
 * straight through and adding pay figures. Pay is unset until SetPayRate prices the picker's units
 * per field. PayPerHour and KgsPerHour divide by picking hours, and the four rate flags compare
 * PayPerHour with the three rates given to the constructor. Because the derived properties are
 * computed on each read, SetPayRate and SetLunch raise change notifications for every value they
 * can affect.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using SkiaSharp;
using Yummy.Types;
using Yummy.Performance;
using Yummy.Work;

namespace ZensaRix.Performance
{
    public class PerfPickerPayUnits: BindableBase, ITimesheetRecord
    {
        private readonly PerfPickerUnits pp;
        /// <summary>
        /// Hourly thresholds compared with PayPerHour by AboveMinimum, BelowMinimum, AboveCasual
        /// and AboveAverage.
        /// </summary>
        private readonly decimal minimumRate;
        private readonly decimal casualRate;
        private readonly decimal piecemealRate;

        public PerfPickerPayUnits(PerfPickerUnits pp, decimal minimumRate, decimal casualRate, decimal piecemealRate) : base()
        {
            this.pp = pp;
            this.Pay = null;
            this.minimumRate = minimumRate;
            this.casualRate = casualRate;
            this.piecemealRate = piecemealRate;
        }

        public DateTime WorkDate { get { return pp.WorkDate; } }
        public double HoursClocked { get { return pp.HoursClocked; } }
        public double HoursPicking { get { return pp.HoursPicking; } }
        public float LunchTime { get { return pp.LunchTime; } }
        public decimal PickedWeight { get { return pp.PickedWeight; } }
        public decimal RubbishWeight { get { return pp.RubbishWeight; } }
        public decimal RubbishRatio { get { return pp.RubbishRatio; } }
        public float OuterCount { get { return pp.OuterCount; } }
        public float InnerCount { get { return pp.InnerCount; } }
        public decimal KgsPerTray { get { return pp.KgsPerTray; } }
        public decimal? Pay { get; private set; }

        /// <summary>
        /// Null when there are no picking hours or no pay yet; for example, a pay of 180 over 8
        /// picking hours gives 22.5.
        /// </summary>
        public decimal? PayPerHour
        {
            get
            {
                if (pp.HoursPicking != 0 )
                {
                    if(Pay != null)
                    {
                        return Pay.Value / (decimal)pp.HoursPicking;
                    }
                }
                return null;
            }
        }

        public decimal? KgsPerHour
        {
            get
            {
                if (pp.HoursPicking != 0)
                {
                    // Returns null for zero hours instead of letting the decimal division throw
                    // DivideByZeroException.
                    return pp.PickedWeight / (decimal)pp.HoursPicking;
                }
                return null;
            }
        }

        /// <summary>
        /// Each rate names a field, a price per unit and which count to price: 0 for ounits, 1 for
        /// outer_units, 2 for inner_units; any other value throws SwitchExpressionException. Rates
        /// without a price are skipped, and Pay stays null only when no rate has a price. Pay is
        /// the sum, over priced rates, of each matching pick unit's count times the price. For
        /// example, units with 10 and 5 outer units at 2.00 give 30. A rate whose field matches
        /// nothing adds 0, and two rates for the same field both add.
        /// </summary>
        public void SetPayRate((string field, decimal? cost_per_unit, int useUnit)[] rates)
        {
            if(rates == null || rates.All(r => r.cost_per_unit == null))
            {
                Pay = null;
            }
            else
            {
                Pay = rates.Where(r => r.cost_per_unit != null)
                    .Sum(r =>
                    {
                        var al = pp.PickUnits.Where(a => a.field == r.field);
                        return al.Sum(a =>
                        {
                            decimal uu;
                            switch (r.useUnit)
                            {
                                case 0:
                                    uu = a.ounits;
                                    break;
                                case 1:
                                    uu = (decimal)a.outer_units;
                                    break;
                                case 2:
                                    uu = (decimal)a.inner_units;
                                    break;
                                default:
                                    throw new SwitchExpressionException(r.useUnit);
                            };
                            return uu * r.cost_per_unit!.Value;
                        });
                    });
            }
            OnPropertyChanged("Pay");
            OnPropertyChanged("PayPerHour");
            OnPropertyChanged("AboveAverage");
            OnPropertyChanged("AboveCasual");
            OnPropertyChanged("AboveMinimum");
            OnPropertyChanged("BelowMinimum");
        }

        /// <summary>
        /// Updates lunch on the wrapped object, then announces HoursPicking and every value
        /// computed from the hours.
        /// </summary>
        public void SetLunch(float lunch)
        {
            pp.SetLunch(lunch);
            OnPropertyChanged("LunchTime");
            OnPropertyChanged("HoursPicking");
            OnPropertyChanged("KgsPerHour");
            OnPropertyChanged("Pay");
            OnPropertyChanged("PayPerHour");
            OnPropertyChanged("AboveAverage");
            OnPropertyChanged("AboveCasual");
            OnPropertyChanged("AboveMinimum");
            OnPropertyChanged("BelowMinimum");
        }

        public PerfPickerUnits Pick { get { return pp; } }

        /// <summary>
        /// A null PayPerHour makes this and the comparisons below false, because lifted comparisons
        /// with null yield false; so with no pay, AboveMinimum and BelowMinimum are both false.
        /// </summary>
        public bool AboveAverage
        {
            get
            {
                return PayPerHour >= piecemealRate;
            }
        }

        public bool AboveCasual
        {
            get
            {
                return PayPerHour >= casualRate;
            }
        }

        public bool AboveMinimum
        {
            get
            {
                return PayPerHour >= minimumRate;
            }
        }

        public bool BelowMinimum
        {
            get
            {
                return PayPerHour < minimumRate;
            }
        }
    }
}
