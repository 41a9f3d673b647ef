/*
 * Records that describe a Home/Host central-session comparison. A scope names both organisations,
 * a central employer, a work date and an optional Host session. A per-organisation observation
 * holds the fact and session counts found during discovery, with their query timings. Per-side
 * evidence wraps an optional recorded-work-session comparison and splits its differences into
 * enrichment and blocking ones, so compatibility is looser than strict equivalence. The evidence's
 * Validate reads the scope's organisation codes and the linked imported session ID to check that
 * the evidence belongs to its side.
 */
using System;
using System.Linq;

using Yummy.Performance;

namespace Yummy.Work.Reporting;

/// <summary>
/// Central employer-scoped operational evidence requested from Home and Host.
///
/// A supplied Home-derived <see cref="HostSessionId"/> identifies the central
/// Host row linked to the Home session.
/// </summary>
public sealed record HomeHostSessionComparisonScope(
    string HomeOrgCode,
    string HostOrgCode,
    int EmployerId,
    DateTime WorkDate,
    int? HostSessionId)
{
    /// <summary>
    /// Throws on the first rule that fails; WorkDate is not checked here.
    /// </summary>
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(HomeOrgCode)
            || string.IsNullOrWhiteSpace(HostOrgCode))
        {
            throw new InvalidOperationException(
                "Home and Host organisation codes are required.");
        }

        // Codes are trimmed and compared case-insensitively, so " abc" and "ABC " count as the
        // same organisation and are rejected.
        if (string.Equals(
            HomeOrgCode.Trim(),
            HostOrgCode.Trim(),
            StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException(
                "Home and Host organisations must be different.");
        }

        if (EmployerId <= 0)
            throw new InvalidOperationException("A valid central Employer ID is required.");

        // A null HostSessionId does not match this pattern and passes; only a supplied value of
        // zero or less, such as 0 or -5, throws.
        if (HostSessionId is <= 0)
        {
            throw new InvalidOperationException(
                "A supplied Host session ID must be positive.");
        }
    }
}

/// <summary>
/// Bounded shape of one organisation's central-session discovery: fact and
/// session counts together with their query timings.
/// </summary>
public sealed record HomeHostSessionSourceQueryObservation(
    string OrganisationCode,
    int ContractorId,
    long FactQueryElapsedMilliseconds,
    int FactCount,
    int FactSessionCount,
    long SessionDiscoveryElapsedMilliseconds,
    int SessionQuerySessionCount);

/// <summary>
/// Bounded central-session timing and payload-shape evidence.
/// </summary>
public sealed record HomeHostSessionEvidenceObservation(
    HomeHostSessionEvidenceSide Side,
    string OrganisationCode,
    int ContractorId,
    int SessionId,
    int HostSessionId,
    WorkSourceTable Source,
    long SessionQueryElapsedMilliseconds,
    bool SessionQuerySucceeded,
    string Message,
    RecordedWorkSessionComparison? Comparison)
{
    /// <summary>
    /// A failed query or a missing comparison makes the evidence non-comparable, and then every
    /// derived verdict below is false.
    /// </summary>
    public bool IsComparable => SessionQuerySucceeded && Comparison is not null;

    /// <summary>
    /// The null-forgiving operator relies on IsComparable having already confirmed that Comparison
    /// is non-null through short-circuiting.
    /// </summary>
    public bool IsEquivalent => IsComparable && Comparison!.IsEquivalent;

    /// <summary>
    /// Fields the fact set supplies but the session query reports as unavailable.
    /// They are enrichment only and do not block Home/Host compatibility.
    /// </summary>
    public int EnrichmentDifferenceCount =>
        Comparison?.Differences.Count(IsFactSetEnrichment) ?? 0;

    /// <summary>
    /// For example, with three differences where two have a session value of "unavailable" and a
    /// real fact-set value, enrichment is 2 and blocking is 1, so IsCompatible is false.
    /// </summary>
    public int BlockingDifferenceCount =>
        Comparison?.Differences.Count(row => !IsFactSetEnrichment(row)) ?? 0;

    public bool IsCompatible => IsComparable && BlockingDifferenceCount == 0;

    /// <summary>
    /// The match is ordinal and case-sensitive, so "Unavailable" counts as blocking, and so does a
    /// row where both sides are "unavailable".
    /// </summary>
    private static bool IsFactSetEnrichment(RecordedWorkSessionDifference difference) =>
        string.Equals(difference.SessionQueryValue, "unavailable", StringComparison.Ordinal)
        && !string.Equals(difference.FactSetValue, "unavailable", StringComparison.Ordinal);

    /// <summary>
    /// importedSessionId is only consulted for ImportedHome-side evidence.
    /// </summary>
    public void Validate(
        HomeHostSessionComparisonScope scope,
        int? importedSessionId)
    {
        if (string.IsNullOrWhiteSpace(OrganisationCode)
            || ContractorId <= 0
            || SessionId <= 0
            || HostSessionId <= 0)
        {
            throw new InvalidOperationException(
                "A valid organisation, contractor and session identity is required.");
        }

        if (SessionQueryElapsedMilliseconds < 0)
        {
            throw new InvalidOperationException(
                "Session query elapsed time cannot be negative.");
        }

        // Success and the presence of a comparison must agree in both directions.
        if (SessionQuerySucceeded != (Comparison is not null))
        {
            throw new InvalidOperationException(
                "A successful session query requires a comparison and a failed query cannot have one.");
        }

        // Any side other than Host, including ImportedHome, is expected to carry the Home
        // organisation code.
        string expectedOrganisation = Side switch
        {
            HomeHostSessionEvidenceSide.Host => scope.HostOrgCode,
            _ => scope.HomeOrgCode
        };
        if (!string.Equals(OrganisationCode, expectedOrganisation, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException(
                "The evidence organisation does not match its Home/Host side.");
        }

        // For Host-side evidence, the local session ID is the Host session ID itself.
        if (Side == HomeHostSessionEvidenceSide.Host && SessionId != HostSessionId)
            throw new InvalidOperationException("Host-side local session identity must equal the Host session identity.");

        // Imported-Home evidence must belong to the linked imported session.
        if (Side == HomeHostSessionEvidenceSide.ImportedHome
            && (importedSessionId is not { } expectedId || SessionId != expectedId))
        {
            // This throws when no imported session is linked or when the IDs differ.
            throw new InvalidOperationException(
                "Imported-Home evidence must belong to the linked imported session.");
        }

        // Failed queries have no comparison, so the identity checks that follow apply only to
        // successful ones.
        if (Comparison is null)
            return;
        // The comparison's session must be the same local session and source table that this
        // evidence reports.
        if (Comparison.Session.SessionId != SessionId
            || Comparison.Session.Source != Source)
        {
            throw new InvalidOperationException(
                "The compatibility comparison does not match its observed local session/source.");
        }

        if (!string.Equals(
            Comparison.Session.OrgCode,
            OrganisationCode,
            StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException(
                "The compatibility comparison belongs to another organisation.");
        }
    }
}
