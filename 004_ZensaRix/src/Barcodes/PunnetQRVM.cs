/*
 * Prepares and prints punnet QR tags, each encoding an employee, a punnet type and a sequence
 * number. Selecting an employee or punnet type, or changing the start sequence, rebuilds the
 * barcode and caption shown in Preview, and raise refreshes the print command's enabled state.
 * LoadAsync loads employees and non-archived punnet types, restores the last printed sequence from
 * local config and reads the printer's page size. Printing makes one tag for each count above the
 * start, then stores the last sequence used so the next run continues from there.
 */
using System.Collections.ObjectModel;
using System.Printing;
using System.Windows;
using Prism.Commands;
using Yummy.App;
using Yummy.Client.DataStore;
using Yummy.Employees;
using Yummy.Hardware;
using Yummy.List;
using Yummy.Packing.PunnetScanning;
using Yummy.Types;
using ZensaRix.CommonViews;
using ZensaRix.Printing;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes;

public class PunnetQRVM : BindableBase, IBarcodeModule
{
	/// <summary>
	/// Local config key holding the last printed sequence; read in LoadAsync and written after each
	/// print.
	/// </summary>
	public const string WorkerTagSequenceKey = "workerTagSequence";

	private bool hasLoaded;

	private bool isLoading;

	private readonly RegularPrinter regularPrinter;

	private readonly SimpleLocalQuery<EmployeeSummary, int> employeeQuery;

	private readonly IPunnetTypeQuery punnetQuery;

	private readonly IAppConfig localUserConfig;

	private string title;

	private int? sequenceStart;

	private int? sequenceCount;

	private int employeeSelector;

	private EmployeeSummary employee;

	private PunnetType pun;

	private IEnumerable<EmployeeSummary> employees;

	private string caption;

	private IBarcode2DEncoder encoder = new QRStraightEncoder(new RetroEncoder());

	public bool IsLoading => isLoading;

	public string Name => "Punnet QR";
	public string Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
			OnPropertyChanged("Title");
		}
	}

	public int? SequenceStart
	{
		get
		{
			return sequenceStart;
		}
		set
		{
			sequenceStart = value;
			OnPropertyChanged("SequenceStart");
			setDisplay();
		}
	}

	/// <summary>
	/// Changing the count doesn't refresh the preview, which depends only on the start value.
	/// </summary>
	public int? SequenceCount
	{
		get
		{
			return sequenceCount;
		}
		set
		{
			sequenceCount = value;
			OnPropertyChanged("SequenceCount");
		}
	}

	/// <summary>
	/// Looks the id up in the employees loaded by LoadAsync, so that load must come first; an
	/// unknown id sets Employee to null, which disables printing.
	/// </summary>
	public int EmployeeSelector
	{
		get
		{
			return employeeSelector;
		}
		set
		{
			employeeSelector = value;
			Employee = employees.FirstOrDefault((EmployeeSummary a) => a.EmployeeId == value);
			OnPropertyChanged("Employee");
		}
	}

	public EmployeeSummary Employee
	{
		get
		{
			return employee;
		}
		set
		{
			employee = value;
			OnPropertyChanged("Employee");
			setDisplay();
			raise();
		}
	}

	public PunnetType Pun
	{
		get
		{
			return pun;
		}
		set
		{
			pun = value;
			OnPropertyChanged("Pun");
			setDisplay();
			raise();
		}
	}

	public ObservableCollection<PunnetType> PunnetTypes { get; private set; }

	/// <summary>
	/// Encodes the tag for the start value itself, which is one below the first number a print
	/// produces.
	/// </summary>
	public string BarcodeText
	{
		get
		{
			if (!sequenceStart.HasValue)
			{
				return null;
			}
			return encoder.Encode(getBarcode(sequenceStart.Value));
		}
	}

	public string Caption
	{
		get
		{
			return caption;
		}
		set
		{
			caption = value;
			OnPropertyChanged("Caption");
			Preview.Caption = caption;
		}
	}

	public QRCodePreviewViewModel Preview { get; private set; }

	public DelegateCommand ChoosePrinterCommand { get; private set; }

	public DelegateCommand PrintCommand { get; private set; }

	/// <summary>
	/// Sample values only; Preview, the commands, the printer and the queries stay null here.
	/// </summary>
	public PunnetQRVM()
	{
		title = "Punnet QR Tag";
		sequenceStart = 100;
		sequenceCount = 1;
		employee = new EmployeeSummary(1024, "Alex", "Jo", "Sample", true, 1, null, null);
		pun = new PunnetType(3, "250G Flat Lidded", "250F", 250, 18, false, 3, null, "T18", "250L", new bool?(false), "Punnet", "Tray", "S");
	}

	public PunnetQRVM(RegularPrinter regularPrinter, SimpleLocalQuery<EmployeeSummary, int> employeeQuery, IPunnetTypeQuery punnetTypeQuery, IAppConfig localUserConfig)
	{
		this.regularPrinter = regularPrinter;
		this.employeeQuery = employeeQuery;
		punnetQuery = punnetTypeQuery;
		this.localUserConfig = localUserConfig;
		Preview = new QRCodePreviewViewModel(BarcodeType.PunnetTag, encoder);
		Preview.Layout.Margin = "3 2";
		PrintCommand = new DelegateCommand(ExecutePrint, CanPrint);
		ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
		title = "Punnet QR Tag";
		sequenceStart = 0;
		sequenceCount = 1;
	}

	private async void ExecuteChoosePrinter()
	{
		await regularPrinter.ChoosePrinter();
		System.Printing.PrintQueue queue = await regularPrinter.GetQueue();
		Size pszDots = WpfUnits.MmToDots(new Size(80.0, 80.0));
		if (queue != null)
		{
			pszDots = regularPrinter.GetPageSizeDots(queue, pszDots);
		}
		Preview.Layout.SetPageSize(pszDots);
	}

	/// <summary>
	/// Printing starts one above SequenceStart: with start 100 and count 3 it prints 101, 102 and
	/// 103, then sets SequenceStart to 103 and saves it.
	/// </summary>
	private async void ExecutePrint()
	{
		readInput();
		System.Printing.PrintQueue queue = await regularPrinter.GetQueue(true);
		if (queue != null)
		{
			List<(byte[] bitmap, string caption)> qrList = new List<(byte[], string)>();
			// Setting isLoading and re-evaluating CanPrint disables the print command until the
			// finally block runs.
			isLoading = true;
			PrintCommand.RaiseCanExecuteChanged();
			try
			{
				// Sequences wrap from 14,776,335 (62^4 - 1) back to 0.
				int range = 62 * 62 * 62 * 62;
				int seq = sequenceStart.Value;
				for (int i = 0; i < (sequenceCount ?? 0); i++)
				{
					seq++;
					if (seq >= range)
					{
						seq = 0;
					}
					Scancode barcode = getBarcode(seq);
					qrList.Add((bitmap: encoder.EncodeToImage(barcode), caption: getCaption(seq, Employee.EmployeeId, Pun.PayslipDesc)));
				}
				QRLayoutViewModel layout = Preview.Layout;
				// PrintDouble selects the generator that also takes the layout's gap size; every
				// other layout value is passed the same way to both.
				IPrintControlGenerator printCtrl = ((!layout.PrintDouble) ? new QRCodeGenerator(qrList, layout.ScaleXDouble, layout.ScaleYDouble, Preview.CaptionSizeDouble, layout.PaddingThickness, 0.0, layout.OffsetX, layout.OffsetY, layout.CodeSide) : new DoubleQRCodeGenerator(qrList, layout.ScaleXDouble, layout.ScaleYDouble, Preview.CaptionSizeDouble, layout.PaddingThickness, 0.0, layout.OffsetX, layout.OffsetY, layout.CodeSide, layout.GapSize));
				regularPrinter.Print(printCtrl, queue, Preview.Layout.MarginThickness, Preview.Layout.PageSize);
				// Going through the setter refreshes the preview to the last printed number.
				SequenceStart = seq;
				localUserConfig.Set("workerTagSequence", seq);
				await localUserConfig.Save();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				isLoading = false;
				PrintCommand.RaiseCanExecuteChanged();
			}
		}
	}

	/// <summary>
	/// Enabled only when no job or load is running and an employee, a punnet type and a start value
	/// are all set.
	/// </summary>
	private bool CanPrint()
	{
		if (isLoading)
		{
			return false;
		}
		if (Employee == null)
		{
			return false;
		}
		if (Pun == null)
		{
			return false;
		}
		if (!sequenceStart.HasValue)
		{
			return false;
		}
		if (!sequenceStart.HasValue)
		{
			return false;
		}
		return true;
	}

	public async Task LoadAsync()
	{
		isLoading = true;
		raise();
		employees = await employeeQuery.GetAllAsync();
		IEnumerable<PunnetType> puns = await punnetQuery.GetAllAsync();
		// Keeps types whose Archived is null or false.
		PunnetTypes = new ObservableCollection<PunnetType>(puns.Where((PunnetType a) => !a.Archived.HasValue || (a.Archived.HasValue && !a.Archived.Value)));
		OnPropertyChanged("PunnetTypes");
		int? seq = localUserConfig.GetInt32("workerTagSequence");
		// Falls back to 0 when nothing is stored; the setter refreshes the preview.
		SequenceStart = seq ?? 0;
		isLoading = false;
		hasLoaded = true;
		raise();
		// The printer page size is read after the loading flag clears, defaulting to 80 by 80 mm
		// when no queue is returned.
		System.Printing.PrintQueue queue = await regularPrinter.GetQueue();
		Size pszDots = WpfUnits.MmToDots(new Size(80.0, 80.0));
		if (queue != null)
		{
			pszDots = regularPrinter.GetPageSizeDots(queue, pszDots);
		}
		Preview.Layout.SetPageSize(pszDots);
	}

	/// <summary>
	/// With no employee or punnet type, getBarcode returns null and the preview is cleared, but a
	/// caption is still built, e.g. "e:0, s:5, p:???" for start 5 with nothing selected.
	/// </summary>
	private void setDisplay()
	{
		var (seq, _, _, _, punDesc) = readInput();
		Scancode barcode = getBarcode(seq);
		if (barcode != null)
		{
			Preview.Content = barcode.Value;
		}
		else
		{
			Preview.Content = null;
		}
		Caption = getCaption(seq, Employee?.EmployeeId, punDesc);
	}

	/// <summary>
	/// Missing values fall back to start 1, count 1, type id 0 and description "???".
	/// </summary>
	private (int seq, int count, int? emp, int punTypeID, string punDesc) readInput()
	{
		string punDesc = "???";
		int seq = sequenceStart ?? 1;
		int count = sequenceCount ?? 1;
		int punTypeID;
		if (Pun != null)
		{
			punDesc = Pun.PayslipDesc;
			punTypeID = Pun.PunnetTypeId;
		}
		else
		{
			punTypeID = 0;
		}
		int? empId = Employee?.EmployeeId;
		return (seq: seq, count: count, emp: empId, punTypeID: punTypeID, punDesc: punDesc);
	}

	private string getCaption(int seq, int? employeeId, string punDesc)
	{
		return $"e:{employeeId ?? 0}, s:{seq}, p:{punDesc}";
	}

	/// <summary>
	/// Returns null until both an employee and a punnet type are selected.
	/// </summary>
	private Yummy.Hardware.Scancode getBarcode(int seq)
	{
		if (Employee == null)
		{
			return null;
		}
		if (Pun == null)
		{
			return null;
		}
		return new PunnetTag(Employee.EmployeeId, pun.PunnetTypeId, seq).GetBarcode();
	}

	/// <summary>
	/// Called by the Employee and Pun setters and around loading, so Caption, BarcodeText and the
	/// print command's enabled state follow each change.
	/// </summary>
	private void raise()
	{
		OnPropertyChanged("IsLoading");
		OnPropertyChanged("Caption");
		OnPropertyChanged("BarcodeText");
		PrintCommand.RaiseCanExecuteChanged();
	}
}
