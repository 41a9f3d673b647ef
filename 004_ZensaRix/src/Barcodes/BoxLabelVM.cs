/*
 * Builds and prints punnet box barcode labels. The user picks a punnet type, quantity and starting
 * sequence number, and each change refreshes the preview content and caption through setDisplay.
 * Printing builds sequenceCount labels, each with its own number unless IgnoreSequence is set, and
 * sends them to the chosen print queue. After that it stores the last number used in the local
 * user config. LoadAsync fills the punnet type list, restores the saved sequence and sizes the
 * preview page from the printer.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using ZensaRix.CommonViews;
using ZensaRix.Printing;
using Yummy.App;
using Yummy.Hardware;
using Yummy.List;
using Yummy.Packing;
using Yummy.Types;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes
{
	public class BoxLabelVM : BindableBase, IBarcodeModule
	{
		/// <summary>
		/// This config key holds the last printed sequence number, which is read back in LoadAsync.
		/// </summary>
		public const string BoxSequenceKey = "boxSequence";

		bool hasLoaded;
		private bool isLoading;
		private readonly RegularPrinter regularPrinter;
		private readonly IPunnetTypeQuery punnetQuery;
		private readonly IAppConfig localUserConfig;
		private RetroEncoder encoder = new RetroEncoder();
		string title;
		int? quantity;
		int? sequenceStart;
		int? sequenceCount;
		private bool ignoreSequence;
		

		PunnetType pun;
		string caption;

		public BoxLabelVM()
		{
			title = "Punnet Box";
			quantity = 600;
			sequenceStart = 100;
			sequenceCount = 1;

			// This constructor only sets sample values. It creates no printer, query, preview or
			// commands.
			pun = new PunnetType(3, "250G Flat Lidded", "250F", 250, 18, false, 3, default, "T18", "250L", false, "Punnet", "Tray", "S");
		}
		public BoxLabelVM(RegularPrinter regularPrinter, IPunnetTypeQuery punnetQuery, IAppConfig localUserConfig)
		{
			this.regularPrinter = regularPrinter;
			this.punnetQuery = punnetQuery;
			this.localUserConfig = localUserConfig;
			Preview = new BarcodePreviewViewModel(BarcodeType.PunnetBox, new RetroEncoder());
			Preview.Layout.Margin = "3 2";
			
			PrintCommand = new DelegateCommand(ExecutePrint, CanPrint);
			ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
			title = "Punnet Box";
			quantity = 600;
			sequenceStart = 0;
			sequenceCount = 1;
		}
		public bool IsLoading => isLoading;
		
		public string Name => "Box label";
		public string Title { get => title; set { title = value; OnPropertyChanged(); } }
		/// <summary>
		/// Setters that affect the barcode refresh the preview and re-evaluate PrintCommand.
		/// SequenceCount only matters at print time, so it does neither.
		/// </summary>
		public int? Quantity { get => quantity; set { quantity = value; OnPropertyChanged(); setDisplay(); raise(); } }
		
		public int? SequenceStart { get => sequenceStart; set { sequenceStart = value; OnPropertyChanged(); setDisplay(); raise(); } }
		public int? SequenceCount { get => sequenceCount; set { sequenceCount = value; OnPropertyChanged(); } }
		public bool IgnoreSequence { get => ignoreSequence; set { ignoreSequence = value; OnPropertyChanged(); setDisplay(); raise(); } }
		
		public PunnetType Pun { get => pun; set { pun = value; OnPropertyChanged(); setDisplay(); raise(); } }
		public ObservableCollection<PunnetType> PunnetTypes { get; private set; }
		
		/// <summary>
		/// When IgnoreSequence is set the text has no sequence; otherwise a null sequenceStart gives null.
		/// </summary>
		public string BarcodeText => ignoreSequence ? encoder.EncodeWithStartAndStop(getBarcode(null)) : sequenceStart == null ? null : encoder.EncodeWithStartAndStop(getBarcode(sequenceStart.Value));


		/// <summary>
		/// The caption is copied to the preview so that the preview shows the same text.
		/// </summary>
		public string? Caption { get => caption; set { caption = value; OnPropertyChanged(); Preview.Caption = caption; } }
		
		public BarcodePreviewViewModel Preview { get; private set; }

		public DelegateCommand ChoosePrinterCommand { get; private set; }
		public DelegateCommand PrintCommand { get; private set; }
		private async void ExecuteChoosePrinter()
		{
			await regularPrinter.ChoosePrinter();
			PrintQueue queue = await regularPrinter.GetQueue();
			// Falls back to an 80 by 80 mm page when no queue is available, and otherwise asks the
			// printer for its page size.
			Size size = WpfUnits.MmToDots( new Size(80, 80));
			if(queue is not null) size = regularPrinter.GetPageSizeDots(queue, size);
			Preview.Layout.SetPageSize(size);
		}

		private async void ExecutePrint()
		{
			(_, _, _, string punnetDesc, int quantity) = readInput();

			PrintQueue? queue = await regularPrinter.GetQueue(true);

			// Cancelling the queue choice returns before the loading flag is set, so the command
			// stays enabled.
			if (queue is null) return;
			List<(string, string)> labels = new List<(string, string)>();
			
			isLoading = true;
			PrintCommand.RaiseCanExecuteChanged();

			bool useSequence = !ignoreSequence;
			int? sequence = sequenceStart;

			for (int i = 0; i < sequenceCount; i++)
			{
				if (useSequence)
				{
					// The number is raised before it is used, so the first label carries
					// SequenceStart plus one. For example, with a start of 5 and a count of 3, the
					// labels get 6, 7 and 8, and SequenceStart becomes 8.
					sequence = sequence == null ? null : sequence + 1;
					// Once the number reaches 39304 it starts again from 0.
					if (sequence >= 39304) sequence = 0;
				}

				Scancode code = getBarcode(useSequence? sequence : null);
				labels.Add((encoder.EncodeWithStartAndStop(code), getCaption(useSequence? sequence : null, punnetDesc, quantity)));
				
			}
			
			PrintPageLayoutViewModel layout = Preview.Layout;
			// The generator takes the scale, padding, rotation and offsets from the preview
			// layout, so the printout matches what the preview shows.
			ShortBarcodeGenerator generator = new ShortBarcodeGenerator(labels, layout.ScaleXDouble, layout.ScaleYDouble, Preview.CaptionSizeDouble, layout.PaddingThickness, layout.Rotation, layout.OffsetX, layout.OffsetY);
			
			regularPrinter.Print(generator,
				queue, Preview.Layout.MarginThickness, Preview.Layout.PageSize);

			// The last number used is saved, so the next print and the next LoadAsync continue
			// after it.
			if (useSequence)
			{
				SequenceStart = sequence;
				localUserConfig.Set(BoxSequenceKey, sequence);
				await localUserConfig.Save();
			}

			isLoading = false;
			PrintCommand.RaiseCanExecuteChanged();
		}

		private bool CanPrint()
		{
			if (isLoading) return false;
			// Printing needs a punnet type, a quantity and a start value; IgnoreSequence does not
			// bypass the start check.
			if (pun is null) return false;
			if (quantity == null) return false;
			return sequenceStart == null? false : true;
		}

		public async Task LoadAsync()
		{
			isLoading = true; raise();
			
			IEnumerable<PunnetType> punnetTypes = await punnetQuery.GetAllAsync();
			// Types whose Archived is null or false are kept.
			PunnetTypes = new ObservableCollection<PunnetType>(punnetTypes.Where(a => a.Archived != true));
			OnPropertyChanged(nameof(PunnetTypes));
			// Assigning through the property runs setDisplay, so the preview shows the restored
			// number at once.
			SequenceStart = localUserConfig.GetInt32(BoxSequenceKey) ?? 0;

			// The loading flag is cleared before the printer lookup, so the page size is set after
			// the view is already usable.
			isLoading = false;
			hasLoaded = true;
			raise();

			PrintQueue? queue = await regularPrinter.GetQueue();
			Size size = WpfUnits.MmToDots( new Size(80, 80));
			if(queue is not null) size = regularPrinter.GetPageSizeDots(queue, size);
			Preview.Layout.SetPageSize(size);
		}


		
		private void setDisplay()
		{
			(int? sequenceStart, int sequenceCount, int punnetTypeId, string punnetDesc, int quantity) = readInput();

			Scancode code = getBarcode(sequenceStart);
			Preview.Content = code?.Value;

			Caption = getCaption(sequenceStart, punnetDesc, quantity);
		}
		private (int? sequenceStart, int sequenceCount, int punnetTypeId, string punnetDesc, int quantity) readInput()
		{
			string pd = "???";
			// The sequence is null when ignored, and otherwise defaults to 1 when unset. The count
			// defaults to 1 and the quantity to 600.
			int? ss = ignoreSequence ? null : sequenceStart ?? 1;
			int sc = sequenceCount ?? 1;
			int qty = quantity ?? 600;
			int ptid;
			if (Pun is not null)
			{
				pd = Pun.PayslipDesc;
				ptid = Pun.PunnetTypeId;
			}
			else ptid = 0;

			return (ss, sc, ptid, pd, qty);
		}

		private string getCaption(int? seq, string punnetDesc, int qty)
		{
			// With no sequence the caption ends in "seq:none".
			return $"pun:{punnetDesc}, qty:{qty}, seq:{(seq is not null ? seq.ToString() : "none")}";
		}

		private Scancode getBarcode(int? seq)
		{
			// Returns null without a punnet type or quantity, which makes setDisplay send null
			// content to the preview.
			if (pun is null) return null;
			if (quantity == null) return null;
			PunnetBoxTag tag = new PunnetBoxTag(pun.PunnetTypeId, quantity.Value, seq, null);
			return tag.GetBarcode();
		}

		/// <summary>
		/// Caption and BarcodeText are notified here because they depend on the inputs each setter
		/// changes.
		/// </summary>
		private void raise()
		{
			OnPropertyChanged(nameof(IsLoading));
			OnPropertyChanged(nameof(Caption));
			OnPropertyChanged(nameof(BarcodeText));
			PrintCommand.RaiseCanExecuteChanged();
		}
	}
}
