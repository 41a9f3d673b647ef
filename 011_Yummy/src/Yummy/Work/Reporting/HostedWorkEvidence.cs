/*
 * Hosted-work contracts for one employer between a home and a host organisation: a validation
 * query over a date range with an optional as-of date, and an import readiness query for a pay
 * period. The enums name evidence sides, conserved measures, validation and readiness issue kinds,
 * a severity, fact review codes, report measures, session differences and capability reasons. All
 * start at 1, so a zero value matches no member.
 */
namespace Yummy.Work.Reporting;

public interface IHostedWorkValidationQuery
{
  Task<HostedWorkValidationResult> ValidateAsync(
      string homeOrgCode,
      string hostOrgCode,
      int employerId,
      DateTime startDate,
      DateTime endDate,
      DateTime? asOfDate = null,
      CancellationToken cancellationToken = default);
}

public interface IHostedWorkImportReadinessQuery
{
  Task<HostedWorkImportReadinessResult> GetAsync(
      string homeOrgCode,
      string hostOrgCode,
      int employerId,
      DateTime periodStart,
      DateTime periodEnd,
      CancellationToken cancellationToken = default);
}

public enum HomeHostSessionEvidenceSide
{
  Host = 1,
  ImportedHome = 2
}

/// <summary>
/// Most measures come in pairs, a quantity then a count of records missing it, such as
/// OperationalHours 3 and MissingOperationalHoursCount 4; ParticipantCount and UnitBucketCount
/// stand alone.
/// </summary>
public enum RecordedWorkConservationMeasure
{
  ParticipantCount = 1,
  UnitBucketCount = 2,
  OperationalHours = 3,
  MissingOperationalHoursCount = 4,
  LunchHours = 5,
  MissingLunchHoursCount = 6,
  RecordedQuantity = 7,
  MissingRecordedQuantityCount = 8,
  Kilograms = 9,
  MissingKilogramsCount = 10,
  OuterCount = 11,
  MissingOuterCountCount = 12,
  InnerCount = 13,
  MissingInnerCountCount = 14
}

public enum HostedWorkValidationIssueKind
{
  MissingHostWorkerId = 1,
  MissingHomeEmployee = 2,
  EmploymentBasisMismatch = 3,
  ClassificationLevelMismatch = 4,
  BaseHourlyRateMismatch = 5,
  EffectiveHourlyRateMismatch = 6,
  BaseRateSettingMismatch = 7,
  HostSessionChangedAfterImport = 8,
  CustomHourlyRateMismatch = 9,
  HostEmploymentTimelineIssue = 10,
  HomeEmploymentTimelineIssue = 11,
  TaxTypeMismatch = 12,
  EmployeeMissingOnHost = 13,
  ConfigurationError = 14,
  EmploymentPeriodMismatch = 15,
  InactiveDivisionMismatch = 16,
  HomeHostPayProfileDiffers = 17
}

public enum RecordedWorkFactReviewCode
{
  MissingQuantity = 1,
  MissingTime = 2,
  IncompletePayableTime = 3,
  OverlappingTimeRows = 4,
  MissingRate = 5,
  RateNotFitForInternalEstimate = 6,
  ContractorInvoiceAgreementMissing = 7
}

public enum WorkReportMeasure
{
  UnitQuantity = 1,
  PresenceTime = 2,
  OperationalHours = 3,
  CompletedWorkedHours = 4,
  Lunch = 5,
  EffectivePayableRate = 6,
  ContractorInvoiceRate = 7,
  DirectCost = 8,
  PayableHours = 9
}

/// <summary>
/// Several names repeat those in HostedWorkValidationIssueKind or RecordedWorkFactReviewCode with
/// other numbers, such as MissingTime at 3 here and 2 there, so values can't be cast across.
/// </summary>
public enum HostedWorkImportReadinessIssueKind
{
  MissingHostWorkerId = 1,
  MissingHomeEmployee = 2,
  MissingTime = 3,
  IncompletePayableTime = 4,
  OverlappingTimeRows = 5,
  MissingQuantity = 6,
  MissingApprovedPieceRate = 7,
  PaySetupMismatch = 8,
  EmploymentTimelineIssue = 9
}

/// <summary>
/// Blocker is the higher value, so sorting by value puts blockers after warnings.
/// </summary>
public enum HostedWorkImportReadinessSeverity
{
  Warning = 1,
  Blocker = 2
}

/// <summary>
/// Most codes name one field that can differ between the two sides; the last four pair SourceRate
/// and RatePayBy with their Mismatch forms.
/// </summary>
public enum RecordedWorkSessionDifferenceCode
{
  ParticipantMissingFromSessionQuery = 1,
  ParticipantMissingFromFactSet = 2,
  UnitMissingFromSessionQuery = 3,
  UnitMissingFromFactSet = 4,
  Contractor = 5,
  EmployeeName = 6,
  OperationalHours = 7,
  LunchHours = 8,
  HasAnyTime = 9,
  OverlappingTimeRows = 10,
  Division = 11,
  Activity = 12,
  Location = 13,
  UnitName = 14,
  UnitMeasure = 15,
  RecordedQuantity = 16,
  Kilograms = 17,
  OuterCount = 18,
  InnerCount = 19,
  SourceRate = 20,
  RatePayBy = 21,
  SourceRateMismatch = 22,
  RatePayByMismatch = 23
}

public enum WorkReportCapabilityReasonCode
{
  IncompleteQuantity = 1,
  MissingTime = 2,
  MissingFinishedTime = 3,
  DerivedTimeOnly = 4,
  MissingEffectiveRate = 5,
  RateNotApprovedForPurpose = 6,
  MissingCost = 7,
  MeasureNotProjected = 8,
  LensDisabled = 9,
  MeasureNotFitForPurpose = 10,
  OverlappingTimeRows = 11
}
