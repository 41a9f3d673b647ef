/*
 * Fetches release notes for the farm app's current version through AppReleaseNotesBlobQuery and
 * keeps them in memory, keyed by version string. A successful lookup is reused until the version
 * changes; a failed or empty lookup makes calls for that version return null for five minutes
 * before the query runs again. ToViewModel turns the fetched document into records that keep only
 * user-audience sections and use empty strings in place of nulls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talredex.Central;
using Yummy.Client.Central;
using Yummy.Logging;

namespace ZensaRix.Blazor;

public sealed class FmsReleaseNotesService
{
    private readonly FmsBlazorHostState hostState;
    private readonly ILoggerFacade logger;
    /// <summary>
    /// Version and notes of the last successful lookup; cachedNotes is returned whenever the
    /// current version equals cachedVersion, ignoring case.
    /// </summary>
    private string? cachedVersion;
    private FmsReleaseNotesViewModel? cachedNotes;
    /// <summary>
    /// Version of the last failed lookup and the UTC time before which it is not queried again.
    /// </summary>
    private string? unavailableCachedVersion;
    private DateTime unavailableCacheUntilUtc;

    public FmsReleaseNotesService(FmsBlazorHostState hostState, ILoggerFacade logger)
    {
        this.hostState = hostState;
        this.logger = logger;
    }

    public async Task<FmsReleaseNotesViewModel?> GetCurrentVersionNotesAsync()
    {
        var runtime = hostState.Runtime;
        // With no farm app or connections loaded, the method returns null and leaves both caches
        // untouched.
        if (runtime.FarmApp is null || runtime.Connections is null) return null;

        var version = runtime.FarmApp.CurrentVersion?.ToString();
        if (string.IsNullOrWhiteSpace(version)) return null;
        if (string.Equals(cachedVersion, version, StringComparison.OrdinalIgnoreCase)) return cachedNotes;
        // Example: a failure at minute 0 makes calls for the same version return null until minute
        // 5, after which the query is sent again.
        if (string.Equals(unavailableCachedVersion, version, StringComparison.OrdinalIgnoreCase) && DateTime.UtcNow < unavailableCacheUntilUtc)
        {
            return null;
        }

        try
        {
            var result = await new AppReleaseNotesBlobQuery(runtime.Connections).GetFmsReleaseNotesAsync(version);
            if (!result.SuccessWithValue)
            {
                CacheUnavailable(version);
                logger?.LogInfo("FMS release notes unavailable for {0}: {1}", version, result.Message);
                return null;
            }

            cachedVersion = version;
            cachedNotes = ToViewModel(result.Result!);
            // A success clears the failure window, so a later different version is not blocked by
            // stale failure state.
            unavailableCachedVersion = null;
            unavailableCacheUntilUtc = default;
            return cachedNotes;
        }
        catch (Exception ex)
        {
            CacheUnavailable(version);
            logger?.LogWarning("FMS release notes lookup failed for {0}: {1}", version, ex);
            return null;
        }
    }

    private void CacheUnavailable(string version)
    {
        unavailableCachedVersion = version;
        unavailableCacheUntilUtc = DateTime.UtcNow.AddMinutes(5);
    }

    private static FmsReleaseNotesViewModel ToViewModel(AppReleaseNotesDocument notes)
    {
        // Sections are kept only when Audience is "user" in any letter case; null text becomes
        // empty, and a section whose title and body are both blank after that is dropped. A null
        // Sections list gives an empty array.
        var sections = notes.Sections?
            .Where(section => string.Equals(section.Audience, "user", StringComparison.OrdinalIgnoreCase))
            .Select(section => new FmsReleaseNotesSectionViewModel(
                section.Category ?? "",
                section.Title ?? "",
                section.Body ?? ""))
            .Where(section => !string.IsNullOrWhiteSpace(section.Title) || !string.IsNullOrWhiteSpace(section.Body))
            .ToArray() ?? [];

        return new FmsReleaseNotesViewModel(
            notes.Version ?? "",
            notes.CuteName ?? "",
            notes.Summary ?? "",
            sections);
    }
}

public sealed record FmsReleaseNotesViewModel(
    string Version,
    string CuteName,
    string Summary,
    IReadOnlyList<FmsReleaseNotesSectionViewModel> Sections);

public sealed record FmsReleaseNotesSectionViewModel(
    string Category,
    string Title,
    string Body);
