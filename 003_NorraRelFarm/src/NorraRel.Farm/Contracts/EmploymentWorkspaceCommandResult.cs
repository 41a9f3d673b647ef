/*
 * Result of an employment workspace command: whether it succeeded, plus an optional message.
 */
namespace NorraRel.Farm.Contracts;

public sealed record EmploymentWorkspaceCommandResult(
    bool Success,
    string? Message = null);
