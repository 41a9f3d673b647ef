/*
 * Saves a whole suppression preferences object, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Yummy.Dashboard;

public interface IAwolSuppressionPreferencesWriter
{
	Task SavePreferencesAsync(AwolSuppressionPreferences preferences, CancellationToken cancellationToken = default);
}
