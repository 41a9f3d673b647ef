/*
 * Reads contractors, employees and employment history for one organisation by building GET paths
 * that embed the organisation's Code, and returns ApiClient's Result for each.
 */
using System.Net.Http.Json;
using Talredex.Central;
using Talredex.Workplace;

namespace Talredex.Client.Workplace;

public class FarmEmployeeWebQuery : IEmployeeQuery
{
  private readonly ApiClient apiClient;
  /// <summary>
  /// Code is read on every call rather than captured once, so each path uses the Code the
  /// organisation reports at call time.
  /// </summary>
  private IOrganisation organisation;

  public FarmEmployeeWebQuery(ApiClient apiClient, IOrganisation organisation)
  {
    this.apiClient = apiClient;
    this.organisation = organisation;
  }

  /// <summary>
  /// With no employerId the interpolation leaves an empty last segment, giving a path ending in
  /// "contractors/"; with 7 it ends in "contractors/7".
  /// </summary>
  public Task<Result<IEnumerable<Contractor>>> GetContractors(int? employerId = null) =>
    apiClient.GetResultAsync<IEnumerable<Contractor>>(
      $"workplace/{organisation.Code}/contractors/{employerId}");

  public Task<Result<Contractor>> GetContractor(int contractorId) =>
    apiClient.GetResultAsync<Contractor>(
      $"workplace/{organisation.Code}/contractorbyid/{contractorId}");

  public Task<Result<Employee>> GetEmployee(int employeeId) =>
    apiClient.GetResultAsync<Employee>(
      $"workplace/{organisation.Code}/employees/{employeeId}");

  public Task<Result<EmploymentHistory>> GetEmploymentHistory(int employeeId) =>
    apiClient.GetResultAsync<EmploymentHistory>(
      $"workplace/{organisation.Code}/employmenthistory/{employeeId}");

  public Task<Result<IEnumerable<EmployeeMatch>>> FindMatchingEmployeesAsync(
    string name,
    string? email,
    DateTime? dateOfBirth,
    string? passportNumber
  ) => apiClient.GetResultAsync<IEnumerable<EmployeeMatch>>("user");
}
