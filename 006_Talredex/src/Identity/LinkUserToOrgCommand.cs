/*
 * Pairs one user id with one org code that the user is linked to.
 */
namespace Talredex.Identity;

public record LinkUserToOrgCommand(string UserId, string OrgCode);
