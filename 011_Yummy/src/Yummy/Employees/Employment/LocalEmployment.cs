/*
 * Turns differences in pay setup between an employee's home and host workspace records into
 * warning findings. Compare first narrows the check to contractors with worked days for the given
 * employer in the host evidence. It then maps both payloads to timeline states, hands them to
 * EmploymentPayTimelineComparer, and words each difference using the label, name and period
 * helpers.
 */
using Talredex.Workplace.Employment;

namespace Yummy.Employees.Employment;

public sealed record LocalEmploymentBulkResult(
    int SuccessCount,
    int AlreadyAppliedCount,
    int FailureCount,
    IReadOnlyList<LocalEmploymentBulkResultItem> Items);

public static class EmploymentWorkspacePayTimelineComparer
{
    public static IReadOnlyList<EmploymentWorkspaceFinding> Compare(
        EmploymentWorkspaceDetailPayload home,
        EmploymentWorkspaceDetailPayload host,
        int employerId)
    {
        ArgumentNullException.ThrowIfNull(home);
        ArgumentNullException.ThrowIfNull(host);
        // Only host evidence for employerId with a positive WorkDayCount counts. Entries with no
        // ContractorId are dropped, and the set removes repeated ids.
        var shareableContractorIds = host.Evidence
            .Where(item => item.EmployerId == employerId && item.WorkDayCount > 0)
            .Select(item => item.ContractorId)
            .Where(id => id.HasValue)
            .Select(id => id!.Value)
            .ToHashSet();
        // With no such contractor there is nothing to compare, so an empty result is returned
        // without building either timeline.
        if (shareableContractorIds.Count == 0) return Array.Empty<EmploymentWorkspaceFinding>();
        // Each message gives the host value and organisation before the home ones, for example "A
        // B has tax type X in HOST and Y in HOME from ...".
        return EmploymentPayTimelineComparer.Compare(
                ToState(home),
                ToState(host),
                employerId,
                shareableContractorIds)
            .Select(difference => new EmploymentWorkspaceFinding(
                difference.Code,
                "Warning",
                $"{DisplayName(host)} has {Label(difference.Code)} {difference.HostValue} in {host.OrganisationCode} and {difference.HomeValue} in {home.OrganisationCode} {Period(difference)}.",
                difference.EffectiveDate,
                EmploymentAttentionAction.None,
                null,
                false))
            .ToArray();
    }

    /// <summary>
    /// Stamps every period and pay transition with the employee id from the same payload.
    /// </summary>
    private static EmploymentTimelineState ToState(EmploymentWorkspaceDetailPayload detail) => new(
        detail.Periods.Select(period => new EmploymentTimelinePeriod(
                detail.Employee.EmployeeId,
                period.ContractorId,
                period.EmployerId,
                period.StartDate,
                period.TerminationDate))
            .ToArray(),
        detail.PayTransitions.Select(transition => new EmploymentPayTransition(
                detail.Employee.EmployeeId,
                transition.EffectiveDate,
                new EmploymentPaySetup(
                    transition.TaxType,
                    transition.EmploymentBasis,
                    transition.ClassificationLevel,
                    transition.HourlyRateBase)))
            .ToArray());

    /// <summary>
    /// Any code not listed falls back to the generic word conditions.
    /// </summary>
    private static string Label(string code) => code switch
    {
        "TaxTypeMismatch" => "tax type",
        "EmploymentBasisMismatch" => "employment basis",
        "ClassificationLevelMismatch" => "classification",
        "CustomHourlyRateMismatch" => "custom rate",
        _ => "conditions",
    };

    private static string DisplayName(EmploymentWorkspaceDetailPayload detail)
    {
        var employee = detail.Employee;
        var name = $"{employee.FirstName} {employee.LastName}".Trim();
        // When the first and last names are both blank, the trimmed KnownAs is used instead.
        return string.IsNullOrWhiteSpace(name) ? employee.KnownAs.Trim() : name;
    }

    /// <summary>
    /// A difference with no EffectiveThrough is open-ended and gets only a from clause. Dates use
    /// the current culture's short date format.
    /// </summary>
    private static string Period(EmploymentPayTimelineDifference difference) =>
        difference.EffectiveThrough is { } end
            ? $"from {difference.EffectiveDate:d} through {end:d}"
            : $"from {difference.EffectiveDate:d}";
}
