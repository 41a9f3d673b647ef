/*
 * Loads and shows one season's financial dashboard: cultivar income, daily picking pay, weekly
 * sales with standard trays, production data, and contractor payroll reports by week, season and
 * financial year. A change of the navigator's SelectedSeason calls RunQuery. RunQuery clears the
 * lists, loads the lookup lists once, then runs five section loaders at the same time. Each loader
 * keeps the season it started with and compares it to the navigator's current season after its
 * awaits, so it stops filling lists once the user has moved on. Each section's message string also
 * serves as its busy flag: the refresh commands are enabled only while it is exactly empty.
 */
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Xaml.Permissions;
using Yummy.Alg;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Contractors;
using Yummy.Financial;
using Yummy.List;
using Yummy.Payroll;
using Yummy.Picking;
using Yummy.Sales;
using Yummy.Types;
using ZensaRix.CommonViews;

namespace ZensaRix.Financial
{
    /// <summary>
    /// The parameterless constructor only creates the navigator and sets the status texts; every
    /// load path relies on the query fields, collections and commands that the dependency
    /// constructor sets.
    /// </summary>
    public class FinancialOverViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Called with false for the first cultivar load and with true for the timed refresh in
        /// refreshCults.
        /// </summary>
        private readonly Func<bool, IFinancialQuery> finQueryFac;
        private readonly ICachedSeasonQuery<DailyPickingStats> pickStatsQuery;
        private readonly IPunnetTypeQuery punnetTypeQuery;
        private readonly ISalesReportingQuery salesReportingQuery;
        private readonly ISaleQuery saleQuery;
        private readonly IPayrollCostQuery payrollCostQuery;
        private readonly IContractorQuery contractorQuery;
        private readonly IAppConfig localConfig;
        private readonly IPickingQuery pickingQuery;
        private readonly IDivisionQuery divisionQuery;
        private readonly ILocationQuery locationQuery;
        private readonly IAppSettingsQuery settingsQuery;
        
        private readonly SeasonNavigatorViewModel seasonNavigator;
        private readonly ProductionWeeksAssembler productionWeeksAssembler;
        private readonly FarmAppSettings farmApp;
        /// <summary>
        /// Assigned only in loadLists from GetFMSSettings; ExecuteSaveFilter writes into this
        /// object, so it needs loadLists to have finished first.
        /// </summary>
        private Yummy.App.FMSAppSettings settings;
        /// <summary>
        /// Filled once by loadLists; RunQuery awaits loadLists before it starts loadSales, which
        /// passes these to the weekly sales and standard tray calculations.
        /// </summary>
        private PunnetType[] punnetTypes;
        /// <summary>
        /// Makes OnNavigatedTo run RunQuery only on the first visit; later loads come from season
        /// changes or the refresh commands.
        /// </summary>
        private bool hasStarted;
        private bool listsLoaded;
        /// <summary>
        /// Passed with standardPunnetGrams to SalesReporting.CalculateStandardTrays for every week.
        /// </summary>
        private int standardPunnetCount = 15;
        private int standardPunnetGrams = 250;

        /// <summary>
        /// The constructor appends the org code, so each organisation keeps its own refresh time in
        /// local config.
        /// </summary>
        private string lastDailyPickingPayRefreshKey = "lastDailyPickingPayRefresh";

        /// <summary>
        /// Holds every pay-period report for the queried range; the public ContractorsWeeklyReports
        /// view shows only the reports of the selected week.
        /// </summary>
        private ObservableCollection<IBusinessPayrollReport> contractorsWeeklyReports;
        
        /// <summary>
        /// One combined report per contractor for the pay periods that end inside the season,
        /// rebuilt by loadContractorExpenses.
        /// </summary>
        public ObservableCollection<IBusinessPayrollReport> ContractorYTDPayrollReports {get; private set;} = new ();
        /// <summary>
        /// Combined reports for the pay periods that end inside the financial year that starts on 1
        /// July.
        /// </summary>
        public ObservableCollection<IBusinessPayrollReport> ContractorsReportsFinYear { get; private set; } = new();

        private string lastCultivarIncomeRefreshKey = "lastCultivarIncomeRefresh";

        /// <summary>
        /// An empty string marks a section as idle. Null, which is the value before the first load
        /// when the dependency constructor is used, and any text both disable that section's
        /// refresh command.
        /// </summary>
        private string pickMessage;
        private string cultMessage;
        private string saleMessage;
        private string prodDataMessage;
        private string contractorMessage;

        /// <summary>
        /// Taken from the organisation's settings in the dependency constructor and fixed at 7 in
        /// the parameterless one; the navigator is built with it.
        /// </summary>
        private readonly int seasonStartMonth;

        public FinancialOverViewModel()
        {
            seasonStartMonth = 7;
            seasonNavigator = new SeasonNavigatorViewModel(seasonStartMonth);
            CultMessage = "loading...";
            PickMessage = "refreshing...";
            SaleMessage = "loading...";
            ProdDataMessage = "loading...";
            ContractorMessage = "loading...";
        }

        public FinancialOverViewModel(Func<bool, IFinancialQuery> finQueryFac, ICachedSeasonQuery<DailyPickingStats> pickStatsQuery,
            IPunnetTypeQuery punnetTypeQuery, ISalesReportingQuery salesReportingQuery, ISaleQuery saleQuery, IPayrollCostQuery payrollCostQuery,
            IAppConfig localConfig, ProductionWeeksAssembler prodAssembler, FarmAppSettings farmApp, IPickingQuery pickingQuery, IContractorQuery contractorQuery,
            IDivisionQuery divisionQuery, ILocationQuery locationQuery, IAppSettingsQuery settingsQuery)
        {
            this.finQueryFac = finQueryFac;
            this.pickStatsQuery = pickStatsQuery;
            this.punnetTypeQuery = punnetTypeQuery;
            this.salesReportingQuery = salesReportingQuery;
            this.saleQuery = saleQuery;
            this.payrollCostQuery = payrollCostQuery;
            this.contractorQuery = contractorQuery;
            this.seasonStartMonth = farmApp.Org.SeasonStartMonth;
            this.localConfig = localConfig;
            productionWeeksAssembler = prodAssembler;
            this.farmApp = farmApp;
            this.pickingQuery = pickingQuery;
            this.divisionQuery = divisionQuery;
            this.locationQuery = locationQuery;
            this.settingsQuery = settingsQuery;
            seasonNavigator = new SeasonNavigatorViewModel(seasonStartMonth);
            // Only this handler starts reloads on a season change, and it reacts to SelectedSeason
            // alone.
            seasonNavigator.PropertyChanged += SeasonNavigator_PropertyChanged;

            this.CultivarIncome = new ObservableCollection<CultivarIncome>();
            this.DailyPickingPay = new ObservableCollection<DailyPickingStatsVM>();
            this.SalesTotalsWeeks = new ObservableCollection<SalesTotalsWeek>();
            this.ProductionData = new ObservableCollection<ProductionData>();
            
            contractorsWeeklyReports = new  ObservableCollection<IBusinessPayrollReport>();
            ContractorsWeeklyReports = new ListCollectionView(contractorsWeeklyReports);
            // The filter moves ContractorSelectedWeek back to the Monday of its week: Sunday goes
            // back 6 days, and any other day goes back DayOfWeek minus 1 days. For example, a
            // Wednesday (3) goes back 2 days to Monday. A report passes when the date of its
            // PeriodStart equals that Monday.
            ContractorsWeeklyReports.Filter = a =>
            {                
                DateTime selectedWeek = ContractorSelectedWeek.DayOfWeek == DayOfWeek.Sunday ? 
                    ContractorSelectedWeek.AddDays(-6) : ContractorSelectedWeek.AddDays(-(int)ContractorSelectedWeek.DayOfWeek + 1);

                return a != null && (a as IBusinessPayrollReport).PeriodStart.Date == selectedWeek.Date;
            }; 
            // Rows in the week view are ordered by ContractorReportsComparer rather than by
            // insertion order.
            ContractorsWeeklyReports.CustomSort = new ContractorReportsComparer();
            ContractorsWeeklyReports.IsLiveFiltering = true;
            ContractorsWeeklyReports.IsLiveSorting = true;

            // The weekly and season totals are computed properties, so these handlers raise their
            // names whenever the backing lists change, which makes bindings read the sums again.
            contractorsWeeklyReports.CollectionChanged += ContractorsWeeklyReports_CollectionChanged;         
            ContractorYTDPayrollReports.CollectionChanged += ContractorYTDPayrollReports_CollectionChanged;

            // The messages are still null here, so these commands start disabled until each loader
            // sets its message to an empty string.
            this.RefreshPickCommand = new DelegateCommand(ExecuteRefreshPick, CanExecuteRefreshPick);
            this.RefreshCultCommand = new DelegateCommand(ExecuteRefreshCult, CanExecuteRefreshCult);
            this.RefreshSaleCommand = new DelegateCommand(ExecuteRefreshSale, CanExecuteRefreshSale);
            this.RefreshProdDataCommand = new DelegateCommand(ExecuteRefreshProdData, CanExecuteRefreshProdData);
            this.RefreshContCommand = new DelegateCommand(ExecuteRefreshContractorExpenses, CanExecuteRefreshExpenses);
            // Export uses the same predicate as the production refresh, so it is enabled only
            // while production data is idle.
            this.ExportProdDataCommand = new DelegateCommand(ExecuteExportProdData, CanExecuteRefreshProdData);
            ContractorReportsNextWeekCommand = new DelegateCommand(ExecuteContractorReportsNextWeek);
            ContractorReportsPreviousWeekCommand = new DelegateCommand(ExecuteContractorReportsPreviousWeek);

            DivsSelectedCommand = new DelegateCommand<object>(ExecuteDivisionsSelected);
            LocationsSelectedCommand = new DelegateCommand<object>(ExecuteLocationsSelected);
            SaveFilterCommand = new DelegateCommand(ExecuteSaveFilter);

            // The suffix is added after the commands are created; the loaders read these keys only
            // after RunQuery is triggered.
            this.lastDailyPickingPayRefreshKey += farmApp.Org.Code;
            this.lastCultivarIncomeRefreshKey += farmApp.Org.Code;
        }

        private void ContractorYTDPayrollReports_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {            
            OnPropertyChanged("GrossForAllContractorsSeason");
            OnPropertyChanged("TotalForAllContractorsSeason");            
        }

        /// <summary>
        /// The financial-year totals read ContractorsReportsFinYear, which has no handler of its
        /// own. loadContractorExpenses raises them again after that list is filled, because this
        /// handler fires while it is still being rebuilt.
        /// </summary>
        private void ContractorsWeeklyReports_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("GrossForAllContractorsWeekly");
            OnPropertyChanged("TotalForAllContractorsWeekly");
            OnPropertyChanged("TotalForAllContractorsFinancialYear");
            OnPropertyChanged("GrossForAllContractorsFinancialYear");            
        }

        /// <summary>
        /// RunQuery changes the navigator's IsWorking, and this name check keeps that change from
        /// starting another reload.
        /// </summary>
        private void SeasonNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedSeason")
                RunQuery();
        }

        public SeasonNavigatorViewModel SeasonNavigator => seasonNavigator;
        public ObservableCollection<CultivarIncome> CultivarIncome { get; private set; }
        public CultivarIncome CultivarIncomeTotals { get; private set; }
        public ObservableCollection<DailyPickingStatsVM> DailyPickingPay { get; private set; }
        public DailyPickingStatsSeason DailyPickingPaySeason { get; private set; }
        public ObservableCollection<SalesTotalsWeek> SalesTotalsWeeks { get; private set; }
        public ObservableCollection<ProductionData> ProductionData { get; private set; }
        public ProductionData ProductionDataTotals { get; private set; }

        /// <summary>
        /// Set to true by loadLists once the division and location lists and the saved filter are
        /// in place.
        /// </summary>
        public bool ListsLoaded
        {
            get => listsLoaded;
            private set
            {
                listsLoaded = value;
                RaisePropertyChanged(nameof(ListsLoaded));
            }
        }

        public ObservableCollection<string> Divisions { get; private set; } = new();
        public ObservableCollection<Location> Locations { get; private set; } = new();
        /// <summary>
        /// The selection commands and loadLists replace these as whole arrays. loadProdData and
        /// ExecuteSaveFilter read them. They are reset to empty arrays, never to null.
        /// </summary>
        public string[] selectedDivisions = Array.Empty<string>();
        public Location[] selectedLocations = Array.Empty<Location>();
        DateTime contractorSelectedWeek = DateTime.Now;

        /// <summary>
        /// The setter always stores the value and raises the change, but it refreshes the week
        /// filter only when the value lies between the selected season's start and the next
        /// season's start. A date outside that range leaves the view showing the rows of the
        /// previous filter.
        /// </summary>
        public DateTime ContractorSelectedWeek { 
            get => contractorSelectedWeek;
            set {

                contractorSelectedWeek = value;
                OnPropertyChanged("ContractorSelectedWeek");

                if (seasonNavigator.SelectedSeason.SeasonStartDate > value || seasonNavigator.SelectedSeason.GetNextSeason().SeasonStartDate < value)
                {
                    return;
                }

                ContractorsWeeklyReports.Refresh();
            }
        } 
        int contractorSelectedFinYear = DateTime.Now.Year;
        /// <summary>
        /// FinYearTitle depends on this value, so both names are raised. A value of N displays as
        /// "N/N+1".
        /// </summary>
        public int ContractorSelectedFinYear { 
            get => contractorSelectedFinYear; 
            set {
                contractorSelectedFinYear = value;
                OnPropertyChanged("ContractorSelectedFinYear");
                OnPropertyChanged("FinYearTitle");
            } 
        }

        public string FinYearTitle => $"{ContractorSelectedFinYear}/{ContractorSelectedFinYear+1}";

        public ListCollectionView ContractorsWeeklyReports { get; private set; }

        /// <summary>
        /// Recruiter reports are left out of the gross figure but counted in the total. Both use
        /// PassesFilter, so they sum only the week that the view is showing.
        /// </summary>
        public decimal GrossForAllContractorsWeekly => contractorsWeeklyReports.Where(a => a is not RecruiterPayrollReport)
            .Where(a => ContractorsWeeklyReports.PassesFilter(a)).Sum(a => a.GrossWage);

        /// <summary>
        /// The season and financial-year figures follow the same rule as the weekly ones: gross
        /// leaves out RecruiterPayrollReport, and total includes every report.
        /// </summary>
        public decimal GrossForAllContractorsSeason => ContractorYTDPayrollReports.Where(a => a is not RecruiterPayrollReport)            
            .Sum(a => a.GrossWage);

        public decimal TotalForAllContractorsWeekly => contractorsWeeklyReports
            .Where(a => ContractorsWeeklyReports.PassesFilter(a)).Sum(a => a.CostExGst);

        public decimal TotalForAllContractorsSeason => ContractorYTDPayrollReports.Sum(a => a.CostExGst);

        public decimal GrossForAllContractorsFinancialYear => ContractorsReportsFinYear
            .Where(a => a is not RecruiterPayrollReport).Sum(a => a.GrossWage);
        
        public decimal TotalForAllContractorsFinancialYear => ContractorsReportsFinYear.Sum(a => a.CostExGst);
        
               
        /// <summary>
        /// Each message setter asks its command to re-check CanExecute. The null-conditional call
        /// covers the parameterless constructor, which sets the messages while the commands are
        /// still null.
        /// </summary>
        public string PickMessage
        {
            get => pickMessage;
            private set
            {
                pickMessage = value;
                OnPropertyChanged("PickMessage");
                RefreshPickCommand?.RaiseCanExecuteChanged();
            }
        }

        public string CultMessage
        {
            get { return cultMessage; }
            private set
            {
                cultMessage = value;
                OnPropertyChanged("CultMessage");
                RefreshCultCommand?.RaiseCanExecuteChanged();
            }
        }

        public string SaleMessage
        {
            get { return saleMessage; }
            private set
            {
                saleMessage = value;
                OnPropertyChanged("SaleMessage");
                RefreshSaleCommand?.RaiseCanExecuteChanged();
            }
        }

        public string ProdDataMessage
        {
            get { return prodDataMessage; }
            private set
            {
                prodDataMessage = value;
                OnPropertyChanged("ProdDataMessage");
                RefreshProdDataCommand?.RaiseCanExecuteChanged();
            }
        }

        public string ContractorMessage
        {
            get => contractorMessage;
            private set
            {
                contractorMessage = value;
                OnPropertyChanged("ContractorMessage");
                RefreshContCommand?.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand RefreshCultCommand { get; private set; }
        public DelegateCommand RefreshPickCommand { get; private set; }
        public DelegateCommand RefreshSaleCommand { get; private set; }
        public DelegateCommand RefreshProdDataCommand { get; private set; }
        public DelegateCommand RefreshContCommand {  get; private set; }
        public DelegateCommand ExportProdDataCommand { get; private set; }
        public DelegateCommand ContractorReportsNextWeekCommand { get; private set; }
        public DelegateCommand ContractorReportsPreviousWeekCommand { get; private set; }
        public DelegateCommand<object> DivsSelectedCommand { get; private set; }
        public DelegateCommand<object> LocationsSelectedCommand { get; private set; }
        public DelegateCommand SaveFilterCommand { get; private set; }

        /// <summary>
        /// The message is set before the await, so the button disables while the refresh runs. It
        /// is cleared afterwards so the button comes back.
        /// </summary>
        private async void ExecuteRefreshPick()
        {
            PickMessage = "refreshing...";
            await refreshPicks(seasonNavigator.SelectedSeason);
            PickMessage = "";           
        }

        /// <summary>
        /// This compares with string.Empty, so a null message also keeps the command disabled.
        /// </summary>
        private bool CanExecuteRefreshPick()
        {
            return PickMessage == string.Empty;
        }

        private async void ExecuteRefreshCult()
        {
            CultMessage = "refreshing...";
            await refreshCults(seasonNavigator.SelectedSeason);
            CultMessage = "";
        }

        private bool CanExecuteRefreshCult()
        {
            return CultMessage == string.Empty;
        }

        /// <summary>
        /// loadSales, loadProdData and loadContractorExpenses set and clear their own messages, so
        /// these handlers only pass in the current season.
        /// </summary>
        private async void ExecuteRefreshSale()
        {
            await loadSales(seasonNavigator.SelectedSeason);
        }

        private bool CanExecuteRefreshSale()
        {
            return SaleMessage == string.Empty;
        }

        private async void ExecuteRefreshProdData()
        {
            await loadProdData(seasonNavigator .SelectedSeason);
        }

        private bool CanExecuteRefreshProdData()
        {
            return ProdDataMessage == string.Empty;
        }

        private async void ExecuteRefreshContractorExpenses()
        {
            await loadContractorExpenses(seasonNavigator.SelectedSeason);
        }

        private bool CanExecuteRefreshExpenses()
        {
            return ContractorMessage == string.Empty;
        }

        /// <summary>
        /// The file name is the org code, then "_weekly_financial_report ", then today's date as
        /// yyyy-MM-dd, then ".xlsx". The rows written are the ProductionData items currently
        /// loaded. When GenerateStatsReport returns a path, the file opens through the shell.
        /// </summary>
        private async void ExecuteExportProdData()
        {
            string date = DateTime.Today.ToString("yyyy-MM-dd");
            string filename = farmApp.Org.Code + "_weekly_financial_report " + date + ".xlsx";
            string output = await ReportFinancial.GenerateStatsReport(ProductionData, filename, farmApp.OutputFolder);

            if (output != null)
                System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo(output) { UseShellExecute = true } );
        }

        /// <summary>
        /// Moves to the Monday of the selected week, then steps forward 7 days. The step is refused
        /// when that Monday would fall after the next season's start. The ContractorSelectedWeek
        /// setter refreshes the filter but does not raise the weekly totals, so they are raised
        /// here.
        /// </summary>
        private async void ExecuteContractorReportsNextWeek()
        {
            DateTime selectedWeek = ContractorSelectedWeek.DayOfWeek == DayOfWeek.Sunday ?
                    ContractorSelectedWeek.AddDays(-6) : ContractorSelectedWeek.AddDays(-(int)ContractorSelectedWeek.DayOfWeek + 1);
            
            if(selectedWeek.AddDays(7) > seasonNavigator.SelectedSeason.GetNextSeason().SeasonStartDate) 
                return;
            ContractorSelectedWeek = selectedWeek.AddDays(7);

            OnPropertyChanged("GrossForAllContractorsWeekly");
            OnPropertyChanged("TotalForAllContractorsWeekly");
        }

        /// <summary>
        /// The step back is refused when the earlier Monday would fall before SeasonStartDate. If a
        /// season starts on a Wednesday, the week that contains the start has its Monday 2 days
        /// earlier, so stepping back cannot reach it.
        /// </summary>
        private async void ExecuteContractorReportsPreviousWeek()
        {
            DateTime selectedWeek = ContractorSelectedWeek.DayOfWeek == DayOfWeek.Sunday ?
                    ContractorSelectedWeek.AddDays(-6) : ContractorSelectedWeek.AddDays(-(int)ContractorSelectedWeek.DayOfWeek + 1);
            
            if (selectedWeek.AddDays(-7) < seasonNavigator.SelectedSeason.SeasonStartDate)
                return;
            ContractorSelectedWeek = selectedWeek.AddDays(-7);

            OnPropertyChanged("GrossForAllContractorsWeekly");
            OnPropertyChanged("TotalForAllContractorsWeekly");
        }
        /// <summary>
        /// Treats null and empty alike, unlike the command predicates, which need exactly
        /// string.Empty.
        /// </summary>
        private bool CanLoadFinYear()
        {
            return string.IsNullOrEmpty(ContractorMessage);
        }
        /// <summary>
        /// The multi-select view sends its selected items as an IList of division code strings. A
        /// parameter that is not a list, or an empty list, clears the selection to an empty array.
        /// </summary>
        private void ExecuteDivisionsSelected(object param)
        {
            string[] selectedDivs = null;
            if (param is IList list)
                selectedDivs = list.Cast<string>().ToArray();

            if (selectedDivs == null || selectedDivs.Length == 0)
            {
                selectedDivisions = System.Array.Empty<string>();
                return;
            }

            selectedDivisions = selectedDivs;
        }

        /// <summary>
        /// The local array hides the field of the same name, so the field is written through this.
        /// </summary>
        private void ExecuteLocationsSelected(object param)
        {
            Location[] selectedLocations = null;
            if (param is IList list)
                selectedLocations = list.Cast<Location>().ToArray();

            if (selectedLocations == null || selectedLocations.Length == 0)
            {
                this.selectedLocations = Array.Empty<Location>();
                return;
            }
            this.selectedLocations = selectedLocations;
        }
        /// <summary>
        /// Stores the selected division codes and location Ids as the default financial filter in
        /// the settings object from loadLists. This method makes no save call of its own.
        /// </summary>
        private void ExecuteSaveFilter()
        {
            var filter = new DivLocFilter(selectedDivisions, selectedLocations.Select(a => a.Id).ToArray());
            settings.FinancialFilterDefault = filter;
        }

        /// <summary>
        /// Marks the navigator busy, then clears the section lists. raise() then tells bindings
        /// that the production totals are now null. The contractor weekly and financial-year lists
        /// are not cleared here; loadContractorExpenses replaces them.
        /// </summary>
        public async void RunQuery()
        {
            seasonNavigator.IsWorking = true;

            CultivarIncome.Clear();            
            DailyPickingPay.Clear();
            SalesTotalsWeeks.Clear();
            ProductionData.Clear();
            ProductionDataTotals = null;
            ContractorYTDPayrollReports.Clear();
            raise();

            // The season is captured once, and every loader compares this instance with the
            // navigator's current season to detect that the user has moved on.
            var season = seasonNavigator.SelectedSeason;

            try
            {
                // Awaited before the loaders start, because loadSales needs punnetTypes and
                // loadProdData uses the restored division and location filter.
                await loadLists();

                // All five loaders are started before any is awaited, so they interleave at their
                // awaits. An exception from any of them is swallowed below so IsWorking is always
                // reset.
                Task crop = loadCults(season);
                Task pick = loadPicks(season);
                Task sale = loadSales(season);
                Task prod = loadProdData(season);
                Task cont = loadContractorExpenses(season);

                await Task.WhenAll(crop, pick, sale, prod, cont);
            }
            catch (Exception)
            {
            }

            seasonNavigator.IsWorking = false;
        }

        /// <summary>
        /// Raises SeasonNavigator so the view rebinds on each visit; the data loads only on the
        /// first visit.
        /// </summary>
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            OnPropertyChanged(nameof(SeasonNavigator));

            if (!hasStarted)
            {
                hasStarted = true;
                RunQuery();
            }
        }        

        /// <summary>
        /// Runs its body only until ListsLoaded is set. The division and location queries start
        /// first and stay in flight while the punnet types are awaited, so all three overlap.
        /// Locations are ordered by OrgCode, then Region, then DisplayName.
        /// </summary>
        private async Task loadLists()
        {
            if (!listsLoaded)
            {
                var divsT = divisionQuery.GetAllAsync();
                var locsT = locationQuery.GetAllAsync();

                punnetTypes = (await punnetTypeQuery.GetAllAsync()).ToArray();

                var divs = await divsT;
                var locs = await locsT;

                foreach (var div in divs)
                    Divisions.Add(div.DivisionCode);

                foreach (var loc in locs.OrderBy(l => l.OrgCode).ThenBy(l => l.Region).ThenBy(l => l.DisplayName))
                    Locations.Add(loc);

                ResultMessage<Yummy.App.FMSAppSettings> settRes = await settingsQuery.GetFMSSettings(DateTime.Today);
                settings = settRes.Result;
                var filter = settings.FinancialFilterDefault;

                // Restores the saved default filter. Division codes are used as stored. Location
                // Ids are mapped to the loaded Location objects, and any Id with no match is
                // dropped.
                selectedDivisions = filter?.DivisionCodes ?? Array.Empty<string>();

                selectedLocations = filter?.LocationIds == null ? Array.Empty<Location>() :
                    Locations.Where(a => filter.LocationIds.Contains(a.Id)).ToArray();

                ListsLoaded = true;                
            }
        }

        /// <summary>
        /// The first pass queries with the false flag and sorts by Cultivar. It adds one row every
        /// 200 ms so the list fills gradually, and it returns once the season changes. The totals
        /// row uses Guid.Empty and the label "Totals" with the season's start year. It sums plants,
        /// net weight, sales and sold weight over every fetched cultivar.
        /// </summary>
        private async Task loadCults(YummySeason season)
        {
            CultMessage = "loading...";

            var fin = finQueryFac.Invoke(false).GetCultivarIncomeAsync(season);
            var cults = (await fin).OrderBy(a => a.Cultivar).ToList();

            foreach (var cult in cults)
            {
                if (season != seasonNavigator.SelectedSeason)
                    return;

                CultivarIncome.Add(cult);
                await Task.Delay(200);
            }

            CultivarIncomeTotals = new CultivarIncome(season.SeasonStartDate.Year, Guid.Empty, "Totals", cults.Sum(a => a.Plants),
                cults.Sum(a => a.NetWeight),
                cults.Sum(a => a.Sales), cults.Sum(a => a.SoldWeight));

            OnPropertyChanged("CultivarIncomeTotals");
            CultMessage = "";

            if (season != seasonNavigator.SelectedSeason)
                return;

            // The timestamp is stored as DateTime ticks. A missing value, or one more than 4 hours
            // old, triggers a refresh. For example, a refresh 5 hours ago is earlier than now
            // minus 4 hours, so it refreshes; one 3 hours ago does not.
            var lastRefresh = localConfig.GetInt64(lastCultivarIncomeRefreshKey);

            if (!lastRefresh.HasValue || new DateTime(lastRefresh.Value) < DateTime.Now.AddHours(-4))
                await refreshCults(season);
        }

        /// <summary>
        /// Queries with the true flag and merges by CultivarGuid. A matching row is removed and a
        /// new one inserted at the same index, so the list raises a change for that slot. Unmatched
        /// cultivars are appended, and rows missing from the new result stay. The refresh time is
        /// saved only after the loop.
        /// </summary>
        private async Task refreshCults(YummySeason season)
        {
            CultMessage = "refreshing...";

            var cults = (await finQueryFac.Invoke(true).GetCultivarIncomeAsync(season)).OrderBy(a => a.Cultivar).ToList();

            if (season != seasonNavigator.SelectedSeason)
            { 
                CultMessage = ""; 
                return;
            }

            foreach (var cult in cults)
            {
                var item = CultivarIncome.FirstOrDefault(b => b.CultivarGuid == cult.CultivarGuid);

                if (item == null)
                {
                    CultivarIncome.Add(cult);                                        
                }
                else
                {
                    var index = CultivarIncome.IndexOf(item);
                    CultivarIncome.RemoveAt(index);
                    CultivarIncome.Insert(index, cult);                    
                }

                await Task.Delay(200);

                if (season != seasonNavigator.SelectedSeason)
                    break;
            }

            CultivarIncomeTotals = new CultivarIncome(season.SeasonStartDate.Year, Guid.Empty, "Totals", cults.Sum(a => a.Plants),
                cults.Sum(a => a.NetWeight),
                cults.Sum(a => a.Sales), cults.Sum(a => a.SoldWeight));

            OnPropertyChanged("CultivarIncomeTotals");

            localConfig.Set(lastCultivarIncomeRefreshKey, DateTime.Now.Ticks);
            await localConfig.Save();
            CultMessage = "";
        }

        /// <summary>
        /// Rows are ordered by newest WorkDate first, then by DivisionCode and LocationId
        /// descending, and added 20 ms apart. The season summary is built from the full fetched
        /// list even when the loop stopped early.
        /// </summary>
        private async Task loadPicks(YummySeason season)
        {
            PickMessage = "loading...";

            var picks = (await pickStatsQuery.GetSeasonAsync(season, false)).OrderByDescending(a => a.WorkDate).ThenByDescending(a => a.DivisionCode)
                .ThenByDescending(a => a.LocationId).ToList();

            foreach (var pick in picks)
            {
                if (season != seasonNavigator.SelectedSeason)
                    break;

                DailyPickingPay.Add(DailyPickingStatsVM.ToVM(pick));
                await Task.Delay(20);
            }

            DailyPickingPaySeason = new DailyPickingStatsSeason(picks);
            OnPropertyChanged("DailyPickingPaySeason");
            PickMessage = "";

            if (season != seasonNavigator.SelectedSeason)
                return;

            var lastRefresh = localConfig.GetInt64(lastDailyPickingPayRefreshKey);

            if (!lastRefresh.HasValue || new DateTime(lastRefresh.Value) < DateTime.Now.AddHours(-4))
                await refreshPicks(season);
        }

        /// <summary>
        /// Unlike the first load, this clears the list and refills it all at once with no delay. It
        /// saves the refresh time only when the season is still selected.
        /// </summary>
        private async Task refreshPicks(YummySeason season)
        {
            PickMessage = "refreshing...";
            var picks = (await pickStatsQuery.GetSeasonAsync(season, true)).OrderByDescending(a => a.WorkDate).ThenByDescending(a => a.DivisionCode)
                .ThenByDescending(a => a.LocationId).ToList();
            if (season != seasonNavigator.SelectedSeason)
            {
                PickMessage = "";
                return;
            }

            DailyPickingPay.Clear();

            foreach (var pick in picks)
                DailyPickingPay.Add(DailyPickingStatsVM.ToVM(pick));

            DailyPickingPaySeason = new DailyPickingStatsSeason(picks);
            OnPropertyChanged("DailyPickingPaySeason");

            localConfig.Set(lastDailyPickingPayRefreshKey, DateTime.Now.Ticks);
            await localConfig.Save();
            PickMessage = "";
        }

        /// <summary>
        /// Builds the week rows from the season's sales and the punnet types. It clears and refills
        /// SalesTotalsWeeks only while the season is still selected, then fills in the standard
        /// tray figures for those rows.
        /// </summary>
        private async Task loadSales(YummySeason season)
        {
            SaleMessage = "loading...";
            var nextSeason = season.GetNextSeason().SeasonStartDate;
            var dateEnd = DateTime.Today < nextSeason ? DateTime.Today : nextSeason;

            var startWeek = YummyWeek.FromDate(season.SeasonStartDate);
            var endWeek = YummyWeek.FromDate(dateEnd);

            var sales = (await saleQuery.GetSeasonAsync(season)).ToList();
            var weeks = SalesTotalsWeek.FromSeasonSales(sales, season, punnetTypes);

            if (season != seasonNavigator.SelectedSeason)
                return;

            SalesTotalsWeeks.Clear();

            foreach (var week in weeks)
            {
                if (season != seasonNavigator.SelectedSeason)
                    break;

                SalesTotalsWeeks.Add(week);
                await Task.Delay(20);
            }

            if (season != seasonNavigator.SelectedSeason)
                return;

            SaleMessage = "calculating standard trays...";
            await calculateStandardTrays(season);

            SaleMessage = "";
        }

        /// <summary>
        /// Matches each week of the punnet matrix to a SalesTotalsWeek row whose WeekStarting
        /// equals the week's date; a week with no row is written to the console and skipped.
        /// StandardTrays keeps the truncated count, while the price divides SalesEstimated by the
        /// untruncated value. For example, 120.6 trays gives StandardTrays 120 and a price of
        /// SalesEstimated / 120.6.
        /// </summary>
        private async Task calculateStandardTrays(YummySeason season)
        {
            var punnetSales = await salesReportingQuery.GetPunnetSalesAsync(season);
            var matrix = SalesReporting.PunnetSaleDaysToWeeks(punnetSales, season);
            var matWeeks = SalesReporting.PunnetSaleWeeksToMatrix(matrix, punnetTypes);

            foreach (var weekTray in matWeeks.Select(a => Tuple.Create(a.Week, SalesReporting.CalculateStandardTrays(a, standardPunnetCount, standardPunnetGrams))))
            {
                var weekTotal = SalesTotalsWeeks.FirstOrDefault(a => a.WeekStarting == weekTray.Item1.Date);

                if (weekTotal == null)
                {
                    System.Console.WriteLine("weekTotal is null {0}", weekTray.Item1.Date);
                    continue;
                }

                weekTotal.StandardTrays = (int)weekTray.Item2;
                weekTotal.StandardTrayPrice = weekTotal.SalesEstimated / weekTray.Item2;
            }

            // Clearing and re-adding the same items raises collection changes, so bound views
            // rebuild their rows with the updated tray values.
            var sales = SalesTotalsWeeks.ToArray();
            SalesTotalsWeeks.Clear();

            for (int i = 0; i < sales.Length; i++)
                SalesTotalsWeeks.Add(sales[i]);
        }

        /// <summary>
        /// The financial year starts on 1 July. If today's month is July or later, fyear is the
        /// season's start year; otherwise it is one year earlier. For a season starting in year Y
        /// with today in March, the financial year runs from 1 July of Y-1 to 30 June of Y.
        /// </summary>
        private async Task loadContractorExpenses(YummySeason season)
        {
            ContractorMessage = "loading...";            

            try
            {
                
                DateTime tday = DateTime.Today;
                int fyear = tday.Month >= 7 ? season.StartDate.Year : season.StartDate.Year - 1;

                DateTime fyStart = new DateTime(fyear, 7, 1);
                DateTime fyEnd = fyStart.AddYears(1).AddDays(-1);

                var conts = await contractorQuery.GetAllAsync();
                // The business reports read each contractor's gross-only options, which the query
                // leaves unset.
                Contractor.SetOptions(conts, (await settingsQuery.GetGlobalAppSettings(DateTime.Today)).Result);

                // Widens the single pay-period query so it covers both the season and the
                // financial year. When the season starts before the financial year, the range runs
                // from season.StartDate to fyEnd; otherwise it runs from fyStart to
                // season.EndDate.
                DateTime start = season.SeasonStartDate < fyStart ? season.StartDate : fyStart;
                DateTime end = season.SeasonStartDate < fyStart ? fyEnd : season.EndDate;              

                var costs = await payrollCostQuery.GetPayPeriodsAsync(start, end);
                if (season != seasonNavigator.SelectedSeason)
                    return;
                // Pay periods are assigned to the season and to the financial year by their
                // LastDay, with both bounds inclusive.
                var seasCost = costs.Where(a => a.LastDay >= season.StartDate && a.LastDay <= season.EndDate);
                var fyCost = costs.Where(a => a.LastDay >= fyStart && a.LastDay <= fyEnd);

                // The weekly list gets one report per pay period, built from the uncombined costs.
                // The season and financial-year lists use Combine on their filtered costs first.
                var reps = PayrollCosts.ToBusinessReports(costs, conts, 0.1M, 0.11M);

                contractorsWeeklyReports.Clear();

                foreach (var rep in reps)
                    contractorsWeeklyReports.Add(rep);

                var sreps = PayrollCosts.ToBusinessReports(PayrollCosts.Combine(seasCost), conts, 0.1M, 0.11M);

                ContractorYTDPayrollReports.Clear();

                foreach (var rep in sreps)
                    ContractorYTDPayrollReports.Add(rep);

                var yreps = PayrollCosts.ToBusinessReports(PayrollCosts.Combine(fyCost), conts, 0.1M, 0.11M);

                ContractorsReportsFinYear.Clear();
                
                foreach (var rep in yreps)
                    ContractorsReportsFinYear.Add(rep);
                
                ContractorSelectedFinYear = fyear;
                // For a season that is still running, the week view opens on today; for a past
                // season, it opens on the season's start. Setting the week last refreshes the
                // filter over the lists just filled.
                ContractorSelectedWeek = season.GetNextSeason().SeasonStartDate >= DateTime.Now.Date ? DateTime.Now.Date : season.SeasonStartDate.Date;
                ContractorMessage = string.Empty;
            }
            catch
            {
                ContractorMessage = "Query failed, check your internet and try again";
                await Task.Delay(2000);
                ContractorMessage = string.Empty;
            }

            OnPropertyChanged("GrossForAllContractorsFinancialYear");
            OnPropertyChanged("GrossForAllContractorsSeason");
            OnPropertyChanged("TotalForAllContractorsFinancialYear");
            OnPropertyChanged("TotalForAllContractorsSeason");
        }        

        /// <summary>
        /// The filter arrays are read when the load starts, so a selection made during the load
        /// applies only from the next load. maxHardGrade is passed unchanged to the assembler.
        /// </summary>
        private async Task loadProdData(YummySeason season)
        {
            double maxHardGrade = 1.1;
            ProdDataMessage = "loading...";

            List<ProductionData> dataList;            

            try
            {
                var locIs = (selectedLocations ?? []).Select(location => location.Id).ToArray() ?? [];
                var divGroups = selectedDivisions ?? [];

                var data = await productionWeeksAssembler.Assemble(season, maxHardGrade, divGroups, locIs);
                // Rows are shown newest PeriodStart first.
                dataList = data.OrderByDescending(a => a.PeriodStart).ToList();
            }
            catch (Exception ex)
            {
                ProdDataMessage = "error:" + ex.Message;
                return;
            }

            if (season != seasonNavigator.SelectedSeason)
                return;

            ProductionData.Clear();

            foreach (var data in dataList)
            {
                if (season != seasonNavigator.SelectedSeason)
                    break;

                ProductionData.Add(data);
            }

            // The totals row is dated today and sums every column over the full assembled list,
            // including rows that were not added because the season changed.
            var totals = new ProductionData(DateTime.Today, dataList.Sum(a => a.PickedKgs), dataList.Sum(a => a.PickedRubbishKgs), dataList.Sum(a => a.SoldPunnets),
                dataList.Sum(a => a.SoldTrays), dataList.Sum(a => a.PackedKgsPremium), dataList.Sum(a => a.PackedKgsBGrade), dataList.Sum(a => a.PackedKgsSeconds),
                dataList.Sum(a => a.PackShedWasteKgs), dataList.Sum(a => a.WagesPicking), dataList.Sum(a => a.WagesPacking), dataList.Sum(a => a.WagesTotal),
                dataList.Sum(a => a.PackagingCost), dataList.Sum(a => a.ProductionCost), dataList.Sum(a => a.SalesGross), dataList.Sum(a => a.SalesPremium),
                dataList.Sum(a => a.SalesBGrade), dataList.Sum(a => a.SalesSeconds), dataList.Sum(a => a.Freight), dataList.Sum(a => a.Royalties), dataList.Sum(a => a.OtherSalesCharges),
            dataList.Sum(a => a.SalesNet), dataList.Sum(a => a.SalesEstimated), dataList.Sum(a => a.Rent));

            ProductionDataTotals = totals;

            ProdDataMessage = "";
            OnPropertyChanged("ProductionDataTotals");

            // ProdDataMessage's setter re-checks only the refresh command, so export, which shares
            // the predicate, needs its own re-check.
            ExportProdDataCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Used by RunQuery after it clears ProductionDataTotals, so bindings show no totals and
        /// the export command re-evaluates.
        /// </summary>
        void raise()
        {
            OnPropertyChanged("ProductionDataTotals");
            ExportProdDataCommand.RaiseCanExecuteChanged();
        }
    }
}
