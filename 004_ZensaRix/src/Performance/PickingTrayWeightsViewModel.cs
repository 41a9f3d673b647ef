/*
 * Shows a picking unit's tray and kilo totals for one day and lets the user set an average net
 * tray weight, from which the kilo total is recomputed. The main constructor takes the work date,
 * division and location from the first weigh-in. It groups the weigh-ins by average tray net
 * weight into rows, heaviest first, each with its tray count, and seeds the editable weight from
 * the unit. Editing TrayNetInput parses the text and sets TotalKilos to weight times TotalTrays.
 * The save command sends a SetAverageTrayWeightCommand with the parsed weight through the mediator
 * and then clears the saving and editing flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Commands;
using Prism.Events;

using Yummy.Types;
using Yummy.Picking;

namespace ZensaRix.Performance
{
    public partial class PickingTrayWeightsViewModel : BindableBase
    {
        IMessageStream mediator;

        DateTime workDate;
        string divisionCode;
        int locationId;
        string unitName;
        int fieldNumber;

        /// <summary>
        /// Sets only TotalKilos, leaving the collections, the commands and the saved context unset.
        /// </summary>
        public PickingTrayWeightsViewModel()
        {
            TotalKilos = 6938;
        }

        public PickingTrayWeightsViewModel(PickingUnitStatsVM unit, IEnumerable<PickingWeighInStats> weighins, IMessageStream mediator)
        {
            this.mediator = mediator;
            // First() throws on an empty sequence, so at least one weigh-in is required. The date,
            // division and location of that first weigh-in go into every save command.
            PickingWeighInStats weighin = weighins.First();
            this.workDate = weighin.WeighedAt.Date;
            this.divisionCode = weighin.DivisionCode;
            this.locationId = weighin.LocationId;
            this.unitName = unit.UnitName;

            this.unit = unit;
            this.weighins = weighins;

            // A null Trays array counts as zero trays. For example, weigh-ins averaging 0.5 with 3
            // and 2 trays, plus one averaging 0.45 with 4 trays, give the rows (0.5, 5) and (0.45,
            // 4).
            var groups = weighins.GroupBy(w => w.TrayNetWeightAvg)
                .OrderByDescending(g => g.Key)
                .Select(g => new AvgTrayWeightVM(g.Key, g.Sum(u => u.Trays==null? 0: u.Trays.Length)));

            trayWeights = new ObservableCollection<AvgTrayWeightVM>(groups);
            TrayWeightsCV = new ListCollectionView(trayWeights);

            processStats(unit);

            IsSaving = false;

            EditAvgTrayCommand = new DelegateCommand(ExecuteEditAvgTray);
            SaveAvgWeightCommand = new DelegateCommand(ExecuteSaveAvgWeight, CanSaveAvgWeight);

            ProbablyFullPicking = true;
        }

        PickingUnitStatsVM unit;
        IEnumerable<PickingWeighInStats> weighins;

        public ObservableCollection<AvgTrayWeightVM> trayWeights;

        void processStats(PickingUnitStatsVM unit)
        {
            UnitName = unit.UnitName;
            TotalTrays = unit.OutersPicked;
            TotalKilos = unit.KgsPicked;

            setTrayNet(unit.TrayAvgWeight);
        }

        /// <summary>
        /// Seeds the input text with N3 in the current culture, so 0.4567 shows as 0.457. A null
        /// weight shows 0.000 and makes TotalKilos null, because decimal? arithmetic with null
        /// yields null. For example, 0.250 times 400 trays gives 100.000 kilos.
        /// </summary>
        void setTrayNet(decimal? trayNet)
        {
            trayNetWeight = trayNet;
            trayNetInput = trayNetWeight == null ? "0.000" : trayNetWeight.Value.ToString("N3");

            TotalKilos = trayNetWeight * TotalTrays;

            OnPropertyChanged("TotalKilos");
            OnPropertyChanged("TotalKilos");
        }

        /// <summary>
        /// Keeps the text exactly as typed, even when it fails to parse under the current culture.
        /// An unparsable entry sets the weight to null, which makes TotalKilos null and makes
        /// ExecuteSaveAvgWeight return without sending anything.
        /// </summary>
        void setTrayNet(string trayNet)
        {
            decimal result;
            if (decimal.TryParse(trayNet, out result))
                trayNetWeight = result;
            else
                trayNetWeight = null;

            trayNetInput = trayNet;

            TotalKilos = trayNetWeight*TotalTrays;

            OnPropertyChanged("TotalKilos");
        }

        public ListCollectionView TrayWeightsCV { get; private set; }

        public string UnitName { get; private set; }

        public decimal? TotalKilos { get; private set; }
        public decimal? TotalTrays { get; private set; }

        decimal? trayNetWeight;

        string trayNetInput;

        public string TrayNetInput
        {
            get
            {
                return trayNetInput;
            }

            set
            {
                setTrayNet(value);

                OnPropertyChanged("TrayNetInput");
            }
        }

        public bool IsEditingAvgTrayWeight { get; private set; }

        bool isSaving;
        public bool IsSaving
        {
            get 
            {
                return isSaving;
            }
            set
            {
                isSaving = value;
                OnPropertyChanged("IsSaving");
            }
        }

        bool probablyFullPicking;

        public bool ProbablyFullPicking
        {
            get 
            {
                return probablyFullPicking;
            }
            set
            {
                probablyFullPicking = value;
                OnPropertyChanged("ProbablyFullPicking");
            }
        }

        public DelegateCommand EditAvgTrayCommand { get; private set; }
        public DelegateCommand SaveAvgWeightCommand { get; private set; }

        async void ExecuteEditAvgTray()
        {
            IsEditingAvgTrayWeight = true;
            OnPropertyChanged("IsEditingAvgTrayWeight");
        }

        async void ExecuteSaveAvgWeight()
        {
            // A missing or unparsable weight means nothing is sent and the editing state stays as
            // it is.
            if (trayNetWeight == null) return;

            // While this is true, CanSaveAvgWeight reports false.
            IsSaving = true;

            // Combines the context captured in the constructor with the currently parsed weight,
            // and uses a new Guid for each save.
            var cmd = new SetAverageTrayWeightCommand(Guid.NewGuid(), workDate, divisionCode, locationId, trayNetWeight.Value, unit.UnitName, true);
            // This is an async void handler, so a failure from SendAsync is not returned to any
            // caller; the saving and edit state are reset either way.
            try
            {
                await mediator.SendAsync(cmd);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsSaving = false;
                IsEditingAvgTrayWeight = false;
                OnPropertyChanged("IsEditingAvgTrayWeight");
            }
        }

        bool CanSaveAvgWeight()
        {
            return !IsSaving;
        }
    }

    /// <summary>
    /// One row of the tray weight list: an average tray net weight and the number of trays across
    /// the weigh-ins that share that average.
    /// </summary>
    public class AvgTrayWeightVM
    {
        public AvgTrayWeightVM(decimal trayNet, int count)
        {
            TrayNet = trayNet;
            Count = count;
        }

        public decimal TrayNet { get; private set; }
        public int Count { get; private set; }
    }
}
