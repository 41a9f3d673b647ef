/*
 * Turns a validated set of recorded work facts into a report projection without changing the
 * facts. It groups facts by worker/session identity and orders the groups by earliest work date
 * and then by each identity field. Within a group, lines are sorted by source unit key, and the
 * repeated time and identity evidence is checked for agreement. The projection then emits one
 * detail row per fact and one summary per session, with hours carried only once per session. The
 * source is validated before projecting and the finished projection after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Performance;

namespace Yummy.Work.Reporting;

/// <summary>Projects recorded facts without adding, inferring or mutating work evidence.</summary>
public static class RecordedWorkReportProjector
{
    /// <summary>
    /// Stamped into every projection so consumers can tell which projection rules produced it.
    /// </summary>
    public const string Version = "recorded-work-report-v1";

    public static RecordedWorkReportProjection Project(RecordedWorkFactSet source)
    {
        ArgumentNullException.ThrowIfNull(source);
        // Validation runs before grouping, so malformed facts fail here rather than partway
        // through building rows.
        source.Validate();

        var productionRows = new List<RecordedWorkProductionDetailRow>(source.Facts.Count);
        var sessions = new List<RecordedWorkWorkerSessionSummary>();

        // The sort keys make group order deterministic: the earliest work date comes first, and
        // ties are broken by contractor, employee, session and source.
        foreach (var group in source.Facts
            .GroupBy(fact => RecordedWorkReportProjection.ToWorkerSessionIdentity(fact.Identity))
            .OrderBy(group => group.Min(fact => fact.WorkDate))
            .ThenBy(group => group.Key.ContractorId)
            .ThenBy(group => group.Key.EmployeeId)
            .ThenBy(group => group.Key.SessionId)
            .ThenBy(group => group.Key.Source))
        {
            // An ordinal sort fixes which fact becomes the first line, and that first line
            // supplies the session's hours and names.
            var lines = group.OrderBy(fact => fact.Identity.SourceUnitKey, StringComparer.Ordinal).ToArray();
            EnsureConsistentWorkerSessionEvidence(group.Key, lines);

            // A group from GroupBy always holds at least one fact, so indexing zero cannot fail.
            var first = lines[0];
            for (var index = 0; index < lines.Length; index++)
            {
                // Hours go only on the first row, so summing the detail rows counts a session
                // once. For example, three facts each recording 8 payable hours yield rows of 8,
                // null and null.
                var carriesTime = index == 0;
                productionRows.Add(new RecordedWorkProductionDetailRow(
                    lines[index],
                    carriesTime,
                    carriesTime ? first.OperationalHours : null,
                    carriesTime ? first.PayableHours : null,
                    carriesTime ? first.LunchHours : null));
            }

            // Identical code and message pairs raised on several lines collapse into one review,
            // sorted by code and then by message.
            var reviews = lines
                .SelectMany(fact => fact.Reviews)
                .DistinctBy(review => (review.Code, review.Message))
                .OrderBy(review => review.Code)
                .ThenBy(review => review.Message, StringComparer.Ordinal)
                .ToArray();

            sessions.Add(new RecordedWorkWorkerSessionSummary(
                group.Key,
                first.WorkDate,
                first.EmployeeName,
                first.ContractorName,
                first.OperationalHours,
                first.PayableHours,
                first.LunchHours,
                lines,
                reviews));
        }

        var projection = new RecordedWorkReportProjection(Version, source.Context, productionRows, sessions);
        // The projection checks itself before being returned, so an inconsistent result throws
        // instead of reaching callers.
        projection.Validate();
        return projection;
    }

    /// <summary>
    /// Throws unless the grain is "worker/session" and every line repeats the first line's date,
    /// names, grain and hours. Work dates are compared by calendar date only, so different times on
    /// the same day still pass.
    /// </summary>
    private static void EnsureConsistentWorkerSessionEvidence(RecordedWorkWorkerSessionIdentity identity, IReadOnlyList<RecordedWorkFact> lines)
    {
        var first = lines[0];
        if (first.HoursGrain != "worker/session" || lines.Any(line =>
                line.WorkDate.Date != first.WorkDate.Date ||
                line.EmployeeName != first.EmployeeName ||
                line.ContractorName != first.ContractorName ||
                line.HoursGrain != first.HoursGrain ||
                line.OperationalHours != first.OperationalHours ||
                line.PayableHours != first.PayableHours ||
                line.LunchHours != first.LunchHours))
        {
            throw new InvalidOperationException($"Worker/session {identity} contains inconsistent repeated time or identity evidence.");
        }
    }
}
