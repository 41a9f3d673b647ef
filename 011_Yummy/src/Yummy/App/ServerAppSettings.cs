/*
 * Server-side settings read from a shared string dictionary. A static list names each setting with
 * its domain and default, and the constructor passes this object, that list and a SettingTool over
 * the dictionary to LoadProperties. GlobalAppSettings is built over the same dictionary, mediator
 * and logger.
 */
using System.Collections.Generic;
using Yummy.Logging;
using Yummy.Types;
using static Yummy.App.SettingTool;

namespace Yummy.App;

public class ServerAppSettings
{
    /// <summary>
    /// This is a public static field shared by all instances, so changing the list changes what
    /// every later constructor passes to LoadProperties. Two of the four entries have properties of
    /// the same name on this class.
    /// </summary>
    public static List<AppSettingInfo> SettingInfos = new List<AppSettingInfo>
    {
        new AppSettingInfo("BillingRateChargedPerWorker", ApplicationDomain.Server, 2.0M, true),
        new AppSettingInfo("AwolSuppressionRules", ApplicationDomain.Server, "{}"),
        new AppSettingInfo("WorkReportingPresetsSupportInternalEstimate", ApplicationDomain.Server, false),
        new AppSettingInfo("WorkReportingSessionApprovedRatesSupportPayrollCompatibility", ApplicationDomain.Server, false),
    };

    public ServerAppSettings(Dictionary<string, string> dic, IMessageStream mediator, ILoggerFacade logger)
    {
        // The SettingTool must exist before LoadProperties, which receives it as its third
        // argument.
        s = new SettingTool(logger, mediator, dic);
        GlobalAppSettings = new GlobalAppSettings(dic, mediator, logger);
        LoadProperties(this, SettingInfos, s);
    }

    public GlobalAppSettings GlobalAppSettings { get; private set; }

    private SettingTool s;

    public decimal BillingRateChargedPerWorker { get; private set; }

    public string AwolSuppressionRules { get; private set; }
}
