/*
 * Enums for recorded work amounts: the basis an amount came from, why it was selected, how two
 * amounts compare, evidence for a difference, rules still outstanding and how a certification
 * difference is classed.
 */
namespace Yummy.Work.Reporting;

public enum RecordedWorkAmountBasis
{
  /// <summary>
  /// Unavailable is 0, so a default value reads as no basis.
  /// </summary>
  Unavailable = 0,
  DirectHourlyRateEstimate = 1,
  DirectUnitRateEstimate = 2,
  MinimumFloorTestedEstimate = 3,
  PayrollCompatibleOutcome = 4,
  CommittedPayroll = 5,
  BaseSessionPay = 6,
  PayrollReadyEarningsPreview = 7,
  TrustedPayrollTotal = 8,
  WorkCalculationReview = 9
}

public enum RecordedWorkAmountSelectionReason
{
  RicherCalculatedOutcome = 1,
  DirectEstimateOnly = 2,
  NoAmountAvailable = 3,
  CalculatedAmount = 4,
  DirectAmountFallback = 5,
  NoSelectableAmount = 6
}

public enum RecordedWorkAmountComparisonStatus
{
  Exact = 1,
  Different = 2,
  DirectUnavailable = 3,
  CandidateUnavailable = 4,
  BothUnavailable = 5
}

public enum RecordedWorkAmountDifferenceEvidence
{
  MinimumFloorApplied = 1,
  AwardAdjustmentPresent = 2,
  RoundingAdjustmentPresent = 3,
  EvidenceObservedAtDifferentTimes = 4,
  UnexplainedCalculationDifference = 5
}

public enum RecordedWorkOutstandingRule
{
  MinimumFloor = 1,
  AwardAdjustments = 2,
  /// <summary>
  /// PayIneligible and ApprovalStateUnknown have no explicit values and follow on as 3 and 4.
  /// </summary>
  PayIneligible,
  ApprovalStateUnknown
}

public enum RecordedWorkCertificationDifferenceDisposition
{
  Contradiction = 1,
  ExpectedSourceSemanticGap = 2
}
