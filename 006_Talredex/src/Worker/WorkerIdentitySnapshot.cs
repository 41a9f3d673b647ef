/*
 * Holds the six identity fields that Evaluate compares, copied from either an Employee or a
 * WorkerIdentityInfo so that both kinds of record can be scored against each other.
 */
namespace Talredex.Worker;

public sealed record WorkerIdentitySnapshot(
    string? FirstName,
    string? LastName,
    string? KnownAs,
    DateTime? DateOfBirth,
    string? Email,
    string? PassportNumber)
{
    public static WorkerIdentitySnapshot From(Employee employee) =>
        new(
            employee.FirstName,
            employee.LastName,
            employee.KnownAs,
            employee.DateOfBirth,
            employee.Email,
            employee.PassportNumber);

    public static WorkerIdentitySnapshot From(WorkerIdentityInfo worker) =>
        new(
            worker.FirstName,
            worker.LastName,
            worker.KnownAs,
            worker.DateOfBirth,
            worker.Email,
            worker.PassportNumber);
}
