/*
 * Termination preview request; source contractor and termination date may be null.
 */
namespace Yummy.Employees.Employment;

using System;

public sealed record EmploymentTerminationPreviewRequest(
    EmploymentBulkCohort Cohort,
    DateTime From,
    int? SourceContractorId,
    DateTime? TerminationDate,
    int[] EmployeeIds);
