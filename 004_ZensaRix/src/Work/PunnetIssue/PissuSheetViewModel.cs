/*
 * Holds one week of employee punnet-issue records for an editable sheet, forwards each record's
 * change events to the message stream, and exports the sheet to a spreadsheet. Load replaces the
 * config and rows and subscribes to each row's Changed stream, whose events PissuChanged sends on
 * according to their body type. CurrentChanging and CurrentChanged on DataCV work as a pair: the
 * first remembers the outgoing row and the second rebuilds both rows. ExecuteExport turns Config
 * and Data into two header rows plus one row per employee, which ExcelEnumerableFiller writes to
 * an .xlsx file. Dispose ends the subscriptions, detaches the view handlers and completes GoDay.
 */
using Yummy.Employees;
using System.IO;
using System.Reactive.Subjects;
using System.Windows.Data;
using Punfai.Report.OfficeOpenXml.Fillers;
using Punfai.Report.Wpf;
using Yummy.Central;
using Yummy.List;
using Microsoft.Win32;
using Yummy.Client.UI;

namespace ZensaRix.Work.PunnetIssue;

using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Prism.Commands;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

public class PissuSheetViewModel
	: NavigationViewModelBase, IDisposable
{
	private readonly IMessageStream messageStream;
	private readonly Organisation organisation;

	private Subject<DateTime> goDaySubject = new();

	private IEnumerable<IDisposable?>? subscriptions;
	private bool isDisposed;
	private EmployeePunnetIssueWeek? previousCurrent;
	private bool rebuildingRows;

	/// <summary>
	/// Builds sample data of two employees with one 250g punnet type and zero quantities; commands,
	/// view handlers, messageStream and organisation are not set here.
	/// </summary>
	public PissuSheetViewModel()
	{
		int payRate = 2;
		Data = new();
		DataCV = new(Data);

		// w is the start of the week holding the day seven days ago; mon, wed and sun are offsets
		// of 1, 4 and 6 days from it.
		DateTime w = YummyWeek.FromDate(DateTime.Today.AddDays(-7)).Date;
		DateTime mon = w.AddDays(1);
		DateTime wed = w.AddDays(4);
		DateTime sun = w.AddDays(6);

		int quantity = 0;
		PunnetType lid250 = new (3, "250g Lidded", "250G_L", 250, 15, false, 1);
		PackingPunnet[] opening = new PackingPunnet[]
			{
				new(Guid.NewGuid(), 14999, w, "dev", lid250.PunnetTypeId, quantity, true, true, null)
					};
		PackingPunnet[] issues = new PackingPunnet[]
			{
				new(Guid.NewGuid(), 14999, mon, "dev", lid250.PunnetTypeId, quantity, false, false, null)
			};
		PackingPunnet[] closings = new PackingPunnet[]
			{
				new(Guid.NewGuid(), 14999, sun, "dev", lid250.PunnetTypeId, quantity, true, false, null)
			};

		// Both rows and both issue days share the same opening, issues and closings arrays.
		Data.Add(
				new EmployeePunnetIssueWeek(
					w, 14999, "Ying Ting Lang", "Con Tractor", [ new(lid250, opening) ],
					[
						new(mon, [ new(lid250, issues) ]),
						new(wed, [ new(lid250, issues) ])
					],
					[ new PunnetCountViewModel(lid250, closings) ], "tester", "DEV", "sampleorg"));

		Data.Add(
				new EmployeePunnetIssueWeek(
					w, 14997, "Kang Lang Wang", "Con Tractor", [ new(lid250, opening) ],
					[
						new(mon, [ new(lid250, issues) ]),
						new(wed, [ new(lid250, issues) ])
					],
					[ new PunnetCountViewModel(lid250, closings) ], "tester", "DEV", "sampleorg"));

		// The config's day set, mon and wed, matches the issue days given to the sample rows, as
		// the export expects one column group per configured day.
		var config = new PunnetIssuePayRunConfig(w, [new(3, "250g", "250G_L", 250, 15, false, 2, payRate, null, null, false)], new EmployeeSummary[0], [mon, wed]);
		Config = config;
	}

	public PissuSheetViewModel(IMessageStream stream, Organisation organisation)
	{
		this.messageStream = stream;
		this.organisation = organisation;
		this.Data = new();
		this.DataCV = new ListCollectionView(this.Data);

		this.BackCommand = new DelegateCommand(this.ExecuteBack);
		this.ExportCommand = new(this.ExecuteExport);
		// CurrentChanging fires before the view moves, so it is the only point where the outgoing
		// row can still be read.
		this.DataCV.CurrentChanging += this.DataCV_CurrentChanging;
		this.DataCV.CurrentChanged += this.DataCV_CurrentChanged;
	}

	public PunnetIssuePayRunConfig Config { get; private set; }

	public ObservableCollection<EmployeePunnetIssueWeek> Data { get; private set; }

	public ListCollectionView DataCV { get; private set; }

	public string? StatusMessage { get; private set; }

	public IObservable<DateTime> GoDay => this.goDaySubject.AsObservable();

	public DelegateCommand BackCommand { get; private set; }

	public DelegateCommand AddPackerCommand { get; private set; }

	public DelegateCommand ExportCommand { get; private set; }

	private void DataCV_CurrentChanging(object? sender, System.ComponentModel.CurrentChangingEventArgs e)
	{
		// Skipped during a rebuild because the RemoveAt and Insert calls move the current item and
		// would overwrite the remembered row.
		if (!this.rebuildingRows) this.previousCurrent = this.DataCV.CurrentItem as EmployeePunnetIssueWeek;
	}

	/// <summary>
	/// The template selector picks a row's template when the row is made, so the row that stops and
	/// the row that starts being current are made again (removed and put back in place) to switch
	/// between the read and edit templates; the current row is then restored.
	/// </summary>
	private void DataCV_CurrentChanged(object? sender, EventArgs e)
	{
		if (this.rebuildingRows) return;
		this.rebuildingRows = true;
		var current = this.DataCV.CurrentItem;
		// Distinct makes a row that is both previous and current be rebuilt once; a null row gives
		// index -1 and is skipped.
		foreach (var row in new[] { this.previousCurrent, current as EmployeePunnetIssueWeek }.Distinct())
		{
			var index = row is null ? -1 : this.Data.IndexOf(row);
			if (index < 0) continue;
			this.Data.RemoveAt(index);
			this.Data.Insert(index, row!);
		}
		// Removing the current row moves currency away from it, so it is set back here.
		this.DataCV.MoveCurrentTo(current);
		this.rebuildingRows = false;
	}

	private void ExecuteBack()
	{
		// Publishes Done on the inherited state subject.
		this.stateSubject.OnNext(Yummy.Client.UI.ScreenStates.Done);
	}

	private async void ExecuteExport()
	{
		string filepath;
		SaveFileDialog save = new();
		// For an organisation named North and a week starting 3 March 2025 this suggests
		// "Report-Punnet Issue-North-Week starting-03-03-2025".
		save.FileName = "Report-Punnet Issue-" + this.organisation.Name + "-Week starting-" + this.Config.WeekStarting.ToString("dd-MM-yyyy");
		bool? result = save.ShowDialog();
		if (result.GetValueOrDefault()) filepath = save.FileName;
		else
		{
			await this.SetMessage("Export cancelled");
			return;
		}

		var filler = new ExcelEnumerableFiller();
		var rpt = new Dictionary<string, object>();
		var table = new List<object>();

		// headers
		var hdr1 = new List<string>();
		hdr1.Add(string.Empty);
		hdr1.Add(string.Empty);
		hdr1.Add(string.Empty);

		// core is the column within each punnet-type group that carries the group label: 3 types
		// give 1 (the middle), 4 types give 1 (left of centre), 1 type gives 0, and 0 types give
		// -1, so no label is written.
		int core = this.Config.PunnetTypes.Length % 2 == 1 ? this.Config.PunnetTypes.Length / 2 : this.Config.PunnetTypes.Length / 2 - 1;

		// Each group has one cell per punnet type plus one extra cell, the label, which goes
		// before the core cell; for 3 types that is "", "Open", "", "", four cells, as wide as the
		// matching group in the second header.
		for (int x = 0; x < this.Config.PunnetTypes.Length; x++)
		{
			if (x == core) hdr1.Add("Open");
			hdr1.Add(string.Empty);
		}

		foreach (DateTime day in this.Config.DaySet)
		{
			for (int x = 0; x < this.Config.PunnetTypes.Length; x++)
			{
				if (x == core) hdr1.Add(day.ToString("ddd") + " " + day.ToShortDateString());
				hdr1.Add(string.Empty);
			}
		}

		for (int x = 0; x < this.Config.PunnetTypes.Length; x++)
		{
			if (x == core) hdr1.Add("Close");
			hdr1.Add(string.Empty);
		}

		for (int x = 0; x < this.Config.PunnetTypes.Length; x++)
		{
			if (x == core) hdr1.Add("Packed");
			hdr1.Add(string.Empty);
		}

		table.Add(hdr1);

		// Lists each punnet type's payslip description per group, followed by a blank spacer, so
		// its columns line up under the first header.
		var hdr2 = new List<string>();
		hdr2.Add("Id");
		hdr2.Add("Employee name");
		hdr2.Add("Contractor");
		for (int x = 0; x < this.Config.PunnetTypes.Length; x++) hdr2.Add(this.Config.PunnetTypes[x].PayslipDesc);
		hdr2.Add(string.Empty);
		foreach (DateTime day in this.Config.DaySet)
		{
			for (int x = 0; x < this.Config.PunnetTypes.Length; x++) hdr2.Add(this.Config.PunnetTypes[x].PayslipDesc);
			hdr2.Add(string.Empty);
		}
		for (int x = 0; x < this.Config.PunnetTypes.Length; x++) hdr2.Add(this.Config.PunnetTypes[x].PayslipDesc);
		hdr2.Add(string.Empty);
		for (int x = 0; x < this.Config.PunnetTypes.Length; x++) hdr2.Add(this.Config.PunnetTypes[x].PayslipDesc);
		hdr2.Add(string.Empty);

		table.Add(hdr2);
		
		// Sorted by contractor, then employee id; counts are written in each record's list order,
		// so they sit under the right headings only when every list has one entry per configured
		// type in config order.
		foreach (EmployeePunnetIssueWeek emp in this.Data.OrderBy(a => a.ContractorName).ThenBy(b => b.EmployeeId).ToArray())
		{
			var row = new List<object>();
			row.Add(emp.EmployeeId);
			row.Add(emp.EmployeeName);
			row.Add(emp.ContractorName);
			foreach(var tally in emp.Openings) row.Add(tally.Count);
			row.Add(string.Empty);
			foreach (var day in emp.IssueDays)
			{
				foreach (var tally in day.Issues) row.Add(tally.Count);
				row.Add(string.Empty);
			}
			foreach (var tally in emp.Closings) row.Add(tally.Count);
			row.Add(string.Empty);
			foreach (var tally in emp.Packed) row.Add(tally.Count);

			table.Add(row);
		}

		rpt.Add("rows", table);

		// Splits on both separators to take the file name, then removes it from the end:
		// "C:\out\Rep" leaves "C:\out\" and name "Rep", which is passed on with ".xlsx" added.
		string[] list = filepath.Split(new char[] { '/', '\\' });
		filepath = filepath.Remove(
			filepath.LastIndexOf(list.Last(), filepath.Length - 1),
			count: list.Last().Length);

		string outputFile = WpfReportingService.PrepareOutputFilePath(list.Last() + ".xlsx", filepath, null);

		// FileMode.Create replaces an existing file; the stream is flushed and closed once
		// FillAsync returns, whatever its result.
		FileStream output = new (outputFile, FileMode.Create);
		bool done = await filler.FillAsync(null, rpt, output);
		output.Flush();
		output.Close();
		output.Dispose();

		if (done)
		{
			await this.SetMessage("Successfully exported");
		}
		else
		{
			await this.SetMessage("Export failed");
		}

	}

	/// <summary>
	/// Old subscriptions are disposed before the rows are cleared, so replaced rows no longer
	/// forward events.
	/// </summary>
	public void Load(
		YummyWeek week,
		PunnetIssuePayRunConfig config,
		IEnumerable<EmployeePunnetIssueWeek> data,
		IEnumerable<PunnetType> allPunnets)
	{
		if (this.subscriptions is not null)
		{
			foreach (var subscription in this.subscriptions)
			{
				subscription!.Dispose();
			}
		}

		this.Data.Clear();

		this.Config = config;
		foreach (var emp in data) this.Data.Add(emp);
		// ToArray subscribes once here; a lazy Select would subscribe again each time the sequence
		// was enumerated, including in Dispose.
		this.subscriptions = this.Data.Select(a => a.Changed.Subscribe(this.PissuChanged)).ToArray();

		// Only Config needs a notice, since Data stays the same collection and raises its own
		// change events.
		this.raise();
	}

	/// <summary>
	/// Casts the envelope to the generic type matching its body before sending; any other body type
	/// throws.
	/// </summary>
	private async void PissuChanged(IEnvelope<IYummyEvent> msg)
	{
		int empId;
		int qty;
		if (msg.TBody is PunnetBalanceOpenedEvent open)
		{
			empId = open.EmployeeId;
			qty = open.Quantity;
			await this.messageStream.SendAsync((IEnvelope<PunnetBalanceOpenedEvent>)msg);
		}
		else
		if (msg.TBody is PunnetsIssuedEvent issued)
		{
			empId = issued.EmployeeId;
			qty = issued.Quantity;
			await this.messageStream.SendAsync((IEnvelope<PunnetsIssuedEvent>)msg);
		}
		else
		if (msg.TBody is PunnetBalanceClosedEvent closed)
		{
			empId = closed.EmployeeId;
			qty = closed.Quantity;
			await this.messageStream.SendAsync((IEnvelope<PunnetBalanceClosedEvent>)msg);
		}
		else throw new Exception("pissuChanged impossible unexpected error");


		// Prints employee id, quantity, then the event, as "14999 did 5 x" followed by the event's
		// text.
		Console.WriteLine("{1} did {2} x {0}", msg.TBody, empId, qty);
	}

	private void raise()
	{
		this.OnPropertyChanged(nameof(Config));
	}

	/// <summary>
	/// Shows the message for three seconds, then sets it to empty, raising a change notice each
	/// time.
	/// </summary>
	private async Task SetMessage(string message)
	{
		StatusMessage = message;
		this.OnPropertyChanged(nameof(StatusMessage));
		await Task.Delay(3000);
		StatusMessage = string.Empty;
		this.OnPropertyChanged(nameof(StatusMessage));
	}

	/// <summary>
	/// isDisposed makes a second call do nothing; GoDay subscribers receive completion before the
	/// subject is disposed.
	/// </summary>
	public void Dispose()
	{
		if (this.isDisposed) return;
		this.isDisposed = true;
		
		if (this.subscriptions is not null) 
		{
			foreach (var subscription in this.subscriptions)
			{
				subscription?.Dispose();
			}   
			this.subscriptions = null;
		}

		this.DataCV.CurrentChanging -= this.DataCV_CurrentChanging;
		this.DataCV.CurrentChanged -= this.DataCV_CurrentChanged;
		this.goDaySubject.OnCompleted();
		this.goDaySubject.Dispose();
	}
}
