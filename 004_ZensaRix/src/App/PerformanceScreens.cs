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

namespace ZensaRix.App;

/// <summary>
/// The performance screen's old pick units page, as the farm composes it; it has no view yet.
/// </summary>
public class PickingUnitsViewModel(IMessageStream messageStream, IPerformanceQuery performanceQuery, DailyPickingWebQuery pickStatsQuery,
    IPickingQuery pickingQuery, IFieldQuery fieldQuery, ICultivarQuery cultivarQuery, IEmployeeClient employeeQuery,
    IContractorQuery contractorQuery, IOrgConfigQuery orgConfigQuery, FarmAppSettings farmApp, IAppConfig localUserConfig,
    ILocationQuery locationQuery, IDivisionQuery divisionQuery, TrayDefinitionLocalQuery trayDefinitionQuery) : NavigationViewModelBase
{
    public override string Title { get; protected set; } = "Pick units";
}

/// <summary>
/// The performance screen's pack tray stats page, as the farm composes it; it has no view yet.
/// </summary>
public class PerfPackTrayViewModel(IPerformanceQuery performanceQuery, ITrayPackingQuery trayPackingQuery, IPunnetTypeQuery punnetQuery,
    FarmAppSettings farmApp) : NavigationViewModelBase
{
    public override string Title { get; protected set; } = "Pack tray stats";
}

/// <summary>
/// The performance screen's warnings page, as the farm composes it; it has no view yet.
/// </summary>
public class PerfWarningViewModel(IPerformanceQuery performanceQuery, IEmployeeClient employeeQuery, IContractorQuery contractorQuery,
    FarmAppSettings farmApp, IMessageStream messageStream) : NavigationViewModelBase
{
    public override string Title { get; protected set; } = "Warnings";
}
