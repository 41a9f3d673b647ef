namespace Talredex.Worker;

/// <summary>
/// A structured worker intake command outcome.
/// It implements <see cref="ToCommandResult"/> for legacy callers,
/// while preserving identity/option data and next actions.
/// </summary>
public record WorkerIntakeCommandOutcome(
	WorkerIntakeOutcomeCode Code,
	WorkerIntakeSeverity Severity,
	string Message,
	WorkerIntakeNextActionCode[] NextActions,
	WorkerIdentityCandidate[] WorkerCandidates,
	HostEmployeeCandidate[] HostEmployeeCandidates,
	HostContractorOption[] HostContractorOptions,
	string[] BlockingReasons,
	long? WorkerId,
	int? HomeEmployeeId,
	int? HostEmployeeId,
	string? HomeOrgCode,
	string? HostOrgCode,
	int? EmployerId,
	bool SafeToPrintIdCard)
{
	/// <summary>
	/// Convert for backward compatibility with existing command results.
	/// </summary>
	public CommandResult ToCommandResult() => new(
		Success: Severity is WorkerIntakeSeverity.Success or WorkerIntakeSeverity.Warning,
		Message: Message,
		ResponsePayload: this,
		ResponseType: GetType().FullName
	);

	/// <summary>
	/// Factory for success outcomes. Ensures consistent shape.
	/// </summary>
	public static WorkerIntakeCommandOutcome Succeeded(
		WorkerIntakeOutcomeCode code,
		string message,
		long? workerId = null,
		int? homeEmployeeId = null,
		int? hostEmployeeId = null,
		string? homeOrgCode = null,
		string? hostOrgCode = null,
		int? employerId = null,
		bool safeToPrintIdCard = false,
		params WorkerIntakeNextActionCode[] nextActions)
		=> new(
			Code: code,
			Severity: WorkerIntakeSeverity.Success,
			Message: message,
			NextActions: nextActions,
			WorkerCandidates: Array.Empty<WorkerIdentityCandidate>(),
			HostEmployeeCandidates: Array.Empty<HostEmployeeCandidate>(),
			HostContractorOptions: Array.Empty<HostContractorOption>(),
			BlockingReasons: Array.Empty<string>(),
			WorkerId: workerId,
			HomeEmployeeId: homeEmployeeId,
			HostEmployeeId: hostEmployeeId,
			HomeOrgCode: homeOrgCode,
			HostOrgCode: hostOrgCode,
			EmployerId: employerId,
			SafeToPrintIdCard: safeToPrintIdCard);

	/// <summary>
	/// Factory for blocked outcomes.
	/// </summary>
	public static WorkerIntakeCommandOutcome Blocked(
		WorkerIntakeOutcomeCode code,
		string message,
		string[] blockingReasons,
		WorkerIntakeNextActionCode[] nextActions,
		WorkerIdentityCandidate[]? workerCandidates = null,
		HostEmployeeCandidate[]? hostEmployeeCandidates = null,
		HostContractorOption[]? hostContractorOptions = null,
		long? workerId = null,
		int? homeEmployeeId = null,
		int? hostEmployeeId = null,
		string? homeOrgCode = null,
		string? hostOrgCode = null,
		int? employerId = null)
		=> new(
			Code: code,
			Severity: WorkerIntakeSeverity.Blocked,
			Message: message,
			NextActions: nextActions,
			WorkerCandidates: workerCandidates ?? Array.Empty<WorkerIdentityCandidate>(),
			HostEmployeeCandidates: hostEmployeeCandidates ?? Array.Empty<HostEmployeeCandidate>(),
			HostContractorOptions: hostContractorOptions ?? Array.Empty<HostContractorOption>(),
			BlockingReasons: blockingReasons,
			WorkerId: workerId,
			HomeEmployeeId: homeEmployeeId,
			HostEmployeeId: hostEmployeeId,
			HomeOrgCode: homeOrgCode,
			HostOrgCode: hostOrgCode,
			EmployerId: employerId,
			SafeToPrintIdCard: false);
}
