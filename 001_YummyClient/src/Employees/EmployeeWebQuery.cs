/*
 * Wraps the employee endpoints of the web API as typed async calls. Each method builds a route
 * under the employee path from its arguments and hands it to the shared web client with a chosen
 * serialisation; dates are formatted as yyyy-MM-dd and weeks as year then week number. Some
 * methods pass a timeout of 30 and others leave it out. The deep-scan call uses a separate people
 * route, and employment bases come from a local list with no request. EmployeeLocalQuery forwards
 * most of its queries to this class.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Talredex;
using Talredex.Worker;
using EmploymentHistory = Talredex.Workplace.EmploymentHistory;

using Yummy.Client.Azure;
using Yummy.Employees;
using Yummy.Employees.Employment;
using Yummy.Payroll;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Employees
{
  using System;

  public class EmployeeWebQuery : IEmployeeQuery, IEmployeeEmploymentDeepScanQuery
  {
    /// <summary>
    /// The email worker-info and tax-type calls write the same prefix as a literal string, so
    /// changing this constant does not move them.
    /// </summary>
    private const string path = "employee";
    private readonly YummyWebApiClient webapi;
    public EmployeeWebQuery(YummyWebApiClient api)
    {
      this.webapi = api;
    }

    public async Task<IEnumerable<EmployeeSummary>> GetAllAsync()
    {
      return await this.webapi.GetAsync<IEnumerable<EmployeeSummary>>($"{path}/", 30);
    }

    public async Task<EmployeeSummary> GetAsync(int employeeId)
    {
      return await this.webapi.GetAsync<EmployeeSummary>($"{path}/{employeeId}", 30);
    }

    public async Task<ResultMessage<byte[]>> GetEmployeePhoto(int id, ImageSize size)
    {
      return await this.webapi.GetExpectResultMessageAsync<byte[]>($"{path}/photo/{id}/{size}", 30);
    }
    /// <summary>
    /// On a failed result this returns default, which for int? is null.
    /// </summary>
    public async Task<int?> GetPersonIdAsync(Guid personGuid)
    {
      var x = await this.webapi.GetResultMessageAsync<int?>($"{path}/personid/{personGuid}", 30);
      if (x.Success)
        return x.Result;
      return default;
    }
    public async Task<OrgEmployeeDto?> GetEmployeeDto(int employeeId)
    {
      return await this.webapi.GetAsync<OrgEmployeeDto>($"{path}/employeedto/{employeeId}", 30);
    }

    /// <summary>
    /// The week is sent as two segments: its Year, then its Week number.
    /// </summary>
    public async Task<IEnumerable<OrgEmployeeDto>?> GetDtosForContractor(int contractorId, YummyWeek week)
    {
      return await this.webapi.GetAsync<IEnumerable<OrgEmployeeDto>?>($"{path}/dtosforcontractor/{contractorId}/{week.Year}/{week.Week}", 30);
    }

    public async Task<IEnumerable<OrgEmployeeDto>> GetDtosForRecruiter(int recruiterId, YummyWeek week)
    {
      return await this.webapi.GetAsync<IEnumerable<OrgEmployeeDto>?>($"{path}/dtosforrecruiter/{recruiterId}/{week.Year}/{week.Week}", 30);
    }

    /// <summary>
    /// The IDs go in the POST body. This call passes no serialisation or timeout argument.
    /// </summary>
    public async Task<ResultMessage<IEnumerable<OrgEmployeeDto>>> GetEmployeeDtos(int[] employeeIds)
    {
      return await this.webapi.PostAsync<int[], IEnumerable<OrgEmployeeDto>>($"{path}/employeedtos",
         employeeIds);
    }

    /// <summary>
    /// activityId is interpolated directly, so when it is null the route ends with an empty final
    /// segment after the last slash.
    /// </summary>
    public Task<ResultMessage<IEnumerable<int>>> Search(DateTime periodStart, DateTime periodEnd, int? activityId)
    {
      return this.webapi.GetExpectResultMessageAsync<IEnumerable<int>>($"{path}/search/{periodStart:yyyy-MM-dd}/{periodEnd:yyyy-MM-dd}/{activityId}", SerializationMethod.Newton, 30);
    }

    /// <summary>
    /// Unwraps the ResultMessage: a failed call gives null, and the failure message is not passed
    /// on.
    /// </summary>
    public async Task<SecondVisaWorkSummary?> GetSecondVisaWorkSummary(int employeeId)
    {
      var result = await this.webapi.GetExpectResultMessageAsync<SecondVisaWorkSummary>(
        $"{path}/secondvisa/{employeeId}", SerializationMethod.Newton, timeout: 30);
      if (result.Success)
        return result.Result;
      return null;
    }

    /// <summary>
    /// No timeout argument is passed here or in the calls below, so these use whatever default the
    /// web client method declares.
    /// </summary>
    public async Task<ResultMessage<IEnumerable<LastWorkedInfo>>> GetLastWorkedInfoAllAsync()
    {
      return await this.webapi.GetExpectResultMessageAsync<IEnumerable<LastWorkedInfo>?>(
        $"{EmployeeWebQuery.path}/lastworked", SerializationMethod.Proto);
    }
    
    public async Task<ResultMessage<IEnumerable<EmployeeWorkDay>>> GetWorkDaysAsync(int employeeId)
    {
      return await this.webapi.GetExpectResultMessageAsync<IEnumerable<EmployeeWorkDay>?>(
        $"{path}/workdays/{employeeId}", SerializationMethod.Proto);
    }

    public async Task<ResultMessage<IEnumerable<WorkerVisaInfo>>> GetExpiringVisasAsync()
    {
      return await this.webapi.GetExpectResultMessageAsync<IEnumerable<WorkerVisaInfo>?>($"{path}/expiringvisas", SerializationMethod.Newton);
    }
    
    public async Task<ResultMessage<DateTime?>> GetStartDateAsync(int employeeId)
    {
      return await this.webapi.GetExpectResultMessageAsync<DateTime?>($"{path}/startdate/{employeeId}",
        SerializationMethod.Newton);
    }

    public async Task<ResultMessage<IEnumerable<EmployeeAccount>>> GetAccounts(int employeeId)
    {
      return await this.webapi.GetExpectResultMessageAsync<IEnumerable<EmployeeAccount>>(
        $"{path}/accounts/{employeeId}", SerializationMethod.Proto);
    }

    public async Task<ResultMessage<EmploymentHistory>> GetEmploymentHistory(int employeeId)
    {
      return await this.webapi.GetExpectResultMessageAsync<EmploymentHistory?>(
        $"{path}/employmenthistory/{employeeId}", SerializationMethod.Proto);
    }

    /// <summary>
    /// Uses a people/employment route instead of the employee path.
    /// </summary>
    public Task<EmployeeEmploymentDeepScanPayload?> DeepScanEmploymentAsync(int employeeId)
    {
      return this.webapi.GetAsync<EmployeeEmploymentDeepScanPayload>(
        $"people/employment/employees/{employeeId}/deep-scan");
    }

    public async Task<ResultMessage<IEnumerable<PayeeEntitlementDisplay>>> GetEmployeeEntitlements(int employeeId)
    {
      return await this.webapi.GetExpectResultMessageAsync<IEnumerable<PayeeEntitlementDisplay>>(
        $"{path}/entitlements/{employeeId}", SerializationMethod.Proto);
    }

    public async Task<ResultMessage<IEnumerable<PayeeAccrualRecordFull>>> GetEmployeeAccruals(int employeeId)
    {
      return await this.webapi.GetExpectResultMessageAsync<IEnumerable<PayeeAccrualRecordFull>>(
        $"{path}/accruals/{employeeId}", SerializationMethod.Proto);
    }

    public async Task<IEnumerable<WorkerFarmId>> GetWorkerFarms(Int64 workerId)
    {
      return await this.webapi.GetAsync<IEnumerable<WorkerFarmId>>($"{path}/workerfarms/{workerId}");
    }

    public async Task<ResultMessage<WorkerInfo>> GetWorkerInfo(Int64 workerId)
    {
      return await this.webapi.GetExpectResultMessageAsync<WorkerInfo>($"{path}/workerinfo/{workerId}",
        SerializationMethod.Newton);
    }

    /// <summary>
    /// The email is appended to the route as given.
    /// </summary>
    public async Task<ResultMessage<WorkerInfo>> GetWorkerInfo(string email)
    {
      return await this.webapi.GetExpectResultMessageAsync<WorkerInfo>("employee/workerinfo/" + email);
    }

    /// <summary>
    /// Makes no request: the standard list is cast to the interface type the signature needs and
    /// wrapped in a completed task.
    /// </summary>
    public Task<IEnumerable<EmploymentBasis>> GetEmploymentBasesAsync()
    {
      return Task.FromResult((IEnumerable<EmploymentBasis>)EmploymentBasis.GetStandardList());
    }

    public async Task<ResultMessage<IEnumerable<TaxTableType>>> GetTaxTypesAsync()
    {
      return await this.webapi.GetExpectResultMessageAsync<IEnumerable<TaxTableType>>("employee/taxtypes", 
        SerializationMethod.Proto);
    }
  }
}
