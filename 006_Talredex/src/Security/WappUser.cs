using System.Security.Claims;

namespace Talredex.Security;

/// <summary>
/// Represents a user.
/// </summary>
public record WappUser(
    string Id,
    string Username,
    string Email, 
    string PhoneNumber,
    string[] Roles,
    string[] Permissions,
    UserClaim[] Claims)
{
    /// <summary>
    /// Verifies if the current instance is related to the specified role.
    /// </summary>
    /// <param name="role">The role to verify.</param>
    /// <returns>
    /// <see langword="true"/> if the user belongs to the specified <paramref name="role"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public bool IsInRole(string role) => Roles.Any(a => a == role);

    /// <summary>
    /// Verifies if the user has <paramref name="roles"/> assigned to the user.
    /// </summary>
    /// <param name="roles">List of comma delimited roles.</param>
    /// <returns>
    /// <see langword="true"/> if the user belongs to any role specified in <paramref name="roles"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public bool IsInAnyRole(string roles)
    {
        // The split does not trim, so "Admin, Pay" checks for " Pay" with a leading space.
        var roleArray = roles.Split(',');
        return IsInAnyRole(roleArray);
    }

    /// <summary>
    /// Verifies if the user has any <paramref name="roles"/> assigned to the current instance.
    /// </summary>
    /// <param name="roles">List of roles.</param>
    /// <returns>
    /// <see langword="true"/> if the user belongs to any role specified in <paramref name="roles"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public bool IsInAnyRole(params string[] roles)
    {
        // Role names are compared exactly and case-sensitively. An empty list returns false.
        foreach (var role in roles)
        {
            if (IsInRole(role))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Verifies if the user has <paramref name="roles"/> assigned to the user.
    /// </summary>
    /// <param name="roles">List of comma delimited roles.</param>
    /// <returns>
    /// <see langword="true"/> if the user belongs to all roles specified in <paramref name="roles"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public bool IsInAllRoles(string roles)
    {
        var roleArray = roles.Split(',');
        return IsInAllRoles(roleArray);
    }

    /// <summary>
    /// Verifies if the user has all <paramref name="roles"/> assigned to the current instance.
    /// </summary>
    /// <param name="roles">List of roles.</param>
    /// <returns>
    /// <see langword="true"/> if the user belongs to all roles specified in <paramref name="roles"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public bool IsInAllRoles(params string[] roles)
    {
        // An empty list returns true, because no role is missing.
        foreach (var role in roles)
        {
            if (!IsInRole(role))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Orgs are sorted by string value, so the order is stable whatever the claim order.
    /// </summary>
    public string[] GetOrgs()
    {
        return Claims.Where(c => c.Type == "OrgCode")
            .Select(c => c.Value)
            .OrderBy(c => c)
            .ToArray();
    }

    public int[] GetEmployerIds()
    {
        var ids = new List<int>();
        foreach (var claim in Claims)
        {
            // EmployerId claims that do not parse as int are skipped silently.
            if (claim.Type == "EmployerId"
                && int.TryParse(claim.Value, out var id))
            {
                ids.Add(id);
            }
        }

        return ids.ToArray();
    }

    public bool CanAccessEmployer(int employerId)
    {
        // Matches on the claim text, so "007" does not match employer 7, even though
        // GetEmployerIds would parse it as 7.
        return Claims.Any(a => a.Type == "EmployerId" &&
                               a.Value == employerId.ToString());
    }

    public bool CanAccessOrg(string orgCode)
    {
        return Claims.Any(a => a.Type == "OrgCode" &&
                               a.Value == orgCode);
    }

    /// <summary>
    /// True when either the real or the spoofed worker claim matches, so a spoofing user still
    /// counts as their own worker too.
    /// </summary>
    public bool IsWorker(long workerId)
        => Claims.Any(a => a.Type == "WorkerId" && a.Value == workerId.ToString()) ||
            Claims.Any(a => a.Type == "WorkerIdSpoofed" && a.Value == workerId.ToString())
            ;
    public bool IsWorker() => GetWorkerId() != null;
    public long? GetWorkerId()
    {
        // A parseable spoofed worker id takes precedence over the real WorkerId. If it does not
        // parse, the real one is used.
        UserClaim? c = Claims.FirstOrDefault(c => c.Type == "WorkerIdSpoofed");
        if (c != null)
        {
            if (long.TryParse(c.Value, out var i2))
                return i2;
        }

        if (!Claims.Any(a => a.Type == "WorkerId")) return null;
        // Only the first WorkerId claim is read, and a non-numeric value gives null.
        if (long.TryParse(Claims.First(a => a.Type == "WorkerId").Value, out var i))
            return i;
        return null;
        
    }


    public static WappUser? Create(IEnumerable<Claim> claims)
    {
        var sub = claims.FirstOrDefault(a => a.Type == "sub")?.Value;

        // Having no sub is how we treat an authentication attempt as anonymous.
        if (sub == null)
        {
            return null;
        }

        // name and email are required, and First throws if either is missing. A phone claim is
        // optional and may give null.
        var name = claims.First(a => a.Type == "name").Value;
        var email = claims.First(a => a.Type == "email").Value;
        var phone = claims.FirstOrDefault(a => a.Type == "phone")?.Value;
        // Roles come from "role" claims and permissions from "Permission" claims, and these type
        // names are case-sensitive.
        var roles = claims.Where(a => a.Type == "role").Select(a => a.Value).ToArray();
        var permissions = claims.Where(a => a.Type == "Permission").Select(a => a.Value).ToArray();

        return new WappUser(
            sub,
            name,
            email,
            phone,
            roles,
            permissions,
            claims.Select(c => new UserClaim(c.Type, c.Value)).ToArray());
    }

    /// <summary>
    /// Verifies if the user has any permission specified by the <paramref name="permissions"/> assigned to the current instance.
    /// </summary>
    /// <param name="permissions">List of permissions.</param>
    /// <returns>
    /// <see langword="true"/> if the user has any permission specified in <paramref name="permissions"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public bool HasAnyPermission(params string[] permissions)
    {
        // An empty list returns false.
        foreach (var permission in permissions)
        {
            if (Permissions.Any(p => p == permission))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Verifies if the specified <paramref name="permissions"/> are assigned to the user.
    /// </summary>
    /// <param name="permissions">List of permissions.</param>
    /// <returns>
    /// <see langword="true"/> if the user has all permissions specified in <paramref name="permissions"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public bool HasAllPermissions(params string[] permissions)
    {
        // An empty list returns true.
        foreach (var permission in permissions)
        {
            if (!Permissions.Any(p => p == permission))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Verifies if the specified <paramref name="permission"/> is assigned to the user.
    /// </summary>
    /// <param name="permission">One permission.</param>
    /// <param name="strict">If false and exact permission not found, try matching the "Root" permission (the part before the first dot).
    /// Imagine a user with "Pay", so HasPermission("Pay.X", strict: false) returns true even though it is not an exact match.
    /// </param>
    /// <returns>
    /// <see langword="true"/> if the user has the permission specified in <paramref name="permission"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public bool HasPermission(string permission, bool strict = true)
    {
        if (Permissions.Any(a => a == permission)) return true;
        if (strict) return false;

        // Only the part before the first dot is tried, so "Pay.X.Y" falls back to "Pay" but not to
        // "Pay.X".
        int dotPos = permission.IndexOf('.');
        if (dotPos > -1)
        {
            string root = permission.Substring(0, dotPos);
            return Permissions.Any(a => a == root);
        }

        return false;
    }

}
