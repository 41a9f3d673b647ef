/*
 * Holds a recorded-work report as two views of the same facts: per-fact production detail rows and
 * per-worker/session summaries that carry the session's production lines and hours. Validate
 * reconciles the views. It checks the version and the source context, rejects duplicate identities
 * in either list, and requires the summaries' lines to match the detail in count and identity. It
 * keeps every row inside the source organisation. Last, for each session, it finds the detail rows
 * that map to it through ToWorkerSessionIdentity and checks their count and the single hours
 * owner's figures against the summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Work.Reporting;

public sealed record RecordedWorkWorkerSessionSummary(
    RecordedWorkWorkerSessionIdentity Identity,
    DateTime WorkDate,
    string EmployeeName,
    string ContractorName,
    decimal? OperationalHours,
    decimal? PayableHours,
    decimal? LunchHours,
    IReadOnlyList<RecordedWorkFact> ProductionLines,
    IReadOnlyList<RecordedWorkFactReview> Reviews);

public sealed record RecordedWorkReportProjection(
    string ProjectionVersion,
    RecordedWorkFactContext SourceContext,
    IReadOnlyList<RecordedWorkProductionDetailRow> ProductionDetail,
    IReadOnlyList<RecordedWorkWorkerSessionSummary> WorkerSessions)
{
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(ProjectionVersion))
            throw new InvalidOperationException("A recorded-work report projection version is required.");
        SourceContext.Validate();
        if (ProductionDetail == null || WorkerSessions == null)
            throw new InvalidOperationException("Recorded-work report detail and summaries are required.");

        // Grouping relies on the identity type's equality, so only rows whose identities compare
        // equal count as duplicates.
        var duplicateDetail = ProductionDetail.GroupBy(row => row.Fact.Identity)
            .FirstOrDefault(group => group.Count() > 1);
        if (duplicateDetail != null)
            throw new InvalidOperationException(
                $"Recorded-work report detail identity is duplicated: {duplicateDetail.Key}.");
        var duplicateSummary = WorkerSessions.GroupBy(row => row.Identity)
            .FirstOrDefault(group => group.Count() > 1);
        if (duplicateSummary != null)
            throw new InvalidOperationException(
                $"Recorded-work worker/session identity is duplicated: {duplicateSummary.Key}.");

        var detailIdentities = ProductionDetail.Select(row => row.Fact.Identity).ToHashSet();
        var summaryIdentities = WorkerSessions.SelectMany(summary => summary.ProductionLines)
            .Select(fact => fact.Identity)
            .ToArray();
        // With unique detail identities, equal length plus membership means no summary line is
        // missing from the detail. For example, three detail rows against two summary lines fail
        // on length alone.
        if (summaryIdentities.Length != ProductionDetail.Count
            || summaryIdentities.Any(identity => !detailIdentities.Contains(identity)))
        {
            throw new InvalidOperationException(
                "Recorded-work summaries do not contain exactly the production detail identities.");
        }
        if (ProductionDetail.Any(row => row.Fact.Identity.OrgCode != SourceContext.OrgCode)
            || WorkerSessions.Any(row => row.Identity.OrgCode != SourceContext.OrgCode))
        {
            throw new InvalidOperationException(
                "Every recorded-work report row must belong to the source organisation.");
        }

        foreach (var summary in WorkerSessions)
        {
            var detailRows = ProductionDetail
                .Where(row =>
                    ToWorkerSessionIdentity(row.Fact.Identity) == summary.Identity)
                .ToArray();
            // Besides matching the summary's line count, this rejects a session summary that has
            // no production detail at all.
            if (detailRows.Length != summary.ProductionLines.Count || detailRows.Length == 0)
            {
                throw new InvalidOperationException(
                    $"Worker/session {summary.Identity} does not reconcile to its production detail.");
            }
            // This catches a summary that lists a fact from another session while its line count
            // still equals its own detail rows.
            if (summary.ProductionLines.Any(fact => ToWorkerSessionIdentity(fact.Identity) != summary.Identity))
            {
                throw new InvalidOperationException(
                    $"Worker/session {summary.Identity} contains production from another session.");
            }
            if (detailRows.Count(row => row.CountsWorkerSessionHours) != 1)
            {
                throw new InvalidOperationException(
                    $"Worker/session {summary.Identity} must have exactly one additive hours owner.");
            }
            // The count check above guarantees exactly one match here, so Single cannot throw.
            var owner = detailRows.Single(row => row.CountsWorkerSessionHours);
            // Comparisons on nullable decimals treat two nulls as equal, while a null against a
            // value fails. Only the owner's contributions are compared, so the other rows' hours
            // never enter the session totals.
            if (owner.OperationalHoursContribution != summary.OperationalHours
                || owner.PayableHoursContribution != summary.PayableHours
                || owner.LunchHoursContribution != summary.LunchHours)
            {
                throw new InvalidOperationException(
                    $"Worker/session {summary.Identity} hours do not reconcile.");
            }
        }
    }

    /// <summary>
    /// Keeps the organisation, contractor, employee, session and source fields, so every fact
    /// recorded in the same session maps to the same worker/session key.
    /// </summary>
    internal static RecordedWorkWorkerSessionIdentity ToWorkerSessionIdentity(
        RecordedWorkFactIdentity identity)
        => new(
            identity.OrgCode,
            identity.ContractorId,
            identity.EmployeeId,
            identity.SessionId,
            identity.Source);
}
