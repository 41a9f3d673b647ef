/*
 * Backs a search screen over one set of picking weigh-in statistics. The constructor takes the
 * weigh-ins, reads the date, division and location from the first one, and decides whether the set
 * looks like simple picking. RunSearchCommand trims SearchCode and matches it against tray
 * numbers, worker tags and team tags, then refills the observable searchResults collection that
 * SearchResultsCV presents. SaveAvgWeightCommand keeps IsSaving true for a two-second wait.
 */
using Prism.Commands;
using Yummy.List;
using Yummy.Picking;
using Yummy.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Yummy.Agronomy;

namespace ZensaRix.Performance
{
    public class DetectiveViewModel : BindableBase
    {
        private readonly IMessageStream mediator;
        private readonly DateTime workDate;
        private readonly string divisionCode;
        private readonly int locationId;
        /// <summary>
        /// The full weigh-in set that every search runs over; each search enumerates it several
        /// times, so a lazy sequence is re-evaluated on each pass.
        /// </summary>
        private readonly IEnumerable<PickingWeighInStats> weighins;
        /// <summary>
        /// Backing list for SearchResultsCV; searches clear and refill it in place rather than
        /// replacing it, so the view stays bound to the same collection.
        /// </summary>
        public ObservableCollection<PickingWeighInStats> searchResults;

        public DetectiveViewModel()
        {
        }

        /// <summary>
        /// Requires at least one weigh-in, because First() throws InvalidOperationException on an
        /// empty sequence. The date, division and location are taken from that first item only.
        /// </summary>
        public DetectiveViewModel(IEnumerable<PickingWeighInStats> weighins, IMessageStream mediator)
        {
            this.mediator = mediator;
            this.weighins = weighins;
            var fw = weighins.First();
            workDate = fw.WeighedAt.Date;
            divisionCode = fw.DivisionCode;
            locationId = fw.LocationId;

            searchResults = [];
            SearchResultsCV = new ListCollectionView(searchResults);

            // processStats then replaces this starting value with the one it works out.
            ProbablySimplePicking = true;
            processStats();
            IsSaving = false;
            // Starts as an empty string so ExecuteRunSearch can call Trim on it before anything
            // has been typed.
            searchCode = "";
            RunSearchCommand = new DelegateCommand(ExecuteRunSearch);
            SaveAvgWeightCommand = new DelegateCommand(ExecuteSaveAvgWeight, CanSaveAvgWeight);
        }

        /// <summary>
        /// ProbablySimplePicking ends up true only when every weigh-in comes from the Trays table
        /// and IsProbablyFullPicking returns false for those tray weigh-ins; for example, a single
        /// Workers weigh-in makes it false whatever the tray result is. When it is false,
        /// CodeSearchMessage is left unchanged.
        /// </summary>
        private void processStats()
        {
            var allSimple = weighins.All(a => a.Table == PickTable.Trays);
            var someFull = !PickingWeighInStats.IsProbablyFullPicking(weighins.Where(a => a.Table == PickTable.Trays));
            ProbablySimplePicking = allSimple && someFull;

            if (ProbablySimplePicking)
            {
                CodeSearchMessage = "Looks like this is simple picking, so there is nothing to search for.";
            }
        }

        public ListCollectionView SearchResultsCV { get; private set; }

        private string searchCode;
        public string SearchCode
        {
            get
            {
                return searchCode;
            }
            set
            {
                searchCode = value;
                OnPropertyChanged("SearchCode");
            }
        }

        private string codeSearchMessage;
        public string CodeSearchMessage
        {
            get
            {
                return codeSearchMessage;
            }
            set
            {
                codeSearchMessage = value;
                OnPropertyChanged("CodeSearchMessage");
            }
        }

        private bool isSaving;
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

        private bool probablySimplePicking;
        public bool ProbablySimplePicking
        {
            get
            {
                return probablySimplePicking;
            }
            set
            {
                probablySimplePicking = value;
                OnPropertyChanged("ProbablySimplePicking");
            }
        }

        public DelegateCommand RunSearchCommand { get; private set; }

        public DelegateCommand SaveAvgWeightCommand { get; private set; }

        /// <summary>
        /// findIt returns a lazy query, so Count() runs the whole search once and the foreach runs
        /// it again. More than 10 matches sets a warning, and more than 20 also keeps only the
        /// first 20 by weigh time. For example, 25 matches shows the warning with 25 and lists 20.
        /// With 10 or fewer matches the message is not touched.
        /// </summary>
        private async void ExecuteRunSearch()
        {
            searchResults.Clear();
            var results = findIt(searchCode.Trim(), weighins);
            var count = results.Count();
            if(count > 10)
            {
                CodeSearchMessage = $"{count} results seems a bit much.";
                if(count > 20)
                {
                    results = results.Take(20);
                }
            }
            foreach (var ww in results)
            {
                searchResults.Add(ww);
            }
        }

        /// <summary>
        /// Each of the three searches filters on a different Table value, so a weigh-in can appear
        /// at most once in the combined result, which is then sorted by WeighedAt.
        /// </summary>
        private static IEnumerable<PickingWeighInStats> findIt(string code, IEnumerable<PickingWeighInStats> pickings)
        {
            IEnumerable<PickingWeighInStats> fd;
            // Tray numbers are matched only when the code is all digits and some tray weigh-ins
            // exist. An empty code or a digit string too large for int matches no tray.
            if (!code.All(c => char.IsDigit(c)) || !pickings.Any(a => a.Table == PickTable.Trays) || !int.TryParse(code, out var trayNumber))
            {
                // Leaves no tray candidates; worker and team tag matching still runs below.
                fd = new List<PickingWeighInStats>();
            }
            else
            {
                fd = findTrayNumber(trayNumber, pickings.Where(a => a.Table == PickTable.Trays));
            }
            var fw = findWorkerTags(code, pickings.Where(a => a.Table == PickTable.Workers));
            var ft = findTeamTags(code, pickings.Where(a => a.Table == PickTable.Teams));

            return fd.Concat(fw).Concat(ft).OrderBy(a => a.WeighedAt);
        }

        /// <summary>
        /// A weigh-in matches when its Trays collection includes the parsed number.
        /// </summary>
        private static IEnumerable<PickingWeighInStats> findTrayNumber(int trayNumber, IEnumerable<PickingWeighInStats> pickings)
        {
            return pickings.Where(a => a.Trays.Contains(trayNumber));
        }

        private static IEnumerable<PickingWeighInStats> findWorkerTags(string tag, IEnumerable<PickingWeighInStats> pickings)
        {
            return pickings.Where(a => a.WorkerTags.Contains(tag));
        }

        private static IEnumerable<PickingWeighInStats> findTeamTags(string tag, IEnumerable<PickingWeighInStats> pickings)
        {
            return pickings.Where(a => a.TeamTags.Contains(tag));
        }

        /// <summary>
        /// Holds IsSaving true for two seconds and then clears it; the await keeps the UI
        /// responsive during the wait.
        /// </summary>
        private async void ExecuteSaveAvgWeight()
        {
            IsSaving = true;

            await Task.Delay(2000);

            IsSaving = false;
        }

        /// <summary>
        /// Enable check for SaveAvgWeightCommand, tied to IsSaving.
        /// </summary>
        private bool CanSaveAvgWeight()
        {
            return !IsSaving;
        }
    }
}
