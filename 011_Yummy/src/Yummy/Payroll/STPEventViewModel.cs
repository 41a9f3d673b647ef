using Talredex;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Payroll;

/// <summary>
/// ATO's proposed STP data 
/// </summary>
public class STPEventEmpViewModel : Stp.IStpPayeeEvent
{
    /// <summary>
    /// Ctor
    /// </summary>
    public STPEventEmpViewModel()
    {
        // The collections are set up here and have no setters. Callers add items to these lists
        // and can never replace them, so the lists are never null.
        ETPItems = [];
        PayeeAllowances = [];
        PayeeDeductions = [];
    }

    #region Checks
    /// <summary>
    /// Check if a payslip has missing tax info
    /// </summary>
    /// <param name="employee"></param>
    /// <returns></returns>
    public static (bool IsValid, string[] MissingTaxInfo) ValidateATOInfo(STPEventEmpViewModel employee)
    {
        var validationResults = new List<Func<STPEventEmpViewModel, (bool IsValid, string Message)>>
        {
            // Each rule takes the whole record, so one rule can read several fields. The postcode
            // rule, for example, needs the country too.
            e => Employee.ValidateTFN(e.PayeeTFN),
            e => Employee.ValidatePostcode(e.PayeePostcode, e.PayeeCountry),
            e => Employee.ValidateDoB(e.PayeeDateOfBirth),
            e => Employee.ValidateAddress(e.PayeeAddressLine1),
            e => Employee.ValidateState(e.PayeeState),
            e => Employee.ValidateSuburb(e.PayeeSuburb)
        }.Select(a => a(employee));

        // Select is lazy, so the validators run only here, when ToList enumerates them. They run
        // in list order, and every one of them runs, even after the first failure.
        var results = validationResults.Where(a => !a.IsValid).ToList();

        if (results.Count > 0)
        {
            var issues = results.Select(a => a.Message).ToArray();
            // The messages come back in the same order as the rules above.
            return (false, issues);
        }

        // A valid record returns an empty array, never null, so callers can loop over the result
        // without a null check.
        return (true, []);
    }

    /// <summary>
    /// If tax info is somehow invalid
    /// </summary>
    /// <param name="e"></param>
    /// <param name="employer"></param>
    public static void FixMissingATOInfo(STPEventEmpViewModel e, Contractors.Contractor employer)
    {
        // Each field is checked on its own and replaced only when it fails, so valid values are
        // kept. The rules are the same Employee validators that ValidateATOInfo uses, so a record
        // that has been fixed should then pass that check, as long as the employer's values are
        // themselves valid.
        if (!Employee.ValidateTFN(e.PayeeTFN).success) e.PayeeTFN = "111111111";
        // If the employer has no business postcode, the ?. makes this null, so the postcode can
        // still fail validation after the fix.
        if (!Employee.ValidatePostcode(e.PayeePostcode, e.PayeeCountry).success) e.PayeePostcode = employer.BusinessPostcode?.ToString();
        // A fixed placeholder date is used because there is no employer value to fall back on.
        if (!Employee.ValidateDoB(e.PayeeDateOfBirth).success) e.PayeeDateOfBirth = new DateTime(2000, 1, 1);
        if (!Employee.ValidateAddress(e.PayeeAddressLine1).success) e.PayeeAddressLine1 = employer.BusinessStreet;
        // ParseState returns a tuple, and only its second item is taken as the state value. The
        // first item is ignored here.
        if (!Employee.ValidateState(e.PayeeState).success) e.PayeeState = Employee.ParseState(employer.BusinessState).Item2;
        if (!Employee.ValidateSuburb(e.PayeeSuburb).success) e.PayeeSuburb = employer.BusinessCity;
    }

    #endregion

    #region Totals
    /// <summary>
    /// Gross pay including working holiday maker payments
    /// </summary>
    /// <returns></returns>
    public decimal GetGrossPay()
    {
        // Null amounts count as zero. Each double is converted to decimal before the add, so the
        // sum is done in decimal. For example, 1000.10 plus 250.20 gives 1250.30.
        return (decimal)(PayeeGrossPayments ?? 0.0) + (decimal)(PayeeWorkingHolidayMakerGrossPayment ?? 0.0);
    }

    /// <summary>
    /// PAYG withheld including working holiday maker withholding
    /// </summary>
    /// <returns></returns>
    public decimal GetTax()
    {
        // This adds the same way as GetGrossPay. Only the INB and working holiday maker
        // withholding are included. FEI, labour hire and other PAYGW amounts are left out.
        return (decimal)(PayeeTotalINBPAYGWAmount ?? 0.0) + (decimal)(PayeeWorkingHolidayMakerPAYGWAmount ?? 0.0);
    }

    /// <summary>
    /// "WHM" when working holiday maker payments exist
    /// </summary>
    /// <returns></returns>
    public string GetTaxTypeDescription()
    {
        // A null or zero working holiday maker gross payment gives an empty string, not null.
        return (PayeeWorkingHolidayMakerGrossPayment ?? 0.0) > 0 ? "WHM" : "";
    }
    #endregion

    /// <summary>
    /// ABN the contractor has access to. If not Yummy, contractor may be a 3rd part ABN
    /// </summary>
    public string? ContractorABN { get; set; }
    /// <summary>
    /// If employee has Employment Termination Payments
    /// </summary>
    public List<ETPItem> ETPItems { get; }
    /// <summary>
    /// True if final employment termination payment
    /// </summary>
    public bool? FinalEventIndicator { get; set; }
    /// <summary>
    /// Ordinary time earnings amount
    /// </summary>
    public double? OTEAmount { get; set; }
    /// <summary>
    /// Tax address
    /// </summary>
    public string? PayeeAddressLine1 { get; set; }
    /// <summary>
    /// Tax address
    /// </summary>
    public string? PayeeAddressLine2 { get; set; }
    /// <summary>
    /// Category 1 (TaxableIndividualAllowanceTotalAmount)
    /// </summary>
    public List<AllowanceItem> PayeeAllowances { get; }
    /// <summary>
    /// Community Development Employment Project payment
    /// </summary>
    public double? PayeeCDEPPaymentAmount { get; set; }
    /// <summary>
    /// Employment end date. It is null while the payee is still employed.
    /// </summary>
    public DateTime? PayeeCessationDate { get; set; }
    /// <summary>
    /// Category 1A (TaxableIndividualCommencementDate)
    /// Employment start date 
    /// </summary>
    public DateTime? PayeeCommencementDate { get; set; }
    /// <summary>
    /// Used together with PayeePostcode when the postcode is validated.
    /// </summary>
    public string? PayeeCountry { get; set; }
    public DateTime? PayeeDateOfBirth { get; set; }
    public bool? PayeeDeclarationAcceptanceIndicator { get; set; }
    public DateTime? PayeeDeclarationDate { get; set; }
    public string? PayeeDeclarerIdentifier { get; set; }
    /// <summary>
    /// Category 3
    /// </summary>
    public List<DeductionItem> PayeeDeductions { get; }
    public string? PayeeEmail { get; set; }
    /// <summary>
    /// Category 4 
    /// </summary>
    public string? PayeeEmploymentTypeCode { get; set; }
    public double? PayeeExemptForeignIncomeAmount { get; set; }
    /// <summary>
    /// a.k.a last name
    /// </summary>
    public string? PayeeFamilyName { get; set; }
    public string? PayeeFirstName { get; set; }
    public double? PayeeForeignEmploymentIncomeForeignTaxPaid { get; set; }
    /// <summary>
    /// Category 5
    /// </summary>
    public double? PayeeGrossPayments { get; set; }
    /// <summary>
    /// Category 5B
    /// </summary>
    public double? PayeeGrossPaymentsForeignEmployment { get; set; }
    public double? PayeeGrossPaymentsJPDAForeignEmployment { get; set; }
    /// <summary>
    /// True if the payee has a HELP debt
    /// </summary>
    public bool? PayeeHELPIndicator { get; set; }
    public double? PayeeJPDAFEIForeignTaxPaid { get; set; }
    public double? PayeeLabourHireGrossPayment { get; set; }
    public double? PayeeLumpSumPaymentA { get; set; }
    public string? PayeeLumpSumPaymentAType { get; set; }
    public double? PayeeLumpSumPaymentB { get; set; }
    public double? PayeeLumpSumPaymentD { get; set; }
    public double? PayeeLumpSumPaymentE { get; set; }
    public string? PayeeOtherName { get; set; }
    public double? PayeeOtherSpecifiedGrossPayments { get; set; }
    public bool? PayeeOverseasForcesRebateClaimed { get; set; }
    public string? PayeePayrollID { get; set; }
    public string? PayeePhone { get; set; }
    public string? PayeePostcode { get; set; }
    public string? PayeeResidencyStatus { get; set; }
    public double? PayeeRFBExemptAmount { get; set; }
    public double? PayeeRFBTaxableAmount { get; set; }
    public bool? PayeeSeniorAustralianTaxOffsetClaimed { get; set; }
    public bool? PayeeSpecialRebateClaimed { get; set; }
    public string? PayeeState { get; set; }
    public bool? PayeeStudentLoanIndicator { get; set; }
    public string? PayeeSuburb { get; set; }
    public bool? PayeeTaxFreeThresholdClaimed { get; set; }
    public double? PayeeTaxOffsetDownwardVariationAmount { get; set; }
    /// <summary>
    /// This can be overwritten with a placeholder by FixMissingATOInfo when it fails validation.
    /// </summary>
    public string? PayeeTFN { get; set; }
    /// <summary>
    /// Total amount of PAYGW required to be withheld (other than FEI and JPDA) for all FEI and JPDA payments in the event.
    /// </summary>
    public double? PayeeTotalFEIJPDAPAYGWAmount { get; set; }
    public double? PayeeTotalFEIPAYGWAmount { get; set; }
    /// <summary>
    /// aka PAYG Withholding from gross payments
    /// </summary>
    public double? PayeeTotalINBPAYGWAmount { get; set; }
    public double? PayeeTotalLabourHirePAYGWAmount { get; set; }
    public double? PayeeTotalOtherSpecifiedPaymentsPAYGWAmount { get; set; }
    /// <summary>
    /// True if the payee has a Trade Support Loan
    /// </summary>
    public bool? PayeeTradeSupportLoanIndicator { get; set; }
    public double? PayeeVoluntaryAgreementGrossPayment { get; set; }
    public double? PayeeVoluntaryAgreementPAYGWAmount { get; set; }
    /// <summary>
    /// Any positive value here marks the record as WHM and is added into GetGrossPay.
    /// </summary>
    public double? PayeeWorkingHolidayMakerGrossPayment { get; set; }
    /// <summary>
    /// This amount is added into GetTax.
    /// </summary>
    public double? PayeeWorkingHolidayMakerPAYGWAmount { get; set; }
    public bool? PayeeZoneRebateClaimed { get; set; }
    public DateTime? PeriodEndDate { get; set; }
    public DateTime? PeriodStartDate { get; set; }
    public double? ReportableEmployerSuperContribution { get; set; }
    public double? SuperGuaranteeAmount { get; set; }
}

/// <summary>
/// Termination payment information is required
/// </summary>
public class ETPItem
{
    /// <summary>
    /// Employment Termination Payment code
    /// </summary>
    public string? ETPCode { get; set; }
    /// <summary>
    /// Date the ETP was paid
    /// </summary>
    public DateTime PayeeETPPaymentDate { get; set; }
    /// <summary>
    /// ETP tax-free amount
    /// </summary>
    public double PayeeTerminationPaymentTaxFreeComponent { get; set; }
    /// <summary>
    /// ETP taxable amount
    /// </summary>
    public double PayeeTerminationTaxableComponent { get; set; }
    /// <summary>
    /// Total PAYG withheld on this ETP
    /// </summary>
    public double PayeeTotalETPPAYGWAmount { get; set; }
}

/// <summary>
/// Allowance item for STP reporting
/// </summary>
public class AllowanceItem
{
    /// <summary>
    /// Allowance amount
    /// </summary>
    public double AllowanceAmount { get; set; }
    /// <summary>
    /// Allowance description
    /// </summary>
    public string? AllowanceDescription { get; set; }
    /// <summary>
    /// Allowance type
    /// </summary>
    public string? AllowanceType { get; set; }
}

/// <summary>
/// Deduction item for STP reporting
/// </summary>
public class DeductionItem
{
    /// <summary>
    /// Deduction amount
    /// </summary>
    public double DeductionAmount { get; set; }
    /// <summary>
    /// Deduction type
    /// </summary>
    public string? DeductionType { get; set; }
}
