/*
 * Holds the worker results shown in a grid, reloaded in descending ProductivityScore order, and
 * publishes the user's row selection. The view passes its selected items to
 * WorkersSelectedCommand. They are copied to an array and pushed to subscribers of
 * WorkersSelected.
 */
using Yummy.Performance;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;

namespace ZensaRix.Performance;

/// <summary>
/// PerformanceOverView の下位VM
/// 作業台実績および作業人：PerfWorkerPay のリスト
/// </summary>
public class PackRankViewModel: Yummy.Types.BindableBase, IPerfRanking
{
    /// <summary>
    /// Selections are pushed through this subject. WorkersSelected exposes it via AsObservable, so
    /// subscribers can only listen.
    /// </summary>
    private Subject<IEnumerable<PerfWorkerPay>> workersSubject = new();
    public PackRankViewModel()
    {
        this.PerfResults = new ObservableCollection<PerfWorkerPay>();
        // The collection view wraps the same collection, so items added by Load appear in it, with
        // any column sort applied on top.
        this.PerfResultsCV = new ListCollectionView(PerfResults);
        this.WorkersSelectedCommand = new Prism.Commands.DelegateCommand<object>(ExecuteWorkersSelected);
    }

    /// <summary>
    /// 画面表示用リスト
    /// </summary>
    public ObservableCollection<PerfWorkerPay> PerfResults { get; private set; }
    /// <summary>
    /// 列ソート
    /// </summary>
    public ListCollectionView PerfResultsCV { get; private set; }

    // 他のビューモデルに選択されたアイテムを渡す
    public IObservable<IEnumerable<PerfWorkerPay>> WorkersSelected => workersSubject.AsObservable();
    public Prism.Commands.DelegateCommand<object> WorkersSelectedCommand { get; private set; }
    /// <summary>
    /// Expects an IList of PerfWorkerPay. Cast throws if an item has another type, and a null
    /// parameter makes Cast throw ArgumentNullException.
    /// </summary>
    void ExecuteWorkersSelected(object param)
    {
        // IList から列挙型に変換
        PerfWorkerPay[] selected = ((System.Collections.IList?)param).Cast<PerfWorkerPay>().ToArray();
        selectionChanged(selected);
    }

    /// <summary>
    /// 実績を生産性スコアの高い順に読み込む
    /// </summary>
    /// <param name="perfResults"></param>
    public void Load(IEnumerable<PerfWorkerPay> perfResults)
    {
        // アイテムをクリア
        this.PerfResults.Clear();
        // OrderByDescending is stable, so equal scores keep their incoming order.
        foreach(PerfWorkerPay bb in perfResults.OrderByDescending(a => a.ProductivityScore))
        {
            this.PerfResults.Add(bb);
        }
    }

    public void Clear()
    {
        this.PerfResults.Clear();
    }

    private void selectionChanged(IEnumerable<PerfWorkerPay> selected)
    {
        workersSubject.OnNext(selected);
    }
}
