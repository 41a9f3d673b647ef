namespace NorraRel.Services;

/// <summary>
/// Keeps the code of the chosen organisation between visits.
/// </summary>
public interface IOrganisationSelectionStore
{
    Task<string?> GetSelectedOrganisationCodeAsync();
    Task SaveSelectedOrganisationCodeAsync(string organisationCode);
    Task ClearSelectedOrganisationCodeAsync();
}
