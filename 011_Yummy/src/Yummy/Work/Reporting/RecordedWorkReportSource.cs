namespace Yummy.Work.Reporting {
    /// <summary>
    /// Exact consolidated-client identity for a recorded-work source read.
    /// </summary>
    public sealed record RecordedWorkWorkerSessionIdentity(
        string OrgCode,
        int ContractorId,
        int EmployeeId,
        int SessionId,
        Performance.WorkSourceTable Source);

    /// <summary>
    /// A recorded-work session or break meeting its explicit request grain.
    /// </summary>
    public sealed record RecordedWorkProductionDetailRow(
        RecordedWorkFact Fact,
        bool CountsWorkerSessionHours,
        decimal? OperationalHoursContribution,
        decimal? PayableHoursContribution,
        decimal? LunchHoursContribution);
}
