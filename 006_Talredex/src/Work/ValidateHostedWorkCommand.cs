/*
 * Queued command requesting validation of hosted work for one employer over a date range.
 */
using Talredex.Security;

namespace Talredex.Work;

public sealed record ValidateHostedWorkCommand(
    Guid MessageGuid,
    string HomeDb,
    string HostDb,
    int EmployerId,
    DateTime StartDate,
    DateTime EndDate) : IQueuedCommand;
