/*
 * Holds a list of session statistics for binding and turns the current item of a collection view
 * over that list into a reactive selection stream. LoadSessions replaces the list, ordered by
 * division name from Z to A and then by location name, raises change notifications for the
 * computed unit summaries, and rebuilds the per-unit totals. SelectFirst, SelectSession and
 * ClearSessionCommand only move the view's current item. That fires CurrentChanged, which pushes
 * the new item, or null, to SessionSelected subscribers. Clear empties both the sessions and the
 * totals.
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
using Yummy.List;
using Yummy.Performance;

namespace ZensaRix.Performance
{
    #region public class PerfSessionsViewModel : BindableBase, IPerfSessions

    public class PerfSessionsViewModel : BindableBase, IPerfSessions
    {
        #region constructor

        public PerfSessionsViewModel(bool hasOverview)
        {
            this.ClearSessionCommand = new DelegateCommand(this.ExecuteClearSession);
            this.Sessions = new ObservableCollection<ISessionStats>();
            // The view wraps Sessions, so Sessions must be created first. Its current item is what
            // counts as the selected session, and every selection path goes through it.
            this.SessionsCV   = new ListCollectionView(this.Sessions);
            this.SessionsCV.CurrentChanged += this.SessionsCV_CurrentChanged;
            this.HasOverview = hasOverview;
        }

        private void SessionsCV_CurrentChanged(object sender, System.EventArgs e)
        {
            // The 'as' cast publishes null both when the selection is cleared and when the current
            // item is not a WorkSessionVM, so subscribers must handle null.
            WorkSessionVM session = this.SessionsCV.CurrentItem as WorkSessionVM;
            selectedSubject.OnNext(session);
        }

        #endregion

        #region public ObservableCollection<ISessionStats> Sessions { get; private set; }

        public ObservableCollection<ISessionStats> Sessions { get; private set; }

        #endregion

        #region public ListCollectionView SessionsCV { get; private set; }

        public ListCollectionView SessionsCV { get; private set; }

        #endregion

        #region SessionSelected

        /// <summary>
        /// A plain Subject keeps no last value, so a subscriber only sees selections made after it
        /// subscribes.
        /// </summary>
        private Subject<ISessionStats> selectedSubject = new Subject<ISessionStats>();

        /// <summary>
        /// AsObservable hides the subject, so outside code can subscribe but cannot push selections
        /// itself.
        /// </summary>
        public IObservable<ISessionStats> SessionSelected => this.selectedSubject.AsObservable();

        #endregion

        #region public string MainUnitNamePlural => PunnetType.Pluralise(MainUnitName);

        public string MainUnitNamePlural => PunnetType.Pluralise(this.MainUnitName);

        #endregion

        #region public string MainUnitName => WorkSessionVM.GetMainVariantName(this.Sessions.Cast<WorkSessionVM>());

        /// <summary>
        /// Cast&lt;WorkSessionVM&gt; is evaluated on every read and throws InvalidCastException if
        /// any session is not a WorkSessionVM. MainUnitNamePlural depends on it as well.
        /// </summary>
        public string MainUnitName => WorkSessionVM.GetMainVariantName(this.Sessions.Cast<WorkSessionVM>());

        #endregion

        #region public string MainUnitQty => this.Sessions?.Cast<WorkSessionVM>().Sum(a => a.PayableQty).ToString("N0");

        /// <summary>
        /// The total is formatted with "N0": group separators and no decimal places in the current
        /// culture. For example, a sum of 12345 shows as "12,345" in an English culture.
        /// </summary>
        public string MainUnitQty => this.Sessions?.Cast<WorkSessionVM>().Sum(a => a.PayableQty).ToString("N0");

        #endregion

        #region HasOverview
        /// <summary>
        /// <c>true</c> if the overview view is available.
        /// </summary>
        public bool HasOverview { get; private set; }

        #endregion

        #region ClearSessionCommand

        public DelegateCommand ClearSessionCommand { get; private set; }

        private void ExecuteClearSession()
        {
            // Moving to null leaves the view with no current item, and CurrentChanged then
            // publishes null through SessionSelected.
            this.SessionsCV.MoveCurrentTo(null);
        }

        #endregion

        #region public void LoadSessions(IEnumerable<ISessionStats> sessions)

        public void LoadSessions(IEnumerable<ISessionStats> sessions)
        {
            this.Sessions.Clear();
            // The list is cleared and refilled in place rather than replaced, so the view and
            // existing bindings stay attached. For example, divisions "B","A" with locations
            // "Y","X" under "B" come out as B/X, B/Y, then A.
            foreach (ISessionStats session in sessions.OrderByDescending(a => a.DivisionName).ThenBy(a => a.LocationName))
            {
                this.Sessions.Add(session);
            }

            // These summaries are computed from Sessions and have no setters, so bindings only
            // refresh when these notifications are raised here.
            RaisePropertyChanged(nameof(MainUnitName));
            RaisePropertyChanged(nameof(MainUnitNamePlural));
            RaisePropertyChanged(nameof(MainUnitQty));

            // Totals are rebuilt last, from the newly loaded sessions.
            displayPeriodTotals();
        }

        #endregion

        #region public void SelectFirst()

        public void SelectFirst()
        {
            // With no sessions, nothing is moved, so the current item and SessionSelected stay as
            // they are.
            if (this.Sessions.Any())
            {
                this.SessionsCV.MoveCurrentToFirst();
            }
        }

        #endregion

        #region public void SelectSession(ISessionStats session)

        public void SelectSession(ISessionStats session)
        {
            // Sessions are matched by SessionId rather than by reference, so an equal session from
            // a fresh load still selects its counterpart. When nothing matches, item is null and
            // the selection is cleared.
            ISessionStats item = this.Sessions.FirstOrDefault(s => s.SessionId == session?.SessionId);
            this.SessionsCV.MoveCurrentTo(item);
        }

        #endregion

        #region public void Clear()

        public void Clear()
        {
            this.Sessions.Clear();
            this.WorkUnitTotals.Clear();
        }

        #endregion

        #region WorkUnitTotals

        public ObservableCollection<WorkSessionUnit> WorkUnitTotals { get; private set; } = new ObservableCollection<WorkSessionUnit>();


        #endregion

        private void displayPeriodTotals()
        {
            // Emptying first keeps repeated loads from adding to the previous totals.
            this.WorkUnitTotals.Clear();

            // Units from every session are flattened into one sequence. Only units with at least
            // one pay variant of non-zero quantity are kept, and these are grouped by unit to form
            // the period totals.
            var units = WorkSessionUnit.GroupByUnit(this.Sessions.SelectMany(s => s.GetUnits()).ToList().Where(a => a.PayVariants.Any(v => v.Quantity != 0)));

            foreach (WorkSessionUnit unit in units)
            {
                this.WorkUnitTotals.Add(unit);
            }

        }

    }

    #endregion
}
