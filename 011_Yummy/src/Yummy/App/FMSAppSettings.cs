/*
 * Holds the FMS-domain settings and saves edits to them. The constructor builds a SettingTool over
 * the supplied key/value dictionary, builds a nested GlobalAppSettings from the same dictionary,
 * then passes this object with the client and FMS descriptor lists to SettingTool.LoadProperties.
 * No member of this class assigns the private-set flags. Each editable property keeps a backing
 * field and writes every new value back through the shared tool under a fixed key.
 */
namespace Yummy.App;

using System.Collections.Generic;
using Yummy.Logging;
using Yummy.Types;

public class FMSAppSettings
{
	SettingTool s;

	public FMSAppSettings(Dictionary<string, string> dic, IMessageStream mediator, ILoggerFacade logger)
	{
		s = new SettingTool(logger, mediator, dic, false);

		this.GlobalAppSettings = new GlobalAppSettings(dic, mediator, logger);
		// Client keys come first in the combined list, followed by the FMS keys declared below.
		SettingTool.LoadProperties(this, Yummy.App.ClientAppSettings.SettingInfos.Concat(SettingInfos), s);
	}

	public Yummy.App.ClientAppSettings ClientAppSettings { get; private set; }
	public GlobalAppSettings GlobalAppSettings { get; private set; }

	public static List<AppSettingInfo> SettingInfos = new()
	{
		new AppSettingInfo("SendTelemetryFMS", ApplicationDomain.FMS, false, IsDeviceTargeted: true),
		new AppSettingInfo("FeaturePayroll", ApplicationDomain.FMS, true),
		new AppSettingInfo("SalesCommissionDefault", ApplicationDomain.FMS),
		new AppSettingInfo("SalesLoanRepaymentDefault", ApplicationDomain.FMS),
		new AppSettingInfo("FinancialFilterDefault", ApplicationDomain.FMS),
		new AppSettingInfo("EnablePreviousBmsId", ApplicationDomain.FMS, false),
		new AppSettingInfo("MyobExportTemplate", ApplicationDomain.FMS, HistoryEnabled:true),
		new AppSettingInfo("UseEmbeddedBrowserStp", ApplicationDomain.FMS, false),
		new AppSettingInfo("PerformanceScreens", ApplicationDomain.FMS, new PerformanceScreenConfiguration())
	};

	public bool SendTelemetryFMS { get; private set; }

	decimal? salesCommissionDefault;

	/// <summary>
	/// The field is updated before SaveSetting runs, so if saving throws, the in-memory value has
	/// already changed; every saving setter here uses this order.
	/// </summary>
	public decimal? SalesCommissionDefault { get => salesCommissionDefault; set { salesCommissionDefault = value; s.SaveSetting("SalesCommissionDefault", value); } }

	decimal? salesLoanRepaymentDefault;

	public decimal? SalesLoanRepaymentDefault { get => salesLoanRepaymentDefault; set { salesLoanRepaymentDefault = value; s.SaveSetting("SalesLoanRepaymentDefault", value); } }

	DivLocFilter financialFilterDefault;

	public DivLocFilter FinancialFilterDefault { get => financialFilterDefault; set { financialFilterDefault = value; s.SaveSetting("FinancialFilterDefault", value); } }

	public bool FeaturePayroll { get; private set; }
	public bool EnablePreviousBmsId { get; private set; }


	MyobExportTemplate myobExportTemplate;
	public MyobExportTemplate MyobExportTemplate { get => myobExportTemplate; set { myobExportTemplate = value; s.SaveSetting(nameof(MyobExportTemplate), value); } }

	public bool UseEmbeddedBrowserStp { get; private set; }

	PerformanceScreenConfiguration performanceScreens;

	public PerformanceScreenConfiguration PerformanceScreens
	{
		// A null field yields a fresh empty configuration on every read, so changes made to that
		// returned object are lost unless it is assigned back through the setter.
		get => performanceScreens ?? new();
		set
		{
			// Null is swapped for an empty configuration before saving, so after a set neither the
			// field nor the saved value is null.
			performanceScreens = value ?? new();
			s.SaveSetting(nameof(PerformanceScreens), performanceScreens);
		}
	}
}

public record DivLocFilter(string[] DivisionCodes, int[] LocationIds);
