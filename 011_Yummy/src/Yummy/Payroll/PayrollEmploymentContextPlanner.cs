/*
 * Matches each employee's work days inside a pay period to the employment covering that day, then
 * turns the matches into per-employment contexts and a status. Resolve drops out-of-range days,
 * groups the rest by employee in ascending id order and passes each group, with that employee's
 * periods and legacy record, to ResolveEmployee. ResolveEmployee builds one Assignment per placed
 * day and one issue per day it cannot place, then merges assignments into contexts. The status
 * follows a fixed precedence: ambiguity, then unplaced work, then several contractors, then an
 * expected-contractor mismatch, then use of legacy data, else ready.
 */
using System.Runtime.CompilerServices;

namespace Yummy.Payroll;

public sealed class PayrollEmploymentContextPlanner
{
	public IReadOnlyList<PayrollEmploymentResolution> Resolve(
		DateTime payPeriodStart,
		DateTime payPeriodEnd,
		IReadOnlyCollection<PayrollWorkDayEvidence> workDays,
		IReadOnlyCollection<PayrollEmploymentPeriodEvidence> periods,
		IReadOnlyCollection<PayrollLegacyEmploymentEvidence> legacyEmployments,
		int? expectedContractorId = null,
		int? requestedEmployeeId = null)
	{
		// Both bounds are cut to midnight so a time of day never excludes a boundary day; equal
		// start and end is a one-day period.
		var start = payPeriodStart.Date;
		var end = payPeriodEnd.Date;
		if (end < start)
			throw new ArgumentException("Pay period end cannot precede pay period start.", nameof(payPeriodEnd));

		// An employee whose days all fall outside the period gets no resolution at all;
		// SingleOrDefault throws if two legacy records share one employee id.
		var result = (workDays ?? Array.Empty<PayrollWorkDayEvidence>())
			.Where(day => day.WorkDate.Date >= start && day.WorkDate.Date <= end)
			.GroupBy(day => day.EmployeeId)
			.OrderBy(group => group.Key)
			.Select(group => ResolveEmployee(
				group.Key,
				start,
				end,
				group.OrderBy(day => day.WorkDate).ToArray(),
				(periods ?? Array.Empty<PayrollEmploymentPeriodEvidence>()).Where(period => period.EmployeeId == group.Key).ToArray(),
				(legacyEmployments ?? Array.Empty<PayrollLegacyEmploymentEvidence>()).SingleOrDefault(legacy => legacy.EmployeeId == group.Key),
				expectedContractorId))
			.ToArray();

		// The placeholder is added only when no employee resolved; if others did, the requested
		// employee's absence is not reported.
		if (result.Length == 0 && requestedEmployeeId.HasValue)
			result = new[] {
				new PayrollEmploymentResolution(
					requestedEmployeeId.Value,
					start,
					end,
					PayrollEmploymentResolutionStatus.NoPayableWork,
					Array.Empty<PayrollEmploymentContext>(),
					Array.Empty<PayrollEmploymentResolutionIssue>())
			};
		return result;
	}

	private static PayrollEmploymentResolution ResolveEmployee(
		int employeeId,
		DateTime periodStart,
		DateTime periodEnd,
		IReadOnlyCollection<PayrollWorkDayEvidence> workDays,
		IReadOnlyCollection<PayrollEmploymentPeriodEvidence> periods,
		PayrollLegacyEmploymentEvidence? legacy,
		int? expectedContractorId)
	{
		var issues = new List<PayrollEmploymentResolutionIssue>();
		var assignments = new List<Assignment>();
		foreach (var day in workDays)
		{
			var date = day.WorkDate.Date;
			// A period without EndDate is open-ended. Example: periods 1 Mar–open and 10–20 Mar
			// both contain 15 Mar, so that day gets an ambiguity issue and no assignment.
			var overlaps = periods.Where(period => period.StartDate.Date <= date && (!period.EndDate.HasValue || period.EndDate.Value.Date >= date)).ToArray();
			if (overlaps.Length == 1)
			{
				var period = overlaps[0];
				assignments.Add(new Assignment(
					date,
					day.WorkItemCount,
					period.ContractorId,
					period.EmployerId,
					period.StartDate.Date,
					period.EndDate?.Date,
					PayrollEmploymentResolutionSource.ExplicitEmployment,
					period.ContractorName));
			}
			else if (overlaps.Length > 1)
			{
				issues.Add(new PayrollEmploymentResolutionIssue(
					PayrollEmploymentResolutionIssueCode.AmbiguousEmployment,
					$"Employee {employeeId} has more than one employment containing {date:d}.",
					WorkDate: date));
			}
			else if (periods.Count == 0 && legacy is not null)
			{
				assignments.Add(new Assignment(
					date,
					day.WorkItemCount,
					legacy.ContractorId,
					legacy.EmployerId,
					null,
					null,
					PayrollEmploymentResolutionSource.LegacyEmployeeDetails,
					legacy.ContractorName));
			}
			else
			{
				var message = periods.Count == 0
					? $"Employee {employeeId} has payable work on {date:d}, but no employment could be resolved."
					: $"Employee {employeeId} has payable work on {date:d} outside every explicit employment.";
				issues.Add(new PayrollEmploymentResolutionIssue(
					PayrollEmploymentResolutionIssueCode.WorkOutsideExplicitEmployment,
					message,
					WorkDate: date));
			}
		}

		// Assignments sharing every key field merge into one context; WorkDayCount counts distinct
		// dates, so two evidence rows on one date count as one day while both item counts are
		// summed.
		var contexts = assignments
			.GroupBy(assignment => (
				assignment.ContractorId,
				assignment.EmployerId,
				assignment.EmploymentStartDate,
				assignment.EmploymentEndDate,
				assignment.Source,
				assignment.ContractorName))
			.Select(group => new PayrollEmploymentContext(
				group.Key.ContractorId,
				group.Key.EmployerId,
				group.Key.EmploymentStartDate,
				group.Key.EmploymentEndDate,
				group.Min(item => item.WorkDate),
				group.Max(item => item.WorkDate),
				group.Select(item => item.WorkDate).Distinct().Count(),
				group.Sum(item => item.WorkItemCount),
				group.Key.Source,
				group.Key.ContractorName))
			.OrderBy(context => context.FirstWorkDate)
			.ThenBy(context => context.ContractorId)
			.ToArray();

		PayrollEmploymentResolutionStatus status;
		if (issues.Any(issue => issue.Code == PayrollEmploymentResolutionIssueCode.AmbiguousEmployment))
		{
			status = PayrollEmploymentResolutionStatus.AmbiguousEmployment;
		}
		else if (issues.Any(issue => issue.Code == PayrollEmploymentResolutionIssueCode.WorkOutsideExplicitEmployment))
		{
			status = PayrollEmploymentResolutionStatus.WorkOutsideExplicitEmployment;
		}
		else
		{
			// Reaching here means every day was assigned, so there is at least one contractor id.
			var contractorIds = contexts.Select(context => context.ContractorId).Distinct().ToArray();
			if (contractorIds.Length > 1)
			{
				issues.Add(new PayrollEmploymentResolutionIssue(
					PayrollEmploymentResolutionIssueCode.MultipleContractors,
					$"Employee {employeeId} has payable work under Contractors {string.Join(", ", contractorIds.OrderBy(id => id))} in this pay period."));
				status = PayrollEmploymentResolutionStatus.MultipleContractors;
			}
			else if (expectedContractorId.HasValue && contractorIds.Any(contractorId => contractorId != expectedContractorId.Value))
			{
				// With no duplicates in contractorIds, this branch sees exactly one id, so Single
				// finds it.
				var actual = contractorIds.Single();
				issues.Add(new PayrollEmploymentResolutionIssue(
					PayrollEmploymentResolutionIssueCode.ExpectedContractorMismatch,
					$"Employee {employeeId} resolves to Contractor {actual}, not expected Contractor {expectedContractorId.Value}.",
					ContractorId: actual));
				status = PayrollEmploymentResolutionStatus.ExpectedContractorMismatch;
			}
			else if (contexts.Any(context => context.Source == PayrollEmploymentResolutionSource.LegacyEmployeeDetails))
			{
				status = PayrollEmploymentResolutionStatus.ReadyUsingLegacyFallback;
			}
			else
			{
				status = PayrollEmploymentResolutionStatus.Ready;
			}
		}

		return new PayrollEmploymentResolution(employeeId, periodStart, periodEnd, status, contexts, issues);
	}

	/// <summary>
	/// One work day matched to one employment; the start and end dates are null when the match came
	/// from the legacy record.
	/// </summary>
	private sealed record Assignment(
		DateTime WorkDate,
		long WorkItemCount,
		int ContractorId,
		int? EmployerId,
		DateTime? EmploymentStartDate,
		DateTime? EmploymentEndDate,
		PayrollEmploymentResolutionSource Source,
		string ContractorName);
}
