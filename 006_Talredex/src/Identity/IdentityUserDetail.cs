/*
 * Holds the full view of one user: contact fields, nullable registration and last-login times, and
 * arrays of roles, permissions, org codes, employer ids and UserClaim entries.
 */
using Talredex.Security;

namespace Talredex.Identity;

public record IdentityUserDetail(
    string Id, 
    string Username,
    string DisplayName,
    string Email, 
    string PhoneNumber, 
    DateTimeOffset? RegistrationDate,
    DateTimeOffset? LastLoginTime, 
    string[] Roles, 
    string[] Permissions,
    string[] OrgCodes,
    int[] EmployerIds,
    UserClaim[] Claims);
