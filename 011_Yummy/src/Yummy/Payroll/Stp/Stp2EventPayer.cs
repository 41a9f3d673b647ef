using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Yummy.Employees;
using Yummy.Central;
using Yummy.Payroll.Stp;
using Yummy.Types;
using Yummy.Contractors;
using System.Runtime.CompilerServices;

namespace Yummy.Payroll.Stp
{
    #region Event definition 
    /// <summary>
    /// One income stream of a payee, with its amounts and itemised lists. The lists start empty, so
    /// the adders and GetGrossPay work on a new instance.
    /// </summary>
    public class Stp2IncomeStream
    {
        public string IncomeStreamTypeCode { get; set; }
        public string IncomeStreamCountryCode { get; set; }
        public decimal PAYGWAmount { get; set; } = 0;
        public List<Stp2PaidLeaveItem> PaidLeave { get; set; } = new List<Stp2PaidLeaveItem>();
        public decimal ForeignTaxPaidAmount { get; set; } = 0;
        public decimal ExemptForeignIncomeAmount { get; set; } = 0;
        public decimal GrossAmount { get; set; } = 0;
        public decimal OvertimeAmount { get; set; } = 0;
        public List<Stp2AllowanceItem> PayeeAllowances { get; set; } = new List<Stp2AllowanceItem>();
        public List<Stp2SalarySacrificeItem> SalarySacrifice { get; set; } = new List<Stp2SalarySacrificeItem>();
        public List<Stp2LumpSumItem> LumpSumPayments { get; set; } = new List<Stp2LumpSumItem>();
        public decimal BonusesandCommissionsAmount { get; set; } = 0;
        public decimal DirectorsFeesAmount { get; set; } = 0;
        public decimal CDEPAmount { get; set; } = 0;

        public List<Stp2TerminationPaymentItem> TerminationPayments { get; set; } = new List<Stp2TerminationPaymentItem>();

        /// <summary>
        /// Each call appends. Repeating a type adds a second item instead of replacing the first,
        /// and both count in gross pay.
        /// </summary>
        public void AddAllowance(string allowanceType, string allowanceDescription, decimal allowanceYTDAmount)
        {
            PayeeAllowances.Add(new Stp2AllowanceItem
            {
                Type = allowanceType,
                AllowanceDescription = allowanceDescription,
                Amount = allowanceYTDAmount
            });
        }

        /// <summary>
        /// Stored with type code "S". GetGrossPay subtracts these amounts.
        /// </summary>
        public void AddSalSacSuper(decimal amount)
        {
            SalarySacrifice.Add(new Stp2SalarySacrificeItem() { Type = "S", Amount = amount });
        }

        /// <summary>
        /// The leave adders differ only in the type code they store. Repeated calls append separate
        /// items, and all of them count in gross pay.
        /// </summary>
        public void AddPaidLeaveTypeO(decimal amount)
        {
            PaidLeave.Add(new Stp2PaidLeaveItem() { Type = "O", Amount = amount });
        }
        public void AddPaidLeaveTypeU(decimal amount)
        {
            PaidLeave.Add(new Stp2PaidLeaveItem() { Type = "U", Amount = amount });
        }
        public void AddPaidLeaveTypeC(decimal amount)
        {
            PaidLeave.Add(new Stp2PaidLeaveItem() { Type = "C", Amount = amount });
        }
        public void AddPaidLeaveTypeW(decimal amount)
        {
            PaidLeave.Add(new Stp2PaidLeaveItem() { Type = "W", Amount = amount });
        }
        public void AddPaidLeaveTypeP(decimal amount)
        {
            PaidLeave.Add(new Stp2PaidLeaveItem() { Type = "P", Amount = amount });
        }
        public void AddPaidLeaveTypeA(decimal amount)
        {
            PaidLeave.Add(new Stp2PaidLeaveItem() { Type = "A", Amount = amount });
        }
        /// <summary>
        /// Adds every earning kind and takes away salary sacrifice. For example, gross 1000,
        /// overtime 200, one leave item of 100 and salary sacrifice of 150 give 1150. Empty lists
        /// add nothing.
        /// </summary>
        public decimal GetGrossPay()
        {
            decimal amo = 0.0m;
            amo += GrossAmount;
            amo += OvertimeAmount;
            amo += BonusesandCommissionsAmount;
            amo += DirectorsFeesAmount;
            amo += CDEPAmount;
            amo += PaidLeave.Sum(x => x.Amount);
            amo += PayeeAllowances.Sum(x => x.Amount);
            // Salary sacrifice is the only part subtracted, so a sacrifice larger than the other
            // parts makes the total negative.
            amo -= SalarySacrifice.Sum(x => x.Amount);
            amo += LumpSumPayments.Sum(x => x.Amount);
            amo += TerminationPayments.Sum(x => x.PayeeTerminationTaxableComponent + x.PayeeTerminationPaymentTaxFreeComponent);
            return amo;
        }
    }

    public class Stp2PaidLeaveItem
    {
        public decimal Amount { get; set; } = 0;
        public string Type { get; set; }

    }
    public class Stp2AllowanceItem
    {
        public decimal Amount { get; set; } = 0;
        public string AllowanceDescription { get; set; }
        public string Type { get; set; }
    }

    public class Stp2SalarySacrificeItem
    {
        public decimal Amount { get; set; } = 0;
        public string Type { get; set; }
    }

    public class Stp2LumpSumItem
    {
        public decimal Amount { get; set; } = 0;
        public decimal? LumpSum_E_FinancialYear { get; set; }
        public string Type { get; set; }
    }

    public class Stp2TerminationPaymentItem
    {
        public string ETPCode { get; set; }
        public DateTime PayeeETPPaymentDate { get; set; }
        public decimal PayeeTerminationPaymentTaxFreeComponent { get; set; } = 0;
        public decimal PayeeTerminationTaxableComponent { get; set; } = 0;
        public decimal PayeeTotalETPPAYGWAmount { get; set; }
    }

    public class Stp2DeductionItem
    {
        public string Type { get; set; }
        public decimal Amount { get; set; } = 0;
    }

    public class Stp2SuperEntitlementsItem
    {
        public string Type { get; set; }
        public decimal Amount { get; set; } = 0;
    }

    public class Stp2ReportableFringeBenefitsItem
    {
        public string Type { get; set; }
        public decimal Amount { get; set; } = 0;
    }
    #endregion

    #region Payroll Events
    /// <summary>
    /// Support Payroll Submission Event
    /// Represents a single payroll submission for a single Pay Event.
    /// </summary>
    public class Stp2EventPayer : IStpPayEvent
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Stp2EventPayer() { EventRecords = new List<Stp2EventPayee>(); }

        #region Event Header Fields 

        /// <summary>
        /// Business Management Software Assigned ID Unique ID Yes
        /// Identifies the employer within the SPS subsystem.
        /// </summary>
        public string BMSID { get; set; }
        /// <summary>
        /// For ATO recovery and event is subsumed and can't be processed - client should use a new StpEventPayer. Needs filing even if all cumulatives are just 0.
        /// </summary>
        public string PreviousBMSID { get; set; }

        /// <summary>
        /// Product ID - Must be 940809 for third party software submission
        /// </summary>
        public string ProductID { get; set; } = "940809";

        /// <summary>
        /// ABN of the Employer – must equal the Employer’s ABN (if available)
        /// Identifies the employer at the ABR level (if available).
        /// </summary>
        public string OrgABN { get; set; }

        /// <summary>
        /// This is the 15 digit number issued to the Employer by the ATO for withholding payments.
        /// Identifies the employer at the ATO level (if available).
        /// </summary>
        public string OrgWPN { get; set; }

        /// <summary>
        /// Business Name of the employer. This should be the registered business name.
        /// If there is not an ABN linked to the business, this is the FULL name of the business.
        /// </summary>
        public string OrgName { get; set; }

        /// <summary>
        /// Unique number assigned by the employer to this submission for use in diagnostic purposes.
        /// Must be unique within a year.
        /// </summary>
        public string BranchID { get; set; }

        /// <summary>
        /// Payroll Group ID ig many payrolls. This coul be 1.
        /// In single payroll example, you can have the same Payroll Group Identifier (PayrollGroupID) in every event.
        /// </summary>
        public string PayrollGroupID { get; set; }

        /// <summary>
        /// Unique number assigned by the employer to this submission for use in diagnostic purposes. Must be unique within a year.
        /// </summary>
        public string PayrollTrxID { get; set; }

        /// <summary>
        /// True if the event is for the whole employer organisation - all payees. 
        /// it's does not have to be all payees in all payruns. it could be all employees in a single payrun.
        /// this means events can be replaced at this level.
        /// </summary>
        public bool IsFullFileReplacement { get; set; } = false;

        /// <summary>
        /// Must be true if this is an update file
        /// </summary>
        public bool IsUpdate { get; set; } = false;

        /// <summary>
        /// Note: All amounts must be in Dollars and cents
        /// Total number of hours worked in 
        /// a) the employer’s pay cycle of up to 8 days for transmitted data
        /// b) for amending data, the previous pay month
        /// </summary>
        public decimal EmployerPeriodW1 { get; set; } = 0;

        /// <summary>
        /// Note: All amounts must be in Dollars and cents
		/// Total number of hours paid in 
		/// a) the employer’s pay cycle of up to 8 days for transmitted data
		/// b) for amending data, the previous pay month
        /// </summary>
        public decimal EmployerPeriodW2 { get; set; } = 0;

        /// <summary>
        /// The ABN of the registered agent, if the employer is using a registered 
        /// agent for ABN and TFN authorisations.
        /// </summary>
        public string RegisteredAgentABN { get; set; }

        /// <summary>
        /// The number issued to registered agent by the ATO when registering for third 
        /// party online services.
        /// </summary>
        public string RegisteredAgentNumber { get; set; }

        /// <summary>
        /// The name of the registered agent who has completed the declaration of 
        /// consent for the ABN and TFN authorisation.
        /// </summary>
        public string RegisteredAgentDecAcceptedBy { get; set; }

        /// <summary>
        /// The email address of either the registered agent or a delegated person from the registered agent
        /// </summary>
        public string RegisteredAgentEmail { get; set; }

        /// <summary>
        /// The phone number of either the registered agent or a delegated person from the registered agent
        /// </summary>
        public string RegisteredAgentPhone { get; set; }

        /// <summary>
        /// The name of the person who has given permission to attest that they
        /// have received the appropriate authorisations from their 
        /// their candidates to disclose their TFN to the ATO.
        /// </summary>
        public string DeclarationAcceptedBy { get; set; }

        /// <summary>
        /// Date and time run by the employer, in Time Zone UTC+10 – Eastern Standard Time
        /// This is the time the event is sent. so we just use whatever now is when they get an event.
        /// </summary>
        public DateTime RunDateTimeStamp { get; set; }

        /// <summary>
        /// Date employees were paid by the employer, in Time Zone UTC+10 – Eastern Standard Time
        /// This representst the transaction date or the official pay date of the transaction. 
        /// For multiple payrolls like part time / full time with a weekly and fortnightly pay cycle, 
        /// this would still be the official pay date, 
        /// even if another payroll was paid on the same day but previously to this one.
        /// </summary>
        public DateTime PayUpdateDate { get; set; }

        /// <summary>
        /// TOTAL child support garnishee Deductions
        /// </summary>
        public decimal ChildSupportTotalGarnisheeAmount { get; set; }

        /// <summary>
        /// TOTAL child support deductions
        /// </summary>
        public decimal ChildSupportTotalDeductionsAmount { get; set; }

        #endregion

        #region Event Records Collection
        /// <summary>
        /// Payees
        /// </summary>
        public List<Stp2EventPayee> EventRecords { get; set; }

        #endregion

        /// <summary>
        /// Always reports "2"; any assigned value is discarded.
        /// </summary>
        public string StpVersion { get { return "2"; } set {; } }

        /// <summary>
        /// Sums gross pay over every income stream of every payee. An event with no payees gives 0.
        /// </summary>
        public decimal GetGrossPay()
        {
            return this.EventRecords.Sum(a => a.IncomeStreams.Sum(b => b.GetGrossPay()));
        }
        /// <summary>
        /// Totals PAYGWAmount over all streams of all payees, giving 0 when there are no payees.
        /// </summary>
        public decimal GetTax()
        {
            return this.EventRecords.Sum(a => a.IncomeStreams.Sum(b => b.PAYGWAmount));
        }

        /// <summary>
        /// One payee flagged as final is enough to treat the whole event as the year-end final
        /// event.
        /// </summary>
        public bool IsEOFYFinal()
        {
            return EventRecords.Any(a => a.FinalEventIndicator==true);
        }


        /// <summary>
        /// Throws InvalidOperationException when there are no payees or when any payee has no
        /// PeriodStartDate.
        /// </summary>
        public DateTime GetPeriodStart()
        {
            return EventRecords.Min(a => a.PeriodStartDate.Value);
        }

        /// <summary>
        /// Has the same preconditions as GetPeriodStart, applied to PeriodEndDate.
        /// </summary>
        public DateTime GetPeriodEnd()
        {
            return EventRecords.Max(a => a.PeriodEndDate.Value);
        }

        #region CorrectTaxOptions

        /// <summary>
        /// Fills in missing ATO information on every payee from the employer.
        /// </summary>
        /// <param name="employer"></param>
        /// <returns></returns>
        public int CorrectEvents(Contractor employer)
        {
            int ret = 0;
            foreach (Stp2EventPayee item in EventRecords)
            {
                Stp2EventPayee.FixMissingATOInfo(item, employer);
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Returns the same EventRecords list, not a copy, so changes made through it affect this
        /// event.
        /// </summary>
        public IEnumerable<IStpPayeeEvent> GetPayees()
        {
            return EventRecords;
        }

        /// <summary>
        /// Payees must be unique by PayeePayrollID. A duplicate throws and leaves the list
        /// unchanged, so two payslips for one person in a run have to be merged before they are
        /// added.
        /// </summary>
        public void AddEmployee(Stp2EventPayee ee)
        {
            var existing = EventRecords.Find(x => x.PayeePayrollID == ee.PayeePayrollID);

            if (existing == null)
            {
                EventRecords.Add(ee);
            } else
            {
                throw new Exception("this person exists in the list. If you have more than one payslip for a person in the payrun, that could be a problem.");
            }
        }

        /// <summary>
        /// Copies only the header fields. The copy starts with an empty payee list. The child
        /// support totals, OrgWPN and the registered agent fields keep their defaults.
        /// </summary>
        public static Stp2EventPayer CopyShallow(Stp2EventPayer s)
        {
            return new Stp2EventPayer()
            {
                OrgABN = s.OrgABN,
                OrgName = s.OrgName,

                BranchID = s.BranchID,

                BMSID = s.BMSID,
                PreviousBMSID = s.PreviousBMSID,
                ProductID = s.ProductID,

                PayrollGroupID = s.PayrollGroupID,
                RunDateTimeStamp = s.RunDateTimeStamp,
                PayUpdateDate = s.PayUpdateDate,
                PayrollTrxID = s.PayrollTrxID,

                IsUpdate = s.IsUpdate,
                IsFullFileReplacement = s.IsFullFileReplacement,

                DeclarationAcceptedBy = s.DeclarationAcceptedBy,

                EmployerPeriodW1 = s.EmployerPeriodW1,
                EmployerPeriodW2 = s.EmployerPeriodW2,
            };
        }

        /// <summary>
        /// creates a pay event. If the amounts are 0, you can set the event to false and have acceptedBy null as this is only required when sending financial data.
        /// </summary>
        /// <param name="employerABN"></param>
        /// <param name="employerName"></param>
        /// <param name="bmsID"></param>
        /// <param name="productID"></param>
        /// <param name="payrollGroupID"></param>
        /// <param name="eventDate"></param>
        /// <param name="paymentDate"></param>
        /// <param name="payrollTrxID"></param>
        /// <param name="isUpdate"></param>
        /// <param name="isFullFileReplacement"></param>
        /// <param name="declarationIsAccepted"></param>
        /// <param name="declarationAcceptedBy"></param>
        /// <returns></returns>
        public static Stp2EventPayer CreatePayEvent(string employerABN, string employerName, string branchID, string bmsID, string productID, string payrollGroupID, decimal w1PeriodAmount, decimal w2PeriodAmount, decimal childSupportDeductions, decimal childSupportGarnishee, DateTime eventDate, DateTime paymentDate, string payrollTrxID, bool isUpdate, bool isFullFileReplacement, bool declarationIsAccepted, string declarationAcceptedBy)
        {
            // eventDate becomes RunDateTimeStamp and paymentDate becomes PayUpdateDate.
            // PreviousBMSID, OrgWPN and the agent fields stay unset.
            var ret = new Stp2EventPayer()
            {
                OrgABN = employerABN,
                OrgName = employerName,

                BranchID = branchID,

                BMSID = bmsID,
                ProductID = productID,

                PayrollGroupID = payrollGroupID,
                RunDateTimeStamp = eventDate,
                PayUpdateDate = paymentDate,
                PayrollTrxID = payrollTrxID,

                IsUpdate = isUpdate,
                IsFullFileReplacement = isFullFileReplacement,

                DeclarationAcceptedBy = declarationAcceptedBy,

                EmployerPeriodW1 = w1PeriodAmount,
                EmployerPeriodW2 = w2PeriodAmount,

                ChildSupportTotalDeductionsAmount = childSupportDeductions,
                ChildSupportTotalGarnisheeAmount = childSupportGarnishee
            };

            return ret;
        }

        /// <summary>
        /// Builds the identifiers from the employer and organisation, then delegates. This overload
        /// fixes branch "1", group "Weekly" and product "940809", and always passes the declaration
        /// as accepted.
        /// </summary>
        public static Stp2EventPayer CreatePayEvent(
            Contractor employer,
            Organisation org,
            decimal w1PeriodAmount,
            decimal w2PeriodAmount,
            decimal childSupportDeductions,
            decimal childSupportGarnishee,
            DateTime payPeriodEnd,
            DateTime paymentDate,
            DateTime runDate,
            bool isUpdate, bool isReplacement, string acceptedBy)
        {

            // ABN must have a value, or .Value throws. The "#" format writes the number as plain
            // digits with no separators or decimals.
            var employerABN = employer.ABN.Value.ToString("#");
            var employerName = employer.BusinessName;
            var branchId = "1";

            // The BMS ID depends on the organisation code and the payment date, so events with
            // different payment dates can carry different BMS IDs.
            var bmsId = employer.GetBmsId(org.Code, paymentDate);
            const string productID = "940809";
            const string payrollGroupID = "Weekly";

            string suffix = payPeriodEnd.ToString("yyyyMMdd");
            // For example, org code "ORG", branch "1", BMS ID "B" and employer id 42 give
            // "ORG-<abn digits>-1-B-42-<yyyyMMdd>". A rerun for the same employer, organisation
            // and period end repeats the same id.
            var payrollTrxId = $"{org.Code}-{employerABN}-{branchId}-{bmsId}-{employer.Id}-{suffix}";

            if (isUpdate)
            {
                // Each update gets ".update." and a 32 hex digit GUID (format N, no hyphens). This
                // makes every update's transaction id distinct while keeping the period prefix.
                payrollTrxId = $"{payrollTrxId}.update.{Guid.NewGuid():N}";
            }

            // runDate becomes RunDateTimeStamp and paymentDate becomes PayUpdateDate. payPeriodEnd
            // is used only in the transaction id.
            return CreatePayEvent(employerABN, employerName, branchId, bmsId, productID, payrollGroupID, w1PeriodAmount, w2PeriodAmount, childSupportDeductions, childSupportGarnishee, runDate, paymentDate, payrollTrxId, isUpdate, isReplacement, true, acceptedBy);

        }

        /// <summary>
        /// Utility method. writes the details of an exception to a string.
        /// 
        /// </summary>
        /// <param name="ex">the exception which occured</param>
        /// <param name="callingMethod">The member of the source code which is using this method</param>
        /// <param name="callingFilePath">The full path of the source file in which this method was called from.</param>
        /// <param name="callingFileLineNumber">The line number of code in which this method was called from.</param>
        /// <returns>A string containing the details of the exception. may be highly technical.. xD</returns>
        public static string GetExceptionDetails(Exception ex, [CallerMemberName] string callingMethod = "",
                [CallerFilePath] string callingFilePath = "", [CallerLineNumber] int callingFileLineNumber = 0)
        {
            string message = ex.Message;
            string type = ex.GetType().FullName;
            string source = ex.Source;
            string stack = ex.StackTrace;
            string method = ex.TargetSite.Name;
            string module = ex.TargetSite.ReflectedType.Name;

            string inner = "";

            // Reads at most three nested inner exceptions and joins their messages with "; ".
            // Deeper levels are left out.
            if (ex.InnerException != null)
            {
                inner = ex.InnerException.Message;

                if (ex.InnerException.InnerException != null)
                {
                    inner = $"{inner}; {ex.InnerException.InnerException.Message}";
                    if (ex.InnerException.InnerException.InnerException != null)
                    {
                        inner = $"{inner}; {ex.InnerException.InnerException.InnerException.Message}";
                    }
                }
            }

            // The text order is caller method, line and file, then message, type, source, stack,
            // target method, its declaring type and the inner messages.
            return string.Format("Exception (Method {0} Line {1} File {2}): ({3}) {4} {5} {6} {7} {8} {9}",
                            callingMethod, callingFileLineNumber, callingFilePath, message, type, source,
                            stack, method, module, inner);
        }

        /// <summary>
        /// validates the event to be sent to ATO.
        /// returns an empty list of strings if validation passes or
        /// a list of errors as strings if validation failed for some fields/structures/etc.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static string[] Validate(IStpPayEvent p)
        {
            List<string> ret = new List<string>();

            if (string.IsNullOrEmpty(p.BMSID))
                ret.Add("BMSId is not set!!");

            return ret.ToArray();
        }
    }
    #endregion
}
