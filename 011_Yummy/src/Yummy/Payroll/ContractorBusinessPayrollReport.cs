/*
 * Builds a per-week payroll summary for a contractor business. The summary covers gross pay plus
 * super, commission, WorkCover and payroll tax, with GST charged on that subtotal and rent added
 * on top. Each public factory turns its input into a list of cost-centre costs and calls
 * AppendBusinessCosts to add the derived charge lines. It then wraps the list in CostCentres and
 * hands it to Create, which reads amounts through IPayCosts and rates from the Contractor. The
 * contractor's options must be set before costs are appended, or AppendBusinessCosts throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Financial;
using Yummy.Contractors;
using Yummy.Types;

namespace Yummy.Payroll {
    public class ContractorBusinessPayrollReport : IBusinessPayrollReport {
        public ContractorBusinessPayrollReport(DateTime periodStart, DateTime periodEnd, int contractorId, string businessName, string businessABN, decimal grossWage, decimal commissionRate, decimal workCoverRate, decimal payrollTaxRate, decimal gstRate, decimal super, decimal commission, decimal workCover, decimal payrollTax, decimal rent, CostCentres costCentres) {
            this.PeriodStart = periodStart;
            this.PeriodEnd = periodEnd;
            this.ContractorId = contractorId;
            this.BusinessName = businessName;
            this.BusinessABN = businessABN;
            this.GrossWage = grossWage;
            this.CommissionRate = commissionRate;
            this.WorkCoverRate = workCoverRate;
            this.PayrollTaxRate = payrollTaxRate;
            this.GSTRate = gstRate;
            this.Super = super;
            this.Commission = commission;
            this.WorkCover = workCover;
            this.PayrollTax = payrollTax;
            this.Rent = rent;
            this.CostCentres = costCentres;
        }

        public DateTime PeriodStart { get; private set; }
        public DateTime PeriodEnd { get; private set; }
        public int ContractorId { get; private set; }
        public string BusinessName { get; private set; }
        public string BusinessABN { get; private set; }
        public decimal GrossWage { get; private set; }
        public decimal CommissionRate { get; private set; }
        public decimal WorkCoverRate { get; private set; }
        public decimal PayrollTaxRate { get; private set; }
        public decimal GSTRate { get; private set; }
        public decimal Super { get; private set; }
        public decimal Commission { get; private set; }
        public decimal WorkCover { get; private set; }
        public decimal PayrollTax { get; private set; }
        public decimal Rent { get; private set; }
        public CostCentres CostCentres { get; private set; }
        /// <summary>
        /// Rent is left out of the subtotal and so out of GST. For example, gross 1000, super 110,
        /// commission 50, WorkCover 20 and payroll tax 30 give 1210. GST at 0.1 is 121, and rent of
        /// 200 makes TotalCalculated 1531.
        /// </summary>
        public decimal SubTotal => this.GrossWage + this.Super + this.Commission + this.WorkCover + this.PayrollTax;
        public decimal GstAmount => this.SubTotal * this.GSTRate;
        public decimal TotalCalculated => this.SubTotal + this.GstAmount + this.Rent;

        /// <summary>
        /// Equal to SubTotal, so this figure excludes both GST and rent.
        /// </summary>
        public decimal CostExGst => this.SubTotal;

        /// <summary>
        /// Amounts come from s, while the commission, WorkCover and payroll tax rates come from the
        /// employer. The same object may be passed as both s and costCentres.
        /// </summary>
        static ContractorBusinessPayrollReport Create(DateTime startDate, DateTime endDate, IPayCosts s, CostCentres costCentres, Contractor employer, decimal gstRate) {
            return new ContractorBusinessPayrollReport(
                startDate,
                endDate,
                employer.Id,
                employer.GetOfficialName(),
                employer.ABN.ToString(),
                s.GrossPay,
                employer.Commission,
                employer.WorkCover,
                employer.PayrollTax,
                gstRate,
                s.SuperPayable,
                s.Commission,
                s.Workcover,
                s.PayrollTax,
                s.Rent,
                costCentres
            );
        }

        public static ContractorBusinessPayrollReport FromPayslips(YummyWeek week, IEnumerable<PayslipDisplayViewModel> payslips, Contractor employer, decimal gstRate, decimal superRate) {
            var costs = CostCentreCost.From(payslips);
            AppendBusinessCosts(costs, employer, superRate, gstRate);
            var centres = new CostCentres(costs);
            // The one CostCentres is passed twice: as the IPayCosts source of the amounts and as
            // the breakdown stored on the report.
            return Create(
                week.StartDate,
                week.EndDate,
                centres,
                centres,
                employer,
                gstRate
            );
        }

        public static ContractorBusinessPayrollReport FromPayItems(YummyWeek week, IEnumerable<PayItemFlat> payitems, Contractor employer, decimal gstRate, decimal superRate) {
            var costs = CostCentreCost.From(payitems);
            AppendBusinessCosts(costs, employer, superRate, gstRate);
            var centres = new CostCentres(costs);
            return Create(
                week.StartDate,
                week.EndDate,
                centres,
                centres,
                employer,
                gstRate
            );
        }

        public static ContractorBusinessPayrollReport FromCosts(PayrollCosts costs, Contractor employer, decimal gstRate, decimal superRate)
        {
            // Starts from the PayrollCosts totals. Only when per-centre costs exist are these
            // replaced by totals from a copy with business costs appended.
            IPayCosts s = costs;
            CostCentres? costCentres = null;
            // With no cost centres, CostCentres stays null and the report carries the commission,
            // WorkCover and payroll tax amounts already on costs.
            if (costs.CostCentreCosts != null && costs.CostCentreCosts.Count() > 0)
            {
                // Copying the list keeps AppendBusinessCosts from adding lines to
                // costs.CostCentreCosts itself.
                var tempCosts = new List<CostCentreCost>(costs.CostCentreCosts);
                AppendBusinessCosts(tempCosts, employer, superRate, gstRate);
                costCentres = new CostCentres(tempCosts);
                s = costCentres;
            }

            return Create(
                costs.FirstDay,
                costs.LastDay,
                s,
                costCentres,
                employer,
                gstRate
            );
        }

        /// <summary>
        /// Changes costs in place by appending commission, WorkCover, payroll tax and GST lines,
        /// plus a super guarantee line when none exists. Calling it twice on the same list appends
        /// those lines again.
        /// </summary>
        public static void AppendBusinessCosts(List<CostCentreCost> costs, Contractor contractor, decimal superRate, decimal gstRate) {
            if (!contractor.AreOptionsSet()) {
                throw new Exception("you've got to set the contractor options first");
            }
            var (IsLabourWorkcover, IsLabourPayrolltax) = contractor.GetOptions();
            IPayrollCostSource c = new CostCentres(costs);
            decimal super;
            // An existing super guarantee line is used as it stands. Otherwise super is derived
            // from ordinary-time earnings, so OTE of 1000 at 0.11 gives 110.
            if (costs.Any(c => c.CostTypeId == (int)PayCostType.SuperGuarantee)) {
                super = c.SuperGuarantee;
            } else {
                super = c.GrossOTE * superRate;
            }
            var commission = contractor.Commission * c.GrossPay;
            // The labour flags choose the base: gross pay alone, or gross plus super. At a rate of
            // 0.02 with gross 1000 and super 110, this gives 20 or 22.2.
            var workCover = IsLabourWorkcover ? contractor.WorkCover * (c.GrossPay) : contractor.WorkCover * (c.GrossPay + super);
            var payrollTax = IsLabourPayrolltax ? contractor.PayrollTax * (c.GrossPay) : contractor.PayrollTax * (c.GrossPay + super);
            var total = c.GrossPay + super + commission + workCover + payrollTax;
            // GST is charged on the same five parts that make up the report's SubTotal.
            var gst = total * gstRate;
            // All amounts are computed before any line is added, so the new lines never feed into
            // their own calculation.
            if (!costs.Any(c => c.CostTypeId == (int)PayCostType.SuperGuarantee)) {
                costs.Add(CostCentreCost.Basic((int)PayCostType.SuperGuarantee, "Super Guarantee", super));
            }
            costs.Add(CostCentreCost.Basic((int)PayCostType.Commission, "Commission", commission));
            costs.Add(CostCentreCost.Basic((int)PayCostType.Workcover, "Work cover", workCover));
            costs.Add(CostCentreCost.Basic((int)PayCostType.PayrollTax, "Payroll Tax", payrollTax));
            costs.Add(CostCentreCost.Basic((int)PayCostType.Gst, "GST", gst));
        }
    }
}
