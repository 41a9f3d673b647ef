/*
 * Holds a view whose code-behind only loads its XAML, and a smaller presenter that lists the units
 * of one work session without rates, approval or recalculation. LoadSession clears first, then
 * copies the units of a WorkSessionVM into UnitRates; a null session leaves the list empty and any
 * other session type throws. The pay records, session rates and calculator it is given are not
 * used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Yummy.App;
using Yummy.Payroll;
using Yummy.Performance;
using Yummy.Serialisation;
using Yummy.Types;

namespace ZensaRix.Performance
{
    /// <summary>
    /// Interaction logic for UnitTotalsDisplayView.xaml
    /// </summary>
    public partial class UnitTotalsDisplayView : UserControl
    {
        public UnitTotalsDisplayView()
        {
            InitializeComponent();
        }
    }

    public class UnitTotalsDisplayViewModel : BindableBase, IPerfUnitPresenter
    {
        readonly IMessageStream messageStream;
        readonly FarmAppSettings app;
        readonly IAppConfig localConfig;

        bool hasStarted = false;
        private decimal? referenceRate;

        public UnitTotalsDisplayViewModel()
        {
            this.WorkDate = DateTime.Today;
            UnitRates = new ObservableCollection<WorkSessionUnitVM>();
        }

        public UnitTotalsDisplayViewModel(IMessageStream messageStream, FarmAppSettings app)
        {
            this.messageStream = messageStream;
            this.app = app;
            this.localConfig = app.LocalConfig;

            UnitRates = new ObservableCollection<WorkSessionUnitVM>();
        }

        public WorkSessionVM SelectedSession { get; private set; }
        public ObservableCollection<WorkSessionUnitVM> UnitRates { get; private set; }

        public DateTime WorkDate { get; private set; }

        /// <summary>
        /// The units are added in the order UnitVMs returns them, and only SelectedSession raises a
        /// change notice; UnitRates reports its own changes as an observable collection.
        /// </summary>
        public void LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> perfRecords, IEnumerable<SessionRate> sessionRates, Yummy.Performance.HortAward2022 calculator)
        {
            Clear();
            if (session is WorkSessionVM work)
            {

                SelectedSession = work;
                foreach (var unit in SelectedSession.UnitVMs)
                {
                    UnitRates.Add(unit);
                }
            }
            else if (session is not null)
            {
                throw new NotSupportedException("UnitRatesApprovalViewModel needs a WorkSessionVM as the ISessionStats");
            }
            raise();
        }

        void raise()
        {
            OnPropertyChanged("SelectedSession");
        }

        /// <summary>
        /// Empties the list in place rather than replacing it, so bindings to UnitRates keep
        /// working.
        /// </summary>
        public void Clear()
        {
            SelectedSession = null;
            UnitRates.Clear();
            raise();
        }
    }
}
