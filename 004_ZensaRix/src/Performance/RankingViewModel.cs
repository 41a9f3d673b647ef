/*
 * Holds worker pay records ranked for display and republishes the user's selection as a reactive
 * stream. Load replaces the list with the records ordered by productivity score, highest first,
 * and a collection view wraps that list for binding. WorkersSelectedCommand receives a non-generic
 * list of selected items, copies them into an array and pushes the array through WorkersSelected.
 * Clear only empties the list.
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
using Yummy.Performance;

namespace ZensaRix.Performance
{
    #region public class RankingViewModel : BindableBase, IPerfRanking

    public class RankingViewModel : BindableBase, IPerfRanking
    {
        #region constructor

        public RankingViewModel()
        {
            this.PerfResults   = new ObservableCollection<PerfWorkerPay>();
            this.PerfResultsCV = new ListCollectionView(this.PerfResults);

            this.WorkersSelectedCommand = new DelegateCommand<object>(this.ExecuteWorkersSelected);
        }

        #endregion

        public ObservableCollection<PerfWorkerPay> PerfResults { get; private set; }

        public ListCollectionView PerfResultsCV { get; private set; }

        #region WorkersSelected

        /// <summary>
        /// A plain Subject keeps no last value, so a subscriber only sees selections made after it
        /// subscribes.
        /// </summary>
        private Subject<IEnumerable<PerfWorkerPay>> workersSubject = new Subject<IEnumerable<PerfWorkerPay>>();

        public IObservable<IEnumerable<PerfWorkerPay>> WorkersSelected => this.workersSubject.AsObservable();

        #endregion

        public DelegateCommand<object> WorkersSelectedCommand { get; private set; }

        private void ExecuteWorkersSelected(object param)
        {
            // The parameter must be an IList whose items are all PerfWorkerPay; the cast throws
            // otherwise.
            System.Collections.IList list = (System.Collections.IList)param;
            // ToArray takes a snapshot, so later changes to the bound selection list do not alter
            // what subscribers received.
            PerfWorkerPay[] selected = list.Cast<PerfWorkerPay>().ToArray();
            this.selectionChanged(selected);
        }

        #region public void Load(IEnumerable<PerfWorkerPay> perfResults)

        public void Load(IEnumerable<PerfWorkerPay> perfResults)
        {
            this.PerfResults.Clear();
            // The list is refilled in place so the collection view stays attached. For example,
            // scores 80, 95 and 60 load as 95, 80, 60.
            foreach (PerfWorkerPay result in perfResults.OrderByDescending(a => a.ProductivityScore))
            {
                this.PerfResults.Add(result);
            }
        }

        #endregion

        #region public void Clear()

        public void Clear()
        {
            this.PerfResults.Clear();
        }

        #endregion

        private void selectionChanged(IEnumerable<PerfWorkerPay> selected)
        {
            this.workersSubject.OnNext(selected);
        }
    }

    #endregion
}
