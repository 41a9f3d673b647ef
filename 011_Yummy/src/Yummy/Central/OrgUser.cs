using System.Linq;

namespace Yummy.Central
{
    /// <summary>
    /// A user's membership of one organisation, with the roles and permissions held there.
    /// Permission checks follow YummyUser: a root permission grants its dotted children.
    /// </summary>
    public class OrgUser
    {
        public OrgUser(string orgCode, string username, string displayName, string[] roles, string[] permissions)
        {
            OrgCode = orgCode;
            Username = username;
            DisplayName = displayName;
            Roles = roles ?? [];
            Permissions = permissions ?? [];
        }

        public string OrgCode { get; private set; }
        public string Username { get; private set; }
        public string DisplayName { get; private set; }
        public string[] Roles { get; private set; }
        public string[] Permissions { get; private set; }

        public void SetDisplayName(string displayName) => DisplayName = displayName;

        public bool IsInRole(string role) => Roles.Any(a => a == role);

        /// <summary>
        /// Only an exact entry counts; a root permission does not grant its children here.
        /// </summary>
        public bool HasPermissionExplicit(string permission) => Permissions.Any(a => a == permission);

        public bool HasPermission(string permission)
        {
            if (HasPermissionExplicit(permission))
                return true;
            var dotIndex = permission.IndexOf('.');
            return dotIndex > -1 && HasPermissionExplicit(permission.Substring(0, dotIndex));
        }
    }
}
