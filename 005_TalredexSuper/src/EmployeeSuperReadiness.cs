/*
 * Carries one employee's super readiness as an immutable record: an overall status, a flag for
 * each checked detail, and the block reasons behind it.
 */
using System.Collections.Generic;

namespace Talredex.Super;

public record EmployeeSuperReadiness(
    int EmployeeId,
    string PayrollId,
    EmployeeSuperReadinessStatus Status,
    bool HasDateOfBirth,
    bool HasLegalName,
    bool HasTfnOrAcceptedException,
    bool HasFundUsi,
    bool HasMemberNumber,
    bool HasPayrollId,
    IReadOnlyList<PaydaySuperBlockReason> Reasons);
