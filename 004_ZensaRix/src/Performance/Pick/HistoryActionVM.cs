using System.Collections.ObjectModel;
using Yummy.Agronomy;
using Yummy.App;
using Yummy.Client.Lists;
using Yummy.Contractors;
using Yummy.List;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Types;
using ZensaRix.Shell;

namespace ZensaRix.Performance.Pick;

/// <summary>
/// One weigh-in as the picking history lists it.
/// </summary>
public record PickHistoryRow(DateTime RecordedAt, int EmployeeId, string EmployeeName, string UnitName,
    decimal Kgs, decimal Trays, string StationName, string BlockName, bool IsRubbish);

/// <summary>
/// The picking history of a session: every weigh-in of its pickers, latest first, or of the
/// pickers selected in the ranking. Blocks are named from the block list.
/// </summary>
public class HistoryActionVM : BindableBase, ISessionAction, IWorkerAction
{
    private readonly IBlockQuery blockQuery;
    private Dictionary<int, string>? blockNames;
    private IEnumerable<PerfWorkerPay> sessionRecords = [];

    /// <summary>
    /// Only the block query is kept; the other lists are not needed to show the history.
    /// </summary>
    public HistoryActionVM(IMessageStream messageStream, IContractorQuery contractorQuery, IBlockQuery blockQuery,
        TrayDefinitionLocalQuery trayDefinitionQuery, ICultivarQuery cultivarQuery, FarmAppSettings app)
    {
        this.blockQuery = blockQuery;
    }

    public string Title => "History";
    public ObservableCollection<PickHistoryRow> Rows { get; } = new();

    public async Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> sessionRecords)
    {
        // The block names load once; later sessions reuse them.
        blockNames ??= (await blockQuery.GetAll()).GroupBy(b => b.BlockId).ToDictionary(g => g.Key, g => g.First().DisplayName);
        this.sessionRecords = sessionRecords.ToArray();
        show(this.sessionRecords);
    }

    /// <summary>
    /// An empty selection shows the whole session again.
    /// </summary>
    public void SelectWorkers(IEnumerable<PerfWorkerPay> selected)
    {
        var workers = selected.ToArray();
        show(workers.Length == 0 ? sessionRecords : workers);
    }

    public void Clear()
    {
        sessionRecords = [];
        Rows.Clear();
    }

    private void show(IEnumerable<PerfWorkerPay> workers)
    {
        Rows.Clear();
        var rows = workers.SelectMany(w => w.Perf.GetEvents().OfType<PickEventRecord>()
            .Select(e => new PickHistoryRow(e.RecordedAt, w.Perf.EmployeeId, w.Perf.EmployeeName, e.UnitName,
                e.KgsPicked, e.OuterCount, e.StationName,
                blockNames != null && blockNames.TryGetValue(e.BlockId, out var name) ? name : $"#{e.BlockId}", e.IsRubbish)));
        foreach (var row in rows.OrderByDescending(r => r.RecordedAt))
            Rows.Add(row);
    }
}
