/*
 * Immutable snapshot of session state (sign-in, busy flag, status text, chosen organisation and
 * employer ids), with derived checks that visibility predicates can read from the context.
 */
namespace NorraRel.Dashboard.Contracts;

public sealed record NorraRelContext(
    bool IsSignedIn,
    bool IsBusy,
    string? DisplayName,
    string StatusMessage,
    Talredex.Central.OrgSumm? SelectedOrganisation,
    IReadOnlyList<int>? EmployerIds = null)
{
    public string? SelectedDbType => SelectedOrganisation?.DbType;

    public bool HasOrganisation => SelectedOrganisation is not null;

    public bool IsFarmOrganisation
        => string.Equals(SelectedDbType, "FarmDb", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A null employer list gives false, just as an empty one does.
    /// </summary>
    public bool HasEmployerAccess => EmployerIds?.Count > 0;
}
