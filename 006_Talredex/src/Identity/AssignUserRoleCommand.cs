/*
 * Command carrying a user id and the role name to assign.
 */
namespace Talredex.Identity;

public record AssignUserRoleCommand(string UserId, string RoleName);
