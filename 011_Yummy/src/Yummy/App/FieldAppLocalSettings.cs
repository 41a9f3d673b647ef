/*
 * Keeps the device-local field app settings, such as the login, label printer layout, grower
 * colours and running counters. Unlike the other settings classes, it has no descriptor list and
 * does not call LoadProperties. Instead, the constructor reads each key itself through typed
 * SettingTool getters, applies a fallback where one is given, and stores the result in a backing
 * field. Each property setter then updates that field and immediately saves the value back under
 * its key, so every assignment is a separate save, including each counter increment.
 */
using System.Drawing;

namespace Yummy.App;

using System.Collections.Generic;
using Yummy.Central;
using Yummy.Logging;
using Yummy.Types;


public class FieldAppLocalSettings
{
	SettingTool s;

	public FieldAppLocalSettings(Dictionary<string, string> dic, IMessageStream mediator, ILoggerFacade logger)
	{
		// Unlike the FMS, field and global settings, the tool here is built with true as its last
		// argument.
		s = new SettingTool(logger, mediator, dic, true);

		organisation = s.GetProto<Organisation>("Organisation");
		username = s.Get("Username");
		password = s.Get("Password");

		growerForeColor = s.GetColor("GrowerForeColor", Color.White);
		growerBackColor = s.GetColor("GrowerBackColor", Color.Red);

		// A missing VisibleRoles entry falls back to the three codes BISSU, TMCLK and TMCLG, split
		// from one comma-separated string.
		visibleRoles = s.GetStringArray("VisibleRoles") ?? "BISSU,TMCLK,TMCLG".Split(',');
		defaultRole = s.Get("DefaultRole");

		lastSyncedAt = s.GetDateTime("LastSyncedAt");

		scalesSerialPort = s.Get("ScalesSerialPort");

		useDummyData = s.GetBoolean("UseDummyData") ?? false;

		punnetReceiptPrinter = s.Get("PunnetReceiptPrinter");

		trayIssueCounter = s.GetInt32("TrayIssueCounter") ?? 0;

		trayLabelPrinter = s.Get("TrayLabelPrinter");
		// The fallback gives 20 mm on the left and 15 mm on the right, with no top or bottom
		// margin.
		trayLabelMargin = s.Get("TrayLabelMargin") ?? "20,0,15,0";
		drawMargin = s.GetBoolean("DrawMargin") ?? false;

		workerTagCounter = s.GetInt32("WorkerTagCounter") ?? 0;

		// Fallbacks apply only when the getter returns null, so a stored zero is kept as is, for
		// example a column gap of 0.
		punnetTagColumnGap = s.GetDouble("PunnetTagColumnGap") ?? 5.0;
		punnetTagColumnCount = s.GetInt32("PunnetTagColumnCount") ?? 1;
		punnetTagCaptionSize = s.GetDouble("PunnetTagCaptionSize") ?? 10.0;
	}

	Organisation organisation;
	public Organisation Organisation { get => organisation; set { organisation = value; s.SaveSetting("Organisation", value); } }

	string username;

	public string Username { get => username; set { username = value; s.SaveSetting("Username", value); } }

	string password;

	public string Password { get => password; set { password = value; s.SaveSetting("Password", value); } }

	Color growerForeColor;

	/// <summary>
	/// The first three keys are string literals, while the setters from here on use nameof.
	/// Renaming one of these properties changes the key its setter writes, but the constructor
	/// keeps reading the old literal.
	/// </summary>
	public Color GrowerForeColor { get => growerForeColor; set { growerForeColor = value; s.SaveSetting(nameof(GrowerForeColor), value); } }

	Color growerBackColor;

	public Color GrowerBackColor { get => growerBackColor; set { growerBackColor = value; s.SaveSetting(nameof(GrowerBackColor), value); } }

	string[] visibleRoles;


	public string[] VisibleRoles { get => visibleRoles; set { visibleRoles = value; s.SaveSetting(nameof(VisibleRoles), value); } }
	string defaultRole;

	public string DefaultRole { get => defaultRole; set { defaultRole = value; s.SaveSetting(nameof(DefaultRole), value); } }

	DateTime? lastSyncedAt;

	public DateTime? LastSyncedAt { get => lastSyncedAt; set { lastSyncedAt = value; s.SaveSetting(nameof(LastSyncedAt), value); } }

	string? scalesSerialPort;

	public string? ScalesSerialPort { get => scalesSerialPort; set { scalesSerialPort = value; s.SaveSetting(nameof(ScalesSerialPort), value); } }

	bool useDummyData;

	public bool UseDummyData { get => useDummyData; set { useDummyData = value; s.SaveSetting(nameof(UseDummyData), value); } }

	string? punnetReceiptPrinter;

	public string? PunnetReceiptPrinter { get => punnetReceiptPrinter; set { punnetReceiptPrinter = value; s.SaveSetting(nameof(PunnetReceiptPrinter), value); } }

	int trayIssueCounter;

	/// <summary>
	/// An expression such as TrayIssueCounter++ reads the field, adds one, stores the result and
	/// calls SaveSetting with the new value.
	/// </summary>
	public int TrayIssueCounter { get => trayIssueCounter; set { trayIssueCounter = value; s.SaveSetting(nameof(TrayIssueCounter), value); } }

	string? trayLabelPrinter;

	public string? TrayLabelPrinter { get => trayLabelPrinter; set { trayLabelPrinter = value; s.SaveSetting(nameof(TrayLabelPrinter), value); } }

	// Left,Top,Right,Bottom in millimetres
	string? trayLabelMargin;

	public string? TrayLabelMargin { get => trayLabelMargin; set { trayLabelMargin = value; s.SaveSetting(nameof(TrayLabelMargin), value); } }

	bool drawMargin;

	public bool DrawMargin { get => drawMargin; set { drawMargin = value; s.SaveSetting(nameof(DrawMargin), value); } }

	int workerTagCounter;

	public int WorkerTagCounter { get => workerTagCounter; set { workerTagCounter = value; s.SaveSetting(nameof(WorkerTagCounter), value); } }

	double punnetTagColumnGap;

	public double PunnetTagColumnGap { get => punnetTagColumnGap; set { punnetTagColumnGap = value; s.SaveSetting(nameof(PunnetTagColumnGap), value); } }

	int punnetTagColumnCount;

	public int PunnetTagColumnCount { get => punnetTagColumnCount; set { punnetTagColumnCount = value; s.SaveSetting(nameof(PunnetTagColumnCount), value); } }

	double punnetTagCaptionSize;

	public double PunnetTagCaptionSize { get => punnetTagCaptionSize; set { punnetTagCaptionSize = value; s.SaveSetting(nameof(PunnetTagCaptionSize), value); } }
}
