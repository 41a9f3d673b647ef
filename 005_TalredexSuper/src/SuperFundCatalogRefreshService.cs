// =============================================================================
// SAFF — THE CONTRACTOR SUPERANNUATION FUND MODULE
// =============================================================================
// NAMESPACE:   Talredex.Super
// =============================================================================
// PURPOSE:     The one entry point that loads the ATO FVS into the catalogue,
//              whether the file is downloaded now or pasted.
// DEPENDENCIES: IOzediMaintenanceClient, ISuperFundCatalogStore, FvsCsvParser,
//               UsiListParser
// NOTES:       On any failure the catalogue is left untouched: a refresh either
//              imports cleanly in full or not at all.
// =============================================================================

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talredex.Super;

/// <summary>
/// Both the download and the paste route go through ImportAsync, so they share the same checks
/// before anything is written.
/// </summary>
public class SuperFundCatalogRefreshService
{
    private readonly IOzediMaintenanceClient ozediClient;
    private readonly ISuperFundCatalogStore store;

    public SuperFundCatalogRefreshService(
        IOzediMaintenanceClient ozediClient,
        ISuperFundCatalogStore store)
    {
        this.ozediClient = ozediClient;
        this.store = store;
    }

    /// <summary>
    /// Downloads the current FVS CSV from Ozedi and imports it. Returns the run
    /// statistics.
    /// </summary>
    public async Task<Result<SuperFundCatalogRefreshStats>> RefreshAsync(
        OzediApiEnvironment environment,
        CancellationToken cancellationToken = default)
    {
        var downloaded = await ozediClient.DownloadFundValidationCsvAsync(environment, cancellationToken);
        // A download that reports success with no body is handled as a failure, and its message is
        // passed on.
        if (!downloaded.Success || downloaded.Value is null)
        {
            return Result.Fail<SuperFundCatalogRefreshStats>(downloaded.Message);
        }

        var parsed = FvsCsvParser.Parse(downloaded.Value);
        return await ImportAsync(parsed, cancellationToken);
    }

    /// <summary>Imports a pasted USI list. Identifiers only — no details.</summary>
    public Task<Result<SuperFundCatalogRefreshStats>> ImportUsiListAsync(
        string content,
        CancellationToken cancellationToken = default)
    {
        // A pasted list goes through the same import as a downloaded file, so the empty and error
        // rules apply to it as well.
        var parsed = UsiListParser.Parse(content);
        return ImportAsync(parsed, cancellationToken);
    }

    private async Task<Result<SuperFundCatalogRefreshStats>> ImportAsync(
        FvsParseResult parsed,
        CancellationToken cancellationToken)
    {
        // A parse error aborts before the store is touched, so a bad file never half-applies.
        if (parsed.Error is not null)
        {
            return Result.Fail<SuperFundCatalogRefreshStats>(parsed.Error);
        }

        // A file that parses to no funds at all is refused, because passing an empty set to the
        // store could empty or mark stale the whole catalogue.
        if (parsed.Records.Count == 0)
        {
            return Result.Fail<SuperFundCatalogRefreshStats>(
                "The fund file parsed to zero funds — refresh aborted, catalog unchanged.");
        }

        // The run is stamped with today's UTC date, not local time, so a refresh made early in the
        // Australian morning is dated the day before.
        return await store.UpsertAsync(parsed.Records, DateTime.UtcNow.Date, cancellationToken);
    }
}
