/*
 * Decides which farm dashboard pages are shown from the farm app settings. ComposeAsync asks
 * GetFarmDashboardAvailability whether a farm organisation is selected. If none is, it returns a
 * disabled state carrying that reason; otherwise it enables the overview, host activity and AWOL
 * pages. The work runs synchronously and is wrapped in an already completed task.
 */
using Talredex.Central;
using Talredex.Super;
using Talredex.Worker;
using Yummy.App;

namespace ZensaRix.Blazor;

public sealed class DashboardCompositionService
{
  public const string OverviewPageId = "fms-dashboard-overview";
  public const string HostActivityPageId = "fms-dashboard-host-activity";
  public const string WorkReportsPageId = "fms-dashboard-work-reports";
  public const string AwolPageId = "fms-dashboard-awol";

  public Task<DashboardCompositionState> ComposeAsync(FarmAppSettings farmApp, IWorkerQuery workerQuery)
  {
    // Case-insensitive so that ids differing only in letter case count as one page.
    var pages = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    var farm = GetFarmDashboardAvailability(farmApp);
    if (!farm.IsAvailable)
    {
      return Task.FromResult(DashboardCompositionState.Disabled(farm.Reason));
    }

    pages.Add(OverviewPageId);
    pages.Add(HostActivityPageId);
    pages.Add(AwolPageId);

    return Task.FromResult(DashboardCompositionState.Enabled(
        pages,
        "Farm dashboard and activity are available."));
  }

  private static DashboardPageAvailability GetFarmDashboardAvailability(FarmAppSettings? farmApp)
  {
    // A null settings object, a null organisation, or a blank or whitespace code all mean no
    // selection; for example a code of "  " yields Unavailable.
    if (string.IsNullOrWhiteSpace(farmApp?.Org?.Code))
    {
      return DashboardPageAvailability.Unavailable("No selected farm organisation.");
    }
    return DashboardPageAvailability.Available("Farm dashboard is available.");
  }

    private sealed record DashboardPageAvailability(bool IsAvailable, string Reason)
    {
        public static DashboardPageAvailability Available(string reason)
            => new(true, reason);

        public static DashboardPageAvailability Unavailable(string reason)
            => new(false, reason);
    }
}
