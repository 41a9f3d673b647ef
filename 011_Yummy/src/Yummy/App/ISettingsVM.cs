/*
 * Loads settings from, and saves them to, a passed app config, asynchronously.
 */
using System.Threading.Tasks;
using Yummy.Central;

namespace Yummy.App;

public interface ISettingsVM
{
	Task LoadConfig(IAppConfig config);

	Task SaveConfig(IAppConfig config);
}
