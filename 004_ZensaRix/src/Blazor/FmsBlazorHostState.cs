/*
 * This class holds the open farm's services for the Blazor pages, with a single lock guarding all
 * of that state. SetFarm replaces every service together and ClearFarm nulls them all. Each raises
 * Changed after releasing the lock, and ClearFarm also asks the people workspace to reset. Readers
 * take either single properties or a Runtime snapshot, built under the lock so it never mixes two
 * farms. Three further events let pages ask each other to refresh.
 */
#nullable enable

using Talredex.Central;
using NorraRel.Farm.Contracts;
using Yummy.App;
using Yummy.Client;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.List;
using Yummy.Packing.PunnetIssue;
using Yummy.Performance;
using Yummy.Sync;
using Yummy.Types;
using Yummy.Agronomy;

namespace ZensaRix.Blazor;

/// <summary>
/// The IBlocksSetupPageRefresh interface is met by RequestBlocksSetupRefresh, which raises
/// RefreshRequested.
/// </summary>
public sealed class FmsBlazorHostState : IBlocksSetupPageRefresh
{
    /// <summary>
    /// This one lock covers the services and the dashboard composition, so a reader never sees half
    /// of a SetFarm or ClearFarm.
    /// </summary>
    private readonly object gate = new();
    /// <summary>
    /// The dashboard stays disabled until SetFarm supplies a composition.
    /// </summary>
    private DashboardCompositionState dashboardComposition =
        DashboardCompositionState.Disabled("Dashboard composition has not been evaluated.");
    private FarmAppSettings? farmApp;
    private YummyWebApiClient? apiClient;
    private ILightSessionQuery? lightSessionQuery;
    private IProductionQuery? productionQuery;
    private IPunnetIssueQuery? punnetIssueQuery;
    private ISyncMaster? syncMaster;
    private IEmployeeQuery? employeeQuery;
    private IContractorQuery? contractorQuery;
    private IMessageStream? messageStream;
    private Talredex.Client.Commander? commander;
    private Yummy.Central.Connections? connections;
    private IBlockQuery? blockQuery;
    private ILocationQuery? locationQuery;
    private ICultivarQuery? cultivarQuery;
    private IRunnerGrowerQuery? runnerGrowerQuery;

    /// <summary>
    /// All four events are raised on the caller's thread with no lock held. The null-conditional
    /// invoke makes raising them a no-op when nothing is subscribed.
    /// </summary>
    public event Action? Changed;
    public event Action? PeopleGroupsRefreshRequested;
    public event Action? PeopleWorkspaceResetRequested;
    public event Action? RefreshRequested;

    public void RequestPeopleGroupsRefresh()
    {
        PeopleGroupsRefreshRequested?.Invoke();
    }

    public void RequestBlocksSetupRefresh()
    {
        RefreshRequested?.Invoke();
    }

    /// <summary>
    /// True from SetFarm until ClearFarm.
    /// </summary>
    public bool HasFarm
    {
        get
        {
            lock (gate)
            {
                return farmApp is not null;
            }
        }
    }

    /// <summary>
    /// Falls back to "FMS" when there is no farm or no signed-in user name.
    /// </summary>
    public string DisplayName
    {
        get
        {
            lock (gate)
            {
                return farmApp?.YummyUser?.Username ?? "FMS";
            }
        }
    }

    /// <summary>
    /// Returns an empty array, never null, when the farm, app info or user is missing.
    /// </summary>
    public IReadOnlyList<int> EmployerIds
    {
        get
        {
            lock (gate)
            {
                return farmApp?.AppInfo?.User?.GetEmployerIds() ?? Array.Empty<int>();
            }
        }
    }

    public DashboardCompositionState DashboardComposition
    {
        get
        {
            lock (gate)
            {
                return dashboardComposition;
            }
        }
    }

    public bool IsDashboardEnabled
    {
        get
        {
            lock (gate)
            {
                return dashboardComposition.IsDashboardEnabled;
            }
        }
    }

    public bool IsDashboardPageEnabled(string pageId)
    {
        lock (gate)
        {
            return dashboardComposition.HasPage(pageId);
        }
    }

    /// <summary>
    /// Builds a new summary on each read, or returns null when no farm is open.
    /// </summary>
    public OrgSumm? CurrentOrganisation
    {
        get
        {
            lock (gate)
            {
                return ToSummary(farmApp?.Org);
            }
        }
    }

    /// <summary>
    /// A new record is built on every read from fields taken under one lock, so all of its services
    /// belong to the same farm. After ClearFarm every member is null.
    /// </summary>
    public FarmDashboardRuntime Runtime
    {
        get
        {
            lock (gate)
            {
                return new FarmDashboardRuntime(
                    farmApp,
                    apiClient,
                    lightSessionQuery,
                    productionQuery,
                    punnetIssueQuery,
                    syncMaster,
                    employeeQuery,
                    contractorQuery,
                    messageStream,
                    commander,
                    connections,
                    blockQuery,
                    locationQuery,
                    cultivarQuery,
                    runnerGrowerQuery);
            }
        }
    }

    /// <summary>
    /// Replaces all the services together. A null composition disables the dashboard and records
    /// why.
    /// </summary>
    public void SetFarm(
        FarmAppSettings farmApp,
        YummyWebApiClient apiClient,
        ILightSessionQuery lightSessionQuery,
        IProductionQuery productionQuery,
        IPunnetIssueQuery punnetIssueQuery,
        ISyncMaster syncMaster,
        IEmployeeQuery employeeQuery,
        IContractorQuery contractorQuery,
        IMessageStream messageStream,
        Talredex.Client.Commander commander,
        Yummy.Central.Connections connections,
        IBlockQuery blockQuery,
        ILocationQuery locationQuery,
        ICultivarQuery cultivarQuery,
        IRunnerGrowerQuery runnerGrowerQuery,
        DashboardCompositionState? dashboardComposition)
    {
        lock (gate)
        {
            this.farmApp = farmApp;
            this.apiClient = apiClient;
            this.lightSessionQuery = lightSessionQuery;
            this.productionQuery = productionQuery;
            this.punnetIssueQuery = punnetIssueQuery;
            this.syncMaster = syncMaster;
            this.employeeQuery = employeeQuery;
            this.contractorQuery = contractorQuery;
            this.messageStream = messageStream;
            this.commander = commander;
            this.connections = connections;
            this.blockQuery = blockQuery;
            this.locationQuery = locationQuery;
            this.cultivarQuery = cultivarQuery;
            this.runnerGrowerQuery = runnerGrowerQuery;
            this.dashboardComposition = dashboardComposition
                ?? DashboardCompositionState.Disabled("Dashboard composition was not supplied.");
        }

        // Raised after the lock is released, so handlers that read these properties, possibly on
        // another thread, do not wait on the gate.
        Changed?.Invoke();
    }

    public void ClearFarm()
    {
        lock (gate)
        {
            farmApp = null;
            apiClient = null;
            lightSessionQuery = null;
            productionQuery = null;
            punnetIssueQuery = null;
            syncMaster = null;
            employeeQuery = null;
            contractorQuery = null;
            messageStream = null;
            commander = null;
            connections = null;
            blockQuery = null;
            locationQuery = null;
            cultivarQuery = null;
            runnerGrowerQuery = null;
            dashboardComposition = DashboardCompositionState.Disabled("Dashboard cleared.");
        }

        Changed?.Invoke();
        // The reset follows Changed, so by the time the people workspace resets, subscribers have
        // already seen that there is no farm.
        PeopleWorkspaceResetRequested?.Invoke();
    }

    private static OrgSumm? ToSummary(Yummy.Central.Organisation? organisation)
    {
        // The fourth value is always the fixed text "FarmDb", whatever the organisation.
        return organisation is null
            ? null
            : new OrgSumm(organisation.Code, organisation.Name, organisation.ShortCode, "FarmDb");
    }
}

/// <summary>
/// An immutable snapshot of the services at the moment Runtime was read. Later SetFarm or ClearFarm
/// calls do not change a snapshot already taken.
/// </summary>
public sealed record FarmDashboardRuntime(
    FarmAppSettings? FarmApp,
    YummyWebApiClient? ApiClient,
    ILightSessionQuery? LightSessionQuery,
    IProductionQuery? ProductionQuery,
    IPunnetIssueQuery? PunnetIssueQuery,
    ISyncMaster? SyncMaster,
    IEmployeeQuery? EmployeeQuery,
    IContractorQuery? ContractorQuery,
    IMessageStream? MessageStream,
    Talredex.Client.Commander? Commander,
    Yummy.Central.Connections? Connections,
    IBlockQuery? BlockQuery,
    ILocationQuery? LocationQuery,
    ICultivarQuery? CultivarQuery,
    IRunnerGrowerQuery? RunnerGrowerQuery);
