/*
 * Claim type names for organisation, permission, display name, employer, worker and filter values;
 * all use Pascal case except Role, whose value is lowercase "role".
 */
using System.Security.Claims;
using System.Security.Principal;
using Yummy.Types;

namespace Yummy.Central;

public static class YummyClaimTypes
{
	public const string OrgCode = "OrgCode";
	public const string Permission = "Permission";
	public const string DisplayName = "DisplayName";
	public const string EmployerId = "EmployerId";
	public const string WorkerId = "WorkerId";
	public const string DivisionFilter = "DivisionFilter";
	public const string LocationFilter = "LocationFilter";
	public const string Role = "role";
}
