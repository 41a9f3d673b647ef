/*
 * Three date-driven performance pages share one pattern: RunQuery clears the page's list, starts
 * all of its queries at once, awaits them together with Task.WhenAll, and then builds one row per
 * result. The pick units page prices each picker's weigh-ins with the day's minimum, casual and
 * piece work rates, and can export a CSV report. The pack tray page assembles packers from punnet
 * types and per-packer detail. The warnings page joins each warning to its employee, employer and
 * warning type. Only the pick units page keeps the raw query results, in fields, so that a later
 * export can use them.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Data;
using Prism.Commands;
using Yummy.App;
using Yummy.Agronomy;
using Yummy.Central;
using Yummy.Client.Lists;
using Yummy.Client.Picking;
using Yummy.Client.UI;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Packing;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Types;
using ZensaRix.Performance;

namespace ZensaRix.App;

/// <summary>
/// The performance screen's old pick units page: each picker's day from the weigh-ins, rated against
/// the day's minimum, casual and piece work pay rates, and the old picking reports of it.
/// </summary>
public class PickingUnitsViewModel(IMessageStream messageStream, IPerformanceQuery performanceQuery, DailyPickingWebQuery pickStatsQuery,
    IPickingQuery pickingQuery, IFieldQuery fieldQuery, ICultivarQuery cultivarQuery, IEmployeeClient employeeQuery,
    IContractorQuery contractorQuery, IOrgConfigQuery orgConfigQuery, FarmAppSettings farmApp, IAppConfig localUserConfig,
    ILocationQuery locationQuery, IDivisionQuery divisionQuery, TrayDefinitionLocalQuery trayDefinitionQuery) : NavigationViewModelBase, ILoadByDate
{
    /// <summary>
    /// The date of the last RunQuery; the export puts it into the file name.
    /// </summary>
    private DateTime workDate;
    /// <summary>
    /// These four fields hold the last RunQuery's raw results for the History export. They stay
    /// empty until the first query completes.
    /// </summary>
    private IEnumerable<PickingWeighInStats> weighins = [];
    private IEnumerable<EmployeeSummary> employees = [];
    private IEnumerable<Contractor> contractors = [];
    private IEnumerable<Field> fields = [];

    public override string Title { get; protected set; } = "Pick units";

    public ObservableCollection<PerfPickerPayUnits> PickerUnits { get; } = [];

    /// <summary>
    /// The view's CurrentItem is the report selected in the UI; ExecuteExport reads it to choose
    /// which CSV to write.
    /// </summary>
    public ListCollectionView ReportNamesCV { get; } = new(ReportPicking.ReportNames);

    /// <summary>
    /// The command is built on first access. It is enabled only while PickerUnits has rows, so
    /// RunQuery must raise CanExecuteChanged after refilling the list.
    /// </summary>
    public DelegateCommand ExportCommand => exportCommand ??= new DelegateCommand(ExecuteExport, () => PickerUnits.Count > 0);
    private DelegateCommand? exportCommand;

    public async Task RunQuery(DateTime date)
    {
        workDate = date;
        // The list is cleared before the awaits so the previous day's rows are not shown while the
        // new queries run.
        PickerUnits.Clear();
        // All seven queries start here and only then are awaited, so they run concurrently rather
        // than one after another.
        var tWeighins = pickingQuery.GetWeighInStatsAsync(date);
        var tTimes = pickingQuery.GetPickerTimesAsync(date);
        var tEmployees = employeeQuery.GetAllAsync();
        var tContractors = contractorQuery.GetAllAsync();
        // Fields are fetched for the season that contains the date, using the organisation's
        // season start month to find where that season begins.
        var tFields = fieldQuery.GetFieldsAsync(YummySeason.FromDate(date, farmApp.Org.SeasonStartMonth));
        var tWarnings = performanceQuery.GetWarningsAsync(date);
        var tConfig = orgConfigQuery.GetCurrentConfig(date);
        // If any query faults, this await throws and PickerUnits stays empty. The four fields are
        // then only replaced on a later successful run.
        await Task.WhenAll(tWeighins, tTimes, tEmployees, tContractors, tFields, tWarnings, tConfig);
        (weighins, employees, contractors, fields) = (tWeighins.Result, tEmployees.Result, tContractors.Result, tFields.Result);
        var config = tConfig.Result;
        // Each picker that FromWeighIns returns becomes one row, priced with the three rates from
        // the config current on the date.
        foreach (var picker in PerfPickerUnits.FromWeighIns(date, weighins, tTimes.Result, employees, contractors, fields, tWarnings.Result))
        {
            PickerUnits.Add(new PerfPickerPayUnits(picker, config.MinimumPayRate, config.CasualPayRate, config.PieceWorkPayRate));
        }
        // Raised because Count has changed, so the export button's enabled state follows the new
        // list.
        ExportCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// The History report lists every weigh-in; the others total each picker's units. Containers
    /// are named "tray" outside and "punnet" inside, as the report names a unit with no pay-by.
    /// </summary>
    private async void ExecuteExport()
    {
        // If nothing is selected, or the current item is not a string, the kilograms and
        // containers report is used.
        var reportName = ReportNamesCV.CurrentItem as string ?? ReportPicking.ReportKgsContainers;
        var fileName = $"Picking {reportName} {workDate:yyyy-MM-dd}.csv";
        // History works from the raw weigh-ins, employees, fields and contractors. Every other
        // report name is passed on with the already built PickerUnits rows.
        var file = reportName == ReportPicking.ReportHistory
            ? await ReportPicking.CSVFullDetails(weighins, employees, fields, contractors, "tray", "punnet", fileName, farmApp.OutputFolder)
            : await ReportPicking.CsvPickerTotals(PickerUnits, reportName, null, [], fileName, farmApp.OutputFolder);
        // A null path means no file was produced, so nothing is opened. Otherwise UseShellExecute
        // opens the CSV with its default application.
        if (file != null)
            Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
    }
}

/// <summary>
/// The performance screen's pack tray stats page: each tray packer's day with the trays packed of
/// each punnet type.
/// </summary>
public class PerfPackTrayViewModel(IPerformanceQuery performanceQuery, ITrayPackingQuery trayPackingQuery, IPunnetTypeQuery punnetQuery,
    FarmAppSettings farmApp) : NavigationViewModelBase, ILoadByDate
{
    public override string Title { get; protected set; } = "Pack tray stats";

    public ObservableCollection<PerfTrayPacker> Packers { get; } = [];

    public async Task RunQuery(DateTime date)
    {
        // Clearing first keeps another date's packers from staying on screen during the queries.
        Packers.Clear();
        var tPackers = performanceQuery.GetEmptyTrayPackersAsync(date);
        var tDetails = performanceQuery.GetTrayPackerDetailAsync(date);
        var tPunnets = punnetQuery.GetAllAsync();
        await Task.WhenAll(tPackers, tDetails, tPunnets);
        // A null result from the assembly is treated as an empty list, so the page simply shows no
        // packers.
        foreach (var packer in Yummy.Alg.Performance.AssembleTrayPackerPerformance(tPunnets.Result.ToArray(), tPackers.Result, tDetails.Result) ?? [])
        {
            Packers.Add(packer);
        }
    }
}

/// <summary>
/// The performance screen's warnings page: the warnings given on the day, with whom they were given
/// to and their type.
/// </summary>
public class PerfWarningViewModel(IPerformanceQuery performanceQuery, IEmployeeClient employeeQuery, IContractorQuery contractorQuery,
    FarmAppSettings farmApp, IMessageStream messageStream) : NavigationViewModelBase, ILoadByDate
{
    public override string Title { get; protected set; } = "Warnings";

    public ObservableCollection<PerfWarningRow> Warnings { get; } = [];

    public async Task RunQuery(DateTime date)
    {
        Warnings.Clear();
        var tWarnings = performanceQuery.GetWarningsAsync(date);
        var tTypes = performanceQuery.GetWarningTypesAsync();
        var tEmployees = employeeQuery.GetAllAsync();
        var tContractors = contractorQuery.GetAllAsync();
        await Task.WhenAll(tWarnings, tTypes, tEmployees, tContractors);
        // Rows are listed in the order the warnings were issued.
        foreach (var warning in tWarnings.Result.OrderBy(w => w.IssuedAt))
        {
            // An unknown employee id leaves the name null. The employer lookup then compares
            // against null, matches no contractor, and leaves Employer null too.
            var employee = tEmployees.Result.FirstOrDefault(e => e.EmployeeId == warning.EmployeeId);
            Warnings.Add(new PerfWarningRow(warning.IssuedAt, warning.EmployeeId, employee?.DisplayName,
                tContractors.Result.FirstOrDefault(c => c.Id == employee?.ContractorId)?.ContractorName,
                tTypes.Result.FirstOrDefault(t => t.Id == warning.WarningTypeId)?.Description, warning.Description, warning.IssuedBy));
        }
    }
}

/// <summary>
/// A warning as the warnings page lists it.
/// </summary>
public record PerfWarningRow(DateTimeOffset IssuedAt, int EmployeeId, string? EmployeeName, string? Employer, string? WarningType,
    string Description, string IssuedBy);
