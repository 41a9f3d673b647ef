/*
 * Chooses the dates to plan repairs on for one employer and, optionally, one contractor. It takes
 * the distinct days of the findings; when no finding has a date, it falls back to the earliest
 * uncovered work date in that employer's evidence. Each date is matched to the latest-starting
 * employment period that covers it. Dates sharing a period collapse to the earliest one, while
 * dates outside every period stay separate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Employees.Employment;

namespace ZensaRix.People.Employees;

public static class LinkedHostRepairDatePlanner
{
    /// <summary>
    /// Null collections throw ArgumentNullException, and the result is empty when neither findings
    /// nor evidence supply a date.
    /// </summary>
    public static IReadOnlyList<DateTime> Plan(
        IEnumerable<EmploymentWorkspaceFinding> findings,
        IEnumerable<EmploymentWorkspacePeriod> periods,
        IEnumerable<EmploymentWorkspaceEvidence> evidence,
        int employerId,
        int? contractorId)
    {
        ArgumentNullException.ThrowIfNull(findings);
        ArgumentNullException.ThrowIfNull(periods);
        ArgumentNullException.ThrowIfNull(evidence);

        // Use effective validity dates, not local CreatedOn timestamps. This
        // preserves back-dated and enrollment-imported validity semantics.
        var dates = findings
            .Where(finding => finding.Date.HasValue)
            .Select(finding => finding.Date!.Value.Date)
            .Distinct()
            .ToList();

        if (dates.Count == 0)
        {
            // Evidence uses FirstUncoveredWorkDate when set, else FirstWorkDate. DefaultIfEmpty
            // makes Min return the DateTime default when nothing matches, which the check below
            // treats as no date.
            var missingEvidence = evidence
                .Where(item => item.EmployerId == employerId && item.WorkDayCount > 0)
                .Select(item => item.FirstUncoveredWorkDate ?? item.FirstWorkDate)
                .Where(date => date.HasValue)
                .Select(date => date!.Value.Date)
                .DefaultIfEmpty()
                .Min();

            if (missingEvidence != default)
            {
                dates.Add(missingEvidence);
            }
        }

        // A null contractorId keeps every period of the employer. Example: days 3 and 10 inside
        // one period, plus day 20 with no covering period, give days 3 and 20.
        var relevantPeriods = periods
            .Where(period =>
                period.EmployerId == employerId &&
                (!contractorId.HasValue || period.ContractorId == contractorId.Value))
            .OrderBy(period => period.StartDate)
            .ToArray();

        // Multi-day findings are one repair decision per work day. Their
        // effective employment period must still choose the community/default.
        return dates
            .Select(date => new
            {
                Date = date,
                Period = relevantPeriods
                    .Where(period =>
                        period.StartDate.Date <= date &&
                        (!period.TerminationDate.HasValue || period.TerminationDate.Value.Date >= date))
                    .OrderByDescending(period => period.StartDate)
                    .FirstOrDefault()
            })
            .GroupBy(item => item.Period is null
                ? $"date:{item.Date:yyyy-MM-dd}"
                : $"period:{item.Period.StartDate:yyyy-MM-dd}:{item.Period.TerminationDate:yyyy-MM-dd}")
            .Select(group => group.Min(item => item.Date))
            .OrderBy(date => date)
            .ToArray();
    }
}
