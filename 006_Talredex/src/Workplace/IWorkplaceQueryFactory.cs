/*
 * Builds employee and contractor-session queries for a given organisation.
 */
using Talredex.Central;

namespace Talredex.Workplace;

public interface IWorkplaceQueryFactory
{
	IEmployeeQuery CreateEmployeeQuery(IOrganisation org);
	IContractorSessionQuery CreateContractorSessionQuery(IOrganisation org);
}
