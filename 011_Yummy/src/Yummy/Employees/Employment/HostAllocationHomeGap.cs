using System;
using System.Collections.Generic;

using Talredex.Worker;

namespace Yummy.Employees.Employment;

/// <summary>
/// Candidate single-client identity to acquire or reuse when allocating a
/// deployment employer's employee through a host. Values are comparable
/// evidence, not an assertion that the two records are the same human.
/// </summary>
/// <param name="HomeEmployeeId">Candidate home-client employee, when Yummy has one.</param>
/// <param name="WorkerId">Candidate Talredex/Yummy worker identity.</param>
/// <param name="HomeContractorId">Current home-client contractor link for the candidate employee.</param>
/// <param name="DisplayName">Human-readable candidate name for operator judgement.</param>
/// <param name="DateOfBirth">Candidate DOB from the resolved identity source.</param>
/// <param name="Email">Candidate email from the resolved identity source.</param>
/// <param name="PassportNumber">Candidate travel-document identifier from the resolved identity source.</param>
/// <param name="Source">Where the candidate evidence came from.</param>
/// <param name="MatchKind">Comparable identity match signal from Talredex Core.</param>
/// <param name="MatchScore">Additive match score from Talredex Core.</param>
/// <param name="CanLink">True when Talredex Core permits automatic linking for this strength of match.</param>
/// <param name="UnderOperatingEmployer">True when the candidate is currently linked to the deployment employer itself.</param>
/// <param name="Recommended">True when automatic acquisition/reuse has enough strong evidence.</param>
/// <param name="MatchReasons">Human-readable reasons the candidate may be the same person.</param>
/// <param name="ConflictReasons">Human-readable reasons that block or weaken automatic reuse.</param>
public sealed record HostAllocationIdentityCandidate(
    int? HomeEmployeeId,
    long? WorkerId,
    int? HomeContractorId,
    string DisplayName,
    DateTime? DateOfBirth,
    string Email,
    string PassportNumber,
    HostAllocationIdentityCandidateSource Source,
    WorkerIdentityMatchKind MatchKind,
    decimal MatchScore,
    bool CanLink,
    bool UnderOperatingEmployer,
    bool Recommended,
    IReadOnlyList<string> MatchReasons,
    IReadOnlyList<string> ConflictReasons);

/// <summary>
/// One deployment-employer employee whose host-side name resolves in Yummy,
/// but whose host-side worker identity is missing or has no contractor link
/// under Yummy's own client boundary.
/// </summary>
/// <param name="HostOrganisationCode">Talredex organisation_code for the host employer key.</param>
/// <param name="HostEmployeeId">Host/deployment-side employee id being serviced.</param>
/// <param name="DisplayName">Host/deployment-side display name.</param>
/// <param name="FirstName">Host/deployment-side first name, when recorded.</param>
/// <param name="LastName">Host/deployment-side last name, when recorded.</param>
/// <param name="KnownAs">Host/deployment-side preferred name, when recorded.</param>
/// <param name="HostContractorId">Host-side contractor link tied to this host employee.</param>
/// <param name="HostContractorName">Host-side contractor name for review.</param>
/// <param name="EmployerId">Deployment employer id in this host database.</param>
/// <param name="ExistingHomeContractorId">
/// Yummy home contractor id already linked to the host employee, when present
/// but no host-side worker link exists.
/// </param>
/// <param name="WorkerId">Host-side worker id, when the host link stores one.</param>
/// <param name="DateOfBirth">Host-side DOB, when present.</param>
/// <param name="Email">Host-side email, when present.</param>
/// <param name="PassportNumber">Host-side travel-document identifier, when present.</param>
/// <param name="SourceEmploymentStartDate">
/// Host-side contractor employment window start, when recorded.
/// </param>
/// <param name="FirstAttributableWorkDate">
/// First host-side worked date under that contractor link, when present.
/// </param>
/// <param name="Kinds">Why this is a home-link/identity acquisition gap.</param>
/// <param name="Candidates">One-or-many scored Yummy identity candidates to reuse.</param>
/// <param name="Summary">One-line operator-readable gap summary.</param>
public sealed record HostAllocationHomeGap(
    string HostOrganisationCode,
    int HostEmployeeId,
    string DisplayName,
    string? FirstName,
    string? LastName,
    string? KnownAs,
    int HostContractorId,
    string? HostContractorName,
    int EmployerId,
    int? ExistingHomeContractorId,
    long? WorkerId,
    DateTime? DateOfBirth,
    string? Email,
    string? PassportNumber,
    DateTime? SourceEmploymentStartDate,
    DateTime? FirstAttributableWorkDate,
    IReadOnlyList<HostAllocationHomeGapKind> Kinds,
    IReadOnlyList<HostAllocationIdentityCandidate> Candidates,
    string Summary);
