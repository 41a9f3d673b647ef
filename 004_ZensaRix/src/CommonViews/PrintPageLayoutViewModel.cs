/*
 * Holds a print page layout as text inputs in millimetres (offset, scale, margin, padding, page
 * size) and exposes the same values in dots for a layout view to bind to. Each text setter stores
 * the raw text and calls setDisplay, which re-parses every input in readInput with fallbacks for
 * unparseable text, converts millimetres to dots through WpfUnits and raises notifications for the
 * derived values. SetPageSize and SetOffset run the other way: they take dots, set the dot values
 * and write millimetre text back without calling setDisplay. The rotation command sets Rotation
 * and, for right angles, a matching dot offset before refreshing the display.
 */
using ZensaRix.Utils;
using System.Windows;
using System.Windows.Controls;
using Prism.Commands;
using Yummy.Types;

namespace ZensaRix.CommonViews;


/// <summary>
/// A PageLayout uses margins to shrink the visual and UI canvas to the
/// printable area of a page.
/// </summary>
public class PrintPageLayoutViewModel : Yummy.Types.BindableBase
{
    private const double uiWidth = 290.0;       // UI 100 dots x 290 dots = 35mm x 102mm
    private const double uiHeight = 100.0;

    /// <summary>
    /// Rotation in degrees; ExecuteChangeRotation is the only code here that sets it.
    /// </summary>
    private double rotation = 0.0;
    private string offsetXtext = "0";
    private string offsetYtext = "0";
    private string scaleX = "1";
    private string scaleY = "1";
    private string sMargin = "1 1 1 1";
    private string sPadding = "1 1 1 0";
    private string spageWidth = "80";
    private string spageHeight = "80";
    private double pageWidth = 290;
    private double pageHeight = 290;

    public PrintPageLayoutViewModel()
    {
        ChangeRotationCommand = new(ExecuteChangeRotation);

        // The scale values are set here but overwritten by setDisplay on the next line from the
        // "1" text defaults.
        ScaleXDouble = 1.0;
        ScaleYDouble = 1.0;

        // Derives every dot value from the text defaults above, which replaces the initial page
        // width and height fields.
        setDisplay();
    }

    /// <summary>
    /// The text is stored even when it will not parse; readInput then falls back to 0 for the
    /// offset.
    /// </summary>
    public string OffsetXText
    {
        get => offsetXtext;
        set
        {
            offsetXtext = value;
            OnPropertyChanged(nameof(OffsetXText));
            setDisplay();
        }
    }

    public string OffsetYText
    {
        get => offsetYtext;
        set
        {
            offsetYtext = value;
            OnPropertyChanged(nameof(OffsetYText));
            setDisplay();
        }
    }

    public string ScaleX
    {
        get => scaleX;
        set
        {
            scaleX = value;
            OnPropertyChanged(nameof(ScaleX));
            setDisplay();
        }
    }

    public string ScaleY
    {
        get => scaleY;
        set
        {
            scaleY = value;
            OnPropertyChanged(nameof(ScaleY));
            setDisplay();
        }
    }

    public string Margin { get => sMargin; 
        set {
            sMargin = value;
            OnPropertyChanged(nameof(Margin));
            setDisplay();
        }
    }

    public string Padding { get => sPadding;
        set {
            sPadding = value;
            OnPropertyChanged(nameof(Padding));
            setDisplay();
        }
    }

    public string PageWidthText
    {
        get => spageWidth;
        set
        {
            spageWidth = value;
            OnPropertyChanged(nameof(PageWidthText));
            setDisplay();
        }
    }

    public string PageHeightText
    {
        get => spageHeight;
        set
        {
            spageHeight = value;
            OnPropertyChanged(nameof(PageHeightText));
            setDisplay();
        }
    }

    /// <summary>
    /// Parsed scale factor, 1 when ScaleX text does not parse.
    /// </summary>
    public double ScaleXDouble { get; private set; }

    public double ScaleYDouble { get; private set; }

    /// <summary>
    /// in dots
    /// </summary>
    public double OffsetX { get; private set; }

    /// <summary>
    /// in dots
    /// </summary>
    public double OffsetY { get; private set; }
    public Thickness MarginThickness { get; private set; }
    public Thickness PaddingThickness { get; private set; }
    /// <summary>
    /// displayed in UI, in dots - due to TranslateX and TranslateY
    /// passed into the Printable Area's adorner which translates it back into Mm
    /// </summary>
    public double PageWidth
    {
        get => pageWidth;
        set
        {
            pageWidth = value;
            OnPropertyChanged(nameof(PageWidth));
        }
    }
    public double PageHeight
    {
        get => pageHeight;
        set
        {
            pageHeight = value;
            OnPropertyChanged(nameof(PageHeight));
        }
    }

    /// <summary>
    /// Built from the dot values, so it matches the last setDisplay or SetPageSize.
    /// </summary>
    public Size PageSize => new(PageWidth, PageHeight);

    public double Rotation { get => rotation;
        set {
            rotation = value;
            OnPropertyChanged(nameof(Rotation));
        }
    }

    /// <summary>
    /// Called by ctrlChangeRotation
    /// </summary>
    public DelegateCommand<object> ChangeRotationCommand { get; private set; }

    private void ExecuteChangeRotation(object arg)
    {
        // The argument's ToString() is parsed; if it fails, Rotation keeps its old value and the
        // offset logic below still runs on it.
        if (double.TryParse(arg.ToString(), out double rot))
        {
            Rotation = rot;
        }
        
        // Exact matches on 0, 90, 180 and 270 only; any other angle leaves the offset as it was.
        if(Rotation == 0.0)
        {
            SetOffset(0.0, 0.0);
        }
        else if(Rotation == 90)
        {
            // The offset uses dot page dimensions, e.g. a page of 290 by 100 dots rotated 90 gets
            // an offset of 100 across and 0 down.
            SetOffset(PageHeight, 0.0);
        }
        else if(Rotation == 180)
        {
            SetOffset(PageWidth, PageHeight);
        }
        else if(Rotation == 270)
        {
            SetOffset(0, PageWidth);
        }
        // setDisplay re-reads the offset text that SetOffset just wrote in millimetres and
        // converts it back to dots, and it also raises the Rotation notification.
        setDisplay();
    }



    private void setDisplay()
    {
        // All inputs are parsed together, so one edited field recomputes every dot value from the
        // current text.
        var (offsetX, offsetY, 
            scaleX, scaleY, 
            marg, pad, size) = readInput();

        ScaleXDouble = scaleX;
        ScaleYDouble = scaleY;
        OffsetX = WpfUnits.MmToDots(offsetX);
        OffsetY = WpfUnits.MmToDots(offsetY);
        MarginThickness = WpfUnits.MmToDots(marg);
        PaddingThickness = WpfUnits.MmToDots(pad);
        // Overwrites PageWidth and PageHeight from the page text, so a size set by SetPageSize
        // survives only through the millimetre text it wrote.
        setPageDimensionsMm(size);

        OnPropertyChanged(nameof(ScaleXDouble));
        OnPropertyChanged(nameof(ScaleYDouble));
        OnPropertyChanged(nameof(MarginThickness));
        OnPropertyChanged(nameof(PaddingThickness));
        OnPropertyChanged(nameof(OffsetX));
        OnPropertyChanged(nameof(OffsetY));
        OnPropertyChanged(nameof(Rotation));
    }

    private (double offsetX, double offsetY,
                double scaleX, double scaleY,
                Thickness margin, Thickness padding, 
                    Size pageSize) readInput()
    {
        double offsX, offsY, scalX, scalY;

        // double.TryParse here uses the current culture, the same one ToString uses in SetPageSize
        // and SetOffset, so text written back parses again.
        if (!double.TryParse(scaleX, out scalX))
            scalX = 1f;
        if (!double.TryParse(scaleY, out scalY))
            scalY = 1f;

        if (!double.TryParse(offsetXtext, out offsX))
            offsX = 0;
        if (!double.TryParse(offsetYtext, out offsY))
            offsY = 0;
        var margin = WpfUnits.ParseThickness(sMargin);
        var padding = WpfUnits.ParseThickness(sPadding);

        // When the page text does not parse, the width and height constants are used as millimetre
        // values.
        if (!double.TryParse(spageWidth, out double w))
            w = uiWidth;
        if (!double.TryParse(spageHeight, out double h))
            h = uiHeight;
        var size = new Size(w, h);

        return (offsX, offsY, scalX, scalY, margin, padding, size);

    }

    /// <summary>
    /// Takes dots; PageWidth and PageHeight are set directly and the text gets the millimetre
    /// equivalent, without calling setDisplay, so no re-parse happens until the next text edit.
    /// </summary>
    public void SetPageSize(Size size)
    {
        PageWidth = size.Width;
        PageHeight = size.Height;
        Size mm = WpfUnits.DotsToMm(size);
        spageWidth = mm.Width.ToString();
        spageHeight = mm.Height.ToString();
        OnPropertyChanged(nameof(PageWidthText));
        OnPropertyChanged(nameof(PageHeightText));
    }

    /// <summary>
    /// Converts a millimetre size to dots and sets the page properties, each of which raises its
    /// own notification.
    /// </summary>
    private void setPageDimensionsMm(Size mm)
    {
        Size dots = WpfUnits.MmToDots(mm);
        PageWidth = dots.Width;
        PageHeight = dots.Height;
    }

    /// <summary>
    /// Writes millimetre text for the page size and notifies, without recomputing the dot values.
    /// </summary>
    private void setPageDimensionsInput(Size mm)
    {
        spageWidth = mm.Width.ToString();
        spageHeight = mm.Height.ToString();
        OnPropertyChanged(nameof(PageWidthText));
        OnPropertyChanged(nameof(PageHeightText));
    }

    /// <summary>
    /// Set Label Offset in UI dots, Display in Mm
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void SetOffset(double x, double y)
    {
        // Dot values are set directly and the millimetre text follows, so both sides agree without
        // a setDisplay round trip.
        OffsetX = x;
        OffsetY = y;
        offsetXtext = WpfUnits.DotsToMm(x).ToString();
        offsetYtext = WpfUnits.DotsToMm(y).ToString();
        OnPropertyChanged(nameof(OffsetXText));
        OnPropertyChanged(nameof(OffsetYText));
        OnPropertyChanged(nameof(OffsetX));
        OnPropertyChanged(nameof(OffsetY));
    }
}
