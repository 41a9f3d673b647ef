/*
 * Checks that a recorded Home/Host session comparison experiment is internally consistent and
 * totals its evidence differences. The experiment holds one source-query observation per
 * organisation and a list of session pairs. Its Validate checks the version, the scope and both
 * source queries, then requires unique Host session IDs before handing each pair to the pair's own
 * Validate. That method checks the pair's evidence rows and its optional comparisons and decision.
 * The count properties flatten evidence rows across all pairs, and every failed check throws
 * InvalidOperationException without changing any value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Work.Reporting
{
    /// <summary>
    /// Describes one independently observed source–session pair. The session IDs link the
    /// source observations for comparison only; neither ID is copied to the other database.
    /// </summary>
    public sealed record HomeHostSessionPairObservation(
        int HostSessionId,
        int? ImportedSessionId,
        IReadOnlyList<HomeHostSessionEvidenceObservation> Evidence)
    {
        /// <summary>Shared recorded-evidence comparison for a linked session pair.</summary>
        public HomeHostRecordedEvidenceComparison? RecordedEvidenceComparison { get; init; }

        /// <summary>Shared payroll-ready-candidate comparison for the same linked session pair.</summary>
        public HomeHostPayrollReadyComparison? PayrollReadyComparison { get; init; }

        /// <summary>Fail-closed post-import authority decision for the linked session pair.</summary>
        public HomeHostPostImportDecision? PostImportDecision { get; init; }

        /// <summary>Whether the imported database has a local session anchor.</summary>
        public bool HasImportedSession => ImportedSessionId.HasValue;

        /// <summary>Whether both anchored projections are available and exactly equal.</summary>
        public bool AllLocalProjectionsEquivalent => Evidence.Count > 0 && Evidence.All(row => row.IsEquivalent);

        /// <summary>Whether anchored projections agree except for safe local enrichment.</summary>
        public bool AllLocalProjectionsCompatible => Evidence.Count > 0 && Evidence.All(row => row.IsCompatible);

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so per-row and per-comparison
        /// errors are reported before the duplicate-evidence check at the end.
        /// </summary>
        public void Validate(HomeHostSessionComparisonScope scope)
        {
            // The pattern does not match a null ImportedSessionId, so an unlinked pair passes
            // here: null passes, 0 fails, and 7 passes.
            if (HostSessionId <= 0
                || ImportedSessionId is <= 0)
            {
                throw new InvalidOperationException("Linked session IDs must be positive.");
            }

            if (Evidence == null)
                throw new InvalidOperationException("Session evidence is required.");

            // A scope without a Host session ID accepts any pair; only a set ID restricts it.
            if (scope.HostSessionId.HasValue
                && scope.HostSessionId.Value != HostSessionId)
            {
                throw new InvalidOperationException("The observed Host session is outside the requested scope.");
            }

            foreach (var row in Evidence)
            {
                if (row.HostSessionId != HostSessionId)
                    throw new InvalidOperationException("Every evidence row must belong to its Host session pair.");

                // The imported ID is passed through even when null, so each row is checked against
                // the same link state as its pair.
                row.Validate(scope, ImportedSessionId);
            }

            // Each comparison validates itself first, then must name this exact pair; having one
            // on a pair with no imported session is rejected.
            RecordedEvidenceComparison?.Validate();
            if (RecordedEvidenceComparison != null
                && (ImportedSessionId == null
                    || RecordedEvidenceComparison.HostSessionId != HostSessionId
                    || RecordedEvidenceComparison.ImportedSessionId != ImportedSessionId.Value))
            {
                throw new InvalidOperationException(
                    "The direct recorded-evidence comparison does not match its linked session pair.");
            }

            PayrollReadyComparison?.Validate();
            if (PayrollReadyComparison != null
                && (ImportedSessionId == null
                    || PayrollReadyComparison.HostSessionId != HostSessionId
                    || PayrollReadyComparison.ImportedSessionId != ImportedSessionId.Value))
            {
                throw new InvalidOperationException(
                    "The payroll-ready comparison does not match its linked session pair.");
            }

            PostImportDecision?.Validate();
            // A decision cannot stand alone: both the recorded-evidence and payroll-ready
            // comparisons must also be present on the same pair.
            if (PostImportDecision != null
                && (ImportedSessionId == null
                    || PostImportDecision.HostSessionId != HostSessionId
                    || PostImportDecision.ImportedSessionId != ImportedSessionId.Value
                    || RecordedEvidenceComparison == null
                    || PayrollReadyComparison == null))
            {
                throw new InvalidOperationException(
                    "A post-import decision requires matching recorded and payroll-ready evidence " +
                    "for its linked session pair.");
            }

            // Rows are duplicates when side, session ID and source all match; only the first such
            // group is named in the message.
            var duplicate = Evidence
                .GroupBy(row => (row.Side, row.SessionId, row.Source))
                .FirstOrDefault(group => group.Count() > 1);
            if (duplicate != null)
                throw new InvalidOperationException($"Session evidence is duplicated: {duplicate.Key}.");
        }
    }

    /// <summary>
    /// Complete bounded A/B experiment. It compares the same recorded session evidence on both
    /// organisations; no timesheet, payroll row, approval, or payroll total is generated here.
    /// </summary>
    public sealed record HomeHostSessionComparisonExperiment(
        string CalculationVersion,
        HomeHostSessionComparisonScope Scope,
        DateTimeOffset ObservedAt,
        HomeHostSessionSourceQueryObservation HostSourceQuery,
        HomeHostSessionSourceQueryObservation HomeSourceQuery,
        IReadOnlyList<HomeHostSessionPairObservation> Sessions,
        IReadOnlyList<string> Warnings)
    {
        /// <summary>
        /// Validate compares this with an ordinal, case-sensitive equality check, so any other
        /// spelling or case is rejected.
        /// </summary>
        public const string CurrentCalculationVersion = "home-host-session-comparison-ab-v1";

        /// <summary>
        /// Counts run over every evidence row of every pair and are recomputed on each read.
        /// </summary>
        public int ComparableEvidenceCount =>
            Sessions.SelectMany(row => row.Evidence).Count(row => row.IsComparable);

        public int EquivalentEvidenceCount =>
            Sessions.SelectMany(row => row.Evidence).Count(row => row.IsEquivalent);

        /// <summary>
        /// Rows with no Comparison add nothing; for example, rows with 3 and 0 differences plus one
        /// uncompared row give 3.
        /// </summary>
        public int DifferenceCount =>
            Sessions.SelectMany(row => row.Evidence)
                .Where(row => row.Comparison != null)
                .Sum(row => row.Comparison!.Differences.Count);

        public int EnrichmentDifferenceCount =>
            Sessions.SelectMany(row => row.Evidence).Sum(row => row.EnrichmentDifferenceCount);

        public int BlockingDifferenceCount =>
            Sessions.SelectMany(row => row.Evidence).Sum(row => row.BlockingDifferenceCount);

        public void Validate()
        {
            if (CalculationVersion != CurrentCalculationVersion)
                throw new InvalidOperationException("The Home/Host session experiment calculation version is unsupported.");

            // Positional record parameters may still be null at runtime, so Scope is checked
            // before its own Validate is called.
            if (Scope == null)
                throw new InvalidOperationException("A Home/Host comparison scope is required.");
            Scope.Validate();

            if (HostSourceQuery == null || HomeSourceQuery == null || Sessions == null || Warnings == null)
                throw new InvalidOperationException("Fact-query, session and warning collections are required.");

            // Each query must belong to the organisation on its side of the scope: the Host query
            // to the Host org and the Home query to the Home org.
            ValidateSourceQuery(HostSourceQuery, Scope.HostOrgCode);
            ValidateSourceQuery(HomeSourceQuery, Scope.HomeOrgCode);

            // The Host session ID is the pair key and must be unique across the experiment; this
            // runs before any per-pair validation.
            var duplicate = Sessions
                .GroupBy(row => row.HostSessionId)
                .FirstOrDefault(group => group.Count() > 1);
            if (duplicate != null)
                throw new InvalidOperationException($"Host session pair is duplicated: {duplicate.Key}.");

            foreach (var session in Sessions)
                session.Validate(Scope);
        }

        private static void ValidateSourceQuery(
            HomeHostSessionSourceQueryObservation query,
            string expectedOrg)
        {
            // Organisation codes match case-insensitively, so "abc" matches "ABC". Counts and
            // elapsed times may be zero but not negative, and the contractor ID must be positive.
            if (!string.Equals(query.OrganisationCode, expectedOrg, StringComparison.OrdinalIgnoreCase)
                || query.ContractorId <= 0
                || query.FactQueryElapsedMilliseconds < 0
                || query.FactCount < 0
                || query.FactSessionCount < 0
                || query.SessionDiscoveryElapsedMilliseconds < 0
                || query.SessionQuerySessionCount < 0)
            {
                throw new InvalidOperationException("Source-query observation is invalid for the requested scope.");
            }
        }
    }
}
