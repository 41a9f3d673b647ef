/*
 * Serves employee queries for the client by combining a local cache with remote calls. Lookups by
 * worker or employer read the in-memory store inherited through SimpleLocalQuery. Photo and face
 * images come from the optional Azure client, and nearly every other query is passed straight to
 * EmployeeWebQuery. The message consumers keep both local stores in step: each one first updates
 * the memory store, then hands the same change to the data store, either by forwarding the
 * envelope or by merging the summary. The in-memory copy therefore changes before the data-store
 * write is awaited.
 */
using System.Collections.Generic;
using System.Linq;

using Talredex;
using Talredex.Worker;
using EmploymentHistory = Talredex.Workplace.EmploymentHistory;

using Yummy.Client.Azure;
using Yummy.Client.DataStore;
using Yummy.Employees;
using Yummy.Employees.Employment;
using Yummy.Payroll;
using Yummy.Types;

namespace Yummy.Client.Employees
{
  using System;
  using System.Threading.Tasks;

  public class EmployeeLocalQuery : SimpleLocalQuery<EmployeeSummary, int>, IEmployeeClient, IEmployeeQuery, IEmployeeImageQuery, IEmployeeEmploymentDeepScanQuery, IAsyncMessageConsumer<DeactivateEmployeeCommand>, IAsyncMessageConsumer<EmployeeActivatedEvent>, IAsyncMessageConsumer<ExpressEmployeeCreatedOperation>, IAsyncMessageConsumer<NotifyContractorChangedOperation>, IAsyncMessageConsumer<NotifySummaryChangedOperation>
  {
    /// <summary>
    /// The same memory store passed to the base constructor; it is kept here so the consumers can
    /// apply changes to it directly.
    /// </summary>
    private readonly EmployeeMemoryStore mstore;
    private readonly EmployeeDataStore store;
    private readonly EmployeeWebQuery webQ;
    /// <summary>
    /// Optional: when it is null, every image method returns a failed result instead of throwing.
    /// </summary>
    private readonly EmployeeAzureClient? azureClient;
    public EmployeeLocalQuery(EmployeeDataStore datastore, EmployeeMemoryStore memstore, EmployeeWebQuery webQ, EmployeeAzureClient? employeeAzureClient)
      : base(datastore, memstore)
    {
      this.mstore = memstore;
      this.store = datastore;
      this.webQ = webQ;
      this.azureClient = employeeAzureClient;
    }
    /// <summary>
    /// From here down to GetWorkerInfo, each member hands its arguments to the web query unchanged
    /// and adds no local caching.
    /// </summary>
    public Task<int?> GetPersonIdAsync(Guid creationGuid) => this.webQ.GetPersonIdAsync(creationGuid);
    public Task<OrgEmployeeDto?> GetEmployeeDto(int employeeId) => this.webQ.GetEmployeeDto(employeeId);
    public Task<ResultMessage<IEnumerable<OrgEmployeeDto>>> GetEmployeeDtos(int[] employeeIds) => this.webQ.GetEmployeeDtos(employeeIds);
    public Task<IEnumerable<OrgEmployeeDto>> GetDtosForContractor(int contractorId, YummyWeek week) => this.webQ.GetDtosForContractor(contractorId, week);
    public Task<ResultMessage<IEnumerable<int>>> Search(DateTime periodStart, DateTime periodEnd, int? activityId) => this.webQ.Search(periodStart, periodEnd, activityId);
    public Task<SecondVisaWorkSummary?> GetSecondVisaWorkSummary(int employeeId) => this.webQ.GetSecondVisaWorkSummary(employeeId);
    public Task<ResultMessage<IEnumerable<LastWorkedInfo>>> GetLastWorkedInfoAllAsync() => this.webQ.GetLastWorkedInfoAllAsync();
    public Task<IEnumerable<OrgEmployeeDto>> GetDtosForRecruiter(int recruiterId, YummyWeek week) => this.webQ.GetDtosForRecruiter(recruiterId, week);
    public Task<ResultMessage<IEnumerable<EmployeeWorkDay>>> GetWorkDaysAsync(int employeeId) => this.webQ.GetWorkDaysAsync(employeeId);
    public Task<ResultMessage<IEnumerable<WorkerVisaInfo>>> GetExpiringVisasAsync() => this.webQ.GetExpiringVisasAsync();
    public Task<ResultMessage<DateTime?>> GetStartDateAsync(int employeeId) => this.webQ.GetStartDateAsync(employeeId);
    public Task<ResultMessage<IEnumerable<EmployeeAccount>>> GetAccounts(int employeeId) => this.webQ.GetAccounts(employeeId);
    public Task<ResultMessage<EmploymentHistory>> GetEmploymentHistory(int employeeId) => this.webQ.GetEmploymentHistory(employeeId);

    public Task<EmployeeEmploymentDeepScanPayload?> DeepScanEmploymentAsync(int employeeId) =>
      this.webQ.DeepScanEmploymentAsync(employeeId);
    public Task<ResultMessage<IEnumerable<PayeeEntitlementDisplay>>> GetEmployeeEntitlements(int employeeId) => this.webQ.GetEmployeeEntitlements(employeeId);
    public Task<ResultMessage<IEnumerable<PayeeAccrualRecordFull>>> GetEmployeeAccruals(int employeeId) => this.webQ.GetEmployeeAccruals(employeeId);
    public Task<IEnumerable<WorkerFarmId>> GetWorkerFarms(long workerId) => this.webQ.GetWorkerFarms(workerId);
    public Task<ResultMessage<WorkerInfo>> GetWorkerInfo(long workerId) => this.webQ.GetWorkerInfo(workerId);
    public Task<ResultMessage<WorkerInfo>> GetWorkerInfo(string email) => this.webQ.GetWorkerInfo(email);
    /// <summary>
    /// This goes to the Azure client rather than to EmployeeWebQuery.GetEmployeePhoto. The failure
    /// message is the only sign that no Azure client was configured.
    /// </summary>
    public async Task<ResultMessage<byte[]>> GetEmployeePhoto(int id, ImageSize size)
    {
      if (this.azureClient is null)
        return ResultMessage<byte[]>.Fail("no azure client");
      return await this.azureClient.DownloadPhoto(id, size);
    }
    /// <summary>
    /// Uses the same null check as GetEmployeePhoto, but wraps the failure in a completed task so
    /// the method does not need to be async.
    /// </summary>
    public Task<ResultMessage<byte[]>> GetFace(int id) => this.azureClient is null ? Task.FromResult(ResultMessage<byte[]>.Fail("no azure client")) : this.azureClient.GetFace(id);
    public Task<ResultMessage<byte[]>> GetPhoto(int id) => this.azureClient is null ? Task.FromResult(ResultMessage<byte[]>.Fail("no azure client")) : this.azureClient.GetPhoto(id);

    /// <summary>
    /// Several employee records can share one worker ID. The ordering prefers an active record,
    /// since true sorts first when descending, and then takes the highest EmployeeId. For example,
    /// record 10 active and record 12 inactive gives 10; if both are inactive it gives 12. If the
    /// worker has no record in memory, the result is null.
    /// </summary>
    public EmployeeSummary? GetEmployeeSummaryByWorkerId(long workerId) =>
      this.memstore.GetAll().Where(a => a.WorkerId == workerId)
                            .OrderByDescending(a => a.IsActive)
                            .ThenByDescending(a => a.EmployeeId)
                            .FirstOrDefault();

    /// <summary>
    /// Checks only the in-memory copy, so an employee that is not loaded gives false rather than a
    /// server lookup.
    /// </summary>
    public bool WorksForEmployer(int employeeId, int contractorId)
    {
      var employee = this.memstore.Get(employeeId);
      return employee is not null && employee.ContractorId == contractorId;
    }

    /// <summary>
    /// The web query builds the standard list locally, so this call makes no network request.
    /// </summary>
    public Task<IEnumerable<EmploymentBasis>> GetEmploymentBasesAsync()
    {
      return this.webQ.GetEmploymentBasesAsync();
    }

    public Task<ResultMessage<IEnumerable<TaxTableType>>> GetTaxTypesAsync()
    {
      return this.webQ.GetTaxTypesAsync();
    }

    /// <summary>
    /// What gets applied to the cached summary is the result of the command's Accept(), not the
    /// command itself. The envelope then goes to the data store unchanged.
    /// </summary>
    public Task ConsumeAsync(IEnvelope<DeactivateEmployeeCommand> message)
    {
      var memstoreItem = this.mstore.Get(message.TBody.EmployeeId);
      memstoreItem.Apply(message.TBody.Accept());
      return this.store.ConsumeAsync(message);
    }
    /// <summary>
    /// Applies the event to the cached summary before the data store records it.
    /// </summary>
    public Task ConsumeAsync(IEnvelope<EmployeeActivatedEvent> message)
    {
      var memItem = this.mstore.Get(message.TBody.EmployeeId);
      memItem.Apply(message.TBody);
      return this.store.ConsumeAsync(message);
    }
    /// <summary>
    /// The operation builds the summary itself, so a newly created employee appears in memory
    /// before the data store has processed the envelope.
    /// </summary>
    public async Task ConsumeAsync(IEnvelope<ExpressEmployeeCreatedOperation> message)
    {
      var memItem = message.TBody.GetEmployeeSummary();
      this.mstore.AddOrUpdate(memItem);
      await this.store.ConsumeAsync(message);
    }

    /// <summary>
    /// Unlike the handlers above, this one does not forward the envelope. It merges the carried
    /// summary into the data store as a one-item batch.
    /// </summary>
    public async Task ConsumeAsync(IEnvelope<NotifyContractorChangedOperation> message)
    {
      var x = message.TBody.Summary;
      this.mstore.AddOrUpdate(x);
      await this.store.MergeAsync(new[] { x });
    }
    /// <summary>
    /// Handled the same way as a contractor change: the full summary adds or replaces the cached
    /// entry and is then merged into the data store.
    /// </summary>
    public async Task ConsumeAsync(IEnvelope<NotifySummaryChangedOperation> message)
    {
      var x = message.TBody.Summary;
      this.mstore.AddOrUpdate(x);
      await this.store.MergeAsync(new[] { x });
    }
  }
}
