
/*
 * Holds the records for comparing recorded Work between a host session and the session imported
 * from it. The comparison keeps its difference rows and derives flags that separate rate-approval
 * rows from payable ones. Validate checks the version, the session ids, the worker counts and the
 * presence of the list.
 */
namespace Yummy.Work.Reporting;

public sealed record HomeHostWorkerIdentity(
    string OrgCode,
    int EmployeeId,
    long? WorkerId,
    string EmployeeName);

/// <summary>
/// Rate fields default to null and HostEmployeeName to empty, so a row that is not about rates
/// needs only the first seven values.
/// </summary>
public sealed record HomeHostRecordedEvidenceDifference(
    HomeHostRecordedEvidenceDifferenceKind Kind,
    long? WorkerId,
    int? HostEmployeeId,
    int? ImportedEmployeeId,
    string UnitKey,
    string HostValue,
    string ImportedValue,
    decimal? HostReferenceRate = null,
    decimal? ImportedReferenceRate = null,
    decimal? HostEffectiveRate = null,
    decimal? ImportedEffectiveRate = null,
    string HostEmployeeName = "");

public sealed record HomeHostRecordedEvidenceComparison(
    string CalculationVersion,
    int HostSessionId,
    int ImportedSessionId,
    int HostWorkerCount,
    int ImportedWorkerCount,
    IReadOnlyList<HomeHostRecordedEvidenceDifference> Differences)
{
    /// <summary>
    /// Validate accepts only this exact string.
    /// </summary>
    public const string CurrentCalculationVersion = "home-host-recorded-evidence-v1";

    /// <summary>
    /// Every row kind counts here, unlike HasPayableDifferences. With a single RateApprovalState
    /// row, IsEquivalent is false, HasPayableDifferences is false and HasRateApprovalDifference is
    /// true.
    /// </summary>
    public bool IsEquivalent => Differences.Count == 0;
    public bool HasPayableDifferences =>
        Differences.Any(difference =>
            difference.Kind != HomeHostRecordedEvidenceDifferenceKind.RateApprovalState);
    public bool HasRateApprovalDifference =>
        Differences.Any(difference =>
            difference.Kind == HomeHostRecordedEvidenceDifferenceKind.RateApprovalState);

    public void Validate()
    {
        if (CalculationVersion != CurrentCalculationVersion)
        {
            throw new InvalidOperationException("The Home/Host recorded-evidence version is unsupported.");
        }
        // Zero worker counts are allowed, but session ids must be positive.
        if (HostSessionId <= 0 || ImportedSessionId <= 0
            || HostWorkerCount < 0 || ImportedWorkerCount < 0)
        {
            throw new InvalidOperationException("Valid linked session identities and worker counts are required.");
        }
        // The flags above enumerate Differences, so Validate is the check to call before reading
        // them.
        if (Differences is null)
        {
            throw new InvalidOperationException("Home/Host recorded-evidence differences are required.");
        }
    }
}
