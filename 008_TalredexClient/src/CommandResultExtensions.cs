/*
 * Reads a command result's payload as a worker intake outcome.
 */
using Talredex.Worker;

namespace Talredex.Client;

public static class CommandResultExtensions
{
    public static WorkerIntakeCommandOutcome GetWorkerIntakeOutcome(this CommandResult result)
    {
        return result.GetPayloadAs<WorkerIntakeCommandOutcome>();
    }
}
