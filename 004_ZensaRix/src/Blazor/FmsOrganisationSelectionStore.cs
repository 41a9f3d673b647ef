/*
 * Reads the selected organisation code from the shared host state; saving and clearing do nothing,
 * so the host state alone decides the selection.
 */
using NorraRel.Services;

namespace ZensaRix.Blazor;

public sealed class FmsOrganisationSelectionStore(FmsBlazorHostState hostState) : IOrganisationSelectionStore
{
    public Task<string?> GetSelectedOrganisationCodeAsync() => Task.FromResult(hostState.CurrentOrganisation?.Code);

    public Task SaveSelectedOrganisationCodeAsync(string organisationCode) => Task.CompletedTask;

    public Task ClearSelectedOrganisationCodeAsync() => Task.CompletedTask;
}
