using ProtoBuf;

namespace Yummy.Employees;

/// <summary>
/// Where an employee's account (see EmployeeAccount) stood on a payslip: what the payslip took
/// off it, and what is left owing.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record EmployeeAccountBalance(
    [property: ProtoMember(1)] int PayslipId,
    [property: ProtoMember(2)] int AccountId,
    [property: ProtoMember(3)] string AccountName,
    [property: ProtoMember(4)] decimal Repaid,
    [property: ProtoMember(5)] decimal Balance);
