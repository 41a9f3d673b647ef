/*
 * Three queries over one RecordedWorkReportScope, for labour cost, work and reconciliation; the
 * first two return the same result type. Each takes an optional cancellation token.
 */
namespace Yummy.Work.Reporting;

public interface IHostLabourCostQuery
{
  Task<HostLabourCostSourceResult> GetAsync(
      RecordedWorkReportScope scope,
      CancellationToken cancellationToken = default);
}

public interface IHostLabourWorkQuery
{
  Task<HostLabourCostSourceResult> GetWorkAsync(
      RecordedWorkReportScope scope,
      CancellationToken cancellationToken = default);
}

public interface IHostLabourCostReconciliationQuery
{
  Task<HostLabourCostReconciliationSource> GetReconciliationAsync(
      RecordedWorkReportScope scope,
      CancellationToken cancellationToken = default);
}
