/*
 * Creates per-organisation workplace queries that all share one ApiClient, and rejects a null
 * client at construction.
 */
using Talredex.Client.Work;
using Talredex.Central;
using Talredex.Workplace;

namespace Talredex.Client.Workplace;

/// <summary>
/// Builds organisation-scoped workplace queries that use an existing <see cref="ApiClient"/>.
/// </summary>
public class WorkplaceWebQueryFactory : IWorkplaceQueryFactory
{
  private readonly ApiClient apiClient;

  public WorkplaceWebQueryFactory(ApiClient apiClient)
  {
    this.apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient));
  }

  /// <summary>
  /// Each call returns a new employee query bound to the given organisation; nothing is cached.
  /// </summary>
  public IEmployeeQuery CreateEmployeeQuery(IOrganisation org) => new FarmEmployeeWebQuery(apiClient, org);

  public IContractorSessionQuery CreateContractorSessionQuery(IOrganisation org) =>
    new HostedWorkWebQuery(apiClient, org);
}
