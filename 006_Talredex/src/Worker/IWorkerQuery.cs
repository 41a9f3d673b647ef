/*
 * Declares asynchronous worker lookups for identities, identity match checks, employers, employer
 * org links, current employment and placements. Each result comes wrapped in a Result. Workers are
 * keyed by long ids, while employers and employees use int ids.
 */
namespace Talredex.Worker;

public interface IWorkerQuery
{
	Task<Result<WorkerIdentityInfo>> GetIdentityAsync(
		string email,
		string passportNumber,
		string tfn);
	
	Task<Result<WorkerIdentityInfo>> GetIdentityAsync(
		long id);
	
	Task<Result<bool>> IsThisMeAsync(
		string email,
		string firstName,
		string lastName,
		DateTime? dob,
		string tfn,
		string passportNumber,
		string driversLicence);
	
	Task<Result<IEnumerable<Employer>>> GetAllEmployers();
	Task<Result<IEnumerable<Employer>>> GetEmployers(
		int[] employerIds);
	
	Task<Result<IEnumerable<EmployerOrgLink>>> GetEmployerOrgsAsync(
		int[] employerIds);
		
	Task<Result<WorkerEmploymentRecord>> FindCurrentEmployment(
		long workerId,
		int employerId);
		
	/// <summary>
	/// This overload is keyed by org code and employee ids. The overload below is keyed by employer
	/// id and worker ids instead.
	/// </summary>
	Task<Result<IEnumerable<OrgWorkerLink>>> GetWorkerPlacements(
		string orgCode,
		int[] employeeIds);
	
	Task<Result<IEnumerable<OrgWorkerLink>>> GetWorkerPlacements(
		int employerId,
		long[] workerIds);
}
