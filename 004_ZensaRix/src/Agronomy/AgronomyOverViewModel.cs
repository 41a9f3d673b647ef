/*
 * Loads one season's fields, cultivars, locations, divisions and daily picked production, then
 * narrows them to the chosen division and location for display and export. RunQuery runs on every
 * navigation to the view and whenever the season navigator's SelectedSeason changes. It rebuilds
 * the division list from the cultivars actually picked, then the location list for that division,
 * then filters fields and production. Changing the division rebuilds the locations and then runs
 * the location handler. That handler re-filters, rescores, retotals, refreshes the kilogram, plant
 * and grams-per-plant stats and stores the chosen location in app config. fullSeasonProduction,
 * seasonFields and cultivars are set by RunQuery and read by both handlers, which do nothing until
 * fullSeasonProduction exists.
 */
using Prism.Commands;
using Yummy;
using Yummy.Agronomy;
using Yummy.Alg;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Reporter;
using Yummy.Types;
using ZensaRix.CommonViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;

namespace ZensaRix.Agronomy;

public class AgronomyOverViewModel : NavigationViewModelBase, IDisposable
{
  private readonly IFieldQuery fieldQuery;
  private readonly ILocationQuery locationQuery;
  private readonly ICultivarQuery cultivarQuery;
  private readonly IProductionQuery prodQuery;
  private readonly IAppConfig appConfig;
  private readonly IDivisionQuery divisionQuery;
  private readonly FarmAppSettings farmApp;
  private readonly SeasonNavigatorViewModel seasonNavigator;
  private readonly int seasonStartMonth;

  /// <summary>
  /// Every day of the season's production grid, newest first; it stays null until RunQuery fills
  /// it, and the selection handlers use that as their guard.
  /// </summary>
  private IEnumerable<PickedFieldsDay> fullSeasonProduction;

  private IEnumerable<Location> allLocations;

  private IEnumerable<Division> allDivisions;

  private IEnumerable<Field> seasonFields;
  private IEnumerable<Cultivar> cultivars;
  /// <summary>
  /// Sentinel placed first in the location list; selecting it, or having no current item, means
  /// every listed location, and it is matched by Id rather than by reference.
  /// </summary>
  private static readonly Location locationAll = new(-1, "All locations");
  /// <summary>
  /// Gives fields with no Location an Id to be grouped and filtered under; getSeasonPickLocations
  /// unions it with the real locations so it can appear in the list.
  /// </summary>
  private static readonly Location locationUnknown = new(-10, "Unknown");

  /// <summary>
  /// What the view shows after location and division filtering, as opposed to the full-season data
  /// above.
  /// </summary>
  private IEnumerable<PickedFieldsDay> selectedProduction;
  private PickedFieldsDay selectedTotals;
  private IEnumerable<Field> selectedFields;

  private bool isDisposed;
  private IDisposable locationSubscription;
  private ObservableCollection<Location> locations;
  private ObservableCollection<Division> divisions;

  #region For Blendings
  /// <summary>
  /// Design-time constructor: sets sample kilograms and fields but leaves the queries, commands and
  /// list views unset, so only the sample values are available from this instance.
  /// </summary>
  public AgronomyOverViewModel()
  {
    Kilograms = 3000000;

    seasonStartMonth = 1;

    seasonNavigator = new SeasonNavigatorViewModel(seasonStartMonth);

    var maskfields = new List<Field>{
        new(2016,1,null,null,10000,null,1,null),
        new(2016,2,null,null,10000,null,1,null),
        new(2016,3,null,null,10000,null,1,"Happy field"),
        new(2016,4,null,null,10000,null,1,"Bleak field"),
        new(2016,54,null,null,10000,null,1,"Field of dreams"),
        new(2016,55,null,null,10000,null,1,null),
        new(2016,56,null,null,10000,null,1,null),
        new(2016,101,null,null,10000,null,1,null),
        new(2016,102,null,null,10000,null,1,null),
        new(2016,103,null,null,10000,null,1,null),
        new(2016,104,null,null,10000,null,1,null),
      };
    selectedFields = maskfields;
  }
  #endregion

  #region For Real
  /// <summary>
  /// The list views wrap the private observable collections, so code edits the collections and
  /// moves the view's current item, while the view's CurrentChanged drives filtering.
  /// </summary>
  public AgronomyOverViewModel(IFieldQuery fieldQuery,
    ILocationQuery locationQuery,
    IProductionQuery prodQuery,
    int seasonStartMonth,
    IAppConfig appConfig,
    FarmAppSettings farmApp,
    ICultivarQuery cultivarQuery,
    IDivisionQuery divisionQuery)
  {
    this.fieldQuery = fieldQuery;
    this.locationQuery = locationQuery;
    this.prodQuery = prodQuery;
    this.seasonStartMonth = seasonStartMonth;
    this.appConfig = appConfig;
    this.farmApp = farmApp;
    this.cultivarQuery = cultivarQuery;
    this.divisionQuery = divisionQuery;

    seasonNavigator = new SeasonNavigatorViewModel(seasonStartMonth);
    seasonNavigator.PropertyChanged += SeasonNavigator_PropertyChanged;

    // Null keeps the total blank until updateStats first runs.
    Kilograms = null;

    // Both exports are enabled only while the season navigator is not working; raise() must follow
    // any change to IsWorking so the buttons refresh.
    ExportPickDaysReportCommand = new DelegateCommand(ExecuteExportPickDays, CanExecuteExport);
    ExportWeeklyReportCommand = new DelegateCommand(ExecuteExportWeekly, CanExecuteExport);

    locations = new ObservableCollection<Location>();
    divisions = new ObservableCollection<Division>();
    Locations = new ListCollectionView(locations);
    Divisions = new ListCollectionView(divisions);

    Locations.CurrentChanged += Locations_CurrentChanged;
    Divisions.CurrentChanged += Divisions_CurrentChanged;
  }

  public IEnumerable<PickedFieldsDay> Production => selectedProduction;

  public IEnumerable<Field> Fields => selectedFields;
  public PickedFieldsDay Totals => selectedTotals;

  public double? Kilograms { get; private set; }
  public int? Plants { get; private set; }
  public double? GramsPerPlant { get; private set; }
  public SeasonNavigatorViewModel SeasonNavigator => seasonNavigator;

  public ListCollectionView Locations { get; private set; }
  public ListCollectionView Divisions { get; private set; }

  public DelegateCommand ExportPickDaysReportCommand { get; private set; }

  public DelegateCommand ExportWeeklyReportCommand { get; private set; }

  /// <summary>
  /// Sorts the filtered daily rows oldest first; the file name carries the season start year and
  /// the current time to the minute.
  /// </summary>
  private async void ExecuteExportPickDays()
  {
    // ####### copy of export button #########
    IOrderedEnumerable<PickedFieldsDay> dataToReport = selectedProduction.OrderBy(a => a.WorkDate);
    string preferredFilename = $"Field kgs daily {seasonNavigator.SelectedSeason.SeasonStartDate.Year} {DateTime.Now:yyyy-MM-dd HH:mm}.csv";
    await reportKgs(dataToReport, preferredFilename);
  }
  /// <summary>
  /// Same ordering as the daily export, but written as an xlsx through reportGpp with today's date
  /// in the name.
  /// </summary>
  private async void ExecuteGpp()
  {
    IOrderedEnumerable<PickedFieldsDay> dataToReport = selectedProduction.OrderBy(a => a.WorkDate);
    string preferredFilename = $"GramsPerPlantDaily_{seasonNavigator.SelectedSeason.SeasonStartDate.Year}_{DateTime.Today:yyyy-MM-dd}.xlsx";
    await reportGpp(dataToReport, preferredFilename);
  }
  /// <summary>
  /// GroupPickedFieldsIntoWeeks collapses the daily rows first, so the same reportKgs path writes
  /// one row per week.
  /// </summary>
  private async void ExecuteExportWeekly()
  {
    // ####### copy of export button #########
    var prod = Yummy.Alg.Agronomy.GroupPickedFieldsIntoWeeks(selectedProduction);

    IOrderedEnumerable<PickedFieldsDay> dataToReport = prod.OrderBy(a => a.WorkDate);
    string preferredFilename = $"Field kgs weekly {seasonNavigator.SelectedSeason.SeasonStartDate.Year} {DateTime.Now:yyyy-MM-dd HH:mm}.csv";

    await reportKgs(dataToReport, preferredFilename);
  }
  /// <summary>
  /// Weekly grouping as in ExecuteExportWeekly, sent to reportGpp instead.
  /// </summary>
  private async void ExecuteWeeklyGpp()
  {
    var prod = Yummy.Alg.Agronomy.GroupPickedFieldsIntoWeeks(selectedProduction);

    IOrderedEnumerable<PickedFieldsDay> dataToReport = prod.OrderBy(a => a.WorkDate);
    string preferredFilename = $"GramsPerPlantWeekly_{seasonNavigator.SelectedSeason.SeasonStartDate.Year}_{DateTime.Today:yyyy-MM-dd}.xlsx";
    await reportGpp(dataToReport, preferredFilename);
  }
  private bool CanExecuteExport() => !SeasonNavigator.IsWorking;

  /// <summary>
  /// Any exception is logged and leaves file null, so a report is opened with its default
  /// application through shell execute only when the reporter returned a path that exists on disk.
  /// </summary>
  private async Task reportKgs(IEnumerable<PickedFieldsDay> data, string preferredFilename)
  {
    string outputFolder = farmApp.OutputFolder;
    string file = null;
    try
    {
      var logger = farmApp.Logger;
      var excelKgs = await AgronomyReporter.Create(farmApp.OutputFolder, logger);
      file =  await excelKgs.FieldKgs(data, preferredFilename);
    }
    catch (Exception caught)
    {
      farmApp.Logger.Error(caught);
    }
    if (file != null && File.Exists(file))
    {
      ProcessStartInfo info = new(file)
      {
        UseShellExecute = true
      };
      Process.Start(info);
    }
  }
  /// <summary>
  /// Same open-if-it-exists flow as reportKgs, using ReportProduction.GenerateWeeklyFields; an
  /// exception leaves file null and nothing is opened.
  /// </summary>
  private async Task reportGpp(IEnumerable<PickedFieldsDay> data, string preferredFilename)
  {
    string outputFolder = farmApp.OutputFolder;
    string file = null;

    try
    {
      file = await ReportProduction.GenerateWeeklyFields(data, preferredFilename, outputFolder);
    }
    catch (Exception)
    {
    }
    if (file != null && File.Exists(file))
    {
      ProcessStartInfo info = new(file)
      {
        UseShellExecute = true
      };
      Process.Start(info);
    }
  }

  public override async void OnNavigatedTo()
  {
    base.OnNavigatedTo();

    RunQuery();
  }

  /// <summary>
  /// Order matters: lists must load before fields get cultivar names, divisions come from the full
  /// production before one is chosen, and locations depend on that division before fields and
  /// production can be filtered.
  /// </summary>
  private async void RunQuery()
  {
    seasonNavigator.IsWorking = true;
    var season = seasonNavigator.SelectedSeason;

    //interim so user sees something may be a while
    selectedProduction = new List<PickedFieldsDay>();
    // Empty lists let updateStats run now: Kilograms becomes 0, Plants 0 and GramsPerPlant null.
    selectedFields = new List<Field>();
    selectedTotals = null;
    OnPropertyChanged(nameof(Totals));
    OnPropertyChanged(nameof(Production));
    OnPropertyChanged(nameof(Fields));
    updateStats();
    raise();
    await loadLists();

    var fields = await fieldQuery.GetFieldsAsync(season);
    // Fields are numbered in order so the field list and the production grid columns line up by
    // field number.
    seasonFields = fields.OrderBy(f => f.FieldNumber);

    // set cultivar
    foreach (Field field in seasonFields)
    {
      field.NameCultivar(cultivars);
    }

    var prodCaught = await prodQuery.GetFieldProductionAsync(season);
    // The grid is built against the season's field array; sorting descending puts the newest work
    // date first.
    var prod = Yummy.Alg.Agronomy.FieldProductionDaysToGrid(prodCaught, seasonFields.ToArray(), season);
    fullSeasonProduction = new List<PickedFieldsDay>(prod.OrderByDescending(a => a.WorkDate));
    // processDivisions reads fullSeasonProduction, so it must come after the grid is built and
    // before a division is chosen.
    processDivisions();
    var selectedDiv = getSelectedDivision();

    var seasonLocs = getSeasonPickLocations(seasonFields, allLocations, selectedDiv, cultivars);

    setupLocations(seasonLocs);

    var currLocs = getSelectedLocations();
    selectedFields = filterFields(currLocs, seasonFields, selectedDiv, cultivars);
    OnPropertyChanged(nameof(Fields));

    selectedProduction = filterProduction(currLocs, fullSeasonProduction, selectedDiv, cultivars);


    //get the maximum gpp per picked field and store in each pickedfield
    double maxGpp =
        (selectedProduction.SelectMany(p => p.PickFields).Count() > 0)
        ? selectedProduction.Max(a => a.PickFields.Max(b => b.GramsPerPlant))
        : 1;
    // The Count check keeps Max from running on an empty set, falling back to 1; the same maxGpp
    // is then passed to every picked field of every day.
    foreach (var day in selectedProduction)
    {
      foreach (var pf in day.PickFields)
      {
        pf.SetProductionScore(maxGpp);
      }
    }

    OnPropertyChanged(nameof(Production));

    // Totals are recomputed from the filtered selection, not from the full season.
    selectedTotals = getTotals(selectedProduction);
    OnPropertyChanged(nameof(Totals));
    updateStats();

    seasonNavigator.IsWorking = false;
    raise();
  }

  /// <summary>
  /// Each list is fetched once per view-model lifetime, so later seasons reuse them; locations are
  /// kept sorted by name.
  /// </summary>
  private async Task loadLists()
  {
    if (allLocations == null)
    {
      var caughtLocations = (await locationQuery.GetAllAsync());
      allLocations = caughtLocations.OrderBy(l => l.LocationName);
    }
    // populate cultivars
    if (cultivars == null)
    {
      cultivars = await cultivarQuery.GetAllAsync();
    }

    if (allDivisions == null)
    {
      allDivisions = (await divisionQuery.GetAllAsync()).ToList();
    }


  }

  /// <summary>
  /// The handler is detached so clearing and refilling the list doesn't run
  /// Divisions_CurrentChanged mid-rebuild; it is reattached even when no division is added.
  /// </summary>
  private void processDivisions()
  {
    Divisions.CurrentChanged -= Divisions_CurrentChanged;



    divisions.Clear();
    // Only the first day's PickFields are checked, matching getTotals, which builds its per-field
    // totals from the first row.
    if (fullSeasonProduction.Any()
        && fullSeasonProduction.First().PickFields.Any())
    {
      var fullTotals = getTotals(fullSeasonProduction);
      // Fields with positive picked kilograms over the whole season.
      var picked = fullTotals.PickFields.Where(a => a.PickedKgs > 0).Select(a => a.Field).ToArray();

      var fieldCultivarIds = picked
        .Select(f => f.CultivarId)
        .Distinct()
        .ToList<Guid?>();

      // Divisions of the cultivars grown on picked fields; two fields with different cultivars in
      // the same division yield one entry. Each code must exist in allDivisions, since First
      // throws otherwise.
      var cdiv = cultivars
        .Where(c => fieldCultivarIds.Contains(c.CultivarGuid))
        .Select(a => a.DivisionCode)
        .Distinct()
        .ToList<string>();

      foreach (var div in cdiv)
      {
        divisions.Add(allDivisions.First(d => d.DivisionCode == div));
      }

      // Selects the first division without firing the handler; RunQuery does its own filtering
      // afterwards.
      Divisions.MoveCurrentToFirst();
    }
    Divisions.CurrentChanged += Divisions_CurrentChanged;
  }

  /// <summary>
  /// Falls back to the first division when the view has no current item, and returns null when the
  /// list is empty.
  /// </summary>
  private Division getSelectedDivision()
  {
    var item = Divisions.CurrentItem as Division;
    if (item is null) item = divisions.FirstOrDefault();
    return item;
  }

  /// <summary>
  /// Gets the selected locations from the location list view
  /// </summary>
  private Location[] getSelectedLocations()
  {
    var item = Locations.CurrentItem as Location;

    // All, or no selection, expands to every listed location except the sentinel, which is every
    // location active for the current division.
    if (item is null || item.Id == locationAll.Id)
      return locations.Where(a => a != locationAll).ToArray();

    return new Location[] { item };
  }

  /// <summary>
  /// The handler is detached so the rebuild doesn't trigger filtering or overwrite the saved
  /// preference.
  /// </summary>
  private void setupLocations(Location[] seasonLocs)
  {
    Locations.CurrentChanged -= Locations_CurrentChanged;

    locations.Clear();
    locations.Add(locationAll);
    foreach (var l in seasonLocs) locations.Add(l);



    var prefLocation = readLocationPreference();
    // No stored preference maps to the All Id; a stored Id missing from the new list, such as one
    // from another division, falls back to All.
    var currLocation = locations.FirstOrDefault(a => a.Id == prefLocation.GetValueOrDefault(locationAll.Id));

    if (currLocation == null) currLocation = locationAll;

    Locations.MoveCurrentTo(currLocation);
    Locations.CurrentChanged += Locations_CurrentChanged;
  }

  /// <summary>
  /// The key includes the organisation code, so each organisation keeps its own saved location.
  /// </summary>
  private int? readLocationPreference() => appConfig.GetInt32("agronomySelectedLocation" + farmApp.Org.Code);

  /// <summary>
  /// A null division gives an empty array, leaving only All in the list; otherwise it collects the
  /// location Ids of fields whose cultivar belongs to the division.
  /// </summary>
  private static Location[] getSeasonPickLocations(IEnumerable<Field> seasonFields, IEnumerable<Location> allLoc, Division division, IEnumerable<Cultivar> cultivars)
  {
    if (division == null)
    {
      return [];
    }

    var activeIds = new List<int>();

    foreach (Field f in seasonFields)
    {
      // Fields whose location is already collected are skipped; fields without a Location count
      // under the Unknown Id, and fields without a CultivarId are never added.
      if (!activeIds.Contains(f.Location ?? locationUnknown.Id))
      {
        if (f.CultivarId.HasValue)
        {
          // First throws if the field's cultivar is absent from the cultivar list.
          string divCode = cultivars.First(c => c.CultivarGuid == f.CultivarId).DivisionCode;
          if (divCode == division.DivisionCode)
          {
            activeIds.Add(f.Location ?? locationUnknown.Id);
          }
        }


      }
    }

    // Union appends Unknown after the name-ordered locations, so it shows last and only when a
    // field in the division has no Location.
    return allLoc.Union([locationUnknown]).Where(a => activeIds.Contains(a.Id)).ToArray();
  }

  /// <summary>
  /// Keeps every day, even when its filtered field list is empty, so the grid keeps one row per
  /// date; a picked field stays only if its location is selected, it has a cultivar, and that
  /// cultivar is in the division.
  /// </summary>
  private static IEnumerable<PickedFieldsDay> filterProduction(Location[]? selectedLocs, IEnumerable<PickedFieldsDay> fullProd, Division division, IEnumerable<Cultivar> cultivars)
  {
    var locIds = selectedLocs.Select(a => a.Id).ToArray();
    var prodList = new List<PickedFieldsDay>();

    foreach (var day in fullProd)
    {
      PickedField[] pkfields = day.PickFields.Where(
          a => locIds.Contains(a.Field.Location ?? locationUnknown.Id)
          && a.Field.CultivarId.HasValue
          && cultivars.First(c => c.CultivarGuid == a.Field.CultivarId).DivisionCode == division.DivisionCode
          ).ToArray();
      var dayFields = new PickedFieldsDay(day.WorkDate, pkfields);
      prodList.Add(dayFields);
    }
    return prodList;
  }

  /// <summary>
  /// Applies the same three conditions as filterProduction to the season's fields.
  /// </summary>
  private static Field[] filterFields(Location[] selectedLocs, IEnumerable<Field> seasonFields, Division division, IEnumerable<Cultivar> cultivars)
  {
    var locIds = selectedLocs.Select(a => a.Id).ToArray();
    return seasonFields
          .Where(
              f => locIds.Contains(f.Location ?? locationUnknown.Id)
              && f.CultivarId.HasValue
              && cultivars.First(c => c.CultivarGuid == f.CultivarId).DivisionCode == division.DivisionCode
              )
          .ToArray();
  }

  /// <summary>
  /// GramsPerPlant is kilograms times 1000 over plants; 3000 kg over 10000 plants gives 300 g, and
  /// zero plants gives null instead of dividing by zero.
  /// </summary>
  private void updateStats()
  {
    Kilograms = selectedProduction.Sum(a => a.PickedKgs);
    OnPropertyChanged(nameof(Kilograms));

    Plants = selectedFields.Sum(a => a.NumPlants ?? 0);
    OnPropertyChanged(nameof(Plants));

    GramsPerPlant = (Plants == 0) ? null : (Kilograms ?? 0.0) * 1000 / Plants;
    OnPropertyChanged(nameof(GramsPerPlant));
  }

  /// <summary>
  /// Empty input gives an empty row dated today. Otherwise each field in the first day gets picked
  /// and rubbish kilograms summed across all days by FieldNumber; fields absent from the first day
  /// get no total.
  /// </summary>
  private static PickedFieldsDay getTotals(IEnumerable<PickedFieldsDay> prod)
  {
    var row0 = prod.FirstOrDefault();
    if (row0 == null) return new PickedFieldsDay(DateTime.Today, []);
    var totals = new List<PickedField>();
    foreach (var pick in row0.PickFields)
    {
      var pkd = prod
      .SelectMany(a => a.PickFields)
      .Where(b => b.Field.FieldNumber == pick.Field.FieldNumber)
      .Sum(c => c.PickedKgs);
      var rubb = prod
      .SelectMany(a => a.PickFields)
      .Where(b => b.Field.FieldNumber == pick.Field.FieldNumber)
      .Sum(c => c.RubbishKgs);
      var t = new PickedField(pick.Field, pkd, rubb);
      totals.Add(t);
    }
    return new PickedFieldsDay(DateTime.Today, [.. totals]);
  }
  /// <summary>
  /// Makes both export buttons re-query CanExecuteExport.
  /// </summary>
  private void raise()
  {
    ExportPickDaysReportCommand.RaiseCanExecuteChanged();
    ExportWeeklyReportCommand.RaiseCanExecuteChanged();
  }

  #region list selections


  /* Apply data scoping, since locations now correlated with division
   * Set location list scope, then filter target data */
  private void Locations_CurrentChanged(object sender, EventArgs e)
  {
    // Ignores selection changes before the first RunQuery has built the season grid.
    if (fullSeasonProduction == null) return;

    var currLocs = getSelectedLocations();
    var division = getSelectedDivision();


    selectedFields = filterFields(currLocs, seasonFields, division, cultivars);
    OnPropertyChanged(nameof(Fields));

    selectedProduction = filterProduction(currLocs, fullSeasonProduction, division, cultivars);

    //get the maximum gpp per picked field and store in each pickedfield
    double maxGpp =
        (selectedProduction.SelectMany(p => p.PickFields).Count() > 0)
        ? selectedProduction.Max(a => a.PickFields.Max(b => b.GramsPerPlant))
        : 1;
    foreach (var day in selectedProduction)
    {
      foreach (var pf in day.PickFields)
      {
        pf.SetProductionScore(maxGpp);
      }
    }
    OnPropertyChanged(nameof(Production));

    selectedTotals = getTotals(selectedProduction);
    OnPropertyChanged(nameof(Totals));
    updateStats();
    // Only a single real location is saved; All saves null, so the next setupLocations starts on
    // All.
    saveLocationPreferences(currLocs.Length == 1 ? currLocs[0].Id : null);
  }

  /// <summary>
  /// Each change is written and persisted immediately.
  /// </summary>
  private void saveLocationPreferences(int? setting)
  {

    appConfig.Set("agronomySelectedLocation" + farmApp.Org.Code, setting);
    appConfig.Save();
  }
  /// <summary>
  /// setupLocations suppresses CurrentChanged while rebuilding, so the location handler is called
  /// directly afterwards to re-filter for the new division.
  /// </summary>
  private void Divisions_CurrentChanged(object sender, EventArgs e)
  {
    if (fullSeasonProduction == null) return;

    var division = getSelectedDivision();
    var seasonLocs = getSeasonPickLocations(seasonFields, allLocations, division, cultivars);
    setupLocations(seasonLocs);

    Locations_CurrentChanged(sender, e);
  }
  #endregion

  /// <summary>
  /// Only SelectedSeason triggers a reload; other changes, including IsWorking set by RunQuery
  /// itself, are ignored.
  /// </summary>
  private void SeasonNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName == nameof(seasonNavigator.SelectedSeason))
    {
      RunQuery();
    }
  }
  #endregion

  /// <summary>
  /// The isDisposed flag makes repeat calls do nothing; detaching the three handlers stops the
  /// navigator and list views from calling into this instance.
  /// </summary>
  public void Dispose()
  {
    if (isDisposed) return;
    isDisposed = true;
    if (Locations != null) Locations.CurrentChanged -= Locations_CurrentChanged;
    if (Divisions != null) Divisions.CurrentChanged -= Divisions_CurrentChanged;
    if (seasonNavigator != null) seasonNavigator.PropertyChanged -= SeasonNavigator_PropertyChanged;
    locationSubscription?.Dispose();
  }
}
