/*
 * Answers pallet lookups from the local pallet store and its memory store, and reaches the server
 * only when nothing local matches. It passes pallet type, tray preset and central number lookups
 * to the web queries, turning their failures into empty, null or false. As a message consumer it
 * keeps local pallets current: a packed pallet is built from its event, fixes and sale membership
 * changes are applied to that one pallet, and sale-wide events are applied to every local pallet
 * in the sale. Each change goes through save, which merges into both the memory store and the data
 * store.
 */
using Yummy.Client.DataStore;
using Yummy.Packing;
using Yummy.Sales;
using Yummy.Types;

namespace Yummy.Client.Packing;

/// <summary>
/// Pallets from the local store (memory store in front), kept up to date by the pallet and sale
/// events this station sees; the lookups the local store cannot answer (an older pallet, the type
/// and preset lists, the central number ranges) go to the server.
/// </summary>
public class PalletLocalQuery : SeriousLocalQuery<Pallet, Guid>, IPalletQuery,
    IAsyncMessageConsumer<PalletPackedEvent>, IAsyncMessageConsumer<PalletFixedEvent>, IAsyncMessageConsumer<PalletDeletedEvent>,
    IAsyncMessageConsumer<PalletAddedToSaleEvent>, IAsyncMessageConsumer<PalletRemovedFromSaleEvent>,
    IAsyncMessageConsumer<SaleDeletedEvent>, IAsyncMessageConsumer<SaleShippedEvent>, IAsyncMessageConsumer<SaleTraysPricedEvent>
{
    private readonly PalletDataStore palletStore;
    private readonly PalletWebQuery webQuery;
    private readonly PalletMemoryStore palletMemory;
    private readonly CentralPalletWebQuery centralQuery;

    public PalletLocalQuery(PalletDataStore datastore, PalletWebQuery webQuery, PalletMemoryStore memstore, CentralPalletWebQuery centralQuery)
        : base(datastore, memstore)
    {
        this.palletStore = datastore;
        this.webQuery = webQuery;
        this.palletMemory = memstore;
        this.centralQuery = centralQuery;
    }

    public Task<IEnumerable<Pallet>> GetSeasonAsync(YummySeason season)
        => GetPeriodAsync(season.StartDate, season.EndDate);

    /// <summary>
    /// The local pallets whose display number contains the text; when none does, the server's search.
    /// </summary>
    public async Task<IEnumerable<Pallet>> SearchAsync(string numberString)
    {
        // Matching is by case-insensitive substring; for example, 012 finds the display numbers
        // 20012 and 30120.
        var local = (await palletStore.GetAllAsync()).Where(a => a.DisplayNumber.Contains(numberString, StringComparison.OrdinalIgnoreCase)).ToArray();
        // The server is asked only when no local pallet matches, so a search that hits any local
        // pallet returns no server results.
        if (local.Length > 0) { return local; }
        var remote = await webQuery.SearchAsync(numberString);
        return remote.Success ? remote.Result : Array.Empty<Pallet>();
    }

    public new async Task<Pallet> GetAsync(Guid palletGuid)
    {
        // Tries the base lookup first, then a full scan of the pallet store, and only then the
        // server. Because new hides the base method, calls made through the base type skip both
        // fallbacks.
        var pallet = await base.GetAsync(palletGuid) ?? (await palletStore.GetAllAsync()).FirstOrDefault(a => a.PalletGuid == palletGuid);
        if (pallet != null) { return pallet; }
        var remote = await webQuery.GetAsync(palletGuid);
        return remote.Success ? remote.Result : null!;
    }

    public async Task<int?> GetGrowerAutoIntegerAsync(Guid palletGuid)
    {
        var local = await GetAsync(palletGuid);
        // Reuses the pallet lookup, which may already have gone to the server; the grower id is
        // requested separately only when that pallet has none.
        if (local?.GrowerPalletId != null) { return local.GrowerPalletId; }
        var remote = await webQuery.GetGrowerAutoIntegerAsync(palletGuid);
        return remote.Success ? remote.Result : null;
    }

    public Task<ResultMessage<IEnumerable<PalletType>>> GetPalletTypesAsync() => webQuery.GetPalletTypesAsync();

    public async Task<IEnumerable<PalletTrayPreset>> GetTrayPresetsAsync()
    {
        var presets = await webQuery.GetTrayPresetsAsync();
        return presets.Success ? presets.Result : Array.Empty<PalletTrayPreset>();
    }

    public async Task<IEnumerable<int>> GetClaimedUnusedAsync(string orgCode, string username, string stationName)
    {
        var claimed = await centralQuery.GetClaimedUnusedAsync(orgCode, username, stationName);
        return claimed.Success ? claimed.Result : Array.Empty<int>();
    }

    public async Task<ReservedCentralNumberRange> GetCurrentReservedRangeAsync(string orgCode)
    {
        var range = await centralQuery.GetCurrentReservedRangeAsync(orgCode);
        return range.Success ? range.Result : null!;
    }

    public async Task<bool> IsCurrentRangeMaxingOutAsync(string orgCode)
    {
        var state = await centralQuery.IsCurrentRangeMaxingOutAsync(orgCode);
        // A failed call reads as not maxing out.
        return state.Success && state.Result;
    }

    /// <summary>
    /// A pallet packed at this station is stored at once, before any sync brings it back.
    /// </summary>
    public async Task ConsumeAsync(IEnvelope<PalletPackedEvent> message)
    {
        var e = message.TBody;
        // The station name comes from the envelope, not the event body.
        var pallet = new Pallet(e.CentralNumber, null, e.PalletGuid, e.PackedAt, message.StationName, e.Packer, null, null, null,
            e.EstimatedDeliveryDate, null, null, null, null, e.Trays, e.PalletTypeId);
        await save(pallet);
    }

    public Task ConsumeAsync(IEnvelope<PalletFixedEvent> message) => change(message.TBody.PalletGuid, a => a.Apply(message));

    public async Task ConsumeAsync(IEnvelope<PalletDeletedEvent> message)
    {
        // An unknown guid is ignored; a found pallet is removed from the memory store first, then
        // from the data store.
        await initMemstore();
        var pallet = await GetAsync(message.TBody.PalletGuid);
        if (pallet == null) { return; }
        palletMemory.Delete(pallet);
        await palletStore.RemoveAsync(pallet);
    }

    public Task ConsumeAsync(IEnvelope<PalletAddedToSaleEvent> message) => change(message.TBody.PalletGuid, a => a.Apply(message));

    public Task ConsumeAsync(IEnvelope<PalletRemovedFromSaleEvent> message) => change(message.TBody.PalletGuid, a => a.Apply(message));

    /// <summary>
    /// A sale is matched by guid or by numeric id, whichever the event carries; a null field is
    /// never used to match.
    /// </summary>
    public Task ConsumeAsync(IEnvelope<SaleDeletedEvent> message)
        => changeSale(a => (message.TBody.SaleGuid != null && a.SaleGuid == message.TBody.SaleGuid) || (message.TBody.SaleId != null && a.SaleId == message.TBody.SaleId), a => a.Apply(message));

    public Task ConsumeAsync(IEnvelope<SaleShippedEvent> message)
        => changeSale(a => a.SaleGuid == message.TBody.SaleGuid, a => a.Apply(message));

    public Task ConsumeAsync(IEnvelope<SaleTraysPricedEvent> message)
        => changeSale(a => a.SaleGuid == message.TBody.SaleGuid, a =>
        {
            // Pricing is applied to every tray of each matched pallet before that pallet is saved.
            foreach (var tray in a.Trays) { tray.Apply(message.TBody); }
        });

    private async Task change(Guid palletGuid, Action<Pallet> apply)
    {
        await initMemstore();
        // An unknown pallet is skipped silently. GetAsync may fetch the pallet from the server, in
        // which case the changed copy is then saved locally.
        var pallet = await GetAsync(palletGuid);
        if (pallet == null) { return; }
        apply(pallet);
        await save(pallet);
    }

    private async Task changeSale(Func<Pallet, bool> inSale, Action<Pallet> apply)
    {
        // Only pallets in the local store are searched, so a sale event never touches pallets held
        // only on the server.
        var pallets = (await palletStore.GetAllAsync()).Where(inSale).ToArray();
        foreach (var pallet in pallets)
        {
            apply(pallet);
            await save(pallet);
        }
    }

    private async Task save(Pallet pallet)
    {
        await initMemstore();
        // Memory is updated first, then the data store, both keyed by pallet guid.
        palletMemory.Merge([pallet]);
        await palletStore.MergeAsync([pallet]);
    }
}
