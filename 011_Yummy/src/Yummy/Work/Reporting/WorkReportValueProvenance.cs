namespace Yummy.Work.Reporting;

public enum WorkReportValueProvenance
{
    /// <summary>
    /// Starts at 1 so zero stays unnamed; later members count up from here, so reordering changes
    /// their values.
    /// </summary>
    RawRecorded = 1,
    DerivedFromWorkEvents,
    CompletedTimesheet,
    BasePreset,
    HistoricalPreset,
    SessionApproved,
    ExternalAgreement,
    PayrollCalculated,
    CommittedPayroll,
    LimitedPreset,
    EmploymentAgreement,
    SessionRecordedRate,
    RunningPreset,
    SourcePreset,
    LimitedPrimaryPreset,
    LimitedSubsidyPreset,
    ApprovedReconciliationOrigin,
    HostComputedAmount,
    // The names the reports give the approved rates: a session's approved rate and the agreed ones.
    ApprovedRate = SessionApproved,
    UtilityAgreementFloor = EmploymentAgreement,
    TodgoAgreedRate = ExternalAgreement
}
