/*
 * Holds a ranked list of worker performance records for a grid and publishes the rows a user
 * selects. Load replaces the contents of PerfResults, which PerfResultsCV wraps as the view's
 * collection. It sorts descending by the metric chosen at construction, then by employee name. The
 * selection command casts the grid's selected-item list to records and pushes it through a subject
 * that subscribers reach via WorkersSelected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;
using Prism.Commands;
using Yummy.Types;
using Yummy.App;
using Yummy.Performance;

namespace ZensaRix.Performance;

public class PickRankViewModel : BindableBase, IPerfRanking
{
    private readonly PickingRankingDefaultSort defaultSort;
    /// <summary>
    /// A plain subject keeps no last value, so subscribers to WorkersSelected see only selections
    /// made after they subscribe.
    /// </summary>
    private Subject<IEnumerable<PerfWorkerPay>> workersSubject = new Subject<IEnumerable<PerfWorkerPay>>();

    public PickRankViewModel(Yummy.App.PickingRankingDefaultSort defaultSort = PickingRankingDefaultSort.ProductivityScore)
    {
        this.defaultSort = defaultSort;
        PerfResults = new ObservableCollection<PerfWorkerPay>();
        PerfResultsCV = new ListCollectionView(PerfResults);
        WorkersSelectedCommand = new DelegateCommand<object>(ExecuteWorkersSelected);
    }

    public ObservableCollection<PerfWorkerPay> PerfResults { get; private set; }
    public ListCollectionView PerfResultsCV { get; private set; }
    public IObservable<IEnumerable<PerfWorkerPay>> WorkersSelected
    {
        get { return workersSubject.AsObservable(); }
    }
    public DelegateCommand<object> WorkersSelectedCommand { get; private set; }

    private void ExecuteWorkersSelected(object param)
    {
        // The parameter must be an IList holding only PerfWorkerPay items, otherwise the cast
        // throws; the array snapshots the selection at this moment.
        var selected = ((System.Collections.IList)param).Cast<PerfWorkerPay>().ToArray();
        selectionChanged(selected);
    }

    public void Load(IEnumerable<PerfWorkerPay> perfResults)
    {
        PerfResults.Clear();
        IOrderedEnumerable<PerfWorkerPay> sorting;
        // TotalKilograms (the Pickabilly ranking) sorts by total kilograms, and every other sort setting uses the productivity
        // score, descending in both cases.
        if (defaultSort == PickingRankingDefaultSort.TotalKilograms)
            sorting = perfResults.OrderByDescending(TotalKilograms);
        else
            sorting = perfResults.OrderByDescending(ProductivityScore);
        foreach (var record in sorting.ThenBy(a=>a.Perf.EmployeeName))
        {
            PerfResults.Add(record);
        }
    }

    /// <summary>
    /// Records with no performance data, or whose quantity lookup throws, score -1 so they fall to
    /// the bottom of the descending sort.
    /// </summary>
    private static decimal TotalKilograms(PerfWorkerPay record)
    {
        try 
        { 
            return record?.Perf?.GetQty(0) ?? -1; 
        }
        catch (Exception)
        {
            return -1;
        }
    }
    /// <summary>
    /// A null score compares below every value, so descending order places unscored records last.
    /// </summary>
    private static decimal? ProductivityScore(PerfWorkerPay record)
    {
        try 
        { 
            return record?.ProductivityScore ?? null; 
        }
        catch (Exception)
        {
            return null;
        }
    }
    public void Clear()
    {
        PerfResults.Clear();
    }

    private void selectionChanged(IEnumerable<PerfWorkerPay> selected)
    {
        workersSubject.OnNext(selected);
    }

}
