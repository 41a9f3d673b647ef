/*
 * Validates up to three YTD summaries from one source year and turns them into a single sandbox
 * pay event, dated the last day of the target year. It returns failure messages rather than
 * throwing. The checks cover the employer, duplicates, the source and target years, existing
 * target-year payroll, payment dates and a unique employee record for each summary. Payees are
 * then built, pinned to the pay event date and rejected if any snapshot is all zeros.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Central;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Types;

namespace Yummy.Payroll.Stp
{
    /// <summary>
    /// Builds a sandbox rehearsal pay event that reports source YTD amounts on the last day of the prior financial year.
    /// </summary>
    public static class StpSandboxPriorYearSetupBuilder
    {
        /// <summary>
        /// Create one sandbox pay event.
        /// </summary>
        public static ResultMessage<Stp2EventPayer> Build(
            Contractor employer,
            Organisation organisation,
            IEnumerable<PaymentSummaryYtd> sourceSummaries,
            IEnumerable<PaymentSummaryYtd> authoritativeTargetSummaries,
            IEnumerable<OrgEmployeeDto> employees,
            int targetFinancialYearEnding,
            string acceptedBy,
            string productId,
            DateTimeOffset generatedAt,
            string payeeTestCaseMarker,
            string previewPayrollTransactionId = null)
        {
            if (employer == null)
                return ResultMessage<Stp2EventPayer>.Fail("An employer is required.");
            if (organisation == null)
                return ResultMessage<Stp2EventPayer>.Fail("An organisation is required.");
            if (string.IsNullOrWhiteSpace(payeeTestCaseMarker))
                return ResultMessage<Stp2EventPayer>.Fail("A sandbox payee test marker is required.");
            if (string.IsNullOrWhiteSpace(acceptedBy))
                return ResultMessage<Stp2EventPayer>.Fail("The declaration identity is required.");

            // A null source list becomes empty and so fails the count check below. A null target
            // list fails on its own, but an empty one is accepted.
            var sources = (sourceSummaries ?? Array.Empty<PaymentSummaryYtd>()).ToArray();
            if (authoritativeTargetSummaries == null)
                return ResultMessage<Stp2EventPayer>.Fail("Authoritative target-year payroll results are required, including an empty result.");
            var authoritativeTargets = authoritativeTargetSummaries.ToArray();
            if (sources.Length == 0)
                return ResultMessage<Stp2EventPayer>.Fail("At least one source YTD summary is required.");
            if (sources.Length > 3)
                return ResultMessage<Stp2EventPayer>.Fail("The sandbox rehearsal is limited to three payees.");
            if (sources.Any(a => a.ContractorId != employer.Id))
                return ResultMessage<Stp2EventPayer>.Fail("Every source YTD summary must belong to the employer.");
            if (sources.GroupBy(a => a.EmployeeId).Any(a => a.Count() != 1))
                return ResultMessage<Stp2EventPayer>.Fail("The source YTD summaries contain a duplicate employee.");

            var sourceYears = sources.Select(a => a.FinancialYearStart.Date).Distinct().ToArray();
            if (sourceYears.Length != 1)
                return ResultMessage<Stp2EventPayer>.Fail("Every source YTD summary must belong to one financial year.");
            var sourceStart = sourceYears[0];
            // A source start in year Y gives an end of 30 June Y+1.
            var sourceEnd = new DateTime(sourceStart.Year + 1, 6, 30);
            // A source start in year Y needs target Y, and the pay event below is then dated 30
            // June Y.
            if (targetFinancialYearEnding != sourceStart.Year)
                return ResultMessage<Stp2EventPayer>.Fail("The target must be the financial year immediately before the source YTD year.");
            var occupied = sources.Select(a => a.EmployeeId).Intersect(authoritativeTargets.Select(a => a.EmployeeId)).OrderBy(a => a).ToArray();
            if (occupied.Length != 0)
                return ResultMessage<Stp2EventPayer>.Fail("A selected employee has authoritative payroll in the target year: " + string.Join(",", occupied));
            // Only date parts are compared, so payments from the start day through the end day
            // inclusive pass.
            if (sources.Any(a => a.PaymentStartDate.Date < sourceStart || a.PaymentEndDate.Date > sourceEnd))
                return ResultMessage<Stp2EventPayer>.Fail("A source YTD summary contains payments outside its financial year.");

            // Rows are grouped rather than keyed directly, so duplicate employee records are
            // detected instead of making ToDictionary throw.
            var employeeLookup = (employees ?? Array.Empty<OrgEmployeeDto>())
                .Where(a => a.EmployeeId.HasValue)
                .GroupBy(a => a.EmployeeId.Value)
                .ToDictionary(a => a.Key, a => a.ToArray());
            // A source fails when its employee has no record or more than one.
            var noPayrollEmployee = sources
                .Where(a => !employeeLookup.TryGetValue(a.EmployeeId, out var employeeRows) || employeeRows.Length != 1)
                .Select(a => a.EmployeeId)
                .OrderBy(a => a)
                .ToArray();
            if (noPayrollEmployee.Length != 0)
                return ResultMessage<Stp2EventPayer>.Fail("A unique employee record is required for payroll IDs: " + string.Join(",", noPayrollEmployee));

            var payEventDate = new DateTime(targetFinancialYearEnding, 6, 30);
            // The instant is converted to UTC and its kind cleared, so the value carries UTC clock
            // time with Unspecified kind.
            var generatedAtUtc = DateTime.SpecifyKind(generatedAt.UtcDateTime, DateTimeKind.Unspecified);
            try
            {
                var payEvent = Stp2EventPayer.CreatePayEvent(
                    employer,
                    organisation,
                    0,
                    0,
                    0,
                    0,
                    payEventDate,
                    payEventDate,
                    generatedAtUtc,
                    true,
                    false,
                    acceptedBy);
                payEvent.ProductID = productId;
                // The event's PayrollTrxID is replaced only when a preview id has text. Otherwise
                // the value from CreatePayEvent stays.
                if (!string.IsNullOrWhiteSpace(previewPayrollTransactionId))
                    payEvent.PayrollTrxID = previewPayrollTransactionId;

                // Payees are added in ascending employee id order, so record order does not depend
                // on input order.
                foreach (var source in sources.OrderBy(a => a.EmployeeId))
                {
                    var employee = employeeLookup[source.EmployeeId][0];
                    var payee = Stp2EventPayee.FromPayg(source, employee, payeeTestCaseMarker);
                    // Each payee's period starts and ends on the pay event date, whatever dates
                    // the summary holds, and the payee is not marked final.
                    payee.PeriodStartDate = payEventDate;
                    payee.PeriodEndDate = payEventDate;
                    payee.FinalEventIndicator = false;
                    payEvent.AddEmployee(payee);
                }

                // A payee counts as zeroed when every formatted component is exactly "0". The tax
                // offset label is always present, so All never passes on an empty set.
                var zeroedPayees = payEvent.EventRecords
                    .Where(a => StpPayeeFinancialSnapshot.Create(a).Components.Values.All(value => string.Equals(value, "0", StringComparison.Ordinal)))
                    .Select(a => a.PayeePayrollID)
                    .ToArray();
                if (zeroedPayees.Length != 0)
                    return ResultMessage<Stp2EventPayer>.Fail("The false-position setup must be non-zero for payroll IDs: " + string.Join(",", zeroedPayees));

                return ResultMessage.Succeed(payEvent, "");
            }
            catch (Exception exception)
            {
                // Exceptions from building the event or its payees come back as a failure carrying
                // the exception's message.
                return ResultMessage<Stp2EventPayer>.Fail(exception.Message);
            }
        }
    }
}
