/*
 * Immutable snapshot of which dashboard pages are enabled, why, and when it was built. Both
 * factories copy page ids into a new case-insensitive set and stamp local time.
 */
namespace ZensaRix.Blazor;

public sealed record DashboardCompositionState(
  bool IsDashboardEnabled,
  IReadOnlySet<string> EnabledPageIds,
  string Reason,
  DateTimeOffset GeneratedAt)
{
  public static DashboardCompositionState Disabled(string reason)
  {
    return new DashboardCompositionState(
      false,
      new HashSet<string>(StringComparer.OrdinalIgnoreCase),
      reason,
      DateTimeOffset.Now);
  }

  public static DashboardCompositionState Enabled(IReadOnlySet<string> enabledPageIds, string reason)
  {
    return new DashboardCompositionState(
      enabledPageIds.Count > 0,
      new HashSet<string>(enabledPageIds, StringComparer.OrdinalIgnoreCase),
      reason,
      DateTimeOffset.Now);
  }

  public bool HasPage(string pageId)
  {
    return EnabledPageIds.Contains(pageId);
  }
}
