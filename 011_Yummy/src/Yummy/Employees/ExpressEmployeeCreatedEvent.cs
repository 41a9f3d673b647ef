/*
 * Event holding the details of an employee created in express form, with no employee id of its
 * own. Accept pairs it with an employee id to build the follow-up operation. Envelop wraps the
 * event without an explicit id argument.
 */
using Yummy.Types;
namespace Yummy.Employees;

public class ExpressEmployeeCreatedEvent(
    Guid id,
    string firstName,
    string lastName,
    string knownAs,
    int contractorId,
    DateTime? dateOfBirth,
    int? recruiterId,
    int eventStream = 10,
    string? passportNumber = null) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) => 
        Envelope<ExpressEmployeeCreatedEvent>.Create(this, orgCode, username, stationName);
    
    /// <summary>
    /// Accept copies the id, names, contractor and recruiter and adds the given employeeId; date of
    /// birth and passport number are not carried into the operation.
    /// </summary>
    public ExpressEmployeeCreatedOperation Accept(int employeeId) =>
        new(id, employeeId, firstName, lastName, knownAs, contractorId, recruiterId);


    public Guid Id { get; } = id;
    public string FirstName { get; } = firstName;
    public string LastName { get; } = lastName;
    public string KnownAs { get; } = knownAs;
    public int ContractorId { get; } = contractorId;
    public DateTime? DateOfBirth { get; } = dateOfBirth;
    public int? RecruiterId { get; } = recruiterId;
    public int EventStream { get; private set; } = 10;
    public string? PassportNumber { get; private set; } = passportNumber;
}
