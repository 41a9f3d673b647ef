/*
 * Reads the suppression preferences as one object, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Yummy.Dashboard;

public interface IAwolSuppressionPreferencesQuery
{
	Task<AwolSuppressionPreferences> GetPreferencesAsync(CancellationToken cancellationToken = default);
}
