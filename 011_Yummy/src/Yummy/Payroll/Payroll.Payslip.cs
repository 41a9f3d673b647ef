/*
 * Holds one payee's year-to-date payment summary for a financial year and serializes it with
 * protobuf-net. The header fields can be built first without totals, and ToReal then creates a
 * full copy from item, accrual and income-stream records filtered by employee and contractor.
 * Year-to-date figures come from a PayeePeriodTotals built over ItemsYtd and cached in the ytd
 * field, which is not serialized and is rebuilt lazily when needed. Income streams fall back to a
 * single stream built from the header when none were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Yummy.Financial;
using Yummy.Types;

namespace Yummy.Payroll
{
    /// <summary>
    /// ProtoMember numbers are the wire identity of each field; renumbering them would stop
    /// previously stored summaries from reading back correctly.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class PaymentSummaryYtd : IPayCosts
    {
        /// <summary>
        /// Cached year-to-date totals, not serialized; it is set by the public constructors or
        /// rebuilt by GetYtd when it is null.
        /// </summary>
        IPayCosts ytd;
        
        /// <summary>
        /// Leaves ytd null, so GetYtd builds the totals on first use, after ItemsYtd has been
        /// assigned.
        /// </summary>
        private PaymentSummaryYtd()
        {
            ItemsYtd = new List<PayeeItemTotal>();
            EntitlementTotals = new List<PayeeAccrual>();
            IncomeStreams = new List<PayeeIncomeStreamYtd>();
        }

        /// <summary>
        /// Null collections become empty arrays, and ytd is built straight away from the resulting
        /// ItemsYtd.
        /// </summary>
        public PaymentSummaryYtd(DateTime financialYearStart,
            int employeeId, string employeeName,
            int contractorId, int? recruiterId,
            DateTime paymentStartDate, DateTime paymentEndDate,
            string taxType, string employmentBasisCode, int classificationLevel,
            IEnumerable<PayeeItemTotal> itemsYtd,
            IEnumerable<PayeeAccrual> entitlementTotals,
            IEnumerable<PayeeIncomeStreamYtd> incomeStreams = null)
        {
            FinancialYearStart = financialYearStart;
            EmployeeId = employeeId;
            EmployeeName = employeeName;
            ContractorId = contractorId;
            RecruiterId = recruiterId;
            PaymentStartDate = paymentStartDate;
            PaymentEndDate = paymentEndDate;
            TaxType = taxType;
            EmploymentBasisCode = employmentBasisCode;
            ClassificationLevel = classificationLevel;
            ItemsYtd = itemsYtd ?? new PayeeItemTotal[0];
            EntitlementTotals = entitlementTotals ?? new PayeeAccrual[0];
            IncomeStreams = incomeStreams ?? new PayeeIncomeStreamYtd[0];
            ytd = new PayeePeriodTotals(EmployeeId, ContractorId, ItemsYtd);
        }
        
        /// <summary>
        /// Header-only form: every collection is empty until ToReal makes a copy that has items.
        /// </summary>
        public PaymentSummaryYtd(DateTime financialYearStart,
            int employeeId, string employeeName,
            int contractorId, int? recruiterId,
            DateTime paymentStartDate, DateTime paymentEndDate,
            string taxType, string employmentBasisCode, int classificationLevel)
        {
            FinancialYearStart = financialYearStart;
            EmployeeId = employeeId;
            EmployeeName = employeeName;
            ContractorId = contractorId;
            RecruiterId = recruiterId;
            PaymentStartDate = paymentStartDate;
            PaymentEndDate = paymentEndDate;
            TaxType = taxType;
            EmploymentBasisCode = employmentBasisCode;
            ClassificationLevel = classificationLevel;
            ItemsYtd = new PayeeItemTotal[0];
            EntitlementTotals = new PayeeAccrual[0];
            IncomeStreams = new PayeeIncomeStreamYtd[0];
            ytd = new PayeePeriodTotals(EmployeeId, ContractorId, ItemsYtd);
        }

        [ProtoMember(1)] public DateTime FinancialYearStart { get; private set; }
        [ProtoMember(2)] public int EmployeeId { get; private set; }
        [ProtoMember(3)] public string EmployeeName { get; private set; }
        [ProtoMember(4)] public int ContractorId { get; private set; }
        [ProtoMember(5)] public int? RecruiterId { get; private set; }
        [ProtoMember(6)] public DateTime PaymentStartDate { get; private set; }
        [ProtoMember(7)] public DateTime PaymentEndDate { get; private set; }
        [ProtoMember(8)] public string TaxType { get; private set; }
        [ProtoMember(9)] public string EmploymentBasisCode { get; private set; }
        [ProtoMember(10)] public int ClassificationLevel { get; private set; }
        [ProtoMember(11)] public IEnumerable<PayeeItemTotal> ItemsYtd { get; init; }
        [ProtoMember(12)] public IEnumerable<PayeeAccrual> EntitlementTotals { get; init; }
        [ProtoMember(13)] public IEnumerable<PayeeIncomeStreamYtd> IncomeStreams { get; init; }

        /// <summary>
        /// These amounts come from the class's own IPayCosts members, while the Ytd properties
        /// below read the cached PayeePeriodTotals.
        /// </summary>
        [ProtoIgnore] public decimal GrossPayAmount => ((IPayCosts)this).GrossPay;
        [ProtoIgnore] public decimal TaxAmount => ((IPayCosts)this).Tax;
        [ProtoIgnore] public decimal SuperGuaranteeAmount => ((IPayCosts)this).SuperGuarantee;
        [ProtoIgnore] public decimal NetPayAmount => ((IPayCosts)this).NetPay;

        [ProtoIgnore] public decimal GrossYtd => GetYtd().GrossPay;
        [ProtoIgnore] public decimal TaxYtd => GetYtd().Tax;
        [ProtoIgnore] public decimal SuperPayableYtd => GetYtd().SuperPayable;

        /// <summary>
        /// True only when at least two distinct StpTaxTypeGroup values occur; Skip(1).Any() stops
        /// at the second one, and the ordinal comparison makes differences in case count as
        /// distinct.
        /// </summary>
        [ProtoIgnore]
        public bool HasMultipleStpIncomeStreams =>
            GetIncomeStreams().Select(x => x.StpTaxTypeGroup).Distinct(StringComparer.Ordinal).Skip(1).Any();

        public IEnumerable<ICost> GetCosts()
        {
            return GetYtd().GetCosts();
        }

        /// <summary>
        /// The lazy build covers instances made by the parameterless constructor, whose ytd field
        /// is never set.
        /// </summary>
        private IPayCosts GetYtd()
        {
            if (ytd == null)
            {
                ytd = new PayeePeriodTotals(EmployeeId, ContractorId, ItemsYtd);
            }

            return ytd;
        }

        public IReadOnlyList<PayeeIncomeStreamYtd> GetIncomeStreams()
        {
            // Null and empty IncomeStreams are treated alike, and a new array is made on each
            // call.
            var incomeStreams = (IncomeStreams?.ToArray()) ?? Array.Empty<PayeeIncomeStreamYtd>();

            if (incomeStreams.Length > 0)
            {
                return incomeStreams;
            }

            // Falls back to one stream covering TaxType and the full payment period with all
            // ItemsYtd, so HasMultipleStpIncomeStreams is false in this case.
            return new[] { new PayeeIncomeStreamYtd(TaxType, PaymentStartDate, PaymentEndDate, ItemsYtd) };
        }

        /// <summary>
        /// Copies every header field into a new instance; null collections here become empty arrays
        /// through that constructor.
        /// </summary>
        public PaymentSummaryYtd ToReal(IEnumerable<PayeeItemTotal> itemsYtd,
            IEnumerable<PayeeAccrual> entitlementTotals,
            IEnumerable<PayeeIncomeStreamYtd> incomeStreams = null)
        {
            return new PaymentSummaryYtd(this.FinancialYearStart,
                this.EmployeeId, this.EmployeeName,
                this.ContractorId, this.RecruiterId,
                this.PaymentStartDate, this.PaymentEndDate,
                this.TaxType,
                this.EmploymentBasisCode, this.ClassificationLevel,
                itemsYtd, entitlementTotals, incomeStreams);
        }

        /// <summary>
        /// Builds one full summary per header record, in the order of records; itemsYtd and
        /// entitlementTotals must not be null, but incomeStreamItems may be.
        /// </summary>
        public static List<PaymentSummaryYtd> ToReal(
            IEnumerable<PaymentSummaryYtd> records,
            IEnumerable<PayeeItemTotalRecord> itemsYtd,
            IEnumerable<PayeeAccrualRecord> entitlementTotals,
            IEnumerable<PayeeIncomeStreamItemRecord> incomeStreamItems = null)
        {
            var accruals = new List<PaymentSummaryYtd>();
            
            foreach (var p in records)
            {
                // Only stream item records for the same employee and contractor pair are grouped
                // into this payee's streams.
                var payeeIncomeStreams = PayeeIncomeStreamYtd.FromItemRecords(
                    (incomeStreamItems ?? Array.Empty<PayeeIncomeStreamItemRecord>()).Where(a =>
                        a.EmployeeId == p.EmployeeId
                        && a.ContractorId == p.ContractorId));

                // The item and accrual sequences are deferred LINQ queries, so each enumeration
                // scans the full source collections again to match this payee.
                accruals.Add(p.ToReal(
                    itemsYtd.Where(a => a.EmployeeId == p.EmployeeId && a.ContractorId == p.ContractorId)
                        .Select(a => new PayeeItemTotal(a.PayslipItemTypeId, a.Quantity, a.Amount, a.HoursWorked)),
                    entitlementTotals.Where(a => a.EmployeeId == p.EmployeeId && a.ContractorId == p.ContractorId)
                        .Select(a => new PayeeAccrual(a.EmployeeId, a.ContractorId, a.EntitlementTypeId, a.Quantity)),
                    payeeIncomeStreams));
            }

            return accruals;
        }
    }
}
