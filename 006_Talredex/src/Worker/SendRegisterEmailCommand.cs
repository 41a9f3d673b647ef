/*
 * Command to send a register email; Accept builds the matching sent event.
 */
namespace Talredex.Worker;

public record SendRegisterEmailCommand(
    Guid MessageGuid,
    int EmployeeId,
    Guid WorkerGuid
    )
    : IWorkerCommand
{
    /// <summary>
    /// Copies all three fields unchanged into the event.
    /// </summary>
    public RegisterEmailSentEvent Accept() =>
        new RegisterEmailSentEvent(
            MessageGuid,
            EmployeeId,
            WorkerGuid);
}
