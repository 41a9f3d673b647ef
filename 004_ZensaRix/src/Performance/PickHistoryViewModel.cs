/*
 * Holds one picker's weigh-in records and per-unit pick totals for a history view to bind to. The
 * two-argument constructor creates the record and unit collections, wraps the records in a
 * ListCollectionView and wires the edit and save commands. Load then clears and refills both
 * collections in place and replaces the employee name. Because RecordsCV keeps wrapping the same
 * records collection, a view bound to it sees each reload without the view being rebound.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Commands;
using Prism.Events;

using Yummy.Types;
using Yummy.Picking;
using Yummy.Performance;

namespace ZensaRix.Performance
{
    public partial class PickHistoryViewModel : BindableBase
    {
        IMessageStream mediator;

        /// <summary>
        /// Sets only EmployeeName, leaving records, Units and the commands null, so Load cannot be
        /// called on an instance built this way.
        /// </summary>
        public PickHistoryViewModel()
        {
            EmployeeName = "Swift (Jamie Doe)";
        }

        public PickHistoryViewModel(IEnumerable<PickingWeighInStats> weighins, IMessageStream mediator)
        {
            this.mediator = mediator;

            records = new ObservableCollection<PickingWeighInStats>();
            RecordsCV = new ListCollectionView(records);

            Units = new ObservableCollection<(string UnitName, decimal KgsPicked, decimal OutersPicked, float PI, float AI)>();
            IsSaving = false;

            EditRecordCommand = new DelegateCommand(ExecuteEditRecord);
            // Save is enabled through CanSaveRecord only while IsSaving is false.
            SaveRecordCommand = new DelegateCommand(ExecuteSaveRecord, CanSaveRecord);
        }

        public ListCollectionView RecordsCV { get; private set; }
        public ObservableCollection<(string UnitName, decimal KgsPicked, decimal OutersPicked, float PI, float AI)> Units;
        ObservableCollection<PickingWeighInStats> records;

        public string EmployeeName { get; private set; }


        bool isSaving;
        public bool IsSaving
        {
            get { return isSaving; }
            set
            {
                isSaving = value;
                OnPropertyChanged("IsSaving");
            }
        }

        bool isEditingRecord;
        public bool IsEditingRecord
        {
            get { return isEditingRecord; }
            set
            {
                isEditingRecord = value;
                OnPropertyChanged("IsEditingRecord");
            }
        }

        public DelegateCommand EditRecordCommand { get; private set; }
        async void ExecuteEditRecord()
        {
            IsEditingRecord = true;
            OnPropertyChanged("IsEditingRecord");
        }

        public DelegateCommand SaveRecordCommand { get; private set; }
        async void ExecuteSaveRecord()
        {
        }

        bool CanSaveRecord()
        {
            return !IsSaving;
        }

        /// <summary>
        /// Refills the two collections in the order given, so an empty stats sequence leaves an
        /// empty record list. EmployeeName has a private setter that raises no notification, so the
        /// explicit OnPropertyChanged call is what updates the view.
        /// </summary>
        public void Load(IEnumerable<PickingWeighInStats> stats, PerfPickerUnits picker)
        {
            records.Clear();
            foreach (var s in stats)
            {
                records.Add(s);
            }

            Units.Clear();
            foreach (var u in picker.PickUnits)
            {
                Units.Add(u);
            }

            EmployeeName = picker.EmployeeName;
            OnPropertyChanged("EmployeeName");
        }
    }
}
