/*
 * Lists the client-domain setting keys, EnforceLocation and AllowInactiveEmployees, in a shared
 * static list that other settings classes merge into their own loads, beside matching read-only
 * flags.
 */
using Yummy;

namespace Yummy.App;

using System.Collections.Generic;
using Yummy.Logging;
using Yummy.Types;

public class ClientAppSettings
{
	public static List<AppSettingInfo> SettingInfos = new()
	{
	new AppSettingInfo("EnforceLocation", ApplicationDomain.Client),
	new AppSettingInfo("AllowInactiveEmployees", ApplicationDomain.Client),
	};


	public bool EnforceLocation { get; private set; }
	public bool AllowInactiveEmployees { get; private set; }
}
