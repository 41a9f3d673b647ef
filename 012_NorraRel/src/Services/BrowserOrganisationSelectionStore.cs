/*
 * Persists the selected organisation code in browser localStorage through JS interop under one
 * fixed key. Each method catches JSException and InvalidOperationException, so reads then return
 * null and writes do nothing instead of throwing.
 */
using Microsoft.JSInterop;

namespace NorraRel.Services;

public sealed class BrowserOrganisationSelectionStore(IJSRuntime js) : IOrganisationSelectionStore
{
    private const string StorageKey = "norrarel.selectedOrganisationCode";

    public async Task<string?> GetSelectedOrganisationCodeAsync()
    {
        // InvalidOperationException covers calls made while JS interop is unavailable, such as
        // during prerendering.
        try { return await js.InvokeAsync<string?>("localStorage.getItem", StorageKey); }
        catch (JSException) { return null; }
        catch (InvalidOperationException) { return null; }
    }

    public async Task SaveSelectedOrganisationCodeAsync(string organisationCode)
    {
        try { await js.InvokeVoidAsync("localStorage.setItem", StorageKey, organisationCode); }
        catch (JSException) { }
        catch (InvalidOperationException) { }
    }

    public async Task ClearSelectedOrganisationCodeAsync()
    {
        try { await js.InvokeVoidAsync("localStorage.removeItem", StorageKey); }
        catch (JSException) { }
        catch (InvalidOperationException) { }
    }
}
