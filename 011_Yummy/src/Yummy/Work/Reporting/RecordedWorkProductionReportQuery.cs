/*
 * Report source contract that queries recorded work for a scope under a rate use policy, a
 * per-organisation policy lookup, and two setting key strings.
 */
using Yummy.Employees;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Work.Reporting;

public interface IRecordedWorkReportSource
{
  Task<RecordedWorkReportSourceResult> QueryAsync(
      RecordedWorkReportScope scope,
      RecordedWorkRateUsePolicy rateUsePolicy,
      CancellationToken cancellationToken = default);
}

public interface IRecordedWorkOrganisationPolicySource
{
  Task<RecordedWorkOrganisationPolicy> GetAsync(
      string orgCode,
      CancellationToken cancellationToken = default);
}

public static class RecordedWorkOrganisationPolicySettings
{
  /// <summary>
  /// Being const strings, these are copied into callers at compile time.
  /// </summary>
  public const string PresetsSupportInternalEstimate =
      "WorkReportingPresetsSupportInternalEstimate";

  public const string SessionApprovedRatesSupportPayrollCompatibility =
      "WorkReportingSessionApprovedRatesSupportPayrollCompatibility";
}
