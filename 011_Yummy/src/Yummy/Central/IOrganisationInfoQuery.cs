/*
 * Adds synchronous OrganisationInfo reads, either all or by code, and the by-code read may return
 * null.
 */
using System.Collections.Generic;

namespace Yummy.Central;

public interface IOrganisationInfoQuery : IOrganisationQuery
{
	IEnumerable<OrganisationInfo> GetInfos();
	OrganisationInfo? GetInfo(string code);
}
