/*
 * Defines the permission strings, central and organisation role names, and a user model that
 * checks and edits its roles and permissions. Permissions are dot-separated, and
 * YummyUser.HasPermission treats a bare root such as "pack" as granting every permission beneath
 * it. Role checks are exact, case-sensitive string matches against the user's Roles array; the
 * string overloads of the multi-role checks split a comma list and pass it to the params
 * overloads. AddRole and RemoveRole replace Roles with a new array rather than editing the old
 * one.
 */
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Central
{
    public static class YummyPermission
    {
        public const string Security = "security";
        public const string Agronomy = "agronomy";
        public const string Payroll = "payroll";
        public const string Finance = "finance";
        public const string Production = "production";
        public const string DC = "dc";
        public const string Sales = "sales";
        public const string Shed = "shed";

        /// <summary>
        /// Dotted constants are built from their root, so changing a root such as WORK changes
        /// every child value with it.
        /// </summary>
        public const string WORK = "work";
        public const string WorkPunnetIssue = WORK + ".punnetissue";
        public const string WorkTimeClock = WORK + ".timeclock";
        public const string WorkReports = WORK + ".reports";

        public const string PACK = "pack";
        public const string PackingPunnetIssue = PACK + ".punnetissue";
        public const string PackingPunnetScan = PACK + ".punnetscan";
        public const string PackingTrayScan = PACK + ".trayscan";

        public const string PICK = "pick";
        public const string PickingFull = PICK + ".full";
        public const string PickingSimple = PICK + ".simple";

        public const string SETUP = "setup";
        public const string SetupCustomers = SETUP + ".customers";
        public const string SetupFarm = SETUP + ".farm";

        /// <summary>
        /// The perf children are written out as literals rather than built from Performance, so
        /// they don't follow a change to it.
        /// </summary>
        public const string Performance = "perf";
        public const string PerformancePick = "perf.pick";
        public const string PerformancePickOld = "perf.pickold";
        public const string PerformancePickabilly = "perf.pickabilly";
        public const string PerformancePack = "perf.pack";
        public const string PerformancePackPunnets = "perf.packpunnets";
        public const string PerformancePackTrays = "perf.packtrays";
        public const string PerformanceWarn = "perf.warn";

        public const string People = "people";
        public const string PeopleCreate = People + ".create";
        public const string PeopleModify = People + ".modify";
        public const string PeoplePayroll = People + ".payroll";

        /// <summary>
        /// Returns a new array on each call, so callers can modify it; it holds 32 values and omits
        /// PerformancePickOld and PerformancePickabilly.
        /// </summary>
        public static string[] GetPermissions()
        {
            return new string[] { YummyPermission.Security, YummyPermission.Agronomy, YummyPermission.Payroll, YummyPermission.Finance, YummyPermission.Production, YummyPermission.DC, YummyPermission.Sales, YummyPermission.Shed,
                  YummyPermission.WORK, YummyPermission.WorkPunnetIssue, YummyPermission.WorkTimeClock, YummyPermission.WorkReports,
                  YummyPermission.PACK, YummyPermission.PackingPunnetIssue, YummyPermission.PackingPunnetScan, YummyPermission.PackingTrayScan,
                  YummyPermission.PICK, YummyPermission.PickingFull, YummyPermission.PickingSimple,
                  YummyPermission.SETUP, YummyPermission.SetupCustomers, YummyPermission.SetupFarm,
                  YummyPermission.Performance, YummyPermission.PerformancePick, YummyPermission.PerformancePack, YummyPermission.PerformancePackPunnets, YummyPermission.PerformancePackTrays, YummyPermission.PerformanceWarn,
				  YummyPermission.People, YummyPermission.PeopleCreate, YummyPermission.PeopleModify, YummyPermission.PeoplePayroll,
			};
        }
    }

    public static class CentralUserRoles
    {
        public const string Agronomist = "Agronomist";
        public const string ApiServer = "ApiServer";
        public const string CentralCommmander = "CentralCommander";
        public const string Contractor = "Contractor";
        public const string Finance = "Finance";
        public const string OfficeAdmin = "OfficeAdmin";
        public const string Packer = "Packer";
        public const string PackStation = "PackStation";
        public const string PickStation = "PickStation";
        public const string PowerUser = "PowerUser";
        public const string Sales = "Sales";
        public const string ShedManager = "ShedManager";
        public const string SuperUser = "SuperUser";
        public const string WeatherService = "WeatherService";

        /// <summary>
        /// Lists twelve roles; ApiServer and Contractor are declared above but are not in the
        /// returned array.
        /// </summary>
        public static string[] GetRoles()
        {
            return new string[] { SuperUser, CentralCommmander, PowerUser, Finance, Agronomist, OfficeAdmin, Sales, PickStation, PackStation, ShedManager, Packer, WeatherService };
        }
    }

    public static class OrgUserRoles
    {
        public const string Agronomy = "Agronomy";
        public const string Finance = "Finance";
        public const string IT = "IT";
        public const string Payroll = "Payroll";
        public const string Shed = "Shed";
        public const string WorkPunnetIssue = "WorkPunnetIssue";

        public static string[] GetRoles()
        {
            return new string[] { Agronomy, Finance, IT, Payroll, Shed, WorkPunnetIssue };
        }
    }

    public class YummyUser
    {
        public YummyUser(int id, string username, string displayName, string email, string[] roles, string[] permissions, IEnumerable<OrgUser> organisations)
        {
            this.Id = id;
            this.Username = username;
            this.DisplayName = displayName;
            this.Email = email;
            this.Roles = roles;
            this.Permissions = permissions;
            this.Organisations = organisations;

            // make sure organsiations have a display name
            foreach (var org in this.Organisations)
            {
                // If this.DisplayName is itself null or empty, the org entry still ends up without
                // a usable name.
                if (string.IsNullOrEmpty(org.DisplayName))
                    org.SetDisplayName(this.DisplayName);
            }
        }

        public int Id { get; private set; }

        public string Username { get; private set; }

        public string DisplayName { get; private set; }

        public string Email { get; private set; }

        public string[] Roles { get; private set; }

        public string[] Permissions { get; private set; }

        public IEnumerable<OrgUser> Organisations { get; private set; }

        public bool IsInRole(string role)
        {
            // Plain == on strings, so matching is ordinal and case-sensitive: "finance" does not
            // match "Finance".
            return this.Roles.Any(a => a == role);
        }

        /// <summary>
        /// A call with one string argument binds to this overload, not the params one, so a lone
        /// role is still split on commas.
        /// </summary>
        public bool IsInAnyRole(string roles)
        {
            // Split keeps spaces and empty entries: "Finance, Sales" yields " Sales" with a
            // leading space, which matches no role, and an empty string yields one empty entry.
            var roleList = roles.Split(',');
            return IsInAnyRole(roleList);
        }

        /// <summary>
        /// Stops at the first match; an empty list returns false.
        /// </summary>
        public bool IsInAnyRole(params string[] roles)
        {
            foreach (var role in roles)
            {
                if (IsInRole(role))
                    return true;
            }
            return false;
        }

        public bool IsInAllRoles(string roles)
        {
            var roleList = roles.Split(',');
            return IsInAllRoles(roleList);
        }

        /// <summary>
        /// Stops at the first missing role; an empty list returns true.
        /// </summary>
        public bool IsInAllRoles(params string[] roles)
        {
            foreach (var role in roles)
            {
                if (!IsInRole(role))
                    return false;
            }
            return true;
        }

        public bool HasPermission(string permission)
        {
            // An exact grant is checked first; failing that, only the segment before the first dot
            // is tried as a root. Example: "pack.trayscan" is granted by "pack", and "a.b.c" is
            // granted by "a" but not by "a.b".
            if (this.Permissions.Any(a => a == permission))
                return true;
            var dotIndex = permission.IndexOf('.');
            if (dotIndex > -1)
            {
                var root = permission.Substring(0, dotIndex);
                return this.Permissions.Any(a => a == root);
            }
            return false;
        }

        /// <summary>
        /// Where filters out every copy of the role, and the guard skips building a new array when
        /// it is absent.
        /// </summary>
        public void RemoveRole(string role)
        {
            if (IsInRole(role))
            {
                var list = this.Roles.Where(a => a != role);
                this.Roles = list.ToArray();
            }
        }

        /// <summary>
        /// Appends at the end only when absent, so Roles never gains a duplicate through this
        /// method; arrays handed out earlier are not modified.
        /// </summary>
        public void AddRole(string role)
        {
            if (!IsInRole(role))
            {
                var list = this.Roles.Concat(new string[] { role });
                this.Roles = list.ToArray();
            }
        }
    }
}
