/*
 * Loads global, client and field-domain settings into one object. The constructor concatenates the
 * three descriptor lists in that order and passes them, with a fresh SettingTool, to
 * LoadProperties.
 */
using System.Linq;

namespace Yummy.App;

using System.Collections.Generic;
using Yummy.Logging;
using Yummy.Types;

public class FieldAppSettings
{
	SettingTool s;

	public FieldAppSettings(Dictionary<string, string> dic, IMessageStream mediator, ILoggerFacade logger)
	{
		s = new SettingTool(logger, mediator, dic, false);
		SettingTool.LoadProperties(this, GlobalAppSettings.SettingInfos.Concat(ClientAppSettings.SettingInfos).Concat(SettingInfos), s);
	}

	public static List<AppSettingInfo> SettingInfos = new()
	{
		new AppSettingInfo("SendTelemetryScales", ApplicationDomain.FieldApp, IsDeviceTargeted: true),

	};

	public bool AllowInactiveEmployees { get; private set; }

	public int[] RogueTrays { get; private set; }
	/// <summary>
	/// False for an empty array, such as the Global default, and true once any tray id is listed;
	/// throws if RogueTrays is null.
	/// </summary>
	public bool RogueTraysAlert => RogueTrays.Length > 0;

	public bool SendTelemetryScales { get; private set; }
}
