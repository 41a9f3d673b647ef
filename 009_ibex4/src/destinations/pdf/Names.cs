/*
 * Holds a shared set of PDF name objects, so the PDF writer can refer to dictionary keys and name
 * values by field instead of building a new Name from a string each time. Every field is a public
 * static readonly Name. Each is created from a fixed string when the class is initialized, and
 * that one instance is then shared by every caller in the assembly. Field names and their text do
 * not always match in spelling or case, and some distinct fields carry identical text. The string
 * argument, not the field name, decides what each Name holds.
 */
using System;
using System.Text;
using ibex4.destinations.pdf.primitives;

namespace ibex4.destinations.pdf {
    /// <summary>
    /// Every member is static, so callers read values as Names.X. Because the class is internal,
    /// these constants are visible only inside this assembly.
    /// </summary>
    internal class Names {

        /// <summary>
        /// The constructor does nothing, and an instance has no state of its own. Creating one
        /// gives no access to anything the static fields do not already give.
        /// </summary>
        public Names() { }
        /// <summary>
        /// One- and two-letter fields such as A, B, D, E and AA hold exactly the text of their
        /// field name. What each one means depends on the dictionary it is written into, not on
        /// this class.
        /// </summary>
        public static readonly Name A = new Name("A");

        public static readonly Name AA = new Name("AA");

        public static readonly Name ALT = new Name("Alt");

        public static readonly Name AUTHOR = new Name("Author");

        public static readonly Name ANNOT = new Name("Annot");

        public static readonly Name ANNOTS = new Name("Annots");

        public static readonly Name ANTIALIAS = new Name("AntiAlias");

        public static readonly Name ACTION = new Name("Action");

        /// <summary>
        /// This is one of the stream filter names, together with DCTDECODE, FLATEDECODE and
        /// NAME_LZWDECODE. They are values for the FILTER key rather than keys themselves.
        /// </summary>
        public static readonly Name ASCIIHexDecode = new Name("ASCIIHexDecode");

        public static readonly Name B = new Name("B");

        public static readonly Name BLEED_BOX = new Name("BleedBox");

        public static readonly Name BORDER = new Name("Border");

        public static readonly Name BOUNDS = new Name("Bounds");

        /// <summary>
        /// The NAME_ prefix used on some fields is not part of the text. NAME_BASEFONT holds
        /// "BaseFont", just as FONTNAME holds "FontName" without a prefix.
        /// </summary>
        public static readonly Name NAME_BASEFONT = new Name("BaseFont");

        public static readonly Name BBOX = new Name("BBox");

        /// <summary>
        /// This holds the same text as BITS_PER_COMPONENT further down, but the two are separate
        /// instances. Either one yields the string "BitsPerComponent".
        /// </summary>
        public static readonly Name NAME_BITSPERCOMPONENT = new Name("BitsPerComponent");

        public static readonly Name CATALOG = new Name("Catalog");

        /// <summary>
        /// PDF names are case-sensitive, so "CA" here and "ca" below are different keys. They are
        /// the stroking and non-stroking constant alpha in a graphics state dictionary.
        /// </summary>
        public static readonly Name CA = new Name("CA");

        public static readonly Name COLUMN = new Name("Column");

        public static readonly Name COLUMNCOUNT = new Name("ColumnCount");

        public static readonly Name CS = new Name("CS");

        public static readonly Name ca = new Name("ca");

        /// <summary>
        /// C0 and C1 are the function dictionary keys that give the output values at the start and
        /// the end of an exponential interpolation's domain. They sit alongside DOMAIN and
        /// FUNCTION_TYPE.
        /// </summary>
        public static readonly Name C0 = new Name("C0");

        public static readonly Name C1 = new Name("C1");

        public static readonly Name CAPHEIGHT = new Name("CapHeight");

        public static readonly Name COLORSPACE = new Name("ColorSpace");

        public static readonly Name CONTENTS = new Name("Contents");

        public static readonly Name NAME_COUNT = new Name("Count");

        public static readonly Name CREATOR = new Name("Creator");

        public static readonly Name COORDS = new Name("Coords");

        public static readonly Name COLSPAN = new Name("ColSpan");

        public static readonly Name CREATIONDATE = new Name("CreationDate");

        public static readonly Name CIDSYSTEMINFO = new Name("CIDSystemInfo");

        public static readonly Name CIDFONTTYPE2 = new Name("CIDFontType2");

        public static readonly Name CIDTOGIDMAP = new Name("CIDToGIDMap");

        public static readonly Name CENTER_WINDOW = new Name("CenterWindow");

        public static readonly Name D = new Name("D");

        public static readonly Name DESTOUTPUTPROFILE = new Name("DestOutputProfile");

        public static readonly Name DCTDECODE = new Name("DCTDecode");

        public static readonly Name DECODE = new Name("Decode");

        public static readonly Name DECODEPARMS = new Name("DecodeParms");

        public static readonly Name DESCENT = new Name("Descent");

        public static readonly Name DESC = new Name("Desc");

        /// <summary>
        /// DEVICECMYK, DEVICEGRAY and DEVICERGB are colour space names used as values. DEFAULTRGB
        /// is a key in a colour space resource dictionary.
        /// </summary>
        public static readonly Name DEVICECMYK = new Name("DeviceCMYK");

        public static readonly Name DEVICEGRAY = new Name("DeviceGray");

        public static readonly Name DEVICERGB = new Name("DeviceRGB");

        public static readonly Name DEFAULTRGB = new Name("DefaultRGB");

        public static readonly Name DEST = new Name("Dest");

        public static readonly Name DESTS = new Name("Dests");

        public static readonly Name DW = new Name("DW");

        public static readonly Name DESCENDANTFONTS = new Name("DescendantFonts");

        public static readonly Name DISPLAY_DOC_TITLE = new Name("DisplayDocTitle");

        /// <summary>
        /// "DL" differs from "D" and "DEST". Each is a separate name with its own spelling, and
        /// none is a prefix form of another.
        /// </summary>
        public static readonly Name DL = new Name("DL");

        public static readonly Name ENCODING = new Name("Encoding");

        public static readonly Name ENCODE = new Name("Encode");

        public static readonly Name E = new Name("E");

        public static readonly Name EF = new Name("EF");

        public static readonly Name ENCRYPT = new Name("Encrypt");

        public static readonly Name EXTGSTATE = new Name("ExtGState");

        public static readonly Name EXTEND = new Name("Extend");

        public static readonly Name FLAGS = new Name("Flags");

        public static readonly Name FLATEDECODE = new Name("FlateDecode");

        /// <summary>
        /// "Fit" is one of the destination kinds, along with XYZ. It appears as an element of a
        /// destination array, not as a dictionary key.
        /// </summary>
        public static readonly Name FIT = new Name("Fit");

        /// <summary>
        /// The FILTER key pairs with DECODEPARMS. The parameters under DecodeParms, such as
        /// PREDICTOR, COLUMNS and COLORS, belong to the filter named here.
        /// </summary>
        public static readonly Name FILTER = new Name("Filter");

        public static readonly Name FILESPEC = new Name("Filespec");

        public static readonly Name FONT = new Name("Font");

        public static readonly Name NAME_FONTBBOX = new Name("FontBBox");

        public static readonly Name FONTDESCRIPTOR = new Name("FontDescriptor");

        public static readonly Name FONTFILE = new Name("FontFile");

        public static readonly Name FONTFILE2 = new Name("FontFile2");

        public static readonly Name FONTNAME = new Name("FontName");

        public static readonly Name FORM = new Name("Form");

        public static readonly Name FORMTYPE = new Name("FormType");

        public static readonly Name FIRSTCHAR = new Name("FirstChar");

        public static readonly Name FIRST = new Name("First");

        public static readonly Name FIT_WINDOW = new Name("FitWindow");

        /// <summary>
        /// GOTO, GOTOR, LAUNCH and JAVASCRIPT are action type values. They are usually placed under
        /// the S key of an action dictionary, where JS holds the script itself.
        /// </summary>
        public static readonly Name GOTO = new Name("GoTo");

        public static readonly Name GRAPH = new Name("Graph");

        public static readonly Name GROUP = new Name("Group");

        /// <summary>
        /// The GTS_ names here are output intent subtypes. GS_PDFX below holds "GSPDFX", which is
        /// different text from "GTS_PDFX", so the two fields are not interchangeable.
        /// </summary>
        public static readonly Name GTS_PDFX = new Name("GTS_PDFX");
        
        public static readonly Name GTS_PDFA1 = new Name("GTS_PDFA1");

        /// <summary>
        /// This name carries an underscore and mixed case in its field name, matching its text
        /// exactly, unlike the upper-case fields around it.
        /// </summary>
        public static readonly Name GTS_PDFXVersion = new Name("GTS_PDFXVersion");

        public static readonly Name GOTOR = new Name("GoToR");

        public static readonly Name GS_PDFX = new Name("GSPDFX");

        public static readonly Name NAME_HEIGHT = new Name("Height");

        public static readonly Name NAME_ITALICANGLE = new Name("ItalicAngle");

        public static readonly Name NAME_IMAGE = new Name("Image");

        /// <summary>
        /// HIDE_TOOLBAR, HIDE_MENUBAR, HIDE_WINDOW_UI, FIT_WINDOW, CENTER_WINDOW and
        /// DISPLAY_DOC_TITLE are keys that go inside the dictionary named by VIEWER_PREFERENCES.
        /// </summary>
        public static readonly Name HIDE_TOOLBAR = new Name("HideToolbar");

        public static readonly Name HIDE_MENUBAR = new Name("HideMenubar");

        public static readonly Name HIDE_WINDOW_UI = new Name("HideWindowUI");

        public static readonly Name I = new Name("I");

        public static readonly Name ICCBASED = new Name("ICCBased");

        public static readonly Name INDEXED = new Name("Indexed");

        public static readonly Name INFO = new Name("Info");

        /// <summary>
        /// IMAGEC, IMAGEB and IMAGEI, together with PDF and TEXT, are procedure set names listed
        /// under the PROCSET key.
        /// </summary>
        public static readonly Name IMAGEC = new Name("ImageC");

        public static readonly Name IMAGEB = new Name("ImageB");

        public static readonly Name IMAGEI = new Name("ImageI");

        /// <summary>
        /// The text includes a hyphen that the field name drops. It is the encoding name used with
        /// Type0 fonts next to IDENTITY, CIDTOGIDMAP and DESCENDANTFONTS.
        /// </summary>
        public static readonly Name IDENTITYH = new Name("Identity-H");

        public static readonly Name IDENTITY = new Name("Identity");

        public static readonly Name ID = new Name("ID");

        public static readonly Name IDTREE = new Name("IDTree");

        public static readonly Name KIDS = new Name("Kids");

        public static readonly Name K = new Name("K");

        public static readonly Name KEYWORDS = new Name("Keywords");

        public static readonly Name JAVASCRIPT = new Name("JavaScript");

        public static readonly Name JS = new Name("JS");

        public static readonly Name LENGTH = new Name("Length");

        /// <summary>
        /// LENGTH1, LENGTH2 and LENGTH3 are extra length keys of embedded font file streams. They
        /// are separate from the plain LENGTH of any stream.
        /// </summary>
        public static readonly Name LENGTH1 = new Name("Length1");

        public static readonly Name LENGTH2 = new Name("Length2");

        public static readonly Name LENGTH3 = new Name("Length3");

        public static readonly Name NAME_LZWDECODE = new Name("LZWDecode");

        public static readonly Name LANG = new Name("Lang");

        public static readonly Name LAYOUT = new Name("Layout");

        public static readonly Name LASTCHAR = new Name("LastChar");

        public static readonly Name LAST = new Name("Last");

        public static readonly Name LAUNCH = new Name("Launch");

        public static readonly Name LC = new Name("LC");

        public static readonly Name LJ = new Name("LJ");

        public static readonly Name LINK = new Name("Link");

        /// <summary>
        /// LIMITS, NAMES, NUMS and KIDS are the node keys of name and number trees. KIDS is also
        /// used in the page tree.
        /// </summary>
        public static readonly Name LIMITS = new Name("Limits");

        public static readonly Name MEDIABOX = new Name("MediaBox");

        public static readonly Name METADATA = new Name("Metadata");

        public static readonly Name HEADERS = new Name("Headers");
        
        public static readonly Name TRIM_BOX = new Name("TrimBox");

        public static readonly Name NAME = new Name("Name");

        public static readonly Name NEXT = new Name("Next");

        public static readonly Name NAMES = new Name("Names");

        public static readonly Name NUMS = new Name("Nums");

        public static readonly Name OUTLINES = new Name("Outlines");

        public static readonly Name OUTPUT_INTENT = new Name("OutputIntent");

        public static readonly Name OUTPUT_INTENTS = new Name("OutputIntents");

        public static readonly Name OUTPUT_CONDITION_IDENTIFIER = new Name("OutputConditionIdentifier");

        public static readonly Name OUTPUT_CONDITION = new Name("OutputCondition");

        public static readonly Name ORDERING = new Name("Ordering");

        public static readonly Name O = new Name("O");

        /// <summary>
        /// "Obj" and "OBJR" differ in both case and length. OBJ is a key inside an object reference
        /// dictionary, while OBJR is that dictionary's type.
        /// </summary>
        public static readonly Name OBJ = new Name("Obj");

        public static readonly Name OBJR = new Name("OBJR");

        /// <summary>
        /// In these three fields the field names spell out the meaning, but the text is the short
        /// key. "OP" and "op" differ only in case and are separate keys for stroking and
        /// non-stroking overprint.
        /// </summary>
        public static readonly Name OVERPRINT_STROKING = new Name("OP");

        public static readonly Name OVERPRINT_NON_STROKING = new Name("op");

        public static readonly Name OVERPRINT_MODE = new Name("OPM");

        public static readonly Name OPENACTION = new Name("OpenAction");

        public static readonly Name PARAMS = new Name("Params");

        public static readonly Name PARENT = new Name("Parent");

        public static readonly Name PARENT_TREE = new Name("ParentTree");

        public static readonly Name PATTERN = new Name("Pattern");

        public static readonly Name PATTERN_TYPE = new Name("PatternType");

        public static readonly Name PAINT_TYPE = new Name("PaintType");

        public static readonly Name PAGE = new Name("Page");

        public static readonly Name PG = new Name("Pg");

        public static readonly Name PRODUCER = new Name("Producer");

        public static readonly Name NAME_PAGES = new Name("Pages");

        public static readonly Name PREV = new Name("Prev");

        public static readonly Name PRINT_SCALING = new Name("PrintScaling");

        public static readonly Name PROCSET = new Name("ProcSet");

        public static readonly Name PDF = new Name("PDF");

        public static readonly Name P = new Name("P");

        public static readonly Name PUSHPIN = new Name("PushPin");

        /// <summary>
        /// PAGE_MODE takes a value such as USEOUTLINES, USENONE, USETHUMBS or FULLSCREEN, all
        /// declared further down.
        /// </summary>
        public static readonly Name PAGE_MODE = new Name("PageMode");

        public static readonly Name Q = new Name("Q");

        public static readonly Name RESOURCES = new Name("Resources");

        public static readonly Name ROOT = new Name("Root");

        public static readonly Name ROLE_MAP = new Name("RoleMap");

        public static readonly Name ROWSPAN = new Name("RowSpan");

        public static readonly Name RECT = new Name("Rect");

        public static readonly Name REGISTRY = new Name("Registry");

        public static readonly Name REGISTRY_NAME = new Name("RegistryName");

        public static readonly Name R = new Name("R");

        public static readonly Name RANGE = new Name("Range");

        public static readonly Name SIZE = new Name("Size");

        public static readonly Name NAME_STEMV = new Name("StemV");

        public static readonly Name SUBTYPE = new Name("Subtype");

        public static readonly Name SUBJECT = new Name("Subject");

        public static readonly Name SUPPLEMENT = new Name("Supplement");

        /// <summary>
        /// Two fields in the doc-comment group below, BORDER_STYLE_SOLID and BORDER_SUBTYPE, also
        /// hold "S". They are separate instances with identical text.
        /// </summary>
        public static readonly Name S = new Name("S");

        public static readonly Name SCOPE = new Name("Scope");

        /// <summary>
        /// STRUCT_TREE_ROOT below holds the same "StructTreeRoot" text in a separate instance.
        /// Either field gives the same string.
        /// </summary>
        public static readonly Name STRUCTREEROOT = new Name("StructTreeRoot");
        
        public static readonly Name SA = new Name("SA");

        public static readonly Name SMASK = new Name("SMask");

        public static readonly Name SHADING = new Name("Shading");

        public static readonly Name SHADING_TYPE = new Name("ShadingType");

        public static readonly Name STRUCT_TREE_ROOT = new Name("StructTreeRoot");

        public static readonly Name STRUCT_ELEM = new Name("StructElem");

        public static readonly Name STRUCTPARENT = new Name("StructParent");

        public static readonly Name STRUCTPARENTS = new Name("StructParents");

        public static readonly Name TRUETYPE = new Name("TrueType");

        public static readonly Name T = new Name("T");

        public static readonly Name TAG = new Name("Tag");

        public static readonly Name TABS = new Name("Tabs");

        public static readonly Name TABLE = new Name("Table");

        public static readonly Name TILING_TYPE = new Name("TilingType");

        public static readonly Name TYPE = new Name("Type");

        /// <summary>
        /// TYPE0 names the composite font subtype. Its descendant font uses CIDFONTTYPE2, and the
        /// two are linked through DESCENDANTFONTS.
        /// </summary>
        public static readonly Name TYPE0 = new Name("Type0");

        public static readonly Name TYPE1 = new Name("Type1");

        public static readonly Name TITLE = new Name("Title");

        public static readonly Name TEXT = new Name("Text");

        public static readonly Name TOUNICODE = new Name("ToUnicode");

        public static readonly Name TRAPPED = new Name("Trapped");

        public static readonly Name TRANSPARENCY = new Name("Transparency");

        public static readonly Name USEOUTLINES = new Name("UseOutlines");

        public static readonly Name USENONE = new Name("UseNone");

        public static readonly Name USETHUMBS = new Name("UseThumbs");

        public static readonly Name FULLSCREEN = new Name("FullScreen");

        public static readonly Name FUNCTION = new Name("Function");

        public static readonly Name FUNCTIONS = new Name("Functions");

        public static readonly Name FUNCTION_TYPE = new Name("FunctionType");

        /// <summary>
        /// This is a Name whose text is "False", so it is a name value and not a PDF boolean.
        /// </summary>
        public static readonly Name FALSE = new Name("False");

        public static readonly Name URI = new Name("URI");

        public static readonly Name U = new Name("U");

        public static readonly Name V = new Name("V");

        public static readonly Name VIEWER_PREFERENCES = new Name("ViewerPreferences");

        public static readonly Name VERTICESPERROW = new Name("VerticesPerRow");

        public static readonly Name NAME_WINANSIENCODING = new Name("WinAnsiEncoding");

        public static readonly Name NAME_WIDTH = new Name("Width");

        public static readonly Name WIDTHS = new Name("Widths");

        /// <summary>
        /// BORDER_WIDTH in the doc-comment group also holds "W". It is a separate instance with
        /// identical text.
        /// </summary>
        public static readonly Name W = new Name("W");

        /// <summary>
        /// This holds the same "WinAnsiEncoding" text as NAME_WINANSIENCODING above.
        /// </summary>
        public static readonly Name WINANSIENCODING = new Name("WinAnsiEncoding");

        public static readonly Name NAME_XOBJECT = new Name("XObject");
        /// <summary>
        /// XYZ is a destination kind, along with FIT. It is placed in a destination array, not used
        /// as a dictionary key.
        /// </summary>
        public static readonly Name XYZ = new Name("XYZ");
        /// <summary>
        /// This holds the same "XObject" text as NAME_XOBJECT just above.
        /// </summary>
        public static readonly Name XOBJECT = new Name("XObject");
        public static readonly Name XML = new Name("XML");
        public static readonly Name XUID = new Name("XUID");
        /// <summary>
        /// XSTEP pairs with YSTEP at the end of the class. Together they give the horizontal and
        /// vertical spacing of a tiling pattern cell.
        /// </summary>
        public static readonly Name XSTEP = new Name("XStep");
        public static readonly Name INTERPOLATE = new Name("Interpolate");
        public static readonly Name ACROFORM = new Name("AcroForm");
        public static readonly Name AS = new Name("AS");
        public static readonly Name FIELDS = new Name("Fields");
        public static readonly Name FILEATTACHMENT = new Name("FileAttachment");
        public static readonly Name NEED_APPEARANCES = new Name("NeedAppearances");
        public static readonly Name SIG_FLAGS = new Name("SigFlags");
        public static readonly Name SIG = new Name("Sig");
        /// <summary>
        /// FT is the field type key of a form field. FT_TEXTBOX, FT_BUTTON and FT_CHOICE are its
        /// values, and their text is the short codes "Tx", "Btn" and "Ch".
        /// </summary>
        public static readonly Name FT = new Name("FT");
        public static readonly Name FT_TEXTBOX = new Name("Tx");
        public static readonly Name FT_BUTTON = new Name("Btn");
        public static readonly Name FT_CHOICE = new Name("Ch");
        /// <summary>
        /// DR holds default resources, and DA holds a default appearance string. Both can appear on
        /// the form dictionary named by ACROFORM as well as on individual fields.
        /// </summary>
        public static readonly Name DR = new Name("DR");
        public static readonly Name DA = new Name("DA");

        public static readonly Name DOMAIN = new Name("Domain");

        public static readonly Name MAXLEN = new Name("MaxLen");

        public static readonly Name MASK = new Name("Mask");

        public static readonly Name MATRIX = new Name("Matrix");

        public static readonly Name MARKED = new Name("Marked");

        public static readonly Name MCR = new Name("MCR");

        /// <summary>
        /// MCID, MCR and MARKINFO, along with STRUCT_ELEM, PARENT_TREE and ROLE_MAP, are the
        /// tagged-structure keys and types.
        /// </summary>
        public static readonly Name MCID = new Name("MCID");

        public static readonly Name MARKINFO = new Name("MarkInfo");

        public static readonly Name MODIFICATION_DATE = new Name("ModDate");

        public static readonly Name AP = new Name("AP");

        /// <summary>
        /// N is the normal appearance entry inside the AP dictionary. Under the same AP dictionary,
        /// AS selects an appearance state such as CHECKBOX_ON or CHECKBOX_OFF.
        /// </summary>
        public static readonly Name N = new Name("N");

        public static readonly Name NONE = new Name("None");

        public static readonly Name WIDGET = new Name("Widget");

        /// <summary>
        /// MK holds widget appearance characteristics. BC and BG are its border colour and
        /// background colour keys.
        /// </summary>
        public static readonly Name MK = new Name("MK");

        public static readonly Name BC = new Name("BC");

        public static readonly Name BASE = new Name("Base");

        public static readonly Name BACKGROUND = new Name("Background");

        public static readonly Name BG = new Name("BG");

        public static readonly Name BITS_PER_SAMPLE = new Name("BitsPerSample");

        public static readonly Name BITS_PER_COORDINATE = new Name("BitsPerCoordinate");

        public static readonly Name BITS_PER_COMPONENT = new Name("BitsPerComponent");

        public static readonly Name BITS_PER_FLAG = new Name("BitsPerFlag");

        public static readonly Name EMBEDDEDFILE = new Name("EmbeddedFile");

        public static readonly Name EMBEDDEDFILES = new Name("EmbeddedFiles");

        /// <summary>
        /// BORDER_STYLE in the doc-comment group below also holds "BS". It is a separate instance
        /// with identical text.
        /// </summary>
        public static readonly Name BS = new Name("BS");

        /// <summary>
        /// F and UF are file specification keys, with UF being the Unicode file name. EF maps the
        /// specification to EMBEDDEDFILE streams.
        /// </summary>
        public static readonly Name F = new Name("F");

        public static readonly Name UF = new Name("UF");

        public static readonly Name TU = new Name("TU");
        
        /** a name key */
        public static readonly Name FF = new Name("Ff");
        /** a name key */
        public static readonly Name CHECKBOX_ON = new Name("Yes");
        /** a name key */
        public static readonly Name CHECKBOX_OFF = new Name("Off");
        /** a name key */
        public static readonly Name SUBMITFORM = new Name("SubmitForm");
        /** a name key */
        public static readonly Name RESETFORM = new Name("ResetForm");
        /** a name key */
        public static readonly Name URL = new Name("URL");
        /** a name key */
        public static readonly Name FS = new Name("FS");
        /** a name key */
        public static readonly Name OPT = new Name("Opt");
        /** a name key */
        public static readonly Name BORDER_STYLE = new Name("BS");
        /** a name key */
        public static readonly Name BORDER_STYLE_SOLID = new Name("S");
        /** a name key */
        public static readonly Name BORDER_SUBTYPE = new Name("S");
        /** a name key */
        public static readonly Name BORDER_WIDTH = new Name("W");

        /// <summary>
        /// DV is the default value key of a form field. It complements V, which holds the current
        /// value.
        /// </summary>
        public static readonly Name DV = new Name("DV");

        public static readonly Name COLUMNS = new Name("Columns");

        /// <summary>
        /// PREDICTOR, COLUMNS and COLORS are decode parameters. They are written under DECODEPARMS
        /// for the filter named by FILTER.
        /// </summary>
        public static readonly Name PREDICTOR = new Name("Predictor");

        public static readonly Name COLORS = new Name("Colors");

        /// <summary>
        /// This field's text is all upper case. Because names compare by their exact characters, it
        /// is distinct from any mixed-case spelling.
        /// </summary>
        public static readonly Name ORDER = new Name("ORDER");

        /// <summary>
        /// YSTEP pairs with XSTEP above as the cell spacing of a tiling pattern. It sits next to
        /// PATTERN_TYPE, PAINT_TYPE and TILING_TYPE.
        /// </summary>
        public static readonly Name YSTEP = new Name("YStep");
    }
}
