namespace Talredex.Worker
{
    /// <summary>
    /// Immutable, worker-centric readiness result for UPDATE/CREATE eligibility.
    /// This is a boundary contract; it does not mutate worker state.
    /// </summary>
    public record WorkerIntakeReadiness(
        WorkerIntakeOutcomeCode Code,
        WorkerIntakeSeverity Severity,
        string Message,
        WorkerIntakeNextActionCode[] NextActions,
        string[] MissingFields,
        string[] BlockingReasons,
        WorkerIdentityCandidate[] WorkerCandidates,
        HostEmployeeCandidate[] HostEmployeeCandidates,
        HostContractorOption[] HostContractorOptions,
        long? WorkerId,
        int? HomeEmployeeId,
        int? HostEmployeeId,
        string HomeOrgCode,
        string HostOrgCode,
        int? EmployerId,
        bool SafeToPrintIdCard);
}
