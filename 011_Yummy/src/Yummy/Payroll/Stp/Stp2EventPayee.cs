/*
 * Builds one payee's record for an Stp2 event submission from an employee's year-to-date pay
 * figures, checks it against the ATO field validators, and can patch invalid fields. FromPayg and
 * FromPayslip follow the same path. They read the employee details, pass the tax type through
 * getTaxTreatmentCode, and build the payee with Create. They then add one income stream per
 * tax-type group through AddIncomeStream, followed by deductions and super entitlements. Each Add
 * method allows at most one entry per type code and throws on a repeat. ValidateATOInfo and
 * FixMissingATOInfo run on the finished payee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talredex;
using Yummy.Contractors;
using Yummy.Employees;

namespace Yummy.Payroll.Stp;

/// <summary>
/// Used to submit a compensation payment for employment (ie an Employee) as part of an Stp2 "Event Submission".
/// </summary>
public class Stp2EventPayee : IStpPayeeEvent
{
    /// <summary>
    /// Income stream type codes. AddSalaryAndWages, AddWhmWages and AddSwpWages store one of these
    /// as IncomeStreamTypeCode, and AddIncomeStream picks among them by group key.
    /// </summary>
    public const string inc_wage = "SAW";
    public const string inc_wage_whm = "WHM";
    public const string inc_wage_swp = "SWP";

    /// <summary>
    /// ShouldReportQualifyingEarnings compares a pay date against this value, which decides whether
    /// a "Q" super entitlement is added.
    /// </summary>
    public static readonly DateTime QualifyingEarningsReportingStartDate = new(2026, 7, 1);

    #region Payee Details

    /// <summary>
    /// Create sets this from the employee id string. Every duplicate-entry exception message
    /// includes it so the failing payee can be found.
    /// </summary>
    public string PayeePayrollID { get; set; } = null!;
    public string? PayeeTFN { get; set; }
    public string? ContractorABN { get; set; }
    public string? PayeeFamilyName { get; set; }
    public string? PayeeFirstName { get; set; }
    public string? PayeeOtherName { get; set; }
    public DateTime? PayeeDateOfBirth { get; set; }
    public DateTime? PayeeCommencementDate { get; set; }
    public DateTime? PayeeCessationDate { get; set; }
    public string? PayeeAddressLine1 { get; set; }
    public string? PayeeAddressLine2 { get; set; }
    public string? PayeeSuburb { get; set; }
    public string? PayeeState { get; set; }
    public string? PayeePostcode { get; set; }
    public string? PayeeCountry { get; set; }
    public string? PayeeEmail { get; set; }
    public string? PayeePhone { get; set; }

    #endregion


    #region PayEvent Details

    public DateTime? PeriodStartDate { get; set; }
    public DateTime? PeriodEndDate { get; set; }

    public bool? FinalEventIndicator { get; set; }
    public bool? HasJobKeeper { get; set; }
    public string? PreviousPayeePayrollID { get; set; }
    /// <summary>
    /// See #PaymentFrequencies
    /// </summary>
    public string? EmploymentBasisCode { get; set; }
    public string? CessationTypeCode { get; set; }

    /// <summary>
    /// 	The code that represents the way the PAYG withholding is worked out for a payee. 
    /// See "Type" in #TaxTreatments
    /// </summary>
    public string? TaxTreatmentCode { get; set; }
    /// <summary>
    /// Create always sets this to 0, and nothing else in this class changes it.
    /// </summary>
    public decimal TaxOffsetAmount { get; set; } = 0;

    #endregion

    #region Incomes

    /// <summary>
    /// These lists have no setter, and the Add methods below are the only members here that append
    /// to them. Those methods enforce one entry per type code.
    /// </summary>
    public List<Stp2IncomeStream> IncomeStreams { get; } = new List<Stp2IncomeStream>();
    public List<Stp2DeductionItem> PayeeDeductions { get; } = new List<Stp2DeductionItem>();
    public List<Stp2SuperEntitlementsItem> SuperEntitlements { get; } = new List<Stp2SuperEntitlementsItem>();
    public List<Stp2ReportableFringeBenefitsItem> ReportableFringeBenefits { get; } = new List<Stp2ReportableFringeBenefitsItem>();

    public Stp2EventPayee()
    {
    }

    /// <summary>
    /// Each total is a plain sum over the income streams, so a payee with no streams gives 0.
    /// </summary>
    public decimal GetGross() => IncomeStreams.Sum(a => a.GrossAmount);

    /// <summary>
    /// Unlike GetGross, this defers to each stream's own GetGrossPay calculation instead of reading
    /// GrossAmount directly.
    /// </summary>
    public decimal GetGrossPay() => IncomeStreams.Sum(a => a.GetGrossPay());

    public decimal GetTax() => IncomeStreams.Sum(a => a.PAYGWAmount);

    public string? GetTaxTypeDescription()
    {
        // Streams are added in ordinal key order by FromPayg and FromPayslip, so this returns the
        // type code of the stream whose group key sorts first, or null when there are none.
        Stp2IncomeStream? inc = IncomeStreams.FirstOrDefault();
        return inc?.IncomeStreamTypeCode;
    }

    /// <summary>
    /// Salary and SWP wages pass an empty country code. Only the WHM variant carries a visa country
    /// code into IncomeStreamCountryCode.
    /// </summary>
    public Stp2IncomeStream AddSalaryAndWages(decimal gross, decimal paygwTax, decimal overtime = 0, decimal bonus = 0) =>
        AddIncome(inc_wage, gross, paygwTax, "", overtime, bonus);

    public Stp2IncomeStream AddWhmWages(decimal gross, decimal paygwTax, string visaCountryCode, decimal overtime = 0, decimal bonus = 0) =>
        AddIncome(inc_wage_whm, gross, paygwTax, visaCountryCode, overtime, bonus);

    public Stp2IncomeStream AddSwpWages(decimal gross, decimal paygwTax, decimal overtime = 0, decimal bonus = 0) =>
        AddIncome(inc_wage_swp, gross, paygwTax, "", overtime, bonus);

    /// <summary>
    /// Builds the stream with foreign tax, exempt foreign income, directors fees and CDEP fixed at
    /// 0. Only gross, PAYGW, country, overtime and bonus come from the arguments. The stream goes
    /// through the duplicate check before it is returned.
    /// </summary>
    public Stp2IncomeStream AddIncome(string incomeStreamTypeCode, decimal gross, decimal paygwTax, string visaCountryCode = "", decimal overtime = 0, decimal bonus = 0)
    {
        Stp2IncomeStream inc = new Stp2IncomeStream
        {
            IncomeStreamTypeCode = incomeStreamTypeCode,
            GrossAmount = gross,
            PAYGWAmount = paygwTax,
            ForeignTaxPaidAmount = 0,
            ExemptForeignIncomeAmount = 0,
            IncomeStreamCountryCode = visaCountryCode,
            OvertimeAmount = overtime,
            BonusesandCommissionsAmount = bonus,
            DirectorsFeesAmount = 0,
            CDEPAmount = 0,
        };
        AddIncome(inc);
        return inc;
    }

    /// <summary>
    /// Rejects a second stream with the same type code by throwing. For example, calling
    /// AddSalaryAndWages twice fails on the second call, after the first stream is already in the
    /// list.
    /// </summary>
    Stp2IncomeStream AddIncome(Stp2IncomeStream income)
    {
        // Ensure no two IncomeStream Type are the same
        if (IncomeStreams.Any(a => a.IncomeStreamTypeCode == income.IncomeStreamTypeCode))
            throw new Exception("IncomeStream " + income.IncomeStreamTypeCode + " already exists " + PayeePayrollID);

        IncomeStreams.Add(income);
        return income;
    }

    #endregion

    public Stp2DeductionItem AddChildSupportDeduction(decimal deductionYTDAmount)
    {
        // The child support deduction is stored under type "D", and the garnishee below under "G".
        // Calling either twice on the same payee throws.
        return AddDeduction("D", deductionYTDAmount);
    }

    public Stp2DeductionItem AddChildSupportGarnishee(decimal deductionYTDAmount)
    {
        return AddDeduction("G", deductionYTDAmount);
    }

    /// <summary>
    /// Throws if the type is already present, so each deduction type appears at most once per
    /// payee. The amount is stored as given, with no sign change.
    /// </summary>
    public Stp2DeductionItem AddDeduction(string deductionType, decimal deductionYTDAmount)
    {
        // Ensure no two Deductions Type are the same
        if (PayeeDeductions.Any(a => a.Type == deductionType))
            throw new Exception("Deduction type " + deductionType + " already exists " + PayeePayrollID);
        Stp2DeductionItem a = new Stp2DeductionItem { Type = deductionType, Amount = deductionYTDAmount };
        PayeeDeductions.Add(a);
        return a;
    }

    /// <summary>
    /// Each super entitlement type is limited to one item: "L" for the SG liability, "R" for RESC
    /// and "Q" for qualifying earnings. A repeat throws instead of adding the amounts together.
    /// </summary>
    public void AddSuperSGLiability(decimal employerSGCYTDAmount)
    {
        // Ensure no two Super SCG Entitlement are the same
        if (SuperEntitlements.Any(a => a.Type == "L"))
            throw new Exception("SCG record already exists for " + PayeePayrollID);

        // The builders call this for every payee, even when the SG amount is 0. RESC is added only
        // when nonzero, and QE only from the reporting start date.
        Stp2SuperEntitlementsItem a = new Stp2SuperEntitlementsItem { Type = "L", Amount = employerSGCYTDAmount };
        SuperEntitlements.Add(a);
    }

    public void AddSuperRESC(decimal empRESCYTDAmount)
    {
        // Ensure no two Super RESC Entitlement are the same
        if (SuperEntitlements.Any(a => a.Type == "R"))
            throw new Exception("Super RESC record already exists for " + PayeePayrollID);

        Stp2SuperEntitlementsItem a = new Stp2SuperEntitlementsItem { Type = "R", Amount = empRESCYTDAmount };
        SuperEntitlements.Add(a);
    }

    public void AddSuperQualifyingEarnings(decimal qualifyingEarningsYTDAmount)
    {
        // Ensure no two Super Qualifying Earnings Entitlement are the same
        if (SuperEntitlements.Any(a => a.Type == "Q"))
            throw new Exception("Super QE record already exists for " + PayeePayrollID);

        Stp2SuperEntitlementsItem a = new Stp2SuperEntitlementsItem { Type = "Q", Amount = qualifyingEarningsYTDAmount };
        SuperEntitlements.Add(a);
    }

    /// <param name="etpCode">See #ETPCodes</param>
    public void AddTerminationPayment(string etpCode, DateTime paymentDate, decimal taxFreeComponent, decimal taxableComponent, decimal totalEtpPAYGWTax)
    {
        // Single throws unless the payee has exactly one income stream, so this must be called
        // after one stream is added and no more. The termination item is attached to that stream,
        // not to the payee.
        Stp2IncomeStream incomeStream = IncomeStreams.Single();
        Stp2TerminationPaymentItem i = new Stp2TerminationPaymentItem
        {
            ETPCode = etpCode,
            PayeeETPPaymentDate = paymentDate,
            PayeeTerminationPaymentTaxFreeComponent = taxFreeComponent,
            PayeeTerminationTaxableComponent = taxableComponent,
            PayeeTotalETPPAYGWAmount = totalEtpPAYGWTax,
        };
        incomeStream.TerminationPayments.Add(i);
    }

    public static Stp2EventPayee Create(
        string empPayrollID,
        string empTfn,
        string empContractorABN,
        string empFamilyName,
        string empFirstName,
        string empOtherNames,
        DateTime? empDateOfBirth,
        DateTime? empHiredDate,
        DateTime? empTermDate,
        string? cessationTypeCode,
        string empAddressLine1,
        string empAddressLine2,
        string empSuburb,
        string empState,
        string empPostCode,
        string empCountry,
        string empEmail,
        string empPhone,
        DateTime? payEventStartDate,
        DateTime? payEventEndDate,
        bool payEventFinalEventIndicator,
        string employmentBasisCode,
        string taxTreatmentCode,
        string? testCaseMarker = null)
    {

        Stp2EventPayee e = new Stp2EventPayee
        {
            PayeePayrollID = empPayrollID,
            PayeeTFN = empTfn,
            ContractorABN = empContractorABN,
            PayeeFamilyName = empFamilyName,
            PayeeFirstName = empFirstName,
            PayeeOtherName = empOtherNames,
            PayeeDateOfBirth = empDateOfBirth,
            PayeeCommencementDate = empHiredDate,
            PayeeCessationDate = empTermDate,

            PayeeAddressLine1 = empAddressLine1,
            PayeeAddressLine2 = testCaseMarker ?? empAddressLine2,
            PayeeSuburb = empSuburb,
            PayeeState = empState,
            PayeePostcode = empPostCode,
            PayeeCountry = empCountry,
            PayeeEmail = empEmail,
            PayeePhone = empPhone,

            PeriodStartDate = payEventStartDate,
            PeriodEndDate = payEventEndDate,

            FinalEventIndicator = payEventFinalEventIndicator,
            HasJobKeeper = false,
            EmploymentBasisCode = employmentBasisCode,
            CessationTypeCode = cessationTypeCode,
            TaxTreatmentCode = taxTreatmentCode,

            TaxOffsetAmount = 0,
        };
        return e;
    }

    /// <summary>
    /// Build an Stp2EventPayee from a year-to-date payment summary.
    /// </summary>
    public static Stp2EventPayee FromPayg(PaymentSummaryYtd payslip, OrgEmployeeDto employee, string? testCaseMarker = null)
    {
        // This builder always marks the event as final. FromPayslip marks it as not final.
        bool finalEventIndicator = true;

        string empPayrollID = payslip.EmployeeId.ToString();

        // Streams are grouped by StpTaxTypeGroup and sorted by key with ordinal comparison. As a
        // result, income streams are added in a fixed order, and the first stream is the group
        // whose key sorts lowest.
        var incomeStreamGroups = payslip.GetIncomeStreams().GroupBy(a => a.StpTaxTypeGroup).OrderBy(a => a.Key, StringComparer.Ordinal).ToArray();

        // The "#" custom format writes the number's digits with no group separators or decimal
        // places.
        string empTfn = employee.TaxFileNumber.HasValue ? employee.TaxFileNumber.Value.ToString("#") : "";
        // Either the payslip tax type or the employee notes can override the formatted TFN with
        // the fixed "000000000" value. Notes are checked last.
        if (payslip.TaxType.Contains("notfn"))
            empTfn = "000000000";

        if (employee.Notes.Contains("notfn") || employee.Notes.Contains("000000000"))
            empTfn = "000000000";

        string empFamilyName = employee.LastName;
        string empFirstName = employee.FirstName;

        // Country falls back to "au" when the home country cannot be parsed. State goes through
        // toStpState, which has its own fallback.
        string empCountry = toCountryCode2(employee.AddrHomeCountry, "au");
        string empState = toStpState(employee.AddrHomeState);
        string empPhone = employee.PhoneMobile;
        string empEmail = employee.Email == null ? "" : employee.Email.Trim();

        string? towednationality = null;
        // A country code is needed only when some group is keyed "whm". If the employee's
        // nationality does not parse, the build throws with the parser's failure text instead of
        // sending a WHM stream without a country.
        if (incomeStreamGroups.Any(a => a.Key == "whm"))
        {
            var c = Talredex.CountryCode.Parse(employee.Nationality);
            if (!c.Success)
                throw new Exception($"{employee.EmployeeId} WHM home country: " + c.Failure);

            towednationality = c.value.Alpha2Code.ToLower();
        }

        DateTime? empDateOfBirth = employee.DateOfBirth;
        DateTime? empHiredDate = employee.StartDate;
        DateTime? empAusCommencementDate = null;
        string cessationTypeCode = empAusCommencementDate != null ? "C" : null;

        string empAddressLine1 = employee.AddrHomeStreet;
        string empSuburb = employee.AddrHomeSuburb;
        string empPostCode = employee.AddrHomePostcode;
        DateTime? empTermDate = null;

        DateTime? payEventStartDate = payslip.PaymentStartDate;
        DateTime? payEventEndDate = payslip.PaymentEndDate;

        string employmentBasisCode = payslip.EmploymentBasisCode;


        // Throws before getTaxTreatmentCode runs, so an unset tax type never reaches the code
        // mapping.
        if (string.IsNullOrEmpty(payslip.TaxType))
            throw new Exception($"{employee.EmployeeId} Tax Type is not set");

        string taxTreatmentCode = getTaxTreatmentCode(payslip.TaxType, employee);

        Stp2EventPayee e = Stp2EventPayee.Create(
            empPayrollID,
            empTfn,
            "", //empContractorABN,
            empFamilyName,
            empFirstName,
            "", //empOtherNames,
            empDateOfBirth,
            empHiredDate,
            empTermDate,
            cessationTypeCode,
            empAddressLine1,
            "", //empAddressLine2,
            empSuburb,
            empState,
            empPostCode,
            empCountry,
            empEmail,
            empPhone,
            payEventStartDate,
            payEventEndDate,
            finalEventIndicator,
            employmentBasisCode,
            taxTreatmentCode,
            testCaseMarker);

        foreach (var incomeStreamGroup in incomeStreamGroups)
        {
            // Pools the ItemsYtd of every stream in the group into one set of totals.
            // AddIncomeStream then reads these totals through IPayCosts. Each group therefore
            // produces exactly one income stream.
            PayeePeriodTotals items = new(payslip.EmployeeId, payslip.ContractorId, incomeStreamGroup.SelectMany(a => a.ItemsYtd));

            AddIncomeStream(e, incomeStreamGroup.Key, items, towednationality);
        }

        // Here the payment summary itself supplies the payee-level YTD totals. FromPayslip gets
        // them from payslip.GetYtd() instead.
        IPayCosts ytd = payslip;

        // two deduction types supported.
        if (ytd.ChildSupportDeduction != 0)
            e.AddChildSupportDeduction(-ytd.ChildSupportDeduction);

        if (ytd.ChildSupportGarnishee != 0)
            e.AddChildSupportGarnishee(-ytd.ChildSupportGarnishee);

        // SuperEntitlement
        e.AddSuperSGLiability(ytd.SuperGuarantee);
        // The payment end date decides whether qualifying earnings are reported. FromPayslip uses
        // the payslip's PaymentDate for the same decision.
        if (ShouldReportQualifyingEarnings(payslip.PaymentEndDate))
            e.AddSuperQualifyingEarnings(ytd.QualifyingEarnings);

        if (ytd.SuperEmployerContribution != 0)
            e.AddSuperRESC(ytd.SuperEmployerContribution);

        return e;
    }

    /// <summary>
    /// Turns one group's totals into an income stream, then attaches salary sacrifice, paid leave
    /// and allowances to it. Keys other than "whm" and "swp" all become SAW. If two different keys
    /// both fall to the default arm, the second adds SAW again and hits the duplicate exception.
    /// </summary>
    static void AddIncomeStream(Stp2EventPayee payee, string incomeStreamType, IPayCosts ytd, string whmCountryCode)
    {
        // Tax is stored as an absolute value, so a YTD tax of -500 or 500 is reported as 500.
        decimal incTax = Math.Abs(ytd.Tax);
        Stp2IncomeStream inc = incomeStreamType switch
        {
            "whm" => payee.AddWhmWages(ytd.StpGross, incTax, whmCountryCode, ytd.StpOvertime, ytd.StpBonusesAndCommissions),
            "swp" => payee.AddSwpWages(ytd.StpGross, incTax, ytd.StpOvertime, ytd.StpBonusesAndCommissions),
            _ => payee.AddSalaryAndWages(ytd.StpGross, incTax, ytd.StpOvertime, ytd.StpBonusesAndCommissions),
        };

        //#Type_F_SalarySacrifice
        if (ytd.SuperSalarySacrifice != 0)
            inc.AddSalSacSuper(-ytd.SuperSalarySacrifice);

        if (ytd.StpPaidLeaveTypeO != 0)
            inc.AddPaidLeaveTypeO(ytd.StpPaidLeaveTypeO);

        if (ytd.StpPaidLeaveTypeU != 0)
            inc.AddPaidLeaveTypeU(ytd.StpPaidLeaveTypeU);

        if (ytd.StpPaidLeaveTypeC != 0)
            inc.AddPaidLeaveTypeC(ytd.StpPaidLeaveTypeC);

        if (ytd.StpPaidLeaveTypeW != 0)
            inc.AddPaidLeaveTypeW(ytd.StpPaidLeaveTypeW);

        if (ytd.StpPaidLeaveTypeP != 0)
            inc.AddPaidLeaveTypeP(ytd.StpPaidLeaveTypeP);

        if (ytd.StpPaidLeaveTypeA != 0)
            inc.AddPaidLeaveTypeA(ytd.StpPaidLeaveTypeA);


        // Every allowance is added with both its STP code and its internal code, and there is no
        // zero filter here.
        foreach (var a in ytd.GetStpAllowances())
            inc.AddAllowance(a.AU_STP_code, a.Payit_code, a.Amount);
    }

    /// <summary>
    /// Build an Stp2EventPayee from a payslip's year-to-date totals.
    /// </summary>
    public static Stp2EventPayee FromPayslip(PayslipYtd payslip, OrgEmployeeDto employee, string? testCaseMarker = null)
    {

        // A payslip produces an event that is not final, and its period comes from the payslip's
        // pay period start and end.
        bool finalEventIndicator = false;

        string empPayrollID = payslip.EmployeeId.ToString();

        var incomeStreamGroups = payslip.GetIncomeStreams().GroupBy(a => a.StpTaxTypeGroup).OrderBy(a => a.Key, StringComparer.Ordinal).ToArray();

        string empTfn = employee.TaxFileNumber.HasValue ? employee.TaxFileNumber.Value.ToString("#") : "";
        if (payslip.TaxType.Contains("notfn"))
            empTfn = "000000000";
        if (employee.Notes.Contains("notfn") || employee.Notes.Contains("000000000"))
            empTfn = "000000000";

        string empFamilyName = employee.LastName;
        string empFirstName = employee.FirstName;

        string empCountry = toCountryCode2(employee.AddrHomeCountry, "au");
        string empState = toStpState(employee.AddrHomeState);
        string empPhone = employee.PhoneMobile;
        string empEmail = employee.Email == null ? "" : employee.Email.Trim();

        string? towednationality = null;
        if (incomeStreamGroups.Any(a => a.Key == "whm"))
        {
            var c = Talredex.CountryCode.Parse(employee.Nationality);
            if (!c.Success)
                throw new Exception($"{employee.EmployeeId} WHM home country: " + c.Failure);

            towednationality = c.value.Alpha2Code.ToLower();
        }

        DateTime? empDateOfBirth = employee.DateOfBirth;
        DateTime? empHiredDate = employee.StartDate;
        DateTime? empAusCommencementDate = null;
        string cessationTypeCode = empAusCommencementDate != null ? "C" : null;

        string empAddressLine1 = employee.AddrHomeStreet;
        string empSuburb = employee.AddrHomeSuburb;
        string empPostCode = employee.AddrHomePostcode;
        DateTime? empTermDate = null;

        DateTime? payEventStartDate = payslip.PayPeriodStart;
        DateTime? payEventEndDate = payslip.PayPeriodEnd;

        string employmentBasisCode = payslip.EmploymentBasisCode;


        if (string.IsNullOrEmpty(payslip.TaxType))
            throw new Exception($"{employee.EmployeeId} Tax Type is not set");

        string taxTreatmentCode = getTaxTreatmentCode(payslip.TaxType, employee);

        Stp2EventPayee e = Stp2EventPayee.Create(
            empPayrollID,
            empTfn,
            "", //empContractorABN,
            empFamilyName,
            empFirstName,
            "", //empOtherNames,
            empDateOfBirth,
            empHiredDate,
            empTermDate,
            cessationTypeCode,
            empAddressLine1,
            "", //empAddressLine2,
            empSuburb,
            empState,
            empPostCode,
            empCountry,
            empEmail,
            empPhone,
            payEventStartDate,
            payEventEndDate,
            finalEventIndicator,
            employmentBasisCode,
            taxTreatmentCode,
            testCaseMarker);

        foreach (var incomeStreamGroup in incomeStreamGroups)
        {
            PayeePeriodTotals items = new(payslip.EmployeeId, payslip.ContractorId, incomeStreamGroup.SelectMany(a => a.ItemsYtd));

            AddIncomeStream(e, incomeStreamGroup.Key, items, towednationality);
        }

        // The payee-level figures come from the payslip's YTD totals, not from the per-group
        // totals used for the income streams.
        IPayCosts ytd = payslip.GetYtd();

        // two deduction types supported.
        if (ytd.ChildSupportDeduction != 0)
            e.AddChildSupportDeduction(-ytd.ChildSupportDeduction);

        if (ytd.ChildSupportGarnishee != 0)
            e.AddChildSupportGarnishee(-ytd.ChildSupportGarnishee);

        // SuperEntitlement
        e.AddSuperSGLiability(ytd.SuperGuarantee);
        // The payslip payment date decides whether qualifying earnings are reported.
        if (ShouldReportQualifyingEarnings(payslip.PaymentDate))
            e.AddSuperQualifyingEarnings(ytd.QualifyingEarnings);

        if (ytd.SuperEmployerContribution != 0)
            e.AddSuperRESC(ytd.SuperEmployerContribution);

        return e;
    }

    private static string toCountryCode2(string country, string defaultCode)
    {
        // Returns the lowercase alpha-2 code when the country parses, and defaultCode otherwise.
        if (Talredex.CountryCode.Parse(country, out var cc))
            return cc.Alpha2Code.ToLower();
        else
            return defaultCode;
    }

    /// <summary>
    /// Only the date part is compared, so any time of day on or after the start date counts.
    /// </summary>
    public static bool ShouldReportQualifyingEarnings(DateTime payOrUpdateDate)
        => payOrUpdateDate.Date >= QualifyingEarningsReportingStartDate;

    /// <summary>
    /// Null or empty input gives an empty string. A state that parses returns the parsed value, and
    /// any other text falls back to "QLD".
    /// </summary>
    static string toStpState(string? state)
    {
        if (string.IsNullOrEmpty(state))
            return "";

        var r1 = Talredex.Employee.ParseState(state);
        if (r1.success)
            return r1.value;

        return "QLD";
    }
    /// <summary>
    /// Builds a six-character code in this order: the tax instruction letter, the employment basis
    /// letter, an ETP letter, a fixed "XX", and a tax scale digit or "X". Unknown tax types default
    /// to "R" and "T".
    /// </summary>
    private static string getTaxTreatmentCode(string taxType, Yummy.Employees.OrgEmployeeDto e)
    {
        string empTaxInstructionCode = taxType switch
        {
            "res" => e.TaxFileNumber == 0 || e.Notes.Contains("notfn") || e.Notes.Contains("000000000") ? "N" : "R",
            "fhort" => "R",
            "fres" => "F",
            "fresnotfn" => "N",
            "resnotfn" => "N",
            "resnotft" => "R",
            "resnotft_fixed" => "R",
            "rhort" => "R",
            "swp" => "W",
            "whm" => "H",
            _ => "R",
        };

        // For "whm", notes containing "notfn" or "000000000" give "F". Otherwise, notes containing
        // "whm unregistered employer" in any letter case give "U". All other cases give "R".
        string empEmploymentBasisCode = taxType switch
        {
            "res" => e.TaxFileNumber == 0 || e.Notes.Contains("notfn") || e.Notes.Contains("000000000") ? "A" : "T",
            "fhort" => "T",
            "fres" => "F",
            "fresnotfn" => "F",
            "resnotfn" => "A",
            "resnotft" => "N",
            "resnotft_fixed" => "N",
            "rhort" => "T",
            "swp" => "P",
            "whm" => e.Notes.Contains("notfn") || e.Notes.Contains("000000000") ? "F" : e.Notes.ToLower().Contains("whm unregistered employer") ? "U" : "R",
            _ => "T",
        };

        string empTaxInstructionETPCode = "X";
        // The tax type is tested with Contains against one space-separated string, and the notes
        // must also include "STSL". For example, taxType "res" with notes "STSL" sets the ETP
        // letter to "S".
        bool hasSTSL = ("res fres resnotft resnotft_fixed").Contains(taxType) && e.Notes.Contains("STSL");
        if (hasSTSL)
            empTaxInstructionETPCode = "S";

        string empTaxScaleType = "X";
        // This check reads the employee's own TaxType, not the taxType argument. The first MLR
        // marker found, testing MLR0 up to MLR7, sets the digit. Notes with no marker leave "X".
        if (("res resnotft resnotft_fixed").Contains(e.TaxType))
        {
            string v = e.Notes switch
            {
                string note when note.Contains("MLR0") => "0",
                string note when note.Contains("MLR1") => "1",
                string note when note.Contains("MLR2") => "2",
                string note when note.Contains("MLR3") => "3",
                string note when note.Contains("MLR4") => "4",
                string note when note.Contains("MLR5") => "5",
                string note when note.Contains("MLR6") => "6",
                string note when note.Contains("MLR7") => "7",
                _ => "X",
            };
            empTaxScaleType = v;
        }


        // Worked example: taxType "res", a nonzero TFN, notes "STSL MLR2", and an employee TaxType
        // of "res" give R + T + S + XX + 2, which is "RTSXX2". A "whm" employee whose notes say
        // "WHM unregistered employer" and whose TaxType is also "whm" gives "HUXXXX".
        string s = $"{empTaxInstructionCode}{empEmploymentBasisCode}{empTaxInstructionETPCode}XX{empTaxScaleType}";
        return s;
    }

    /// <summary>
    /// Returns (true, empty array) when every check passes. Otherwise it returns false with the
    /// message from every failing check, not just the first.
    /// </summary>
    public static (bool success, string[] errors) ValidateATOInfo(Stp2EventPayee employee)
    {
        // The shared validator list is built on the first call and then reused by every later
        // call.
        if (defaultvalidators == null)
        {
            defaultvalidators = new();

            defaultvalidators.Add(e => Talredex.Employee.ValidateTFN(e.PayeeTFN));
            defaultvalidators.Add(e => Talredex.Employee.ValidatePostcode(e.PayeePostcode, e.PayeeCountry));
            defaultvalidators.Add(e => Talredex.Employee.ValidateDoB(e.PayeeDateOfBirth));
            defaultvalidators.Add(e => Talredex.Employee.ValidateAddress(e.PayeeAddressLine1));
            defaultvalidators.Add(e => Talredex.Employee.ValidateAddress2(e.PayeeAddressLine2));
            defaultvalidators.Add(e => Talredex.Employee.ValidateState(e.PayeeState));
            defaultvalidators.Add(e => Talredex.Employee.ValidateSuburb(e.PayeeSuburb));
            defaultvalidators.Add(e => Talredex.Employee.ValidateEmail(e.PayeeEmail));
            defaultvalidators.Add(e => Talredex.Employee.ValidateName(e.PayeeFirstName, true));
            defaultvalidators.Add(e => Talredex.Employee.ValidateName(e.PayeeFamilyName, true));

        }

        // Each call copies the shared list, so the WHM check added below stays with this call and
        // never joins the defaults.
        var validators = new List<Func<Stp2EventPayee, (bool success, string f)>>(defaultvalidators);

        // AddWhmWages stores "WHM", and lowercasing lets it match "whm" here. Only the first
        // income stream is examined.
        string? incomeStreamTypeCode = employee.IncomeStreams.FirstOrDefault()?.IncomeStreamTypeCode?.ToLower();
        if (incomeStreamTypeCode == "whm")
        {
            validators.Add(e => Talredex.Employee.ValidateHomeCountry(e.IncomeStreams.FirstOrDefault().IncomeStreamCountryCode, "WHM visa: "));
        }

        // All validators run and the failures are collected, so one call reports every invalid
        // field together.
        var errors = validators.Select(a => a.Invoke(employee)).Where(a => !a.success).ToList();
        if (errors.Count > 0)
        {
            var err = errors.Select(a => a.f).ToArray();
            return (false, err);
        }
        return (true, []);
    }

    private static List<Func<Stp2EventPayee, (bool success, string f)>>? defaultvalidators;

    /// <summary>
    /// Each field that fails its validator is overwritten. TFN and date of birth get fixed
    /// placeholder values, and postcode, street, state and suburb are taken from the employer's
    /// business details. Email is cleared to an empty string. Valid fields are left as they are.
    /// </summary>
    public static void FixMissingATOInfo(Stp2EventPayee e, Yummy.Contractors.Contractor employer)
    {
        if (!Talredex.Employee.ValidateTFN(e.PayeeTFN).success)
            e.PayeeTFN = "111111111";

        if (!Talredex.Employee.ValidatePostcode(e.PayeePostcode, e.PayeeCountry).success)
            e.PayeePostcode = employer.BusinessPostcode?.ToString();

        if (!Talredex.Employee.ValidateDoB(e.PayeeDateOfBirth).success)
            e.PayeeDateOfBirth = new DateTime(2000, 1, 1);

        if (!Talredex.Employee.ValidateAddress(e.PayeeAddressLine1).success)
            e.PayeeAddressLine1 = employer.BusinessStreet;

        if (!Talredex.Employee.ValidateState(e.PayeeState).success)
            e.PayeeState = Talredex.Employee.ParseState(employer.BusinessState).Item2;

        if (!Talredex.Employee.ValidateSuburb(e.PayeeSuburb).success)
            e.PayeeSuburb = employer.BusinessCity;

        if (!Talredex.Employee.ValidateEmail(e.PayeeEmail).success)
            e.PayeeEmail = "";
    }

}
