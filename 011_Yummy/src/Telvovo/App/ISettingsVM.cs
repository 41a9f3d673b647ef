using System.Threading.Tasks;
using Telvovo.Central;

namespace Telvovo.App;

/// <summary>
/// View model for settings that reads from and writes to an app config.
/// </summary>
public interface ISettingsVM
{
	Task LoadConfig(IAppConfig config);

	Task SaveConfig(IAppConfig config);
}
