namespace Yummy.Employees;

public sealed record EmployeePreferenceCandidate(
    int EmployeeId,
    bool IsActive,
    DateTime? LastWorked);

public static class PreferredEmployeeSelector
{
    /// <summary>
    /// Returns null for an empty sequence; inactive candidates win only if no active one exists.
    /// </summary>
    public static int? SelectEmployeeId(IEnumerable<EmployeePreferenceCandidate> candidates)
    {
        ArgumentNullException.ThrowIfNull(candidates);

        // Active history wins; among equals, prefer the most recent, then the
        // highest id as a stable tie-breaker.
        return candidates
            .OrderByDescending(candidate => candidate.IsActive)
            .ThenByDescending(candidate => candidate.LastWorked ?? DateTime.MinValue)
            .ThenByDescending(candidate => candidate.EmployeeId)
            .Select(candidate => (int?)candidate.EmployeeId)
            .FirstOrDefault();
    }
}
