/*
 * Declares the operations that create, change, repair and inspect employee employment timelines,
 * covering employment periods, pay setups and pay transitions. Batch methods take a read-only
 * collection of requests and return a read-only list of outcomes. The others take one request and
 * return one outcome. Every result is wrapped in a Result, and every method except
 * CreateEmployeeWithEmploymentAsync also accepts an optional CancellationToken.
 */
using Talredex.Central;

namespace Talredex.Workplace.Employment;

/// <summary>
/// default(HourlyRateBaseAmendment) is Unchanged, because that member holds 0. UseConfiguredRate
/// has to be set explicitly.
/// </summary>
public enum HourlyRateBaseAmendment
{
	Unchanged = 0,
	UseConfiguredRate = 1,
}

public interface IEmploymentTimelineService
{
	/// <summary>
	/// This is the only member without a CancellationToken, and it returns its own
	/// started-employment outcome type.
	/// </summary>
	Task<Result<EmployeeEmploymentStartedOutcome>> CreateEmployeeWithEmploymentAsync(
		CreateEmployeeWithEmploymentRequest request);

	/// <summary>
	/// Scheduling and amending pay setups return the same outcome type, as one list for the whole
	/// batch. The single-transition move and remove methods below return one such outcome each.
	/// </summary>
	Task<Result<IReadOnlyList<EmploymentPaySetupScheduledOutcome>>> SchedulePaySetupsAsync(
		IReadOnlyCollection<ScheduleEmploymentPaySetupRequest> requests,
		CancellationToken cancellationToken = default);

	Task<Result<IReadOnlyList<EmploymentPaySetupScheduledOutcome>>> AmendPaySetupsAsync(
		IReadOnlyCollection<AmendEmploymentPaySetupRequest> requests,
		CancellationToken cancellationToken = default);

	/// <summary>
	/// Bulk reconcile and repair return timeline mutation outcomes rather than pay setup outcomes,
	/// as do the single repairs and employment changes that follow.
	/// </summary>
	Task<Result<IReadOnlyList<EmploymentTimelineMutationOutcome>>> ReconcilePayTimelinesAsync(
		IReadOnlyCollection<ReconcileEmploymentPayTimelineRequest> requests,
		CancellationToken cancellationToken = default);

	Task<Result<IReadOnlyList<EmploymentTimelineMutationOutcome>>> RepairHostedEmploymentPayTimelinesAsync(
		IReadOnlyCollection<RepairHostedEmploymentPayTimelineRequest> requests,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentPaySetupScheduledOutcome>> MovePayTransitionAsync(
		MoveEmploymentPayTransitionRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentPaySetupScheduledOutcome>> RemovePayTransitionAsync(
		RemoveEmploymentPayTransitionRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> RepairInitialPayAnchorAsync(
		RepairInitialEmploymentPayAnchorRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> InitializeEmploymentPayAnchorAsync(
		InitializeEmploymentPayAnchorRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> ChangeEmploymentStartAsync(
		ChangeEmploymentStartRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> AdjustEmploymentStartAndPaySetupAsync(
		AdjustEmploymentStartAndPaySetupRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> ExtendEmploymentAndPaySetupAsync(
		ExtendEmploymentAndPaySetupRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> TerminateEmploymentAsync(
		TerminateEmploymentRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> CorrectEmploymentContractorAsync(
		CorrectEmploymentContractorRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> CorrectEmploymentAssignmentAsync(
		CorrectEmploymentAssignmentRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> BeginEmploymentAsync(
		BeginEmploymentRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> MaterializeLegacyEmploymentAsync(
		MaterializeLegacyEmploymentRequest request,
		CancellationToken cancellationToken = default);

	Task<Result<EmploymentTimelineMutationOutcome>> RemoveErroneousEmploymentAsync(
		RemoveErroneousEmploymentRequest request,
		CancellationToken cancellationToken = default);

	/// <summary>
	/// Takes employee ids rather than request objects and returns one read-only list of
	/// inspections.
	/// </summary>
	Task<Result<IReadOnlyList<EmploymentTimelineInspection>>> InspectAsync(
		IReadOnlyCollection<int> employeeIds,
		CancellationToken cancellationToken = default);

	/// <summary>
	/// Returns its own outcome type, whereas the other single employment changes above return
	/// EmploymentTimelineMutationOutcome.
	/// </summary>
	Task<Result<SubsequentEmploymentStartedOutcome>> BeginSubsequentEmploymentAsync(
		BeginSubsequentEmploymentRequest request,
		CancellationToken cancellationToken = default);
}
