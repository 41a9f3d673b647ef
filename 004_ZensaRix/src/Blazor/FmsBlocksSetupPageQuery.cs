/*
 * Loads a farm's Blocks and reference lists once per organisation, caches them, and projects them
 * into per-field setup views dated at a chosen day. Each public query follows the same path: check
 * the organisation and farm runtime, fetch the catalog through GetCatalogAsync, rebuild a snapshot
 * with BuildSnapshot, then group, filter or pick from it. The catalog is shared state. A lock
 * guards its reads and writes, and a semaphore lets only one load run at a time. Invalidate bumps
 * a version so that a load started before it cannot put stale data back into the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorraRel;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Services;
using Yummy.Agronomy;
using Yummy.List;
using Yummy.Logging;

namespace ZensaRix.Blazor;

public sealed class FmsBlocksSetupPageQuery : IBlocksSetupPageQuery
{
    /// <summary>
    /// Read on every query rather than captured, so HasFarm and Runtime reflect the host's current
    /// farm each time.
    /// </summary>
    private readonly FmsBlazorHostState                  hostState;
    private readonly ILoggerFacade                       logger;
    /// <summary>
    /// Semaphore with a count of one, so only one catalog load runs at a time; callers that wait
    /// behind it usually find the newly cached catalog on their second check.
    /// </summary>
    private readonly SemaphoreSlim                       catalogGate = new(1, 1);
    /// <summary>
    /// Short lock that keeps catalog and catalogVersion consistent with each other; it is never
    /// held across an await.
    /// </summary>
    private readonly object                              catalogStateGate = new();
    /// <summary>
    /// Null until the first load completes or after Invalidate; it belongs to exactly one
    /// organisation code.
    /// </summary>
    private CatalogSource                                catalog;
    /// <summary>
    /// A load records this value when it starts and stores its result only if the value is
    /// unchanged when it finishes.
    /// </summary>
    private int                                          catalogVersion;

    public FmsBlocksSetupPageQuery(
        FmsBlazorHostState hostState,
        ILoggerFacade      logger)
    {
        this.hostState = hostState ?? throw new ArgumentNullException(nameof(hostState));
        this.logger    = logger    ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Returns an Empty snapshot carrying a message, never null, when there is no organisation,
    /// farm or Block store, so the page always has text to show.
    /// </summary>
    public async Task<BlocksSetupIndexSnapshot?> GetIndexAsync(
        Talredex.Central.OrgSumm organisation,
        DateOnly                asAtDate,
        CancellationToken       cancellationToken = default)
    {
        if(organisation is null || !hostState.HasFarm)
        {
            return BlocksSetupIndexSnapshot.Empty("Open a Farm organisation to load Blocks.");
        }

        // Cancellation is checked before the runtime is touched; GetCatalogAsync honours the token
        // again while waiting and after loading.
        cancellationToken.ThrowIfCancellationRequested();
        var runtime = hostState.Runtime;
        if(runtime.BlockQuery is null)
        {
            return BlocksSetupIndexSnapshot.Empty("The synced Block store is not available for this farm.");
        }

        var catalogSource = await GetCatalogAsync(organisation, runtime, cancellationToken).ConfigureAwait(false);
        // The snapshot is rebuilt from the cached catalog on every call, so a different asAtDate
        // needs no reload.
        var snapshot      = BuildSnapshot(catalogSource, runtime, asAtDate);
        var groups        = BlocksSetupPeriodGrouping.Calculate(snapshot.Blocks);
        return new BlocksSetupIndexSnapshot(
            snapshot.LoadedAt,
            snapshot.Locations,
            groups,
            snapshot.SuggestedLocationId,
            snapshot.Message,
            snapshot.Cultivars,
            snapshot.Growers);
    }

    /// <summary>
    /// Unlike GetIndexAsync, returns null rather than an Empty snapshot for a missing organisation,
    /// farm, store, blank key or unknown group.
    /// </summary>
    public async Task<BlocksSetupGroupSnapshot?> GetGroupAsync(
        Talredex.Central.OrgSumm organisation,
        string                  groupKey,
        DateOnly                asAtDate,
        bool                    includeHistory = false,
        CancellationToken       cancellationToken = default)
    {
        if(organisation is null || !hostState.HasFarm || string.IsNullOrWhiteSpace(groupKey)) return null;
        var runtime = hostState.Runtime;
        if(runtime.BlockQuery is null) return null;

        var catalogSource = await GetCatalogAsync(organisation, runtime, cancellationToken).ConfigureAwait(false);
        var snapshot      = BuildSnapshot(catalogSource, runtime, asAtDate);
        var groups        = BlocksSetupPeriodGrouping.Calculate(snapshot.Blocks);
        // Keys are recomputed here from the same catalog and date, so a key taken from
        // GetIndexAsync matches only while both are unchanged; the comparison is ordinal and
        // case-sensitive.
        var group         = groups.FirstOrDefault(item => item.Key == groupKey);
        if(group is null) return null;

        // Without includeHistory, Compact reduces each block to the single period behind this
        // group, with its rows removed.
        var blocks = snapshot.Blocks
                             .Where(block => BlocksSetupPeriodGrouping.Contains(group, block))
                             .Select(block => includeHistory ? block : Compact(block, group))
                             .OrderBy(block => block.Name)
                             .ThenBy(block => block.FieldNumber)
                             .ToArray();

        // Issues belong to the group when their field number is one of the group's field numbers,
        // so each of a field's issues is included, whatever period it concerns.
        var issues   = snapshot.Issues.Where(issue => group.FieldNumbers.Contains(issue.FieldNumber)).ToArray();
        return new BlocksSetupGroupSnapshot(group, blocks, issues);
    }

    /// <summary>
    /// Returns the full block for one field, with every period and its rows. The field number is
    /// unique here because BuildSnapshot creates one block per field number. Returns null when the
    /// field is not found.
    /// </summary>
    public async Task<BlocksSetupBlock?> GetHistoryAsync(
        Talredex.Central.OrgSumm organisation,
        int                     fieldNumber,
        DateOnly                asAtDate,
        CancellationToken       cancellationToken = default)
    {
        if(organisation is null || !hostState.HasFarm) return null;
        var runtime  = hostState.Runtime;
        if(runtime.BlockQuery is null) return null;
        var catalogSource = await GetCatalogAsync(organisation, runtime, cancellationToken).ConfigureAwait(false);
        var snapshot      = BuildSnapshot(catalogSource, runtime, asAtDate);
        return snapshot.Blocks.FirstOrDefault(block => block.FieldNumber == fieldNumber);
    }

    /// <summary>
    /// The version bump matters even when catalog is already null, because it stops any load in
    /// progress from storing its result.
    /// </summary>
    public void Invalidate()
    {
        lock(catalogStateGate)
        {
            this.catalog = null;
            this.catalogVersion++;
        }
    }

    /// <summary>
    /// Uses a double-checked cache keyed by organisation code. The first check runs without the
    /// semaphore, and the second runs after acquiring it, so concurrent callers for the same
    /// organisation trigger one load.
    /// </summary>
    private async Task<CatalogSource> GetCatalogAsync(Talredex.Central.OrgSumm organisation, FarmDashboardRuntime runtime, CancellationToken cancellationToken)
    {
        CatalogSource cached;
        lock(catalogStateGate) cached = this.catalog;
        // The code comparison ignores case, so a catalog loaded for "abc" also serves "ABC".
        if(cached is not null && string.Equals(cached.OrganisationCode, organisation.Code, StringComparison.OrdinalIgnoreCase))
        {
            return cached;
        }

        // If cancellation happens while waiting, this throws before the try block, so Release is
        // not called for a slot that was never acquired.
        await catalogGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            int loadVersion;
            // Reread under the lock after acquiring the semaphore, because another caller may have
            // finished a load while this one waited. The version is captured in the same lock.
            lock(catalogStateGate)
            {
                cached      = this.catalog;
                loadVersion = this.catalogVersion;
            }

            if(cached is not null && string.Equals(cached.OrganisationCode, organisation.Code, StringComparison.OrdinalIgnoreCase))
            {
                return cached;
            }

            // All four loads start before any is awaited, so they run concurrently. Only the Block
            // load is left unwrapped, so a failure there propagates to the caller, while the
            // reference lists fall back to empty.
            var blocksTask = runtime.BlockQuery.GetAll();
            var cultivarsTask = LoadReferenceAsync("cultivars", runtime.CultivarQuery?.GetAllAsync(), Array.Empty<Cultivar>());
            var locationsTask = LoadReferenceAsync("locations", runtime.LocationQuery?.GetAllAsync(), Array.Empty<Location>());
            // The grower query yields a List, and Task is not covariant, so AsEnumerable adapts it
            // to the Task of IEnumerable that LoadReferenceAsync takes.
            var growersTask = LoadReferenceAsync("runner growers", runtime.RunnerGrowerQuery is null ? null : AsEnumerable(runtime.RunnerGrowerQuery.GetAllAsync()), new List<RunnerGrower>());
            await Task.WhenAll(blocksTask, cultivarsTask, locationsTask, growersTask).ConfigureAwait(false);
            // The queries themselves receive no token, so cancellation is only observed once they
            // have all finished.
            cancellationToken.ThrowIfCancellationRequested();

            var code = organisation.Code;
            // A null Block result becomes an empty array, which later gives empty locations,
            // blocks and issues.
            var blocks = (await blocksTask.ConfigureAwait(false))?.ToArray() ?? Array.Empty<Block>();
            var cultivars = (await cultivarsTask.ConfigureAwait(false)).ToArray();

            var locations = (await locationsTask.ConfigureAwait(false)).ToArray();

            var growers = (await growersTask.ConfigureAwait(false)).ToArray();
            // LoadedAt is stamped after the data arrives and is reported by every snapshot built
            // from this catalog until it is replaced.
            cached = new CatalogSource(code, blocks, cultivars, locations, growers, DateTimeOffset.Now);

            lock(catalogStateGate)
            {
                // Example: a load captures version 3, Invalidate raises it to 4 mid-load, and the
                // comparison fails. The result is still returned to this caller but is not cached,
                // so the next query reloads.
                if(loadVersion == this.catalogVersion) this.catalog = cached;
            }

            return cached;
        }
        finally
        {
            // Released in finally so that a failed Block load does not leave the semaphore held
            // and block every later query.
            catalogGate.Release();
        }
    }

    private static BlocksSetupBlock Compact(BlocksSetupBlock block, BlocksSetupPeriodGroup group)
    {
        // A period whose LocationId is 0 inherits the block's location. Single throws if no period
        // or more than one period matches the group's dates and location.
        var period = block.Periods.Single(item =>
            item.EffectiveDate == group.EffectiveDate &&
            item.ExpiryDate == group.ExpiryDate &&
            (item.LocationId == 0 ? block.LocationId : item.LocationId) == group.LocationId);
        // Row and cell counts are taken from this period's rows, and the period returned inside
        // Periods carries no rows, only those counts.
        var rows = period.Rows ?? Array.Empty<BlocksSetupRow>();
        return block with
        {
            Name          = period.Name ?? block.Name,
            LocationId    = period.LocationId == 0 ? block.LocationId : period.LocationId,
            LocationName  = period.LocationName ?? block.LocationName,
            RowCount      = rows.Count,
            CellCount     = rows.Sum(row => row.Cells.Count),
            Periods       = new[] { period with { Rows = Array.Empty<BlocksSetupRow>() } }
        };
    }

    /// <summary>
    /// Projects the raw catalog into page models for one day. It resolves names through lookups,
    /// builds one block per field number with its full period history, derives the date window used
    /// for issue detection, and adds the sorted cultivar and grower pick lists.
    /// </summary>
    private static BlocksSetupSnapshot BuildSnapshot(CatalogSource source, FarmDashboardRuntime runtime, DateOnly asAtDate)
    {
        var blocks     = source.Blocks;
        var cultivars  = source.Cultivars;
        var locations  = source.Locations;
        var growers    = source.Growers;

        // Grouping before ToDictionary means duplicate ids cannot make it throw; the first entry's
        // description wins.
        var cultivarNames = cultivars
                            .GroupBy(item => item.CultivarGuid)
                            .ToDictionary(group => group.Key, group => group.First().Description);
        var growerNames = growers
                          .GroupBy(item => item.GrowerId)
                          .ToDictionary(group => group.Key, group => group.First().Description);
        var locationNames = locations
                            .GroupBy(item => item.Id)
                            .ToDictionary(group => group.Key, group => group.First().DisplayName);
        // CreateBlockModel indexes this map directly by BlockId, so a block missing from
        // MatchExpiry's output would raise KeyNotFoundException there.
        var actualExpiry = Block.MatchExpiry(blocks).ToDictionary(item => item.Block.BlockId, item => item.ExpiryDate);

        // Defaults to January when the organisation or its season start month is unavailable, or
        // when the month is out of range, for example 0 or 13.
        var fallbackPlanningMonth = NormaliseMonth(runtime.FarmApp?.Org?.SeasonStartMonth ?? 1);
        // Locations come from the ids used by Blocks, not from the Location list. An id without a
        // name becomes, for example, "Location 7". Ordering is by name, and the first entry
        // becomes SuggestedLocationId.
        var setupLocations        = blocks
                                    .Select(block => block.LocationId)
                                    .Distinct()
                                    .Select(id => (
                                        Id: id,
                                        Name: locationNames.TryGetValue(id, out var name) ? name : $"Location {id}"
                                    ))
                                    .OrderBy(item => item.Name)
                                    .Select(item => new BlocksSetupLocation(
                                        item.Id,
                                        item.Name,
                                        InferPlanningMonth(blocks.Where(block => block.LocationId == item.Id), fallbackPlanningMonth)))
                                    .ToArray();

        var setupBlocks = blocks
                          .GroupBy(block => block.FieldNumber)
                          .Select(group => CreateBlockModel(group, asAtDate, actualExpiry, cultivarNames, growerNames, locationNames))
                          .OrderBy(block => block.LocationName)
                          .ThenBy(block => block.Name)
                          .ThenBy(block => block.FieldNumber)
                          .ToArray();

        // The window runs from the earliest effective date to the latest expiry, and an open
        // expiry counts as asAtDate plus 20 years. Example: periods starting 2020-07-01 and
        // 2023-07-01 (open) with asAt 2024-01-15 give a window from 2020-07-01 to 2044-01-15. With
        // no periods, both ends are asAtDate.
        var effectiveDates = setupBlocks
                             .SelectMany(block => block.Periods)
                             .Select(period => period.EffectiveDate)
                             .DefaultIfEmpty(asAtDate)
                             .Min();
        var expiryDates = setupBlocks
                          .SelectMany(block => block.Periods)
                          .Select(period => period.ExpiryDate ?? asAtDate.AddYears(20))
                          .DefaultIfEmpty(asAtDate)
                          .Max();
        var issues = CreateIssues(setupBlocks, new BlocksSetupRequest(asAtDate, effectiveDates, expiryDates)).ToArray();

        // The message appears when any Block's location id has no name in the loaded Location
        // list.
        var message = blocks.Any(block => !locationNames.ContainsKey(block.LocationId))
                      ? "Loaded Block-native history through FMS. Some Location names are unavailable while offline."
                      : null;

        return new BlocksSetupSnapshot(
            source.LoadedAt,
            setupLocations,
            setupBlocks,
            issues,
            setupLocations.FirstOrDefault()?.LocationId,
            message,
            cultivars.OrderBy(item => item.Description).Select(item => new BlocksSetupCultivar(item.CultivarGuid, item.Description)).ToArray(),
            growers.OrderBy(item => item.Description).Select(item => new BlocksSetupGrower(item.GrowerId, item.Description)).ToArray());
    }

    /// <summary>
    /// A missing query (null task), a null result and a thrown exception all yield the fallback;
    /// only the exception is logged, as a warning.
    /// </summary>
    private async Task<IEnumerable<T>> LoadReferenceAsync<T>(string name, Task<IEnumerable<T>> task, IEnumerable<T> fallback)
    {
        if(task is null) return fallback;
        try
        {
            var result = await task.ConfigureAwait(false);
            return result ?? fallback;
        }
        catch(Exception exc)
        {
            logger.LogWarning("FMS Blocks Setup: could not load {0}; using available Block data. {1}", name, exc.Message);
            return fallback;
        }
    }

    private static async Task<IEnumerable<T>> AsEnumerable<T>(Task<List<T>> task)
        => await task.ConfigureAwait(false);

    /// <summary>
    /// Builds one page block from every Block sharing a field number. The active Block is the first
    /// one covering the date (expiry is exclusive), otherwise the earliest future one, otherwise
    /// the latest. Example: 2022-07-01 expiring 2023-07-01, then 2023-07-01 open; asAt 2023-07-01
    /// skips the first and picks the second.
    /// </summary>
    private static BlocksSetupBlock CreateBlockModel(
        IGrouping<int, Block> lineage,
        DateOnly asAtDate,
        IReadOnlyDictionary<int, DateTime?> actualExpiry,
        IReadOnlyDictionary<Guid, string> cultivarNames,
        IReadOnlyDictionary<Guid, string> growerNames,
        IReadOnlyDictionary<int, string> locationNames)
    {
        var ordered = lineage.OrderBy(block => block.EffectiveDate).ToArray();
        var asAt    = asAtDate.ToDateTime(TimeOnly.MinValue);
        var active  = ordered.FirstOrDefault(block => block.EffectiveDate.Date <= asAt && (!actualExpiry[block.BlockId].HasValue || actualExpiry[block.BlockId].Value.Date > asAt))
                      ?? ordered.FirstOrDefault(block => block.EffectiveDate.Date > asAt)
                      ?? ordered.Last();

        // Each period's change text compares it with the one before it in effective-date order, so
        // the earliest period always reads as the first period.
        var periods = ordered
            .Select((block, index) => new BlocksSetupPeriod(
                block.BlockId,
                DateOnly.FromDateTime(block.EffectiveDate),
                actualExpiry[block.BlockId].HasValue ? DateOnly.FromDateTime(actualExpiry[block.BlockId].Value) : null,
                cultivarNames.TryGetValue(block.CultivarGuid, out var cultivar) ? cultivar : "Unknown cultivar",
                block.PlantCount,
                block.PlantedAt.HasValue ? DateOnly.FromDateTime(block.PlantedAt.Value) : null,
                block.GrowerId.HasValue && growerNames.TryGetValue(block.GrowerId.Value, out var grower) ? grower : null,
                block.Area,
                DescribeChange(index > 0 ? ordered[index - 1] : null, block),
                CreateRows(block, cultivarNames),
                block.CultivarGuid,
                block.GrowerId,
                block.LocationId,
                locationNames.TryGetValue(block.LocationId, out var location) ? location : $"Location {block.LocationId}",
                block.Name))
            .ToArray();

        // Name, location and the row and cell counts describe only the active Block, while periods
        // cover the whole lineage; null Cells count as zero.
        var rows = active.Rows?.ToArray() ?? Array.Empty<BlockRow>();
        return new BlocksSetupBlock(
            lineage.Key,
            Block.GetDisplayName(active.Name, active.FieldNumber),
            active.LocationId,
            locationNames.TryGetValue(active.LocationId, out var locationName) ? locationName : $"Location {active.LocationId}",
            rows.Length,
            rows.Sum(row => row.Cells?.Count() ?? 0),
            periods);
    }

    /// <summary>
    /// Sorting by row number and then effective date keeps the versions of the same row adjacent.
    /// Row and cell expiries come from MatchExpiry, and the dictionary indexers below require every
    /// row and cell to appear in its output.
    /// </summary>
    private static IReadOnlyList<BlocksSetupRow> CreateRows(Block block, IReadOnlyDictionary<Guid, string> cultivarNames)
    {
        var rows       = block.Rows?.ToArray() ?? Array.Empty<BlockRow>();
        var rowExpiry  = BlockRow.MatchExpiry(rows).ToDictionary(item => item.row.RowId, item => item.ExpiryDate);
        return rows
            .OrderBy(row => row.RowNumber)
            .ThenBy(row => row.EffectiveDate)
            .Select(row =>
            {
                var cells      = row.Cells?.ToArray() ?? Array.Empty<BlockCell>();
                var cellExpiry = BlockCell.MatchExpiry(cells).ToDictionary(item => item.Cell.CellId, item => item.ExpiryDate);
                return new BlocksSetupRow(
                    row.RowId,
                    row.RowNumber,
                    BlockRow.GetDisplayName(row.RowName, row.RowNumber),
                    DateOnly.FromDateTime(row.EffectiveDate),
                    rowExpiry[row.RowId].HasValue ? DateOnly.FromDateTime(rowExpiry[row.RowId].Value) : null,
                    row.CultivarGuid.HasValue && cultivarNames.TryGetValue(row.CultivarGuid.Value, out var rowCultivar) ? rowCultivar : null,
                    row.Bay,
                    row.LengthM,
                    row.PlantCount,
                    cells
                        .OrderBy(cell => cell.CellNumber)
                        .ThenBy(cell => cell.EffectiveDate)
                        .Select(cell => new BlocksSetupCell(
                            cell.CellId,
                            cell.CellNumber,
                            BlockCell.GetDisplayName(cell.CellName, cell.CellNumber),
                            DateOnly.FromDateTime(cell.EffectiveDate),
                            cellExpiry[cell.CellId].HasValue ? DateOnly.FromDateTime(cellExpiry[cell.CellId].Value) : null,
                            cell.CultivarGuid.HasValue && cultivarNames.TryGetValue(cell.CultivarGuid.Value, out var cellCultivar) ? cellCultivar : null,
                            cell.LengthM,
                            cell.PlantCount))
                        .ToArray());
            })
            .ToArray();
    }

    /// <summary>
    /// Compares six fields in a fixed order. Example: a different cultivar and area give "Changed
    /// cultivar, area". Name and rows are not compared, so changes only to them read as copied.
    /// </summary>
    private static string? DescribeChange(Block previous, Block current)
    {
        if(previous is null) return "First period in the loaded history";
        var changes = new List<string>();
        if(previous.CultivarGuid != current.CultivarGuid) changes.Add("cultivar");
        if(previous.LocationId != current.LocationId) changes.Add("Location");
        if(previous.PlantCount != current.PlantCount) changes.Add("plant count");
        if(previous.GrowerId != current.GrowerId) changes.Add("grower");
        if(previous.Area != current.Area) changes.Add("area");
        if(previous.PlantedAt != current.PlantedAt) changes.Add("planting date");
        return changes.Count == 0 ? "Copied from the previous period" : "Changed " + string.Join(", ", changes);
    }

    /// <summary>
    /// A lazy iterator; BuildSnapshot materialises it with ToArray.
    /// </summary>
    private static IEnumerable<BlocksSetupIssue> CreateIssues(IEnumerable<BlocksSetupBlock> blocks, BlocksSetupRequest request)
    {
        foreach(var block in blocks)
        {
            // Uses the same exclusive-expiry rule as CreateBlockModel, so a period expiring on
            // asAtDate is not active on that day.
            if(!block.Periods.Any(period => period.EffectiveDate <= request.AsAtDate && (!period.ExpiryDate.HasValue || period.ExpiryDate.Value > request.AsAtDate)))
            {
                yield return new BlocksSetupIssue(
                    BlocksSetupIssueKind.NoActivePeriod,
                    block.LocationId,
                    block.FieldNumber,
                    $"{block.Name} has no active period on {request.AsAtDate:d MMM yyyy}.",
                    request.AsAtDate,
                    request.AsAtDate);
            }

            var periods = block.Periods.OrderBy(period => period.EffectiveDate).ToArray();
            for(var index = 1; index < periods.Length; index++)
            {
                var previous = periods[index - 1];
                var current  = periods[index];
                // A previous period with no expiry produces neither a Gap nor an Overlap, even
                // when another period follows it.
                if(previous.ExpiryDate.HasValue)
                {
                    // Expiry is exclusive, so an expiry equal to the next effective date is
                    // contiguous. Example: expiry 2023-06-30 and next effective 2023-07-01 report
                    // a gap covering 30 Jun alone. Gaps are only reported when they touch the
                    // window.
                    if(previous.ExpiryDate.Value < current.EffectiveDate &&
                       previous.ExpiryDate.Value <= request.WindowEnd &&
                       current.EffectiveDate >= request.WindowStart)
                    {
                        yield return new BlocksSetupIssue(
                            BlocksSetupIssueKind.Gap,
                            block.LocationId,
                            block.FieldNumber,
                            $"{block.Name} has an uncovered interval from {previous.ExpiryDate.Value:d MMM yyyy} to {current.EffectiveDate.AddDays(-1):d MMM yyyy}.",
                            previous.ExpiryDate,
                            current.EffectiveDate);
                        // A gap and an overlap cannot both hold for the same pair, so the overlap
                        // test is skipped.
                        continue;
                    }

                    // Overlaps are not filtered by the window, so they are reported however far
                    // they lie outside it.
                    if(previous.ExpiryDate.Value > current.EffectiveDate)
                    {
                        yield return new BlocksSetupIssue(
                            BlocksSetupIssueKind.Overlap,
                            block.LocationId,
                            block.FieldNumber,
                            $"{block.Name} has overlapping periods from {current.EffectiveDate:d MMM yyyy}.",
                            current.EffectiveDate,
                            previous.ExpiryDate);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the most common effective month among the location's Blocks, breaking ties by the
    /// latest date. Example: July, July and August give 7. An empty set gives a default tuple with
    /// month 0, which falls back.
    /// </summary>
    private static int InferPlanningMonth(IEnumerable<Block> blocks, int fallback)
        => blocks
           .GroupBy(block => block.EffectiveDate.Month)
           .Select(group => (Month: group.Key, Count: group.Count(), Latest: group.Max(block => block.EffectiveDate)))
           .OrderByDescending(item => item.Count)
           .ThenByDescending(item => item.Latest)
           .FirstOrDefault()
           .Month is var month && month >= 1 && month <= 12
           ? month
           : fallback;

    private static int NormaliseMonth(int month) => month is >= 1 and <= 12 ? month : 1;

    /// <summary>
    /// The cached catalog. The organisation code is what GetCatalogAsync compares, and the arrays
    /// are shared by every snapshot built from it.
    /// </summary>
    private sealed record CatalogSource(
        string                OrganisationCode,
        Block[]               Blocks,
        Cultivar[]            Cultivars,
        Location[]            Locations,
        RunnerGrower[]        Growers,
        DateTimeOffset        LoadedAt);
}
