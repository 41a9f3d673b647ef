/*
 * Asks to link a host employee to a home employee; ExpectedWorkerId defaults to null.
 */
namespace Talredex.Worker;

public record LinkHostEmployeeToHomeWorkerCommand(

    Guid MessageGuid,
    string HostOrgCode,
	int HostEmployeeId,
	int HomeEmployeeId,
    int ExpectedEmployerId,
	long? ExpectedWorkerId = null)

    : IQueuedCommand;
