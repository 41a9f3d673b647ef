
namespace Talredex.Worker;

/*
 * Corrects the identity data held for a host employee.
 *
 * The ExpectedX fields hold the identity as it was last read; the other
 * fields hold the corrected values.
 */
public record CorrectHostAllocationIdentityCommand(

    Guid    MessageGuid,
    string  HostOrgCode,
    int     HostEmployeeId,

    string     ExpectedFirstName,
    string     ExpectedLastName,
    string     ExpectedKnownAs,
    DateTime?  ExpectedDateOfBirth,
    string     ExpectedEmail,
    string     ExpectedPassportNumber,

    string     FirstName,
    string     LastName,
    string?    KnownAs,
    DateTime?  DateOfBirth, 
    string     Email,
    string?    PassportNumber

)
: IQueuedCommand;
