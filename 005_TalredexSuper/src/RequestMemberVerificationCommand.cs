
/*
 * Asks for member verification of one contractor's employee as of a date; the payroll and fund
 * identifiers may be null.
 */
namespace Talredex.Super;

public record RequestMemberVerificationCommand(
    Guid MessageGuid,
    int ContractorId,
    int EmployeeId,
    string? PayrollId,
    string? FundUsi,
    string? FundMemberNumber,
    DateOnly RequestedForDate
) : ICommand;
