/*
 * Holds the FMS-domain settings as read-only properties and lists their metadata. Create loads a
 * string dictionary into a SettingTool. It then passes that tool, with the client and FMS setting
 * infos, to SettingTool.LoadProperties along with a new instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace Talredex.App
{
    public class FmsAppSettings
    {

        /// <summary>
        /// The setters are private, so code outside the class cannot assign these values directly.
        /// </summary>
        public bool SendTelemetryFMS { get; private set; }
        public bool FeaturePayroll { get; private set; }
        public decimal? SalesCommissionDefault { get; private set; }
        public decimal? SalesLoanRepaymentDefault { get; private set; }
        public DivLocFilter? FinancialFilterDefault { get; private set; }
        public bool EnablePreviousBmsId { get; private set; }
        public MyobExportTemplate? MyobExportTemplate { get; private set; }
        public bool UseEmbeddedBrowserStp { get; private set; }

        /// <summary>
        /// SendTelemetryFMS is the only device-targeted FMS entry, and MyobExportTemplate is the
        /// only one with HistoryEnabled. A null default gives no fallback value.
        /// </summary>
        public static List<AppSettingInfo> SettingInfos = new List<AppSettingInfo> {
            new AppSettingInfo("SendTelemetryFMS", ApplicationDomain.FMS, false, IsDeviceTargeted: true),

            new AppSettingInfo("FeaturePayroll", ApplicationDomain.FMS, true),
            new AppSettingInfo("SalesCommissionDefault", ApplicationDomain.FMS, null),
            new AppSettingInfo("SalesLoanRepaymentDefault", ApplicationDomain.FMS, null),
            new AppSettingInfo("FinancialFilterDefault", ApplicationDomain.FMS, null),

            new AppSettingInfo("EnablePreviousBmsId", ApplicationDomain.FMS, false),
            new AppSettingInfo("MyobExportTemplate", ApplicationDomain.FMS, null,HistoryEnabled: true ),
            new AppSettingInfo("UseEmbeddedBrowserStp", ApplicationDomain.FMS, false),
        };

        public static FmsAppSettings Create(Dictionary<string, string> dic)
        {
            var tool =  new SettingTool();
            tool.Load(dic);
            // A new instance starts with false and null properties, whatever defaults SettingInfos
            // lists.
            var settings = new FmsAppSettings();
            // The client infos come before the FMS ones in the single sequence passed along.
            SettingTool.LoadProperties(settings,
                ClientAppSettings.SettingInfos.Concat(SettingInfos),
                tool);
            return settings;
        }
    }

}
