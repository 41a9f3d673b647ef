/*
 * Builds the end-of-financial-year finalisation pay event for one employer from per-employee YTD
 * summaries. Build checks its inputs in turn and returns a failed ResultMessage at the first
 * problem. It then creates a zero-amount update event through Stp2EventPayer.CreatePayEvent and
 * adds one payee per summary, each flagged as final. Any exception raised while building,
 * including AddEmployee rejecting a repeated payroll ID, is returned as a failed result instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Contractors;
using Yummy.Central;
using Yummy.Employees;
using Yummy.Types;

namespace Yummy.Payroll.Stp
{
    public static class StpEofyFinalPayloadBuilder
    {
        public static ResultMessage<Stp2EventPayer> Build(
            Contractor employer,
            Organisation organisation,
            IEnumerable<PaymentSummaryYtd> summaries,
            IEnumerable<OrgEmployeeDto> employees,
            string acceptedBy,
            string productId,
            DateTimeOffset generatedAt,
            string? previousBmsId = null,
            string? payeeTestCaseMarker = null,
            string? previewPayrollTransactionId = null)
        {
            if (employer == null)
            {
                return ResultMessage<Stp2EventPayer>.Fail("An employer is required.");
            }

            if (organisation == null)
            {
                return ResultMessage<Stp2EventPayer>.Fail("An organisation is required.");
            }

            // Null summaries are treated as empty, so they fail with the same message as an empty
            // list.
            var rows = (summaries ?? Array.Empty<PaymentSummaryYtd>()).ToArray();
            if (rows.Length == 0)
            {
                return ResultMessage<Stp2EventPayer>.Fail("At least one payroll YTD summary is required.");
            }

            if (rows.Any(a => a.ContractorId != employer.Id))
            {
                return ResultMessage<Stp2EventPayer>.Fail("Every payroll YTD summary must belong to the employer.");
            }

            // Only the date part is compared, so summaries that differ just in time of day count
            // as one year.
            if (rows.Select(a => a.FinancialYearStart.Date).Distinct().Count() != 1)
            {
                return ResultMessage<Stp2EventPayer>.Fail("Every payroll YTD summary must belong to one financial year.");
            }

            if (rows.GroupBy(a => a.EmployeeId).Any(a => a.Count() != 1))
            {
                return ResultMessage<Stp2EventPayer>.Fail("Payroll YTD summaries contain a duplicate employee.");
            }

            // Records without an EmployeeId are dropped. Grouping keeps every record per id so the
            // next step can reject ids that appear twice.
            var employeeLookup = (employees ?? Array.Empty<OrgEmployeeDto>())
                .Where(a => a.EmployeeId.HasValue)
                .GroupBy(a => a.EmployeeId.Value)
                .ToDictionary(a => a.Key, a => a.ToArray());

            // An id is reported both when no record matches it and when two or more do. Ids are
            // sorted so the message is stable, for example "...: 3,7".
            var missing = rows
                .Where(a => !employeeLookup.TryGetValue(a.EmployeeId, out var items) || items.Length != 1)
                .Select(a => a.EmployeeId)
                .OrderBy(a => a)
                .ToArray();

            if (missing.Length > 0)
            {
                return ResultMessage<Stp2EventPayer>.Fail("A unique employee record is required for payroll IDs: " + string.Join(",", missing));
            }

            var fyStart = rows[0].FinancialYearStart.Date;
            // For a start year of Y, the event date is 30 June of Y+1.
            var eofyDate = new DateTime(fyStart.Year + 1, 6, 30);
            // The UTC clock time is kept as is and only its kind is changed, so no conversion to a
            // local zone takes place.
            var localEventTime = DateTime.SpecifyKind(generatedAt.UtcDateTime, DateTimeKind.Unspecified);

            try
            {
                // Passing isUpdate as true makes CreatePayEvent append ".update." and a new GUID
                // to the transaction ID, so each build gets a distinct ID unless a preview ID
                // replaces it below.
                var event1 = Stp2EventPayer.CreatePayEvent(
                    employer,
                    organisation,
                    0,
                    0,
                    0,
                    0,
                    eofyDate,
                    eofyDate,
                    localEventTime,
                    true,
                    false,
                    acceptedBy);

                // This replaces the fixed product ID that CreatePayEvent sets.
                event1.ProductID = productId;
                event1.PreviousBMSID = previousBmsId;
                if (!string.IsNullOrWhiteSpace(previewPayrollTransactionId))
                {
                    event1.PayrollTrxID = previewPayrollTransactionId;
                }

                foreach (var summary in rows.OrderBy(a => a.EmployeeId))
                {
                    // Indexing is safe here because the missing-record check guaranteed exactly
                    // one record per id.
                    var employee = employeeLookup[summary.EmployeeId][0];
                    var payee = Stp2EventPayee.FromPayg(summary, employee, payeeTestCaseMarker);
                    payee.FinalEventIndicator = true;
                    // Start and end are both the EOFY date, so GetPeriodStart and GetPeriodEnd on
                    // the event return it.
                    payee.PeriodStartDate = eofyDate;
                    payee.PeriodEndDate = eofyDate;
                    event1.AddEmployee(payee);
                }

                return ResultMessage.Succeed(event1, "");
            }
            catch (Exception ex)
            {
                return ResultMessage<Stp2EventPayer>.Fail(ex.Message);
            }
        }
    }
}
