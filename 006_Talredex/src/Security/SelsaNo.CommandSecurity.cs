using System.Reflection;
using System.Security.Claims;
namespace Talredex.Security;
/// <summary>
/// Repeating this attribute adds requirements: each instance must pass on its own, while roles
/// inside one instance are alternatives.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class CommandRolesAttribute : Attribute
{
    public string[] Roles { get; }
    public CommandRolesAttribute(params string[] roles)
    {
        Roles = roles;
    }
}
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class CommandPermissionAttribute : Attribute
{
    public string Permission { get; }
    /// <summary>
    /// Passed unchanged to HasPermission.
    /// </summary>
    public bool Strict { get; }
    /// <summary>
    /// Only a user in the SuperUser role may run the command, on top of the permission.
    /// </summary>
    public bool RequiresSuperAdmin { get; }
    /// <summary>
    /// What the permission allows on this command, for readers of the attribute.
    /// </summary>
    public string? Note { get; set; }
    /// <summary>
    /// Scope flag some commands set (to false); CanExecuteCommand does not read it.
    /// </summary>
    public bool Scope { get; set; } = true;
    public CommandPermissionAttribute(string permission, bool strict = true, bool requiresSuperAdmin = false)
    {
        Permission = permission;
        Strict = strict;
        RequiresSuperAdmin = requiresSuperAdmin;
    }
}
public static class CommandSecurity
{
    /// <summary>
    /// Checks are cumulative: any failing role or permission attribute denies the command. A type
    /// with neither attribute always returns true.
    /// </summary>
    public static bool CanExecuteCommand(WappUser user, Type commandType)
    {
        // Inherited = false means base-class attributes are not returned here despite the true
        // argument.
        foreach (var attr in commandType.GetCustomAttributes<CommandRolesAttribute>(true))
        {
            if (!user.IsInAnyRole(attr.Roles))
                return false;
        }
        foreach (var attr in commandType.GetCustomAttributes<CommandPermissionAttribute>(true))
        {
            if (attr.RequiresSuperAdmin && !user.IsInAnyRole([UserRoles.SuperUser]))
                return false;
            if (!user.HasPermission(attr.Permission, attr.Strict))
                return false;
        }
        return true;
    }
}
///<summary>
/// Standard application roles.
///</summary>
public static class UserRoles
{
    public const string SuperUser = "SuperUser";
    public const string Security = "Security";
    public const string PowerUser = "PowerUser";
    public const string Contractor = "Contractor";
    public static string[] GetAllRoles()
        => [SuperUser, Security, PowerUser, Contractor];
}
