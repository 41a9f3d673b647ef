/*
 * Builds and prints planting-box barcode labels. Text-bound inputs (plant count, sequence range,
 * scales, caption size, margin in mm, page size in mm) and the selected cultivar and runner grower
 * are parsed again by readInput on every change. setDisplay turns them into a PlantingBox preview
 * barcode and caption, and into the numeric layout values the view binds to. LoadAsync fills both
 * lists, each headed by a "None" entry, attaches the selection handlers on its first run and reads
 * the printer's page size. ExecutePrint rebuilds one label for each sequence number in the range
 * and sends them to the printer.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Prism.Commands;
using Yummy.Hardware;
using Yummy.List;
using Yummy.Types;
using Yummy.Work.Planting;
using ZensaRix.CommonViews;
using ZensaRix.Printing;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes;

public class PlantingBoxVM : BindableBase, IBarcodeModule
{
	private const double uiWidth = 290.0;

	private const double uiHeight = 100.0;

	private bool hasLoaded;

	private bool isLoading;

	private readonly RegularPrinter regularPrinter;

	private readonly ICultivarQuery cultivarQuery;

	private readonly IRunnerGrowerQuery runnerGrowerQuery;

	private Yummy.App.FarmAppSettings farmApp;

	/// <summary>
	/// Raw text from the bound inputs; readInput parses it each time and falls back to defaults on
	/// bad input, so these fields never need to hold valid numbers.
	/// </summary>
	private string plantCountText = "0";

	private string seqFromText = "1";

	private string seqToText = "1";

	private string title;

	private string caption;

	private string content;

	private string scaleX = "1";

	private string scaleY = "1";

	private string captionSize = "12";

	/// <summary>
	/// Margin in millimetres as one, two or four numbers separated by spaces or commas; see
	/// readInput for how each count is spread over the sides.
	/// </summary>
	private string sMargin = "0 0 0 0";

	private string spageWidth = "80";

	private string spageHeight = "80";

	private RetroEncoder encoder = new RetroEncoder();

	private ObservableCollection<Cultivar> cultivarList;

	private ObservableCollection<RunnerGrower> runnerGrowerList;

	/// <summary>
	/// Preview page size, scaled by setPageDimensionsMm to fit a 290 wide by 100 high area; the
	/// printed size comes from spageWidth and spageHeight instead.
	/// </summary>
	private double pageWidth = 290.0;

	private double pageHeight = 290.0;

	private BarcodeType btype = BarcodeType.PlantingBox;

	public bool IsLoading => isLoading;

	public string PlantCountText
	{
		get
		{
			return plantCountText;
		}
		set
		{
			plantCountText = value;
			OnPropertyChanged("PlantCountText");
			setDisplay();
		}
	}

	public string SeqFromText
	{
		get
		{
			return seqFromText;
		}
		set
		{
			seqFromText = value;
			OnPropertyChanged("SeqFromText");
			setDisplay();
		}
	}

	public string SeqToText
	{
		get
		{
			return seqToText;
		}
		set
		{
			seqToText = value;
			OnPropertyChanged("SeqToText");
			setDisplay();
		}
	}

	public string Name => "Planting box";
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
		}
	}

	public string Content
	{
		get
		{
			return content;
		}
		set
		{
			content = value;
			OnPropertyChanged("Content");
			// BarcodeText is derived from content on every read, so its change must be raised here
			// as well.
			OnPropertyChanged("BarcodeText");
		}
	}

	public string ScaleX
	{
		get
		{
			return scaleX;
		}
		set
		{
			scaleX = value;
			OnPropertyChanged("ScaleX");
			setDisplay();
		}
	}

	public string ScaleY
	{
		get
		{
			return scaleY;
		}
		set
		{
			scaleY = value;
			OnPropertyChanged("ScaleY");
			setDisplay();
		}
	}

	public string CaptionSize
	{
		get
		{
			return captionSize;
		}
		set
		{
			captionSize = value;
			OnPropertyChanged("CaptionSize");
			setDisplay();
		}
	}

	public string Margin
	{
		get
		{
			return sMargin;
		}
		set
		{
			sMargin = value;
			OnPropertyChanged("Margin");
			setDisplay();
		}
	}

	public string PageWidthText
	{
		get
		{
			return spageWidth;
		}
		set
		{
			spageWidth = value;
			OnPropertyChanged("PageWidthText");
			setDisplay();
		}
	}

	public string PageHeightText
	{
		get
		{
			return spageHeight;
		}
		set
		{
			spageHeight = value;
			OnPropertyChanged("PageHeightText");
			setDisplay();
		}
	}

	/// <summary>
	/// Parsed forms of the text inputs, written only by setDisplay, which raises their change
	/// notifications itself.
	/// </summary>
	public double ScaleXDouble { get; private set; }

	public double ScaleYDouble { get; private set; }

	public double CaptionSizeDouble { get; private set; }

	public Thickness MarginThickness { get; private set; }

	public double PageWidth
	{
		get
		{
			return pageWidth;
		}
		set
		{
			pageWidth = value;
			OnPropertyChanged("PageWidth");
		}
	}

	public double PageHeight
	{
		get
		{
			return pageHeight;
		}
		set
		{
			pageHeight = value;
			OnPropertyChanged("PageHeight");
		}
	}

	public ListCollectionView Cultivars { get; private set; }

	public ListCollectionView RunnerGrowers { get; private set; }

	public string BarcodeText => encoder.EncodeWithStartAndStop(new Scancode(btype, content));

	public DelegateCommand ChoosePrinterCommand { get; private set; }

	public DelegateCommand PrintCommand { get; private set; }

	/// <summary>
	/// Fills Content and caption from a fixed sample box of 400 plants; the printer, queries,
	/// commands and collection views stay null, so nothing else in the class works from this
	/// constructor.
	/// </summary>
	public PlantingBoxVM()
	{
		PlantingBox pb = new PlantingBox(400, 112913, null, null);
		Scancode barcode = pb.GetBarcode();
		Content = barcode.Value;
		caption = $"{pb.PlantCount}P";
	}

	public PlantingBoxVM(RegularPrinter regularPrinter, ICultivarQuery cultivarQuery, IRunnerGrowerQuery runnerGrowerQuery, Yummy.App.FarmAppSettings farmApp)
	{
		this.regularPrinter = regularPrinter;
		this.cultivarQuery = cultivarQuery;
		this.runnerGrowerQuery = runnerGrowerQuery;
		this.farmApp = farmApp;
		PrintCommand = new DelegateCommand(ExecutePrint);
		ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
		// The views wrap these collections, so LoadAsync refills the same instances rather than
		// replacing them, and the views stay valid.
		cultivarList = new ObservableCollection<Cultivar>();
		runnerGrowerList = new ObservableCollection<RunnerGrower>();
		Cultivars = new ListCollectionView(cultivarList);
		RunnerGrowers = new ListCollectionView(runnerGrowerList);
	}

	private void Cultivars_CurrentChanged(object sender, EventArgs e)
	{
		setDisplay();
	}

	private void RunnerGrowers_CurrentChanged(object sender, EventArgs e)
	{
		setDisplay();
	}

	/// <summary>
	/// Recomputes the preview from all inputs; every input setter and both selection handlers call
	/// it. The preview uses the From value as the box sequence.
	/// </summary>
	private void setDisplay()
	{
		var (from, to, plants, cultivar, runner, scalex, scaley, rest) = readInput();
		try
		{
			PlantingBox pb = new PlantingBox(plants, from, cultivar?.CultivarId, runner?.GrowerId2);
			Scancode barcode = pb.GetBarcode();
			Content = barcode.Value;
			Caption = $"{pb.PlantCount}|{cultivar?.Description}|{runner?.Description}|{pb.BoxSequence}";
		}
		catch (Exception ex)
		{
			Content = "error";
			Caption = ex.Message;
			plantCountText = "0";
			seqFromText = "1";
			seqToText = "1";
			OnPropertyChanged("PlantCountText");
			OnPropertyChanged("SeqFromText");
			OnPropertyChanged("SeqToText");
		}
		// Layout values are applied whether or not the barcode could be built.
		ScaleXDouble = scalex;
		ScaleYDouble = scaley;
		CaptionSizeDouble = rest.captionSize;
		MarginThickness = rest.mr;
		setPageDimensionsMm(rest.pageDim);
		OnPropertyChanged("ScaleXDouble");
		OnPropertyChanged("ScaleYDouble");
		OnPropertyChanged("CaptionSizeDouble");
		OnPropertyChanged("MarginThickness");
	}

	/// <summary>
	/// Parses every input without throwing: plant count falls back to 0, From and To to 1, scales
	/// to 1, caption size to 1 and page sides to 290 mm.
	/// </summary>
	private (int from, int to, int plants, Cultivar? cultivar, RunnerGrower? runner, double scalex, double scaley, (double captionSize, Thickness mr, Size pageDim) rest) readInput()
	{
		if (!int.TryParse(plantCountText, out var plants))
		{
			plants = 0;
		}
		if (!int.TryParse(seqToText, out var to))
		{
			to = 1;
		}
		if (!int.TryParse(seqFromText, out var from))
		{
			from = 1;
		}
		if (!double.TryParse(scaleX, out var scalex))
		{
			scalex = 1.0;
		}
		if (!double.TryParse(scaleY, out var scaley))
		{
			scaley = 1.0;
		}
		if (!double.TryParse(captionSize, out var cSize))
		{
			cSize = 1.0;
		}
		Cultivar cultivar = Cultivars.CurrentItem as Cultivar;
		RunnerGrower runner = RunnerGrowers.CurrentItem as RunnerGrower;
		// The "None" placeholders inserted by LoadAsync carry id -1 and are turned into no
		// selection here.
		cultivar = ((cultivar?.CultivarId == -1) ? null : cultivar);
		runner = ((runner?.GrowerId2 == -1) ? null : runner);
		// Example: "2 5" gives t = b = 2 and l = r = 5; "1,2,3,4" gives t, l, b, r in that order;
		// "7" sets all four. Any other count of entries, including empty text, gives zero
		// everywhere, and entries that don't parse count as 0.
		string[] margins = sMargin.Split(new char[2] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
		double t;
		double l;
		double b;
		double r;
		if (margins.Length == 1)
		{
			double all = (double.TryParse(margins[0], out t) ? t : 0.0);
			r = all;
			b = all;
			l = all;
		}
		else if (margins.Length == 2)
		{
			b = (double.TryParse(margins[0], out t) ? t : 0.0);
			r = (double.TryParse(margins[1], out l) ? l : 0.0);
		}
		else if (margins.Length == 4)
		{
			t = (double.TryParse(margins[0], out var first) ? first : 0.0);
			l = (double.TryParse(margins[1], out var second) ? second : 0.0);
			b = (double.TryParse(margins[2], out var third) ? third : 0.0);
			r = (double.TryParse(margins[3], out var fourth) ? fourth : 0.0);
		}
		else
		{
			t = (b = (r = (l = 0.0)));
		}
		// Millimetres are converted to dots before the Thickness is built, with the arguments
		// passed in the order t, l, b, r.
		Thickness mr = new Thickness(WpfUnits.MmToDots(t), WpfUnits.MmToDots(l), WpfUnits.MmToDots(b), WpfUnits.MmToDots(r));
		if (!double.TryParse(spageWidth, out var width))
		{
			width = 290.0;
		}
		if (!double.TryParse(spageHeight, out var height))
		{
			height = 290.0;
		}
		Size pageDim = new Size(width, height);
		return (from, to, plants, cultivar, runner, scalex, scaley, (cSize, mr, pageDim));
	}

	/// <summary>
	/// Keeps the page's aspect ratio inside a 290 by 100 preview area, whose own ratio is the 2.9
	/// breakpoint. A page at 4:1 in dots becomes 290 by 72.5; a page at 1:1 becomes 100 by 100.
	/// </summary>
	private void setPageDimensionsMm(Size mm)
	{
		Size dots = WpfUnits.MmToDots(mm);
		double aspect = dots.Width / dots.Height;
		double aspectBreakpoint = 2.9;
		if (aspect > aspectBreakpoint)
		{
			PageWidth = 290.0;
			PageHeight = 290.0 / aspect;
		}
		else
		{
			PageWidth = 100.0 * aspect;
			PageHeight = 100.0;
		}
	}

	/// <summary>
	/// Writes the page size back to the text inputs through the backing fields, so setDisplay isn't
	/// triggered; only the change notifications are raised.
	/// </summary>
	private void setPageDimensionsInput(Size mm)
	{
		spageWidth = mm.Width.ToString();
		spageHeight = mm.Height.ToString();
		OnPropertyChanged("PageWidthText");
		OnPropertyChanged("PageHeightText");
	}

	/// <summary>
	/// After the user picks a printer, the preview and the page inputs take that queue's page size,
	/// or 80 by 80 mm when no queue is returned.
	/// </summary>
	private async void ExecuteChoosePrinter()
	{
		await regularPrinter.ChoosePrinter();
		System.Printing.PrintQueue queue = await regularPrinter.GetQueue();
		Size pszDots = WpfUnits.MmToDots(new Size(80.0, 80.0));
		if (queue != null)
		{
			pszDots = regularPrinter.GetPageSizeDots(queue, pszDots);
		}
		setPageDimensionsMm(WpfUnits.DotsToMm(pszDots));
		setPageDimensionsInput(WpfUnits.DotsToMm(pszDots));
	}

	/// <summary>
	/// Prints one label per box sequence from From to To inclusive; when From exceeds To, the list
	/// handed to the generator is empty. Nothing is printed if no queue is returned.
	/// </summary>
	private async void ExecutePrint()
	{
		var (from, to, plants, cultivar, runner, scalex, scaley, rest) = readInput();
		System.Printing.PrintQueue queue = await regularPrinter.GetQueue(true);
		if (queue != null)
		{
			Size size = WpfUnits.MmToDots(rest.pageDim);
			List<(string barcode, string caption)> qrList = new List<(string, string)>();
			for (int s = from; s <= to; s++)
			{
				PlantingBox pb = new PlantingBox(plants, s, cultivar?.CultivarId, runner?.GrowerId2);
				Scancode barcode = pb.GetBarcode();
				// Cultivar and runner appear in the caption only when at least one is selected;
				// otherwise it holds just the plant count and box sequence.
				string caption = ((cultivar != null || runner != null) ? $"{pb.PlantCount}|{cultivar?.Description}|{runner?.Description}|{pb.BoxSequence}" : $"{pb.PlantCount}|{pb.BoxSequence}");
				qrList.Add((barcode: encoder.EncodeWithStartAndStop(barcode), caption: caption));
			}
			ShortBarcodeGenerator generator = new ShortBarcodeGenerator(qrList, scalex, scaley, rest.captionSize);
			regularPrinter.Print(generator, queue, rest.mr, size);
		}
	}

	private bool CanPrint()
	{
		return true;
	}

	/// <summary>
	/// Refills both lists, each headed by a "None" entry with id -1, and raises IsLoading before
	/// and after the work.
	/// </summary>
	public async Task LoadAsync()
	{
		isLoading = true;
		raise();
		cultivarList.Clear();
		foreach (Cultivar cultivar in await cultivarQuery.GetAllAsync())
		{
			cultivarList.Add(cultivar);
		}
		cultivarList.Insert(0, new Cultivar(Guid.NewGuid(), -1, "None", null, null, null, archived: false));
		runnerGrowerList.Clear();
		foreach (RunnerGrower runnerGrower in await runnerGrowerQuery.GetAllAsync())
		{
			runnerGrowerList.Add(runnerGrower);
		}
		runnerGrowerList.Insert(0, new RunnerGrower(Guid.Empty, -1, "None", null, null, null));
		// Handlers are attached only on the first load, so repeated loads don't attach them twice.
		// They are attached before MoveCurrentToFirst so that selecting "None" can refresh the
		// preview. The printer page size is also read only once, defaulting to 80 by 80 mm.
		if (!hasLoaded)
		{
			Cultivars.CurrentChanged += Cultivars_CurrentChanged;
			Cultivars.MoveCurrentToFirst();
			RunnerGrowers.CurrentChanged += RunnerGrowers_CurrentChanged;
			RunnerGrowers.MoveCurrentToFirst();
			System.Printing.PrintQueue queue = await regularPrinter.GetQueue();
			Size pszDots = WpfUnits.MmToDots(new Size(80.0, 80.0));
			if (queue != null)
			{
				pszDots = regularPrinter.GetPageSizeDots(queue, pszDots);
			}
			setPageDimensionsMm(WpfUnits.DotsToMm(pszDots));
			setPageDimensionsInput(WpfUnits.DotsToMm(pszDots));
		}
		isLoading = false;
		hasLoaded = true;
		raise();
	}

	private void raise()
	{
		OnPropertyChanged("IsLoading");
	}
}
