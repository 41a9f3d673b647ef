/*
 * Builds an in-memory CSV of payroll history with one row per payslip item, and each row repeats
 * its payslip's identifiers and cost totals. Payslips are ordered by payment date then payslip ID,
 * and items by item ID, so the row order is stable for the same input. Every field passes through
 * Csv, which formats numbers with the invariant culture and quotes everything. Headers and the
 * per-row values array must keep the same 25-column order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Yummy.Payroll;
namespace Yummy.Reporter.Payroll;
public static class EmployeePayrollHistoryReport
{
    /// <summary>
    /// These two constants are written as the first two columns of every row.
    /// </summary>
    public const string CalculationVersion = "employee-payroll-history-v1";
    public const string DateBasis = "PayPeriodEnd";
    /// <summary>
    /// startDate and endDate are only echoed into each row and nothing is filtered here, so the
    /// caller passes payslips already selected. The caller owns and must dispose the returned
    /// stream.
    /// </summary>
    public static async Task<Stream> CreateCsvAsync(DateTime startDate, DateTime endDate,IReadOnlyList<PayslipYtd> payslips)
    {
        MemoryStream output = new();
        // leaveOpen keeps the MemoryStream usable after the writer is disposed, and
        // UTF8Encoding(false) writes no byte order mark.
        await using StreamWriter writer = new(output,new UTF8Encoding(false),leaveOpen:true);
        await writer.WriteLineAsync(string.Join(",",Headers.Select(Csv)));
        foreach (PayslipYtd payslip in payslips.OrderBy(a => a.PaymentDate).ThenBy(a => a.PayslipId))
        {
            // Cost totals are read through the IPayCosts view of the payslip.
            IPayCosts costs = payslip;
            foreach (PayslipItem item in payslip.PayslipItems.OrderBy(a => a.PayslipItemId))
            {
                // Tax is written as its absolute value. A payslip with no items produces no rows
                // at all.
                object?[] values =
                [
                    CalculationVersion,
                    DateBasis,
                    startDate.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture),
                    endDate.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture),
                    payslip.EmployeeId,
                    payslip.EmployeeName,
                    payslip.ContractorId,
                    payslip.PayslipId,
                    payslip.PaymentDate.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture),
                    payslip.PayPeriodStart.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture),
                    payslip.PayPeriodEnd.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture),
                    costs.GrossWages,
                    Math.Abs(costs.Tax),
                    costs.NetPay,
                    costs.SuperPayable,
                    item.PayslipItemId,
                    item.PayslipItemTypeId,
                    item.Description,
                    item.ActivityId,
                    item.LocationId,
                    item.WorkDate?.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture),
                    item.Quantity,
                    item.Rate,
                    item.HoursWorked,
                    item.Amount
                ];
                await writer.WriteLineAsync(string.Join(",",values.Select(Csv)));
            }
        }
        // Flush before rewinding, because buffered text may not have reached the stream yet.
        await writer.FlushAsync();
        output.Position = 0;
        return output;
    }
    /// <summary>
    /// Null becomes an empty quoted field. Decimals use the invariant culture, so 1234.5 stays
    /// "1234.5" whatever the current locale is.
    /// </summary>
    private static string Csv(object? value)
    {
        string text = value switch
        {
            null => string.Empty,
            decimal a => a.ToString(CultureInfo.InvariantCulture),
            double a => a.ToString(CultureInfo.InvariantCulture),
            float a => a.ToString(CultureInfo.InvariantCulture),
            _ => value.ToString() ?? string.Empty
        };
        // Every field is quoted and inner quotes are doubled, so 5" pipe becomes "5"" pipe".
        return $"\"{text.Replace("\"","\"\"")}\"";
    }
    private static readonly string[] Headers =
    [
        "Calculation version","Date basis","Selected start","Selected end","Employee ID","Employee","Employer ID","Payslip ID","Payment date","Pay period start","Pay period end","Payslip gross wages","Payslip PAYGW","Payslip net pay","Payslip super payable",
        "Payslip item ID","Pay item type ID","Pay item description","Activity ID","Location ID","Work date","Quantity","Rate","Hours","Amount"
    ];
}
