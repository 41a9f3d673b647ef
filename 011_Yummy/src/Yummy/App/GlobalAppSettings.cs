/*
 * Defines the AppSettingInfo descriptor and the organisation-wide settings: pay rates, payroll
 * options, and per-contractor or per-cultivar values. The constructor loads the Global descriptor
 * list through SettingTool.LoadProperties, and GetAllKnownSettings joins every domain's static
 * list into one sequence. Prefix entries cover families of keys formed by appending a suffix to a
 * base name. The Get and Set helpers build those keys and go through the instance's SettingTool on
 * every call, with hard-coded defaults when nothing is stored.
 */
using Yummy;

namespace Yummy.App;

using System.Collections.Generic;
using Yummy.Logging;
using Yummy.Types;

/// <summary>
/// DefaultValue is typed as object and holds whatever default an entry supplies, such as 38M or an
/// empty int array; it is null when none is given.
/// </summary>
public record AppSettingInfo(string Key, ApplicationDomain Domain, object? DefaultValue = null, bool HistoryEnabled = false, bool IsPrefix = false, bool IsDeviceTargeted = false);


public class GlobalAppSettings
{
	SettingTool s;

	public GlobalAppSettings(Dictionary<string, string> dic, IMessageStream mediator, ILoggerFacade logger)
	{
		s = new(logger, mediator, dic, false);
		SettingTool.LoadProperties(this, SettingInfos, s);
	}

	/// <summary>
	/// The sequence is lazy and follows the order Global, server, client, FMS, field; duplicate
	/// keys are not removed.
	/// </summary>
	public static IEnumerable<AppSettingInfo> GetAllKnownSettings()
	{
		return SettingInfos
			.Concat(ServerAppSettings.SettingInfos)
			.Concat(ClientAppSettings.SettingInfos)
			.Concat(FMSAppSettings.SettingInfos)
			.Concat(FieldAppSettings.SettingInfos);
	}


	public static List<AppSettingInfo> SettingInfos = new()
	{
		new AppSettingInfo("FullTimeHoursPerWeek", ApplicationDomain.Global, 38M),
		new AppSettingInfo("SuperRate", ApplicationDomain.Global, 0.105M, HistoryEnabled: true),
		new AppSettingInfo("RogueTrays", ApplicationDomain.Global, new int[0]),
		new AppSettingInfo("RogueTraysAlertEmail", ApplicationDomain.Global),
		new AppSettingInfo("PieceRateEnabledByDefault", ApplicationDomain.Global, true),
		new AppSettingInfo("LoadedPieceRatesVaryByContractor", ApplicationDomain.Global, false, HistoryEnabled: true),
		new AppSettingInfo("PieceRateMode",ApplicationDomain.Global, "StraightRates", HistoryEnabled: true),
		new AppSettingInfo("ShowEntitlementsOnPayslip", ApplicationDomain.Global, true),
		new AppSettingInfo("ShowYtdOnPayslip", ApplicationDomain.Global, false),
		new AppSettingInfo("ContractorWorkCoverGrossOnly", ApplicationDomain.Global, false, HistoryEnabled: true, IsPrefix: true),
		new AppSettingInfo("ContractorPayrollTaxGrossOnly", ApplicationDomain.Global, false, HistoryEnabled: true, IsPrefix: true),
		new AppSettingInfo(nameof(SalesRoyaltyCultivars), ApplicationDomain.Global, IsPrefix: true),
		new AppSettingInfo(nameof(CasualLoading), ApplicationDomain.Global, IsPrefix: true),
		new AppSettingInfo(nameof(HourlyRate), ApplicationDomain.Global, IsPrefix: true),
	};




	public decimal FullTimeHoursPerWeek { get; private set; }
	public decimal HourlyRateBase => GetHourlyRateBase("Level1");
	/// <summary>
	/// These are computed through SettingTool on each read rather than cached. They use contractor
	/// id -1, whose loading key is CasualLoading_-1.
	/// </summary>
	public decimal HourlyRateCasual1 => GetCasualRate(-1, "Level1");
	public decimal HourlyRateCasual2 => GetCasualRate(-1, "Level2");
	public decimal HourlyRateCasual3 => GetCasualRate(-1, "Level3");
	public decimal HourlyRateCasual4 => GetCasualRate(-1, "Level4");
	public decimal HourlyRateCasual5 => GetCasualRate(-1, "Level5");

	public decimal SuperRate { get; private set; }

	public int[] RogueTrays { get; private set; }
	public string? RogueTraysAlertEmail { get; private set; }

	public bool PieceRateEnabledByDefault { get; private set; }

	public string PieceRateMode { get; private set; }

	public bool LoadedPieceRatesVaryByContractor { get; private set; }

	public bool ShowEntitlementsOnPayslip { get; private set; }
	public bool ShowYtdOnPayslip { get; private set; }

	public Dictionary<string, bool> ContractorWorkCoverGrossOnly { get; private set; }
	public Dictionary<string, bool> ContractorPayrollTaxGrossOnly { get; private set; }
	public Dictionary<string, decimal> SalesRoyaltyCultivars { get; private set; }
	public Dictionary<string, decimal> CasualLoading { get; private set; }
	public Dictionary<string, decimal> HourlyRate { get; private set; }


	public decimal? GetRoyalty(string cultivarName)
	{
		// Keys join without a separator, so cultivar X gives SalesRoyaltyCultivarsX; the nullable
		// result is returned with no default.
		return s.GetDecimal("SalesRoyaltyCultivars" + cultivarName);
	}

	public void SetRoyalty(string cultivarName, decimal? ratePerTray)
	{
		s.SaveSetting("SalesRoyaltyCultivars" + cultivarName, ratePerTray);
	}

	public bool GetWorkcoverGrossOnly(int contractorId)
	{
		// Contractor 42 reads ContractorWorkCoverGrossOnly42, and an absent value counts as false.
		// The setters write through s only and do not update the dictionary properties.
		return s.GetBoolean("ContractorWorkCoverGrossOnly" + contractorId.ToString()) ?? false;
	}

	public void SetWorkcoverGrossOnly(int contractorId, bool grossOnly)
	{
		s.SaveSetting("ContractorWorkCoverGrossOnly" + contractorId.ToString(), grossOnly);
	}

	public bool GetPayrollTaxGrossOnly(int contractorId)
	{
		return s.GetBoolean("ContractorPayrollTaxGrossOnly" + contractorId.ToString()) ?? false;
	}

	public void SetPayrollTaxGrossOnly(int contractorId, bool grossOnly)
	{
		s.SaveSetting("ContractorPayrollTaxGrossOnly" + contractorId.ToString(), grossOnly);
	}



	public decimal GetCasualLoading(int contractorId)
	{
		// Unlike the other prefix keys, this one has an underscore: contractor 42 uses
		// CasualLoading_42. With nothing stored, the loading is 1.25.
		return s.GetDecimal($"{nameof(CasualLoading)}_{contractorId}") ?? 1.25M;
	}

	public void SetCasualLoading(int contractorId, decimal casualLoading)
	{
		s.SaveSetting($"{nameof(CasualLoading)}_{contractorId}", casualLoading);
	}

	public decimal GetHourlyRateBase(string level)
	{
		return s.GetDecimal("HourlyRate" + level) ?? 20.00M;
	}

	public decimal GetCasualRate(int contractorId, string level)
	{
		// Base rate times loading, rounded to cents away from zero. With the defaults, 20.00 ×
		// 1.25 = 25.00. A base of 20.02 gives 25.025, which becomes 25.03 rather than the banker's
		// 25.02.
		return Math.Round(GetHourlyRateBase(level) * GetCasualLoading(contractorId), 2, MidpointRounding.AwayFromZero);
	}





}
