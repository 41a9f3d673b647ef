using System;

namespace Yummy.Payroll;

/// <summary>
/// Represents a problem found while resolving employment/payroll evidence.
/// </summary>
/// <param name="Code">The issue code.</param>
/// <param name="Message">The issue message.</param>
/// <param name="WorkDate">The work date related to the issue, when known.</param>
/// <param name="ContractorId">The contractor related to the issue, when known.</param>
public sealed record PayrollEmploymentResolutionIssue(
    PayrollEmploymentResolutionIssueCode Code,
    string Message,
    DateTime? WorkDate = null,
    int? ContractorId = null);
