using System;
using ibex4.destinations.pdf.fonts;

namespace ibex4
{

    // all of the properties that can be sent in
    // as part of the initial fo:ibex element.
    // This technique is used here as its neat and not
    // too strongly typed.
    // Thus if we add new versions, we can cast to a new
    // subclass and override the methods so that the caller
    // dows not need change.

    public class IbexSettings
    {
        /// <summary>
        /// Output stops at this page count, so a runaway layout still gives partial output.
        /// </summary>
        public int MaxPages = int.MaxValue; // catch runaway and give partial output
        /// <summary>
        /// Backed by a static field, so setting it on one instance changes it for every instance.
        /// </summary>
        public bool ForceSVGNamespace
        {
            get
            {
                return _FSVG;
            }
            set
            {
                _FSVG = value;
            }
        }
        public bool EmbedTrueTypeFonts = true;
        public char LeaderDot = '.';
        public char LeaderSpace = ' ';
        public bool LinkShowBorders = false;
        public bool OverflowIsVisible = true;
        public string LineHeightNormal = "1.2em";
        public bool LogOverflow = false;
        public string PageHeight = "297mm";
        public string PageWidth = "210mm";
        public string BaselineShiftSub = "-0.5em";
        public string BaselineShiftSuper = "0.5em";
        public bool ExpandLastCellOfFixedHeightTable = true;
        public string TableCaptionDefaultWidthPercentage = "30%";
        public bool DisableBorderResolution = false;
        public bool WarnIfColumnsWiderThanTable = false;
        public bool ThrowExceptionOnXSTLException = true;
        public float SideFloatDefaultWidthPercentage = 30.0F;
        public float SideFloatMaxWidthPercentage = 50.0F;
        public bool PermitSpaceCompression = false;
        public int MinimumBorderWidthMilliPts = 50;
        public bool PermitSpaceCompressionOfPeriods = true;
        public bool RowKeepImpliesCellKeep = true;
        public bool LogXYOfIdentifiedBlocks;
        public bool LogContentOverflow;
        public bool AllowPaddingOnRegions;
        public bool ConvertPNGToJPEG = false;
        public bool TIFFAsJPEGNotPNG = false;
        public bool PNGStripAlphaBits = false;
        /// <summary>
        /// Named font sizes form a scale from Medium 12pt: up by 1.2 per step, down by 0.83, e.g.
        /// 12 * 0.83 = 10.0 for Small.
        /// </summary>
        public string XX_Large = "20.7pt"; // (12 * 1.2 * 1.44)
        public string X_Large = "17.4pt"; // (12 * 1.2 * 1.2)
        public string Large = "14.4pt"; // base * 1.2
        public string Medium = "12.0pt"; // base
        public string Small = "10.0pt"; // base *0.83
        public string X_Small = "8.3pt"; // base*0.83*0.83
        public string XX_Small = "7.0pt"; //base*0.83*0.83*0.83
        public string Larger = "1.2em"; // base*1.2
        public string Smaller = "0.8em"; // base * 0.83^-1
        /// <summary>
        /// The unit is not given here.
        /// </summary>
        public int WebRequestTimeout = 1300;
        public bool DisableKerning = false;
        public bool SuppressStackDump = true;
        public bool DisableNegativeLeading = false;
        public bool SuppressUnknownAttributeError = true;
        public int SVGDefaultWidthPoints = 425;
        public int SVGDefaultHeightPoints = 538;
        public int ImageQuality = 100;
        public float LeaderDotSpacing = 1.0F;
        public float LeaderSpaceSpacing = 1.0F;
        public float AutoLayoutOnOverflowReduceIfWiderThanPct = 20.0F;
        public float JustificationPercentAllocatedToSpaces = 100.0F;
        public bool Verbose = false;
        public bool DisableBIDI = false;
        public bool DisableBIDIShaping = false;
        public int DecimalsOnRGBColor = 3;
        public float DoubleBorderProportion = 0.33F;
        public bool KeepFOFile = false;
        public string DefaultFontFamily = "helvetica";
        public string BaseURI_XML = "";
        public string BaseURI_XSL = "";
        public bool Strict = false;
        public bool UseNotDef = false;
        /// <summary>
        /// Shared by all instances through ForceSVGNamespace.
        /// </summary>
        public static bool _FSVG = false;
        public bool SubsetFonts = true;
        public readonly String Version = versioning.XVersion.GetBuildIndependentVersion();
        public bool DetectEmptyPages = false;
        public bool EnableKoreanLineWrapping = false;
        public int AutoLayoutHeaderRowsToConsider = 10;
        public int AutoLayoutBodyRowsToConsider = 100;
        public int AutoLayoutMinWidthPts = 15;
        public bool DisableWidowsForLinesWithImages = false;
        public int ReadAheadWindow = 20000;
        public int ReadAheadStep = 10000;
        public bool DrawBaseline = false;
        /// <summary>
        /// A fraction, not a percentage, unlike the *Percentage settings above: 0.35 of the region
        /// height.
        /// </summary>
        public float OversizeFootnoteProportionOfRegionHeight = 0.35f;
        public int LongestPermittedWord = 1024;
        public int AutoFormatMinWidthMultipler = 2;
        /// <summary>
        /// An int that holds a character code; the default is the code of '-'.
        /// </summary>
        public int PrintedSoftHyphen = '-';
        public string PDFX_VERSION = "PDF/X-3:2002";
        public int MaxEmptyPagesBeforeException = 5;
        public bool FastImageCopy = true;
        public bool CacheImages = true;
        public int VariableTableReadAheadMultiplier = 2;
        public int MaximumDeferredLinesInMemory = 110;
        public int ExpectedMaxPageNumberWidth = 4;
        public bool StopWhenLayoutFails = false;
        public bool ResampleYCbCrImages = false;

        /// <summary>
        /// Null leaves the choice of resolver to the code that reads the settings.
        /// </summary>
        public System.Xml.XmlUrlResolver UrlResolver = null;

        public DateTime? OverrideCreationDate;

        // -----------------------
        // PDF/UA stuffs
        // -----------------------

        // column spans on wholly out of page cells
        public int CoverageBreakPenaltyPerRowspan = 400; // how far out when we penalise each row
        public int CoverageBreakPenaltyAlways = 500; // how far out when we penalise each row

        // PDF/UA
        public string PDF_UA_DefaultImageAltValue = "No Alt description set";

        // Fix for the bug referenced in AreaTableHeaderBody line 263
        // sets table header if the header is broken and on non first pages
        // to be an artifact which is not reading order
        public bool PDFUA_MarkNonFirstAppearanceOfTableHeaderAsArtifact = false;     // no longer referenced as fix in place

        public bool PDFUA_AlwaysOutputTheadTBodyTFooterEvenIfEmpty = true;
        public bool PDFUA_PutPageSequenceAreasInPartElements = true;
        public bool PDFUA_SquashNestedBlocks = true;
        public bool PDFUA_OutputLinkAltTextOnlyOnce = true;
        public bool PDFUA_PutSpanReferenceAreasInDivElements = false;
        public bool PDFUA_OutputSpacesToPDF = true;

        /// <summary>
        /// Multiplies the intended PDF image size, e.g. a factor of 2 makes an image meant for 100
        /// units 200.
        /// </summary>
        public int GIFResamplingExpansionFactor = 2;            // gets multiplied by the intended pdf image size



        /// <summary>
        /// Currently checks nothing; no combination of values is rejected.
        /// </summary>
        public void validate()
        {
        }

        public float ExifQualityMultiplier = 0.88F;
        public bool ExifIgnoreOrientation;

        // thread parameters - if using multiple processors
        public static int MinimumCoreCountForParallelFontLoading = 4;
        public static bool LogFontLoadingTime = false;
        public static bool EnableLoadingDefaultSubstitutions = true;
        public static bool FontWildcardsIgnoreCase = true;

    }
}
