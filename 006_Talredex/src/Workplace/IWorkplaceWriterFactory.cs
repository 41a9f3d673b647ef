/*
 * Builds an employee writer, an employment timeline service and an ISlurpWriter for a given
 * organisation.
 */
using Talredex.Central;
using Talredex.Workplace.Employment;

namespace Talredex.Workplace;

public interface IWorkplaceWriterFactory
{
	IEmployeeWriter CreateEmployeeWriter(IOrganisation org);
	IEmploymentTimelineService CreateEmploymentTimelineService(IOrganisation org);
	ISlurpWriter CreateSlurpWriter(IOrganisation org);
}
