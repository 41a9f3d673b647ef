using Talredex;
using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace Yummy.Payroll.Stp
{
    /// <summary>
    /// Yummy Payroll Solution StpUtil
    /// </summary>
    public class StpUtil
    {
        #region [00] Stp Api

        /// <summary>
        /// Check residence code
        /// </summary>
        public static string ToStpCountry(string country)
        {
            // The argument is ignored; every payee is given the code "au".
            return "au";
        }

        /// <summary>
        /// Check state code
        /// </summary>
        public static string ToStpState(string state)
        {
            // An empty or null state is passed on as empty, not as the default state.
            if (string.IsNullOrEmpty(state))
                return "";
            var (parsed, value) = Employee.ParseState(state);
            // use QLD as the default employee state
            return parsed ? value : "QLD";
        }

        /// <summary>
        /// Get the date with max times between ['date':'date+1d'].
        /// Seems STP force the one day data accurate. Even the record has seconds.
        /// </summary>
        public static DateTime GetBestDate(IEnumerable<DateTime> dates)
        {
            // group by count desc and take the first one
            return dates.GroupBy(d => d.Date)
                .Select(g => new { Date = g.Key, Count = g.Count() })
                .OrderByDescending(a => a.Count)
                .First().Date;
        }

        /// <summary>
        /// Add a pay slip to the pay event data model.
        /// </summary>
        /// <param name="payslip">Pay slip data model</param>
        /// <param name="payEvent">STP event data model</param>
        /// <param name="errors">The errors</param>
        /// <returns>Always true</returns>
        public static bool AddPayslip(PaygSummary payslip, STPEventViewModel payEvent, ref string errors)
        {
            var addEmployeePayment = true;
            var payerAbn = payEvent.OrgABN;
            var employeeId = payslip.EmployeeId.ToString();
            // Withholding is sent as a positive amount even when the YTD tax is stored as
            // negative.
            var paygWithholdingsToDate = Math.Abs(payslip.TaxYTD);
            // Format "#" writes the number with no separators; a missing tax file number is sent
            // as empty.
            var taxFileNumber = payslip.TaxFileNumber.HasValue ? payslip.TaxFileNumber.Value.ToString("#") : "";
            var countryCode = ToStpCountry("Australia");
            var stateCode = ToStpState(payslip.AddrHomeState);
            var emailAddress = payslip.Email == null ? "" : payslip.Email.Trim();

            // add the employee first
            payEvent.SingleTouchAddPayEventEmployeePayment(
                payerAbn,
                employeeId,
                taxFileNumber,
                "",
                payslip.LastName,
                payslip.FirstName,
                "",
                payslip.DateOfBirth,
                null,
                null,
                payslip.AddrHomeStreet,
                "",
                payslip.AddrHomeSuburb,
                stateCode,
                payslip.AddrHomePostcode,
                countryCode,
                emailAddress,
                null,
                payslip.PaymentStartDate,
                payslip.PaymentEndDate,
                true,
                ref errors);

            // A payee has either wage amounts or working holiday maker amounts, never both; the
            // other six wage amounts are always zero.
            if (!payslip.IsWorkingHoliday)
                payEvent.SingleTouchAddPayEventEmployeeWageAmounts(
                    payerAbn,
                    employeeId,
                    payslip.GrossYTD,
                    paygWithholdingsToDate,
                    0m, 0m, 0m, 0m, 0m, 0m,
                    ref errors);

            if (payslip.IsWorkingHoliday)
                payEvent.SingleTouchAddPayEventEmployeeWorkingHolidayMakerAmounts(
                    payerAbn,
                    employeeId,
                    payslip.GrossYTD,
                    paygWithholdingsToDate,
                    ref errors);

            // Super is added for every payee, working holiday or not, with the other two super
            // amounts zero.
            payEvent.SingleTouchAddPayEventEmployeeSuperAmounts(
                payerAbn,
                employeeId,
                payslip.SuperYTD,
                0m,
                0m,
                ref errors);
            // Always returns true; problems are only appended to errors by the calls above.
            return addEmployeePayment;
        }

        #endregion
    }
}
