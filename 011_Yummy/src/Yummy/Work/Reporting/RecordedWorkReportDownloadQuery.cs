/*
 * Download contract for recorded work reports, the ids of the downloadable artifacts, and the
 * error codes a download can report.
 */
using Yummy.Types;

namespace Yummy.Work.Reporting;

public interface IRecordedWorkReportDownloadQuery
{
  Task<RecordedWorkReportDownloadResult> DownloadAsync(
      RecordedWorkReportDownloadRequest request,
      CancellationToken cancellationToken = default);
}

public enum RecordedWorkReportArtifactId
{
  ProductionDetailCsv = 1,
  WorkerSessionCsv = 2,
  LabourHireInvoiceBreakdownCsv = 3,
  HostLabourCostsCsv = 4,
  HostLabourReconciliationCsv = 5,
  HostLabourReconciliationDetailCsv = 6,
  /// <summary>
  /// The longer names are aliases of the first six values, with HostLabourCosts and HostLabourCost
  /// both equal to 4; ToString on such a value may return any of its names, so compare by value.
  /// </summary>
  RecordedWorkProductionDetail = ProductionDetailCsv,
  RecordedWorkWorkerSessionSummary = WorkerSessionCsv,
  LabourHireInvoiceBreakdown = LabourHireInvoiceBreakdownCsv,
  HostLabourCosts = HostLabourCostsCsv,
  HostLabourCost = HostLabourCostsCsv,
  HostLabourReconciliation = HostLabourReconciliationCsv,
  HostLabourReconciliationDetail = HostLabourReconciliationDetailCsv
}

public enum RecordedWorkReportDownloadErrorCode
{
  InvalidRequest = 1,
  AuthenticationRequired = 2,
  OrganisationDenied = 3,
  PermissionDenied = 4,
  /// <summary>
  /// No member has value 5.
  /// </summary>
  ReportingDisabled = 6,
  LensDisabled = 7,
  PolicyUnavailable = 8,
  ArtifactTooLarge = 9,
  ArtifactUnavailable = 10,
  NetworkError = 11,
  InvalidResponse = 12,
  ServerError = 13
}
