/*
 * Holds a reduced user view without phone number, roles, permissions, org codes, employer ids or
 * claims.
 */
namespace Talredex.Identity;

public record IdentityUserSummary(
    string Id,
    string Username,
    string DisplayName,
    string Email,
    DateTimeOffset? RegistrationDate,
    DateTimeOffset? LastLoginTime);
