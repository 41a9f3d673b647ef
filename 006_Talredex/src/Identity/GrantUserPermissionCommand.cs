/*
 * Pairs one user id with one permission string to grant to that user.
 */
namespace Talredex.Identity;

public record GrantUserPermissionCommand(string UserId, string Permission);
