/*
 * Holds claim type keys: Id uses the standard "sub" name and Username uses "name", while the rest
 * are custom keys such as OrgCode and WorkerId.
 */
namespace Talredex.Security;

public static class UserClaims
{
    public const string Role = "role";
    public const string Username = "name";
    public const string DisplayName = "DisplayName";
    public const string Email = "email";
    public const string PhoneNumber = "phone";
    public const string Id = "sub";
    public const string EmployerId = "EmployerId";
    public const string Permission = "Permission";
    public const string OrgCode = "OrgCode";
    public const string WorkerId = "WorkerId";

    public const string WorkerIdSpoofed = "WorkerIdSpoofed";
}
