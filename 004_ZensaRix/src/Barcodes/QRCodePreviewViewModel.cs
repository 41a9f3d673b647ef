/*
 * Drives an on-screen preview of a 2D barcode card. It encodes Content with the given barcode type
 * and encoder into text or a bitmap, and scales the layout from a QRLayoutViewModel into a fixed
 * 290 by 100 preview area. A change in Layout, or in the caption or title size text, runs
 * setDisplay. setDisplay parses the size text into doubles and then recomputes the preview width,
 * height, offsets, code side, margin and padding. The preview values stay zero until one of those
 * changes happens, because the constructor does not call setDisplay.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Yummy.Hardware;
using Yummy.Types;
using ZensaRix.CommonViews;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes;

public class QRCodePreviewViewModel : BindableBase
{
    /// <summary>
    /// Bounding box of the preview in WPF units; setPreviewDimensions fits the page inside it while
    /// keeping the page aspect ratio.
    /// </summary>
    private const double uiWidth = 290d;
    private const double uiHeight = 100d;
    private readonly IBarcode2DEncoder encoder;
    private BarcodeType btype;
    private string title;
    private bool showTitle;
    private string caption;
    private bool showCaption;
    private string content;
    private string titleSizeText = "12";
    private double titleSizeDouble;
    private string captionSizeText = "12";
    private double captionSizeDouble;
    private BitmapImage barcodeImage;
    private double previewHeight;
    private double previewWidth;
    private double previewOffsetX;
    private double previewOffsetY;
    private double previewCodeSide;


    /// <summary>
    /// Layout is created here and never replaced, so this one subscription covers every layout
    /// change for the life of the object.
    /// </summary>
    public QRCodePreviewViewModel(BarcodeType barcodeType, IBarcode2DEncoder encoder) {
        btype = barcodeType;
        this.encoder = encoder;

        Layout = new QRLayoutViewModel();
        Layout.PropertyChanged += Layout_PropertyChanged;
    }

    private void Layout_PropertyChanged(object? sender, PropertyChangedEventArgs e) {
        setDisplay();
    }

    public string Title {
        get => title;
        set {
            title = value;
            OnPropertyChanged("Title");
        }
    }

    public bool ShowTitle {
        get => showTitle;
        set {
            showTitle = value;
            OnPropertyChanged("ShowTitle");
        }
    }

    public string Caption {
        get => caption;
        set {
            caption = value;
            OnPropertyChanged("Caption");
        }
    }

    public bool ShowCaption {
        get => showCaption;
        set {
            showCaption = value;
            OnPropertyChanged("ShowCaption");
        }
    }

    /// <summary>
    /// Raising BarcodeText and BarcodeImage makes bound views read those getters again, and they
    /// re-encode from the new content.
    /// </summary>
    public string Content {
        get => content;
        set {
            content = value;
            OnPropertyChanged("Content");
            OnPropertyChanged("BarcodeText");
            OnPropertyChanged("BarcodeImage");
        }
    }

    public string TitleSizeText {
        get => titleSizeText;
        set {
            titleSizeText = value;
            OnPropertyChanged("TitleSizeText");
            setDisplay();
        }
    }

    public double TitleSizeDouble {
        get => titleSizeDouble;
        set {
            titleSizeDouble = value;
            OnPropertyChanged("TitleSizeDouble");
        }
    }

    public string CaptionSizeText {
        get => captionSizeText;
        set {
            captionSizeText = value;
            OnPropertyChanged("CaptionSizeText");
            setDisplay();
        }
    }

    public double CaptionSizeDouble {
        get => captionSizeDouble;
        set {
            captionSizeDouble = value;
            OnPropertyChanged("CaptionSizeDouble");
        }
    }

    /// <summary>
    /// Computed on each read from the current type and content; nothing is cached.
    /// </summary>
    public string BarcodeText {
        get {
            var scancode = new Scancode(btype, content);
            return encoder.Encode(scancode);
        }
    }

    /// <summary>
    /// Each read encodes again and builds a new bitmap; when content is null the getter returns
    /// null without calling the encoder.
    /// </summary>
    public BitmapImage BarcodeImage {
        get {
            barcodeImage = null;
            if (content != null) {
                var scancode = new Scancode(btype, content);
                var codeImage = encoder.EncodeToImage(scancode);
                barcodeImage = ImageTool.MakeBitmap(codeImage);
                return barcodeImage;
            }
            return null;
        }
    }

    public QRLayoutViewModel Layout { get; private set; }
    public double PreviewHeight {
        get => previewHeight;
        set {
            previewHeight = value;
            OnPropertyChanged("PreviewHeight");
        }
    }
    public double PreviewWidth {
        get => previewWidth;
        set {
            previewWidth = value;
            OnPropertyChanged("PreviewWidth");
        }
    }

    public double PreviewOffsetX {
        get => previewOffsetX;
        set {
            previewOffsetX = value;
            OnPropertyChanged("PreviewOffsetX");
        }
    }

    public double PreviewOffsetY {
        get => previewOffsetY;
        set {
            previewOffsetY = value;
            OnPropertyChanged("PreviewOffsetY");
        }
    }

    public double PreviewCodeSide {
        get => previewCodeSide;
        set {
            previewCodeSide = value;
            OnPropertyChanged("PreviewCodeSide");
        }
    }


    /// <summary>
    /// These setters raise no notification; setPreviewDimensions raises the change events for them
    /// itself after assigning them.
    /// </summary>
    public Thickness PreviewMargin { get; private set; }
    public Thickness PreviewPadding { get; private set; }


    private void setDisplay() {
        (double captionSizeValue, double titleSizeValue) = readInput();
        CaptionSizeDouble = captionSizeValue;
        TitleSizeDouble = titleSizeValue;
        setPreviewDimensions();
    }
    /// <summary>
    /// Text that does not parse falls back to 12 for the caption and 16 for the title;
    /// double.TryParse uses the current culture.
    /// </summary>
    private (double captionSizeValue, double titleSizeValue) readInput() {
        double captionSizeValue;
        if (!double.TryParse(captionSizeText, out captionSizeValue)) {
            captionSizeValue = 12.0;
        }

        double titleSizeValue;
        if (!double.TryParse(titleSizeText, out titleSizeValue)) {
            titleSizeValue = 16.0;
        }

        return (captionSizeValue, titleSizeValue);
    }


    /// <summary>
    /// Example: an 80 by 80 page gives ratio 1, which is not above 2.9, so the preview is 100 by
    /// 100 and displayRatio is 1.25, and a layout offset of 8 becomes 10. A 200 by 50 page gives
    /// ratio 4, so the preview is 290 wide and 72.5 high.
    /// </summary>
    private void setPreviewDimensions() {
        var unitSize = Layout.PageSize;
        double ratio = unitSize.Width / unitSize.Height;
        double targetRatio = uiWidth / uiHeight;
        if (ratio > targetRatio) {
            PreviewWidth = uiWidth;
            PreviewHeight = uiWidth / ratio;
        }
        else {
            PreviewWidth = uiHeight * ratio;
            PreviewHeight = uiHeight;
        }
        // set preview offset, target units to display
        var displayRatio = PreviewWidth / unitSize.Width;
        PreviewOffsetX = Layout.OffsetX * displayRatio;
        PreviewOffsetY = Layout.OffsetY * displayRatio;
        PreviewCodeSide = Layout.CodeSide * displayRatio;
        var thickness = Layout.MarginThickness;
        PreviewMargin = new Thickness(thickness.Left * displayRatio, thickness.Top * displayRatio,
            thickness.Right * displayRatio, thickness.Bottom * displayRatio);
        thickness = Layout.PaddingThickness;
        PreviewPadding = new Thickness(thickness.Left * displayRatio, thickness.Top * displayRatio,
            thickness.Right * displayRatio, thickness.Bottom * displayRatio);
        OnPropertyChanged("PreviewOffsetX");
        OnPropertyChanged("PreviewOffsetY");
        OnPropertyChanged("PreviewMargin");
        OnPropertyChanged("PreviewPadding");
        OnPropertyChanged("PreviewCodeSide");
    }


}
