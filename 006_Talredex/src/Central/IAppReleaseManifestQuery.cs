/*
 * Declares a query for the newest eligible release of an app; organisation code may be null.
 */
using System.Threading.Tasks;

namespace Talredex.Central;

public interface IAppReleaseManifestQuery
{
    Task<Result<AppReleasePackage>> GetLatestEligibleAsync(
        string appCode,
        string channel,
        string currentVersion,
        string? organisationCode);
}
