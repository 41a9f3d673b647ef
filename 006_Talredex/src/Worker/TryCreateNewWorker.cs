/*
 * Command to create a worker, with methods that turn it into one of three outcome messages, each
 * keeping the command's MessageGuid.
 */
namespace Talredex.Worker;

public record TryCreateNewWorker(
    Guid MessageGuid,
    String FirstName,
    String LastName,
    String KnownAs,
    DateTime DateOfBirth,
    String PassportNumber,
    String Email,
    int? EmployerId
) : IWorkerCommand { 
    public WorkerCreatedEvent Accept(Guid workerGuid, long workerId) => 
        new(this.MessageGuid, workerGuid, workerId, FirstName, LastName, KnownAs, DateOfBirth, PassportNumber, Email, EmployerId);
    public WorkerAlreadyExists AlreadyExists(long workerId) => 
        new(this.MessageGuid, this, workerId);

    /// <summary>
    /// Returns the command itself alongside the supplied similar workers' identity info.
    /// </summary>
    public WorkerIsThisYou FoundSimilar(WorkerIdentityInfo[] Similar) =>
        new(this.MessageGuid, this, Similar);
}
