/*
 * Backs a scaled on-screen preview of a one-dimensional barcode label. It holds the title, caption
 * and content, and encodes the content into barcode text with the injected encoder. It listens to
 * the page layout view model it owns, and any layout change or font-size text change runs
 * setDisplay. setDisplay parses the size texts and then fits the layout's page size into a box of
 * at most 290 by 100 units, scaling offsets, margin and padding to match.
 */
using System.Windows;
using System.Windows.Media;
using Yummy.Hardware;
using Yummy.Types;

namespace ZensaRix.Barcodes
{
	public class BarcodePreviewViewModel : BindableBase
	{
		/// <summary>
		/// The preview must fit within this width and the uiHeight below, and their ratio of 2.9 is
		/// the threshold used in setPreviewDimensions.
		/// </summary>
		const double uiWidth = 290;
		const double uiHeight = 100;
		
		private BarcodeType btype;
		private readonly IBarcode1DEncoder encoder;
		string title;
		private bool showTitle;
		string caption;
		private bool showCaption;
		string content;
		private string titleSizeText = "12";
		private double titleSizeDouble;
		private string captionSizeText = "12";
		private double captionSizeDouble;
		private double previewHeight;
		private double previewWidth;
		private double previewOffsetX;
		private double previewOffsetY;

		public BarcodePreviewViewModel(BarcodeType barcodeType, IBarcode1DEncoder encoder)
		{
			btype = barcodeType;
			this.encoder = encoder;
			// The font comes from the encoder's DisplayFont, so the barcode text is drawn in the
			// font matching that encoder.
			BarcodeFontFamily = FontTool.GetFontFamily(encoder.DisplayFont);
			
			Layout = new  ZensaRix.CommonViews.PrintPageLayoutViewModel();
			Layout.PropertyChanged += Layout_PropertyChanged;
		}

		private void Layout_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			setDisplay();
		}

		public string Title { get => title; set { title = value; OnPropertyChanged(); } }

		public bool ShowTitle { get => showTitle; set { showTitle = value; OnPropertyChanged(); } }

		public string Caption { get => caption; set { caption = value; OnPropertyChanged(); } }

		public bool ShowCaption { get => showCaption; set { showCaption = value; OnPropertyChanged(); } }

		/// <summary>
		/// BarcodeText is computed from content, so changing Content also notifies BarcodeText.
		/// </summary>
		public string Content { get => content; set { content = value; OnPropertyChanged(); OnPropertyChanged(nameof(BarcodeText)); } }

		public string TitleSizeText { get => titleSizeText; set { titleSizeText = value; OnPropertyChanged(); setDisplay(); } }
		public double TitleSizeDouble { get => titleSizeDouble; set { titleSizeDouble = value; OnPropertyChanged(); } }
		
		public string CaptionSizeText { get => captionSizeText; set { captionSizeText = value; OnPropertyChanged(); setDisplay(); } }
		public double CaptionSizeDouble { get => captionSizeDouble; set { captionSizeDouble = value; OnPropertyChanged(); } }
		
		/// <summary>
		/// Encoded again on every read from the current content and barcode type, with start and
		/// stop added by the encoder.
		/// </summary>
		public string BarcodeText { get => encoder.EncodeWithStartAndStop(new Scancode(btype, content)); }
		public FontFamily BarcodeFontFamily { get; private set; }
		public ZensaRix.CommonViews.PrintPageLayoutViewModel Layout { get; private set; }

		
		public double PreviewHeight { get => previewHeight; set { previewHeight = value; OnPropertyChanged(); } }
		public double PreviewWidth { get => previewWidth; set { previewWidth = value; OnPropertyChanged(); } }

		public double PreviewOffsetX { get => previewOffsetX; set { previewOffsetX = value; OnPropertyChanged(); } }
		public double PreviewOffsetY { get => previewOffsetY; set { previewOffsetY = value; OnPropertyChanged(); } }

		/// <summary>
		/// These setters raise no change event, so setPreviewDimensions notifies both by name after
		/// assigning them.
		/// </summary>
		public Thickness PreviewMargin { get; private set; }
		public Thickness PreviewPadding { get; private set; }

		private void setDisplay()
		{
			(double caption, double title) = readInput();
			CaptionSizeDouble = caption;
			TitleSizeDouble = title;

			setPreviewDimensions();
		}

		/// <summary>
		/// Each text that fails to parse falls back to a default: 12 for the caption and 16 for the
		/// title.
		/// </summary>
		private (double captionSize, double titleSize) readInput()
		{
			if (!double.TryParse(captionSizeText, out double captionSize)) captionSize = 12;
			if (!double.TryParse(titleSizeText, out double titleSize)) titleSize = 16;

			return (captionSize, titleSize);
		}

		private void setPreviewDimensions()
		{
			Size size = Layout.PageSize;

			double aspectRatio = size.Width / size.Height;
			double thresholdRatio = 2.9;

			// A page wider than 2.9:1 is limited by the box width and anything narrower by the box
			// height. For example, a 300 by 100 page (ratio 3) becomes 290 by about 96.7, and an
			// 80 by 80 page (ratio 1) becomes 100 by 100.
			if (aspectRatio > thresholdRatio)
			{
				PreviewWidth = uiWidth;
				PreviewHeight = uiWidth / aspectRatio;
			}
			else
			{
				PreviewWidth = uiHeight * aspectRatio;
				PreviewHeight = uiHeight;
			}
			
			// Width and height shrink by the same factor, so this one scale converts every page
			// measurement into preview units.
			double displayScale = PreviewWidth / size.Width;
			
			PreviewOffsetX = Layout.OffsetX * displayScale;
			PreviewOffsetY = Layout.OffsetY * displayScale;
			
			Thickness src = Layout.MarginThickness;
			PreviewMargin = new Thickness(src.Left * displayScale, src.Top * displayScale, src.Right * displayScale, src.Bottom * displayScale);
			
			src = Layout.PaddingThickness;
			PreviewPadding = new Thickness(src.Left * displayScale, src.Top * displayScale, src.Right * displayScale, src.Bottom * displayScale);
			
			OnPropertyChanged(nameof(PreviewOffsetX));
			OnPropertyChanged(nameof(PreviewOffsetY));
			OnPropertyChanged(nameof(PreviewMargin));
			OnPropertyChanged(nameof(PreviewPadding));
		}
	}
}
