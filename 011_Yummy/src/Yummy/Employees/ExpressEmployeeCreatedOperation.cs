/*
 * Operation built from an accepted express-created event, now holding an employee id. Envelop
 * wraps it, and GetEmployeeSummary turns its values into an employee summary.
 */
using Yummy.Types;
namespace Yummy.Employees;

public class ExpressEmployeeCreatedOperation(Guid id, int employeeId, string firstName, string lastName, string knownAs, int contractorId, int? recruiterId)
    : IYummyOperation
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<ExpressEmployeeCreatedOperation>.Create(this, orgCode, username, stationName);
    
    public Guid Id { get; } = id;
    public int EmployeeId { get; } = employeeId;
    public string FirstName { get; } = firstName;
    public string LastName { get; } = lastName;
    public string KnownAs { get; } = knownAs;
    public int ContractorId { get; } = contractorId;
    public int? RecruiterId { get; } = recruiterId;

    /// <summary>
    /// The fifth argument is fixed to true for every summary built here, while the other values
    /// come straight from the properties.
    /// </summary>
    public EmployeeSummary GetEmployeeSummary() => new(EmployeeId, FirstName, LastName, KnownAs,
        true, ContractorId, RecruiterId);
}
