/*
 * Carries an immutable, flat view of a worker link with contractor details, payslip count and last
 * worked time added; the nullable fields may be unset.
 */
using System;

namespace Talredex.Worker;

public record OrgWorkerLinkDisplay(
    long Id,
    long WorkerId,
    int EmployerId,
    string OrganisationCode,
    int? LocalEmployeeId,
    string WorkerName,
    string EmployerShortCode,
    string EmployerName,
    string OrgShortCode,
    string OrgName,
    int? LocalContractorId,
    string LocalContractorName,
    int? PayslipCount,
    DateTime? LastWorked
);
