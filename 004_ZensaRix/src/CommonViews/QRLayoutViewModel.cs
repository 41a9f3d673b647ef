/*
 * Holds the layout of a page with QR code areas as millimetre text inputs (offset, scale, margin,
 * padding, page size, code side, gap) and exposes dot values for a view to bind. Every text
 * setter, and the PrintDouble setter, stores its value and calls setDisplay, which re-parses all
 * text in readInput with fallbacks, converts millimetres to dots through WpfUnits and raises
 * notifications for each derived value. SetPageSize and SetOffset go the other way, taking dots
 * and writing millimetre text back without re-parsing. The dot properties have public setters for
 * page size, code side and gap, but setDisplay overwrites them from the text on each refresh.
 */
using System.Windows;
using ZensaRix.Utils;

namespace ZensaRix.CommonViews
{
    public class QRLayoutViewModel : Yummy.Types.BindableBase
    {
        private const double uiWidth = 290.0;
        private const double uiHeight = 100.0;
        private bool printDouble;
        private string offsetXtext = "0";
        private string offsetYtext = "0";
        private string scaleX = "1";
        private string scaleY = "1";
        private string sMargin = "1 1 1 1";
        private string sPadding = "1 1 1 0";
        private string spageWidth = "80";
        private string spageHeight = "80";
        private string codeSideText = "40";
        private string gapSizeText = "10";
        private double pageWidth = 290;
        private double pageHeight = 290;
        /// <summary>
        /// Initial dot values for the code side and gap; the constructor's setDisplay replaces them
        /// with values converted from the "40" and "10" text.
        /// </summary>
        private double codeSide = 145;
        private double gapSize = 29;

        public QRLayoutViewModel()
        {
            // Scale values are set here and then recomputed by setDisplay from the "1" text
            // defaults.
            ScaleXDouble = 1.0;
            ScaleYDouble = 1.0;
            setDisplay();
        }


        /// <summary>
        /// Text is stored even if unparseable; readInput then uses an offset of 0.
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

        public string Margin
        {
            get => sMargin;
            set
            {
                sMargin = value;
                OnPropertyChanged(nameof(Margin));
                setDisplay();
            }
        }

        public string Padding
        {
            get => sPadding;
            set
            {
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
        /// Side length of the code in millimetres as typed; setDisplay converts it into CodeSide in
        /// dots.
        /// </summary>
        public string CodeSideText
        {
            get => codeSideText;
            set
            {
                codeSideText = value;
                OnPropertyChanged(nameof(CodeSideText));
                setDisplay();
            }
        }

        /// <summary>
        /// Changing the flag notifies and refreshes all derived dot values.
        /// </summary>
        public bool PrintDouble { get => printDouble;
            set { printDouble = value; OnPropertyChanged(nameof(PrintDouble)); setDisplay(); }
        }

        /// <summary>
        /// Gap in millimetres as typed; becomes GapSize in dots on each setDisplay.
        /// </summary>
        public string GapSizeText
        {
            get => gapSizeText;
            set
            {
                gapSizeText = value;
                OnPropertyChanged(nameof(GapSizeText));
                setDisplay();
            }
        }

        /// <summary>
        /// Parsed scale, 1 when the text does not parse.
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
        /// Built from the dot page values of the last refresh or SetPageSize call.
        /// </summary>
        public Size PageSize => new(PageWidth, PageHeight);

        /// <summary>
        /// In dots; written by setDisplay from CodeSideText, so a value set directly lasts only
        /// until the next text change.
        /// </summary>
        public double CodeSide { get => codeSide;
            set { codeSide = value; 
                OnPropertyChanged(nameof(CodeSide));
            }
        }

        /// <summary>
        /// In dots; setDisplay replaces it from GapSizeText on each refresh.
        /// </summary>
        public double GapSize
        {
            get => gapSize;
            set
            {
                gapSize = value;
                OnPropertyChanged(nameof(GapSize));
            }
        }

        private void setDisplay()
        {
            // Code side and gap come back as a nested pair and are deconstructed in the same
            // statement.
            var (offsetX, offsetY,
                scaleX, scaleY,
                marg, pad, size, 
                (codeSide, gapSize)) = readInput();

            ScaleXDouble = scaleX;
            ScaleYDouble = scaleY;
            OffsetX = WpfUnits.MmToDots(offsetX);
            OffsetY = WpfUnits.MmToDots(offsetY);
            MarginThickness = WpfUnits.MmToDots(marg);
            PaddingThickness = WpfUnits.MmToDots(pad);
            // Code side and gap are converted with the same millimetre-to-dot rule as the offsets,
            // so they line up with the page and margins.
            CodeSide = WpfUnits.MmToDots(codeSide);
            GapSize = WpfUnits.MmToDots(gapSize);
            // Page width and height are recomputed from the page text, replacing any values set
            // through the dot properties.
            setPageDimensionsMm(size);

            OnPropertyChanged(nameof(ScaleXDouble));
            OnPropertyChanged(nameof(ScaleYDouble));
            OnPropertyChanged(nameof(MarginThickness));
            OnPropertyChanged(nameof(PaddingThickness));
            OnPropertyChanged(nameof(OffsetX));
            OnPropertyChanged(nameof(OffsetY));
            OnPropertyChanged(nameof(CodeSide));
            OnPropertyChanged(nameof(GapSize));
        }

        private (double offsetX, double offsetY,
                    double scaleX, double scaleY,
                    Thickness margin, Thickness padding,
                    Size pageSize, (double codeSide, double gapSize)) readInput()
        {
            double offsX, offsY, scalX, scalY;

            // double.TryParse uses the current culture, matching the ToString calls in SetPageSize
            // and SetOffset, so text written back there parses again.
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

            // Unparseable page text falls back to the width and height constants, used here as
            // millimetre values.
            if (!double.TryParse(spageWidth, out double w))
                w = uiWidth;
            if (!double.TryParse(spageHeight, out double h))
                h = uiHeight;
            // Fallbacks for unparseable code side and gap text; they are read as millimetres and
            // converted to dots in setDisplay.
            if (!double.TryParse(codeSideText, out double s))
                s = 145.0;
            if (!double.TryParse(gapSizeText, out double g))
                g = 29.0;
            var size = new Size(w, h);

            // The nested tuple carries the code side and gap next to the page size.
            return (offsX, offsY, scalX, scalY, margin, padding, size, (s, g));

        }

        /// <summary>
        /// Takes a size in dots, sets the page properties directly and writes the millimetre text
        /// without calling setDisplay, so nothing is re-parsed until the next edit.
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
        /// Converts millimetres to dots; each page property setter raises its own notification.
        /// </summary>
        private void setPageDimensionsMm(Size mm)
        {
            Size dots = WpfUnits.MmToDots(mm);
            PageWidth = dots.Width;
            PageHeight = dots.Height;
        }

        /// <summary>
        /// Writes millimetre page text and notifies, leaving the dot values unchanged.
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
            // Dot offsets are set directly and the text gets the millimetre equivalent, keeping
            // both in step without a setDisplay pass.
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
}
