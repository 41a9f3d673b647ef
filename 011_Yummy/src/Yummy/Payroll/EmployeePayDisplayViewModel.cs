using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Yummy.Employees;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Payroll
{
    /*
     * Basically a summary of the payslip
     */

    public class EmployeePayStat : BindableBase, IPayCosts
    {
        /// <summary>
        /// Represents the pay statistics for an employee over a specific pay period, including details about their identity, employment relationships, pay period, and
        /// associated pay items.
        /// </summary>
        /// <param name="employeeId">The unique identifier of the employee.</param>
        /// <param name="employeeName">The name of the employee.</param>
        /// <param name="contractorId">The unique identifier of the employee's contractor.</param>
        /// <param name="contractorName">The name of the employee's contractor.</param>
        /// <param name="recruiterId">The unique identifier of the employee's recruiter, or null if not applicable.</param>
        /// <param name="recruiterName">The name of the employee's recruiter, or an empty string if not applicable.</param>
        /// <param name="payPeriodStart">The start date of the pay period.</param>
        /// <param name="payPeriodEnd">The end date of the pay period.</param>
        /// <param name="isWorkingHolidayMaker">Indicates whether the employee is a working holiday maker.</param>
        /// <param name="items">The collection of pay items associated with the employee for the specified pay period.</param>
        public EmployeePayStat(int employeeId, string employeeName,
            int contractorId, string contractorName, int? recruiterId, string recruiterName,
            DateTime payPeriodStart, DateTime payPeriodEnd, bool isWorkingHolidayMaker,
            IEnumerable<EmployeePayItemStat> items)
        {
            // Fields are assigned directly, so no PropertyChanged events fire during construction.
            this.employeeId = employeeId;
            this.employeeName = employeeName;
            this.contractorId = contractorId;
            this.contractorName = contractorName;
            this.recruiterId = recruiterId;
            this.recruiterName = recruiterName;
            this.payPeriodStart = payPeriodStart;
            this.payPeriodEnd = payPeriodEnd;
            this.IsWorkingHolidayMaker = isWorkingHolidayMaker;
            // The items are copied into a new collection, so the grouping query passed by SumMany
            // is enumerated only once, here.
            this.PayItems = new ObservableCollection<EmployeePayItemStat>(items);
        }

        public IEnumerable<ICost> GetCosts()
        {
            return this.PayItems;
        }

        // scalar properties

        private int employeeId;
        public int EmployeeId
        {
            get { return this.employeeId; }
            private set
            {
                this.employeeId = value;
                base.OnPropertyChanged(nameof(EmployeeId));
            }
        }

        private string employeeName;
        public string EmployeeName
        {
            get { return this.employeeName; }
            set
            {
                this.employeeName = value;
                base.OnPropertyChanged(nameof(EmployeeName));
            }
        }

        private string contractorName;
        public string ContractorName
        {
            get { return this.contractorName; }
            private set
            {
                this.contractorName = value;
                base.OnPropertyChanged(nameof(ContractorName));
            }
        }

        private string recruiterName;
        public string RecruiterName
        {
            get { return this.recruiterName; }
            private set
            {
                this.recruiterName = value;
                base.OnPropertyChanged(nameof(RecruiterName));
            }
        }

        /// <summary>
        /// Derived from the backing fields on each read, with no notification of its own.
        /// </summary>
        public string EmployerName => EmployeeSummary.GetEmployerName(contractorName, recruiterName);

        private int contractorId;
        public int ContractorId
        {
            get { return this.contractorId; }
            private set
            {
                this.contractorId = value;
                base.OnPropertyChanged(nameof(ContractorId));
            }
        }

        private int? recruiterId;
        public int? RecruiterId
        {
            get { return this.recruiterId; }
            private set
            {
                this.recruiterId = value;
                base.OnPropertyChanged(nameof(RecruiterId));
            }
        }

        private DateTime payPeriodStart;
        public DateTime PayPeriodStart
        {
            get { return this.payPeriodStart; }
            private set
            {
                this.payPeriodStart = value;
                base.OnPropertyChanged(nameof(PayPeriodStart));
            }
        }

        private DateTime payPeriodEnd;
        public DateTime PayPeriodEnd
        {
            get { return this.payPeriodEnd; }
            private set
            {
                this.payPeriodEnd = value;
                base.OnPropertyChanged(nameof(PayPeriodEnd));
            }
        }

        /// <summary>
        /// This is an auto-property, so unlike the properties above it never raises
        /// PropertyChanged.
        /// </summary>
        public bool? IsWorkingHolidayMaker { get; private set; }

        // navigation properties

        public ObservableCollection<EmployeePayItemStat> PayItems { get; set; }

        // calculated properties

        public decimal GrossPayAmount => ((IPayCosts)this).GrossPay;
        /// <summary>
        /// These amounts are recomputed on every read and raise no change notification when
        /// PayItems changes.
        /// </summary>
        public decimal TaxAmount => ((IPayCosts)this).Tax;
        public decimal SuperPayableAmount => ((IPayCosts)this).SuperPayable;
        public decimal NetPayAmount => ((IPayCosts)this).NetPay;
        public decimal RentAmount => ((IPayCosts)this).Rent;
        public decimal ChildSupportAmount => ((IPayCosts)this).ChildSupportTotal;
        public decimal AllowancesAmount => ((IPayCosts)this).Allowances;
        public decimal DeductionsAmount => ((IPayCosts)this).Deductions;

        // the above but not included in gross pay by the payslipBaseItem and payslipItem tables - use this for a check sum
        public decimal NonGrossTaxSuperRent => Math.Round(this.PayItems.Where(a => a.PayslipItemTypeId > 121).Sum(b => b.Amount) - this.RentAmount, 2);
        // hours allowance and overtime work type
        public decimal OtherUntracked => Math.Round(this.PayItems.Where(a => a.PayslipItemTypeId > 121).Sum(b => b.Amount) - this.DeductionsAmount - this.AllowancesAmount - this.RentAmount - this.ChildSupportAmount, 2);

        /// <summary>
        /// Sum over nullable values skips nulls, so this gives 0 rather than null when no item has
        /// hours.
        /// </summary>
        public decimal? HoursWorked => PayItems.Sum(a => a.HoursWorked);

        public string Regions
        {
            get
            {
                // Region names are ordered by their total hours, highest first, and items without
                // a region are left out. For example, North with 30 hours and South with 10 give
                // "North, South".
                var results = PayItems
                .Where(p => p.Region is not null).GroupBy(p => p.Region)
                    .Select(g => new { Region = g.Key, Hours = g.Sum(a => a.HoursWorked) })
                    .OrderByDescending(g => g.Hours);

                return string.Join(", ", results.Select(a => a.Region));
            }
        }

        public string States
        {
            get
            {
                // State names are ordered by total hours the same way, and items without a state
                // are left out.
                var results = PayItems
                     .Where(p => p.State is not null).GroupBy(p => p.State)
                    .Select(g => new { State = g.Key, Hours = g.Sum(a => a.HoursWorked) })
                    .OrderByDescending(g => g.Hours);

                return string.Join(", ", results.Select(a => a.State));
            }
        }

        public static EmployeePayStat SumMany(IEnumerable<PayslipDisplayViewModel> payslips)
        {
            // First() throws on an empty sequence, so callers must pass at least one payslip.
            // Where the payslips disagree on a field, it falls back to -1, "multiple" or null
            // instead of picking one.
            var employeeId = payslips.First().EmployeeId;
            if (payslips.Select(a => a.EmployeeId).Distinct().Count() > 1) employeeId = -1;
            var employeeName = payslips.First().EmployeeName;
            if (payslips.Select(a => a.EmployeeName).Distinct().Count() > 1) employeeName = "multiple";
            var contractorId = payslips.First().ContractorId;
            if (payslips.Select(a => a.ContractorId).Distinct().Count() > 1) contractorId = -1;
            var contractorName = payslips.First().ContractorName;
            if (payslips.Select(a => a.ContractorName).Distinct().Count() > 1) contractorName ="multiple";
            var recruiterId = payslips.First().RecruiterId;
            if (payslips.Select(a => a.RecruiterId).Distinct().Count() > 1) recruiterId = null;
            var recruiterName = payslips.First().RecruiterName;
            if (payslips.Select(a => a.RecruiterName).Distinct().Count() > 1) recruiterName = "multiple";
            // Payslip items are merged across all payslips when they share item type, activity and
            // location. Every other difference between them is dropped.
            var items = from a in payslips from pi in a.PayslipItems
                        group pi by new {pi.ItemType,
                            pi.Activity,
                            pi.Location } into g
                        select new { g.Key.ItemType, g.Key.Activity, g.Key.Location, Items = g };

            return new EmployeePayStat(
                employeeId,
                employeeName,
                contractorId,
                contractorName,
                recruiterId,
                recruiterName,
                payslips.Min(a => a.PayPeriodStart),
                payslips.Max(a => a.PayPeriodEnd),
                payslips.First().IsWorkingHolidayMaker,
                items.Select(g => new EmployeePayItemStat(
                    g.ItemType.Id,
                    g.ItemType.Description,
                    g.Activity?.Id,
                    g.Activity?.Description,
                    g.Activity?.DivisionCode,
                    g.Location?.Id,
                    g.Location?.LocationName,
                    g.Location?.Region,
                    g.Location?.State,
                    g.Items.Sum(a => a.Quantity ?? 0),
                    g.Items.Sum(a => a.Quantity) == 0 ? null : g.Items.Sum(a => a.Amount) / g.Items.Sum(a => a.Quantity),
                    g.Items.Sum(a => a.Amount),
                    g.Items.Sum(a => a.HoursWorked))
                ));
        }

        /// <summary>
        /// Organizes payslip display data into a collection of employee pay statistics, grouped by employee.
        /// The returned object results are not kept track off by the context, as they are newly constructed.
        /// </summary>
        /// <param name="payslips">A collection of payslip display view models to be aggregated. Cannot be null.</param>
        /// <returns>An enumerable collection of EmployeePayStat objects, where each object contains summarized pay information
        /// for a single employee.</returns>
        public static IEnumerable<EmployeePayStat> StatsByEmployee(IEnumerable<PayslipDisplayViewModel> payslips)
        {
            // Grouping by EmployeeId guarantees each group is non-empty for SumMany, and the id
            // never becomes -1. The name can still become "multiple" if it differs between
            // payslips. The query is lazy, so each enumeration rebuilds new EmployeePayStat
            // objects.
            return from p in payslips
                   group p by p.EmployeeId into g
                   select new { id = g.Key, Payslips = g } into a
                   select SumMany(a.Payslips);
        }

        /// <summary>
        /// Grouping by contractor means a group may span several employees, so EmployeeId can come
        /// back as -1 and EmployeeName as "multiple".
        /// </summary>
        public static IEnumerable<EmployeePayStat> StatsByEmployer(IEnumerable<PayslipDisplayViewModel> payslips)
        {
            return from p in payslips
                   group p by p.ContractorId into g
                   select new { id = g.Key, Payslips = g } into a
                   select SumMany(a.Payslips);
        }


    }

    /// <summary>
    /// Represents summarized statistics for a specific employee's pay item, including details about the associated payslip item type,
    /// activity, location, and calculated quantities and amounts.
    /// </summary>
    /// <remarks>Instances of EmployeePayItemStat are typically used to provide a breakdown of an employee's earnings by pay item and its
    /// associated context, such as location or activity.</remarks>
    public class EmployeePayItemStat : ICost
    {
        public EmployeePayItemStat(
             int payslipItemTypeId
            , string payslipItemTypeName
            , int? activityId
            , string? activityName
            , string? divisionCode
            , int? locationId
            , string? locationName
            , string? region
            , string? state
            , decimal? quantity
            , decimal? rate
            , decimal amount
            , decimal? hoursWorked)
        {
            this.PayslipItemTypeId = payslipItemTypeId;
            this.PayslipItemTypeName = payslipItemTypeName;
            this.ActivityId = activityId;
            this.ActivityName = activityName;
            this.DivisionCode = divisionCode;
            this.LocationId = locationId;
            this.LocationName = locationName;
            this.Region = region;
            this.State = state;
            this.Quantity = quantity;
            this.Rate = rate;
            this.Amount = amount;
            this.HoursWorked = hoursWorked;
        }

        // attributes
        public int PayslipItemTypeId { get; private set; }
        public string PayslipItemTypeName { get; private set; }
        public int? ActivityId { get; private set; }
        public string? ActivityName { get; private set; }
        public string? DivisionCode { get; private set; }
        // navigation attributes
        public int? LocationId { get; private set; }
        public string? LocationName { get; private set; }
        public string? Region { get; private set; }
        public string? State { get; private set; }
        // calculated attributes
        public decimal? Quantity { get; private set; }
        public decimal? Rate { get; private set; }
        public decimal Amount { get; private set; }
        public decimal? HoursWorked { get; private set; }
        /// <summary>
        /// Exposes the item to cost totals with the payslip item type as the cost type and Amount
        /// as the cost.
        /// </summary>
        int ICost.CostTypeId => PayslipItemTypeId;
        decimal ICost.Cost => Amount;
    }

}
