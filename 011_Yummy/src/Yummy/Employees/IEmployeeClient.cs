/*
 * Combines employee queries, a basic summary query keyed by int and image reads, and adds
 * synchronous lookups by worker id and an employer check.
 */
using Talredex;
using System.Threading.Tasks;
using Yummy.Central;
using Yummy.Types;

namespace Yummy.Employees;

public interface IEmployeeClient : IEmployeeQuery, Yummy.Types.IBasicQuery<EmployeeSummary, int>, IEmployeeImageQuery
{

	EmployeeSummary? GetEmployeeSummaryByWorkerId(long workerId);
	bool WorksForEmployer(int employeeId, int contractorId);
}

public interface IEmployeeImageQuery
{
	/// <summary>
	/// Image bytes come back nullable inside a ResultMessage, so a success can still carry no
	/// image.
	/// </summary>
	Task<ResultMessage<byte[]?>> GetFace(int id);
	Task<ResultMessage<byte[]?>> GetPhoto(int id);
}
