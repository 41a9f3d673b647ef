/*
 * Defines the issue codes, sources and statuses for payroll employment resolution. The status enum
 * repeats the four issue code names at values three higher, so WorkOutsideExplicitEmployment is 1
 * as an issue code and 4 as a status, and status 0 is NotProvided.
 */
namespace Yummy.Payroll;

public enum PayrollEmploymentResolutionIssueCode
{
    WorkOutsideExplicitEmployment = 1,
    AmbiguousEmployment = 2,
    MultipleContractors = 3,
    ExpectedContractorMismatch = 4
}

public enum PayrollEmploymentResolutionSource
{
    ExplicitEmployment = 1,
    LegacyEmployeeDetails = 2
}

public enum PayrollEmploymentResolutionStatus
{
    NotProvided = 0,
    Ready = 1,
    ReadyUsingLegacyFallback = 2,
    NoPayableWork = 3,
    WorkOutsideExplicitEmployment = 4,
    AmbiguousEmployment = 5,
    MultipleContractors = 6,
    ExpectedContractorMismatch = 7
}
