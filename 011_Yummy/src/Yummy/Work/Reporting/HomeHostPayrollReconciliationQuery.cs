/*
 * Compares home and host payroll data for one employer over a period, optionally for one host
 * session, and names the outcome codes: match or different, a next step, and the kinds of
 * difference in recorded evidence and in payroll-ready results.
 */
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Work.Reporting;

public interface IHomeHostPeriodComparisonQuery
{
  Task<HomeHostPeriodComparisonResult> GetAsync(
      string homeOrgCode,
      string hostOrgCode,
      int employerId,
      DateTime periodStart,
      DateTime periodEnd,
      int? hostSessionId = null,
      CancellationToken cancellationToken = default);
}

public enum HomeHostPostImportStatus
{
  Match = 1,
  Different = 2
}

/// <summary>
/// None is 1, not 0, so a default value matches no resolution.
/// </summary>
public enum HomeHostPostImportResolution
{
  None = 1,
  ReimportWorkThenRecheck = 2,
  ReviewPaySetup = 3
}

public enum HomeHostRecordedEvidenceDifferenceKind
{
  HostWorkerIdMissing = 1,
  ImportedWorkerIdMissing = 2,
  WorkerMissingFromHost = 3,
  WorkerMissingFromImported = 4,
  WorkDate = 5,
  OperationalHours = 6,
  PayableHours = 7,
  LunchHours = 8,
  Division = 9,
  Activity = 10,
  Location = 11,
  UnitMissingFromHost = 12,
  UnitMissingFromImported = 13,
  QuantityBasis = 14,
  Quantity = 15,
  EffectiveRate = 16,
  RateApprovalState = 17,
  MissingHostWorkerIdentity = 18,
  MissingImportedWorkerIdentity = 19,
  EmployeeIdentityChanged = 20,
  WorkerLinkChanged = 21
}

/// <summary>
/// Some names match the evidence kinds but the numbers differ, such as EmployeeIdentityChanged at
/// 20 there and 18 here, so values don't convert between the two enums.
/// </summary>
public enum HomeHostPayrollReadyDifferenceKind
{
  HostWorkerIdMissing = 1,
  ImportedWorkerIdMissing = 2,
  WorkerMissingFromHost = 3,
  WorkerMissingFromImported = 4,
  AmbiguousWorkerSessionOutcome = 5,
  FloorDecision = 6,
  LineMissingFromHost = 7,
  LineMissingFromImported = 8,
  LineCount = 9,
  Quantity = 10,
  Rate = 11,
  Hours = 12,
  CalculatedAmount = 13,
  PayableAmount = 14,
  RoundingAdjustment = 15,
  EarningsTotal = 16,
  DuplicateWorkerOutcome = 17,
  EmployeeIdentityChanged = 18,
  WorkerLinkChanged = 19
}
