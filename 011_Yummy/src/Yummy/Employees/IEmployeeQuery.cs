using Talredex.Worker;
using Talredex.Workplace;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Central;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Main read interface for employee data, payroll details and worker links.
/// </summary>
public interface IEmployeeQuery 
	: Yummy.Types.IBasicQuery<EmployeeSummary, int>
{
	/// <summary>
	/// CreationGuid is unique and can be used as a correlation id when adding employee to task queue to help resolve person id from syntheticID
	/// </summary>
	Task<int?> GetPersonIdAsync(Guid creationGuid);

	/// <summary>
	/// Returns null when no employee has that id.
	/// </summary>
	Task<OrgEmployeeDto?> GetEmployeeDto(int employeeId);
	/// <summary>
	/// The size argument picks which stored image size is returned.
	/// </summary>
	Task<ResultMessage<byte[]?>> GetEmployeePhoto(int id, Talredex.ImageSize size);

	/// <summary>
	/// Previously contractors had to report team leaders during end of week reporting for auditing 
	/// </summary>
	Task<IEnumerable<OrgEmployeeDto>> GetDtosForContractor(int contractorId, YummyWeek week);

	/// <summary>
	/// Takes the same per-week filter as the contractor lookup, but for a recruiter.
	/// </summary>
	Task<IEnumerable<OrgEmployeeDto>> GetDtosForRecruiter(int recruiterId, YummyWeek week);

	/// <summary>
	/// This is to support enhancit to notify employee or manager of expiring training
	/// </summary>
	Task<ResultMessage<IEnumerable<OrgEmployeeDto>>> GetEmployeeDtos(int[] employeeIds);

	/// <summary>
	/// Search takes what could be a difficult query and optimizes it to return a table of
	/// person id's, this list can then be iterated and GetItem called. The abability to pass in dates allows source data
	/// that doesn't include employee ID or person ID, for example event sourced from table employee events (dongas etc) which
	/// are records of change.
	/// 
	/// Note that it will only return ids of people who worked derived in memory wit help of EmployeeWorkDaysQuery.
	/// </summary>
	Task<ResultMessage<IEnumerable<int>>> Search(DateTime periodStart, DateTime periodEnd, int? activityId);

	/// <summary>
	/// Gets data used in formal termination query when checking if closing second visa for visa application.
	/// </summary>
	Task<SecondVisaWorkSummary> GetSecondVisaWorkSummary(int employeeId);

	Task<ResultMessage<IEnumerable<LastWorkedInfo>>> GetLastWorkedInfoAllAsync();

	/// <summary>
	/// All recorded work days of one employee, wrapped in ResultMessage.
	/// </summary>
	Task<ResultMessage<IEnumerable<EmployeeWorkDay>>> GetWorkDaysAsync(int employeeId);

	/* Added for Discrepancy Reports */
	Task<ResultMessage<IEnumerable<WorkerVisaInfo>>> GetExpiringVisasAsync();

	/// <summary>
	/// A null date inside the result means no start date was found.
	/// </summary>
	Task<ResultMessage<DateTime?>> GetStartDateAsync(int employeeId);
	Task<ResultMessage<IEnumerable<EmployeeAccount>>> GetAccounts(int employeeId);
	Task<ResultMessage<EmploymentHistory>> GetEmploymentHistory(int employeeId);

	/// <summary>
	/// Entitlements here are display records, while accruals come as full records below.
	/// </summary>
	Task<ResultMessage<IEnumerable<PayeeEntitlementDisplay>>> GetEmployeeEntitlements(int employeeId);
	Task<ResultMessage<IEnumerable<PayeeAccrualRecordFull>>> GetEmployeeAccruals(int employeeId);
	/// <summary>
	/// Worker ids are long, while employee ids are int.
	/// </summary>
	Task<IEnumerable<WorkerFarmId>> GetWorkerFarms(long workerId);
	Task<ResultMessage<WorkerInfo>> GetWorkerInfo(long workerId);
	/// <summary>
	/// Finds the same worker info by email as the overload above finds by worker id.
	/// </summary>
	Task<ResultMessage<WorkerInfo>> GetWorkerInfo(string email);
	Task<IEnumerable<EmploymentBasis>> GetEmploymentBasesAsync();
	Task<ResultMessage<IEnumerable<TaxTableType>>> GetTaxTypesAsync();
}
