/*
 * Holds a first-format single touch payroll pay event as the event's header fields plus a list of
 * payee records, with totals and period dates worked out across the payees. Filling it has an
 * order: SingleTouchAddPayEventEmployeePayment must add a payee before the wage, working holiday
 * maker and super methods can find that payee by payroll ID. Each of these methods first checks
 * the given payer ABN against OrgABN. On failure it appends a message to the shared errors string
 * and returns false instead of throwing. CopyShallow starts a new event with the same header and
 * no payees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Contractors;

namespace Yummy.Payroll
{
    /// <summary>
    /// A pay event of the first single touch payroll format: the payer with one STPEventEmpViewModel
    /// per payee. Stp2EventPayer is the second format. The SingleTouchAdd methods fill it payee by
    /// payee, appending what is wrong to errors rather than throwing.
    /// </summary>
    public class STPEventViewModel : Stp.IStpPayEvent
    {
        public STPEventViewModel()
        {
            // The list starts empty so that the Add, Any and Sum calls below work before any payee
            // is added.
            EventRecords = [];
        }

        public string ProductID { get; set; }
        public string BMSID { get; set; }
        public string OrgABN { get; set; }
        public string OrgName { get; set; }
        public string BranchID { get; set; }
        public string PayrollTrxID { get; set; }
        public bool IsFullFileReplacement { get; set; }
        public bool IsUpdate { get; set; }
        public decimal EmployerPeriodW1 { get; set; }
        public decimal EmployerPeriodW2 { get; set; }
        public string DeclarationAcceptedBy { get; set; }
        public DateTime RunDateTimeStamp { get; set; }
        public DateTime PayUpdateDate { get; set; }

        /// <summary>
        /// The date the event was made and the date the payees were paid.
        /// </summary>
        public DateTime EventDate { get; set; }
        public DateTime PaymentDate { get; set; }

        public List<STPEventEmpViewModel> EventRecords { get; set; }

        /// <summary>
        /// Adds up each payee's own gross pay, so an event with no payees gives zero; GetTax works
        /// the same way.
        /// </summary>
        public decimal GetGrossPay() => EventRecords.Sum(a => a.GetGrossPay());

        public decimal GetTax() => EventRecords.Sum(a => a.GetTax());

        /// <summary>
        /// True as soon as one payee has the final indicator set; an event with no payees gives
        /// false.
        /// </summary>
        public bool IsEOFYFinal() => EventRecords.Any(a => a.FinalEventIndicator == true);

        /// <summary>
        /// Min over no payees throws InvalidOperationException, and .Value throws when any payee
        /// has no period start; for starts of 1 July and 8 July this gives 1 July.
        /// </summary>
        public DateTime GetPeriodStart() => EventRecords.Min(a => a.PeriodStartDate.Value);

        /// <summary>
        /// Same rules as GetPeriodStart, taking the latest period end instead.
        /// </summary>
        public DateTime GetPeriodEnd() => EventRecords.Max(a => a.PeriodEndDate.Value);

        /// <summary>
        /// Fills in missing ATO information on every payee from the employer.
        /// </summary>
        public int CorrectEvents(Contractor employer)
        {
            // Each payee is changed in place from the employer's details; no payee is added or
            // removed.
            foreach (var item in EventRecords)
            {
                STPEventEmpViewModel.FixMissingATOInfo(item, employer);
            }
            return 0;
        }

        public IEnumerable<Stp.IStpPayeeEvent> GetPayees() => EventRecords;

        /// <summary>
        /// Copies the header fields; the copy starts with no payees.
        /// </summary>
        public static STPEventViewModel CopyShallow(STPEventViewModel s)
        {
            // The constructor gives the copy its own empty list, so payees added to the copy never
            // reach the source's list.
            return new STPEventViewModel()
            {
                ProductID = s.ProductID,
                BMSID = s.BMSID,
                OrgABN = s.OrgABN,
                OrgName = s.OrgName,
                BranchID = s.BranchID,
                PayrollTrxID = s.PayrollTrxID,
                IsFullFileReplacement = s.IsFullFileReplacement,
                IsUpdate = s.IsUpdate,
                EmployerPeriodW1 = s.EmployerPeriodW1,
                EmployerPeriodW2 = s.EmployerPeriodW2,
                DeclarationAcceptedBy = s.DeclarationAcceptedBy,
                RunDateTimeStamp = s.RunDateTimeStamp,
                PayUpdateDate = s.PayUpdateDate,
                EventDate = s.EventDate,
                PaymentDate = s.PaymentDate,
            };
        }

        /// <summary>
        /// Adds a payee. A payee already in the event, or a payer ABN not this event's, is an
        /// error and adds nothing.
        /// </summary>
        public bool SingleTouchAddPayEventEmployeePayment(string payerAbn, string payrollId, string tfn, string contractorAbn,
            string familyName, string firstName, string otherName, DateTime? dateOfBirth, DateTime? commencementDate,
            DateTime? cessationDate, string addressLine1, string addressLine2, string suburb, string state, string postcode,
            string country, string email, string phone, DateTime? periodStart, DateTime? periodEnd, bool finalEventIndicator,
            ref string errors)
        {
            // The payer is checked before the duplicate test, so a wrong ABN reports only the ABN
            // message.
            if (!IsPayer(payerAbn, ref errors)) return false;
            // Payroll IDs are matched with ordinal string equality, so "E1" and "e1" are two
            // payees; adding "E1" twice returns false the second time and appends "Payee E1 is
            // already in the pay event. ".
            if (EventRecords.Any(a => a.PayeePayrollID == payrollId))
            {
                errors += $"Payee {payrollId} is already in the pay event. ";
                return false;
            }
            EventRecords.Add(new STPEventEmpViewModel
            {
                PayeePayrollID = payrollId,
                PayeeTFN = tfn,
                ContractorABN = contractorAbn,
                PayeeFamilyName = familyName,
                PayeeFirstName = firstName,
                PayeeOtherName = otherName,
                PayeeDateOfBirth = dateOfBirth,
                PayeeCommencementDate = commencementDate,
                PayeeCessationDate = cessationDate,
                PayeeAddressLine1 = addressLine1,
                PayeeAddressLine2 = addressLine2,
                PayeeSuburb = suburb,
                PayeeState = state,
                PayeePostcode = postcode,
                PayeeCountry = country,
                PayeeEmail = email,
                PayeePhone = phone,
                PeriodStartDate = periodStart,
                PeriodEndDate = periodEnd,
                FinalEventIndicator = finalEventIndicator,
            });
            return true;
        }

        /// <summary>
        /// Sets a payee's year-to-date wages and withholding, with the foreign employment, CDEP,
        /// exempt foreign income and labour hire amounts.
        /// </summary>
        public bool SingleTouchAddPayEventEmployeeWageAmounts(string payerAbn, string payrollId, decimal grossPayments,
            decimal paygWithholding, decimal foreignEmploymentGross, decimal foreignEmploymentPaygWithholding,
            decimal foreignTaxPaid, decimal cdepPayment, decimal exemptForeignIncome, decimal labourHireGross, ref string errors)
        {
            // Returns false with a message when the ABN is wrong or the payee was never added, and
            // then no field is set.
            var e = FindPayee(payerAbn, payrollId, ref errors);
            if (e == null) return false;
            // Each call overwrites the payee's amounts rather than adding to them, so calling
            // twice keeps only the second set; each decimal becomes the payee's double field.
            e.PayeeGrossPayments = (double)grossPayments;
            e.PayeeTotalINBPAYGWAmount = (double)paygWithholding;
            e.PayeeGrossPaymentsForeignEmployment = (double)foreignEmploymentGross;
            e.PayeeTotalFEIPAYGWAmount = (double)foreignEmploymentPaygWithholding;
            e.PayeeForeignEmploymentIncomeForeignTaxPaid = (double)foreignTaxPaid;
            e.PayeeCDEPPaymentAmount = (double)cdepPayment;
            e.PayeeExemptForeignIncomeAmount = (double)exemptForeignIncome;
            e.PayeeLabourHireGrossPayment = (double)labourHireGross;
            return true;
        }

        public bool SingleTouchAddPayEventEmployeeWorkingHolidayMakerAmounts(string payerAbn, string payrollId,
            decimal grossPayment, decimal paygWithholding, ref string errors)
        {
            // Same lookup rules as the wage amounts: an unknown payee or wrong payer sets nothing.
            var e = FindPayee(payerAbn, payrollId, ref errors);
            if (e == null) return false;
            e.PayeeWorkingHolidayMakerGrossPayment = (double)grossPayment;
            e.PayeeWorkingHolidayMakerPAYGWAmount = (double)paygWithholding;
            return true;
        }

        public bool SingleTouchAddPayEventEmployeeSuperAmounts(string payerAbn, string payrollId, decimal superGuarantee,
            decimal oteAmount, decimal reportableEmployerSuper, ref string errors)
        {
            // Same lookup rules as the wage amounts; the three super figures replace any earlier
            // ones.
            var e = FindPayee(payerAbn, payrollId, ref errors);
            if (e == null) return false;
            e.SuperGuaranteeAmount = (double)superGuarantee;
            e.OTEAmount = (double)oteAmount;
            e.ReportableEmployerSuperContribution = (double)reportableEmployerSuper;
            return true;
        }

        /// <summary>
        /// An exact string match with OrgABN, so an ABN written with spaces does not match one
        /// without; every message ends in a space so that several appended messages read as one
        /// line.
        /// </summary>
        bool IsPayer(string payerAbn, ref string errors)
        {
            if (payerAbn == OrgABN) return true;
            errors += $"ABN {payerAbn} is not the payer of this event. ";
            return false;
        }

        STPEventEmpViewModel? FindPayee(string payerAbn, string payrollId, ref string errors)
        {
            if (!IsPayer(payerAbn, ref errors)) return null;
            // Takes the first match; the add method refuses duplicate payroll IDs, so through it
            // there is at most one.
            var e = EventRecords.FirstOrDefault(a => a.PayeePayrollID == payrollId);
            // Null comes back both for a wrong payer and for a missing payee, and the message in
            // errors tells which.
            if (e == null) errors += $"Payee {payrollId} is not in the pay event. ";
            return e;
        }
    }
}
