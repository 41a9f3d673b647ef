/*
 * Carries the state of one rendering run and is the byte writer through which PDF syntax reaches
 * the output. Writes go to a current stream, and the count of bytes written to it is tracked
 * alongside; pushStream and PopStream nest streams, while openObject, startMap, startStream and
 * their closers frame objects. The Potentially methods pass strings and stream data through the
 * encryptor when one is set. Around that writer sit shared registries: fonts addressed by integer
 * handle, images and their XObjects, page spans and number formats per id, marker occurrences,
 * index entries, change-bar generations, footnotes and floats per flow routing, and the structure
 * stack and TH header records used for tagged output. The full constructor wires in the document,
 * object numberer, encryptor, assembler and font services; the parameterless one leaves them
 * unset.
 */
using ibex4.bidi;
using ibex4.collections;
using ibex4.constants;
using ibex4.creation;
using ibex4.destinations;
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.fonts;
using ibex4.destinations.pdf.primitives;
using ibex4.exceptions;
using ibex4.fonts;
using ibex4.fontdatabase;
using ibex4.formatters;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.hyperobjects;
using ibex4.imageloaders;
using ibex4.indexing;
using ibex4.interfaces;
using ibex4.intermediateformat;
using ibex4.layout;
using ibex4.logical;
using ibex4.logging;
using ibex4.pathcomponents;
using ibex4.properties;
using ibex4.properties.shorthand;
using ibex4.reading.ps;
using ibex4.regions;
using ibex4.regularex;
using ibex4.stackers;
using ibex4.utils;
using ibex4.utils.helpers;
using ibex4.utils.security;
using ibex4.utils.spaceresolvers;
using ibex4.visitors;
using ibex4.xml;
using ibex4.zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ibex4.renderer {

  /// <summary>Represents the current state of rendering. Added to a log object, file stream</summary>
  class FRenderingContext : IChecker {
    public FHarfbuzzHelper HarfbuzzHelper;
    public bool bHaveStartedRenderingDeferredLines;
    public bool bDisposing;
    public FPreRenderCollectIndexEntriesVisitor PreRenderCollectIndexEntriesVisitor;
    /// <summary>
    /// Read by getLogicalPageNumberFromPhysical, which falls back to logical page 0 for a physical
    /// page with no entry; nothing in this class adds entries, so callers fill it directly through
    /// this public field.
    /// </summary>
    public ExtendedMap<FPhysicalPageNum, FLogicalPageNum> PhysicalPageNumToLogicalPageNumber;
    public Dictionary<int, FPDFObjectNum> HyperlinkObjectNumberToPDFObjectNumber;
    public Dictionary<int, string> HyperlinkObjectNumberToAltText;
    /// <summary>
    /// Next numeric id handed out by AllocateNextTHID; it starts at 10001 in both constructors and
    /// only ever increases, so the first id issued is the string 10001 and the next 10002.
    /// </summary>
    private int THIDKey;
    /// <summary>
    /// Maps each id string issued by AllocateNextTHID to the PDF object number it was allocated
    /// for; GetIDTreeMap exposes this live dictionary, not a copy.
    /// </summary>
    private Dictionary<string, FPDFObjectNum> IDTreeMap;
    private Dictionary<string, string> RoleMap;
    public FStructTreeRoot StructRootTree;
    /// <summary>
    /// Open structure elements, innermost on top. The full constructor pushes StructRootTree first,
    /// so with balanced push and pop calls the root stays at the bottom; the parameterless
    /// constructor leaves the stack empty.
    /// </summary>
    private Stack<IStructureStackable> StructureElementStack;
    /// <summary>
    /// Filled by GetNextFootnoteSequence only when it is given a non-null id, and read back by
    /// GetIdForFootnoteNumber, which yields an empty string for numbers that have no id.
    /// </summary>
    public ExtendedMap<int, string> footnoteNumberToId;
    public bool LayoutHasFailed;
    public long ImageNumberCounter;
    public long DeferredLineCounter;
    public EProducerSource ProducerSource;
    /// <summary>
    /// Starts at 1 and is pre-incremented by getNextObjectNumber, so the first number that method
    /// returns is 2; getLastAllocatedObjectNumber reads it without changing it.
    /// </summary>
    private int _object_counter;
    private StringBuilder _diagnostics;
    private ExtendedMap<string, object> _embedded_file_id_to_object_number_map;
    private ExtendedMap<object, object> _font_callback_identifiers;
    private int _block_elements_written;
    private PathComponentFactory _path_component_factory;
    private FloatHelper _float_helper_instance;
    private bool _markers_are_used;
    private Deflater _deflater;
    private RegexWrapperFactory _regex_wrapper_factory;
    private ExtendedMap<object, object> _custom_numbers;
    private bool _in_final_bidi_processing;
    private bool _using_40_bit_enryptor;
    /// <summary>
    /// A font handle is simply the index of a font in this list. getFontHandle appends unseen fonts
    /// and nothing removes any, so a handle stays valid for the life of the context and getFont can
    /// turn it back into the font.
    /// </summary>
    private List<ILogicalFont> FontsIndexedByHandle;
    public bool bTitleExistsInMetadata;
    public string TitleFromMetadata;
    private bool _author_loaded_from_metadata;
    private bool _subject_loaded_from_metadata;
    private bool _keywords_loaded_from_metadata;
    private DateTime _creation_date_time;
    private bool _using_default_color_profile;
    private FPDFObjectNum _colorspace_main_object_number;
    private FPDFObjectNum _colorspace_stream_object_number;
    private HyperObjectsOverflowChecker _checker;
    private FormattingResult _last_formatting_result;
    private IProgressCallback _progress_callback;
    private IPageNumberFormatCallback _page_number_format_callback;
    private IFontCallback _font_callback;
    private ITemporaryFileManager _temporary_file_manager;
    private bool _bidi_processing_or_shaping_required;
    private bool m_bidi_characters_in_document;
    private int _change_bar_generation_sequence;
    /// <summary>
    /// History of change-bar sets. Every begin or end pushes a new generation that is a modified
    /// copy of the last one, so earlier generations stay as they were and can still be found by
    /// number through getChangeBarGeneration.
    /// </summary>
    private ExtendedList<object> _change_bar_generations;
    private int _pageSequenceCounter;
    private ExtendedMap<int, ExtendedList<TableFragment>> m_fragmentsByTableIdMap;
    private ExtendedMap<object, object> _badImagePaths;
    private IbexSettings _settings;
    private int m_footnoteNumberSequence;
    private bool _floatsUsed;
    private JavascriptCodeBlock _javascriptCodeBlock;
    private IWebProxy _proxy;
    private ExtendedMap<object, object> _namespace_mappings;
    private ExtendedMap<object, object> _foNamespacePrefixes;
    private ExtendedMap<object, object> _ibexNamespacePrefixes;
    private int _elementCount;
    private FlowRouting _currentFlowRouting;
    private PendingFootnoteMap _pendingFootnotesMap;
    private ExtendedMap<FlowRouting, ExtendedList<FOFloat_Before>> m_pending_before_floats_map;
    private PendingBlockMap _pendingBlockMap;
    private IntermediateFormatHeader _currentPageSequenceHeader;
    private FOPageSequence _currentPageSequence;
    private FOLayoutMasterSet _layoutMasterSet;
    private Declarations _declarations;
    private JavascriptNode _js;
    private ExtendedList<object> _embedded_files;
    private PropertiesNode _propertiesNode;
    private PDF_X_Node _pdfxNode;
    private FPDFANode _pdfaNode;
    public FPDFUANode PDFUANode;
    private FOBookmarkTree _bookmarkTree;
    private SecurityNode _securityNode;
    private ViewerPreferencesNode _viewerPreferencesNode;
    private FIntermediateFormat _inter;
    private NewFactory _factory;
    private ExtendedList<object> _imageList;
    private ExtendedMap<object, object> _credentials;
    private ExtendedMap<object, object> _runParameters;
    protected ExtendedMap<object, object> _logical_image_to_xobject_image_or_transparency_group;
    protected ExtendedMap<object, object> _logicalToPhysicalFontMap;
    private ExtendedMap<string, List<AbstractIndexingObject>> Index;
    private ExtendedList<object> _wrapperList;
    private ExtendedList<object> _wordList;
    private InlineSpaceResolver2 _inlineSpaceResolver2;
    private VerticalAlignmentHelperForFOBlock _verticalAlignmentHelperForFOBlock;
    private VerticalAlignmentHelperForBlockWithBlockLevelChildren _verticalAlignmentHelperForBlockWithBlockLevelChildren;
    private VerticalAlignmentHelperForSubRegion _verticalAlignmentHelperForSubRegion;
    private EOutputType OutputType;
    public FPDFXInfo PDFXInfo;
    public FPDFAInfo PDFAInfo;
    private ShorthandExpanderCache _expanderCache;
    private ShapingWrapper _shapingWrapper;
    private AbstractLineStacker m_line_stacker_MaxHeight;
    private AbstractLineStacker m_line_stacker_LineHeight;
    private AbstractLineStacker m_line_stacker_FontHeight;
    private Justifier _justifier;
    private FontParser _fontParser;
    private BidiTypeResolver _bidiTypeResolver;
    private ExtendedMap<object, object> _colorProfiles;
    /// <summary>
    /// Keyed by marker-class-name; each value is an ExtendedList of Occurrence records in the order
    /// addMarkerOccurrence was called, and the retrieve-position helpers take first and last
    /// entries from that order.
    /// </summary>
    private ExtendedMap<object, object> _markers;
    public const int DEFAULT_BUFFER_SIZE = 4096;
    private bool _inAdvance;
    private FLogicalPage _currentPage;
    /// <summary>
    /// Together with IDToLastPageObjectIsOn this records the page span of every id passed to
    /// SaveId; both maps gain a key in the same call, so a key in one is present in the other.
    /// </summary>
    private ExtendedMap<string, FLogicalPageNum> IDToFirstPageObjectIsOn;
    private ExtendedMap<string, FLogicalPageNum> IDToLastPageObjectIsOn;
    private ExtendedMap<string, long> IDToContainingPageSequenceObjectNumber;
    /// <summary>
    /// Page-number format per page-sequence object number; recordNumberFormatForPageSequence keeps
    /// the first format recorded for a sequence and ignores later ones.
    /// </summary>
    private ExtendedMap<long, string> m_pageSeqObjectIDToFormat;
    private FFontFactory mFontFactory;
    /// <summary>
    /// Static counter shared by all instances; each constructor copies it into _id and then
    /// increments it, giving contexts built one after another consecutive ids.
    /// </summary>
    private static long _sId;
    /// <summary>
    /// _streamStack and _offsetStack move in lockstep: pushStream pushes to both and PopStream pops
    /// both, so a saved stream and its byte offset are always restored as a pair.
    /// </summary>
    private Stack _streamStack;
    private Stack _offsetStack;
    /// <summary>
    /// Count of bytes written to _current_stream since it became current. Every write helper adds
    /// the number of bytes it wrote, and getOffset returns it; writing to the stream without
    /// updating this value would make every later offset wrong.
    /// </summary>
    private long _current_offset;
    private Stream _current_stream;
    private EncryptorBase _encryptor;
    private ObjectNumberer _objectNumberer;
    private DocumentBase _document;
    public FCatalog Catalog;
    private Assembler _assembler;
    private Destination_PDF _destination;
    private long _id;
    internal FontFinder m_fontFinder;
    private PDFSignatureField _sig;
    /// <summary>
    /// Zero means the fallback font has not been looked up yet; see getFallbackFontHandle.
    /// </summary>
    private int m_fallbackFontHandle;
    /// <summary>
    /// Hyperlink numbers whose alt text has already been written, queried by
    /// FirstTimeWritingHyperlinkAltText and filled by RememberFirstTimeWritingHyperlinkAltText.
    /// </summary>
    private HashSet<int> WrittenHyperlinks;
    /// <summary>
    /// Per-table record of header cells for tagged output, nested as table header object number,
    /// then row number, then the cells of that row with their column span and TH id.
    /// </summary>
    private FTHDetails THDetails;

    /// <summary>
    /// Initialises the same collections and counters as the full constructor but sets no document,
    /// object numberer, encryptor, assembler, font factory or font finder, does not push the
    /// structure root, and leaves the NewFactory and line stackers null; it uses a fresh
    /// IbexSettings. Methods that reach those members, such as terminate or getFallbackFontHandle,
    /// need the full constructor.
    /// </summary>
    public FRenderingContext() {
      PhysicalPageNumToLogicalPageNumber = new();
      HyperlinkObjectNumberToPDFObjectNumber = new();
      HyperlinkObjectNumberToAltText = new();
      THIDKey = 10001;
      IDTreeMap = new Dictionary<string, FPDFObjectNum>();
      RoleMap = new Dictionary<string, string>();
      StructRootTree = new FStructTreeRoot("en-US");
      StructureElementStack = new Stack<IStructureStackable>();
      footnoteNumberToId = new();
      // ImageNumberCounter and DeferredLineCounter both start at 100; they are public and advanced
      // by callers, not by any method of this class.
      ImageNumberCounter = 100;
      DeferredLineCounter = 100;
      ProducerSource = EProducerSource.Default;
      _object_counter = 1;
      _diagnostics = new StringBuilder();
      _embedded_file_id_to_object_number_map = new();
      _font_callback_identifiers = new();
      _path_component_factory = new PathComponentFactory();
      _float_helper_instance = new FloatHelper();
      _deflater = new Deflater();
      _regex_wrapper_factory = new RegexWrapperFactory();
      _using_40_bit_enryptor = true;
      FontsIndexedByHandle = new List<ILogicalFont>();
      TitleFromMetadata = "";
      _temporary_file_manager = new DefaultTemporaryFileManager();
      _change_bar_generations = new ExtendedList<object>();
      _badImagePaths = new ExtendedMap<object, object>();
      // The first footnote number GetNextFootnoteSequence hands out is 101.
      m_footnoteNumberSequence = 101;
      _namespace_mappings = new ExtendedMap<object, object>();
      _foNamespacePrefixes = new ExtendedMap<object, object>();
      _ibexNamespacePrefixes = new ExtendedMap<object, object>();
      _pendingFootnotesMap = new();
      m_pending_before_floats_map = new ExtendedMap<FlowRouting, ExtendedList<FOFloat_Before>>();
      _pendingBlockMap = new PendingBlockMap();
      _embedded_files = new ExtendedList<object>();
      _inter = new FIntermediateFormat();
      _imageList = new ExtendedList<object>();
      _runParameters = new ExtendedMap<object, object>();
      _logical_image_to_xobject_image_or_transparency_group = new();
      _logicalToPhysicalFontMap = new();
      Index = new();
      _wrapperList = new ExtendedList<object>();
      _wordList = new ExtendedList<object>();
      _inlineSpaceResolver2 = new InlineSpaceResolver2();
      _verticalAlignmentHelperForFOBlock = new VerticalAlignmentHelperForFOBlock();
      _verticalAlignmentHelperForBlockWithBlockLevelChildren = new VerticalAlignmentHelperForBlockWithBlockLevelChildren();
      _verticalAlignmentHelperForSubRegion = new VerticalAlignmentHelperForSubRegion();
      PDFXInfo = new FPDFXInfo();
      PDFAInfo = new FPDFAInfo();
      _expanderCache = new ShorthandExpanderCache();
      _shapingWrapper = new ShapingWrapper();
      _justifier = new Justifier();
      _fontParser = new FontParser();
      _bidiTypeResolver = new BidiTypeResolver();
      _colorProfiles = new ExtendedMap<object, object>();
      _markers = new ExtendedMap<object, object>();
      IDToFirstPageObjectIsOn = new();
      IDToLastPageObjectIsOn = new();
      IDToContainingPageSequenceObjectNumber = new();
      m_pageSeqObjectIDToFormat = new();
      _streamStack = new Stack();
      _offsetStack = new Stack();
      _id = _sId++;
      WrittenHyperlinks = new HashSet<int>();
      THDetails = new FTHDetails();
      _settings = new IbexSettings();
      HarfbuzzHelper = new FHarfbuzzHelper(this);
    }

    /// <summary>Rendering context constructor, containing an Internal stream, variables
    /// and an object numberer.</summary>
    public FRenderingContext(ObjectNumberer on, DocumentBase doc, EncryptorBase enc, Assembler assembler,
      FFontFactory fontfact, FontFinder finder) {
      // Repeats the field setup of the parameterless constructor and then wires in the
      // collaborators. doc must not be null because its Settings are read below. NewFactory and
      // the three line stackers receive this context last, after the document, font factory and
      // settings have been assigned.
      PhysicalPageNumToLogicalPageNumber = new();
      HyperlinkObjectNumberToPDFObjectNumber = new();
      HyperlinkObjectNumberToAltText = new();
      THIDKey = 10001;
      IDTreeMap = new Dictionary<string, FPDFObjectNum>();
      RoleMap = new Dictionary<string, string>();
      StructRootTree = new FStructTreeRoot("en-US");
      StructureElementStack = new Stack<IStructureStackable>();
      footnoteNumberToId = new();
      ImageNumberCounter = 100;
      DeferredLineCounter = 100;
      ProducerSource = EProducerSource.Default;
      _object_counter = 1;
      _diagnostics = new StringBuilder();
      _embedded_file_id_to_object_number_map = new();
      _font_callback_identifiers = new();
      _path_component_factory = new PathComponentFactory();
      _float_helper_instance = new FloatHelper();
      _deflater = new Deflater();
      _regex_wrapper_factory = new RegexWrapperFactory();
      _using_40_bit_enryptor = true;
      FontsIndexedByHandle = new List<ILogicalFont>();
      TitleFromMetadata = "";
      _temporary_file_manager = new DefaultTemporaryFileManager();
      _change_bar_generations = new ExtendedList<object>();
      _badImagePaths = new ExtendedMap<object, object>();
      m_footnoteNumberSequence = 101;
      _namespace_mappings = new ExtendedMap<object, object>();
      _foNamespacePrefixes = new ExtendedMap<object, object>();
      _ibexNamespacePrefixes = new ExtendedMap<object, object>();
      _pendingFootnotesMap = new();
      m_pending_before_floats_map = new ExtendedMap<FlowRouting, ExtendedList<FOFloat_Before>>();
      _pendingBlockMap = new PendingBlockMap();
      _embedded_files = new ExtendedList<object>();
      _inter = new FIntermediateFormat();
      _imageList = new ExtendedList<object>();
      _runParameters = new ExtendedMap<object, object>();
      _logical_image_to_xobject_image_or_transparency_group = new();
      _logicalToPhysicalFontMap = new();
      Index = new();
      _wrapperList = new ExtendedList<object>();
      _wordList = new ExtendedList<object>();
      _inlineSpaceResolver2 = new InlineSpaceResolver2();
      _verticalAlignmentHelperForFOBlock = new VerticalAlignmentHelperForFOBlock();
      _verticalAlignmentHelperForBlockWithBlockLevelChildren = new VerticalAlignmentHelperForBlockWithBlockLevelChildren();
      _verticalAlignmentHelperForSubRegion = new VerticalAlignmentHelperForSubRegion();
      PDFXInfo = new FPDFXInfo();
      PDFAInfo = new FPDFAInfo();
      _expanderCache = new ShorthandExpanderCache();
      _shapingWrapper = new ShapingWrapper();
      _justifier = new Justifier();
      _fontParser = new FontParser();
      _bidiTypeResolver = new BidiTypeResolver();
      _colorProfiles = new ExtendedMap<object, object>();
      _markers = new ExtendedMap<object, object>();
      IDToFirstPageObjectIsOn = new();
      IDToLastPageObjectIsOn = new();
      IDToContainingPageSequenceObjectNumber = new();
      m_pageSeqObjectIDToFormat = new();
      _streamStack = new Stack();
      _offsetStack = new Stack();
      _id = _sId++;
      WrittenHyperlinks = new HashSet<int>();
      THDetails = new FTHDetails();
      HarfbuzzHelper = new FHarfbuzzHelper(this);
      // The root goes to the bottom of the stack, so TopOfStructureElementStackIs answers true for
      // Document until a child element is pushed.
      StructureElementStack.Push(StructRootTree);
      PreRenderCollectIndexEntriesVisitor = new FPreRenderCollectIndexEntriesVisitor(this);
      m_fontFinder = finder;
      // The creation time is captured once here; getCreationDateTime returns it unless the
      // settings carry an override.
      _creation_date_time = DateTime.Now;
      setObjectNumberer(on);
      setEncryptor(enc);
      _assembler = assembler;
      _document = doc;
      mFontFactory = fontfact;
      // Settings come from the document, so the Settings property reflects doc.Settings until
      // setSettings replaces it.
      _settings = doc.Settings;
      _factory = new NewFactory(this);
      m_line_stacker_MaxHeight = new LineStackerMaxHeight(this);
      m_line_stacker_FontHeight = new LineStackerFontHeight(this);
      m_line_stacker_LineHeight = new LineStackerLineHeight(this);
    }

    /// <summary>
    /// Redirects all following writes to new_stream and restarts the offset at zero, saving the
    /// previous stream and offset. Each call must be matched by PopStream; for example writing 40
    /// bytes, pushing, writing 10, then popping leaves getOffset at 40 again. Returns this for
    /// chaining.
    /// </summary>
    public FRenderingContext pushStream(Stream new_stream) {
      _streamStack.Push(_current_stream);
      _offsetStack.Push(_current_offset);
      _current_stream = new_stream;
      _current_offset = 0;
      return this;
    }

    /// <summary>
    /// Restores the stream and offset saved by the most recent pushStream; popping with nothing
    /// pushed makes System.Collections.Stack throw InvalidOperationException.
    /// </summary>
    public void PopStream() {
      _current_stream = (Stream) _streamStack.Pop();
      _current_offset = (long) _offsetStack.Pop();
    }

    public ObjectNumberer getObjectNumberer() { return _objectNumberer; }

    /// <summary>
    /// Replaces the current stream without touching the saved stack and resets the offset, so
    /// offsets count from the start of this stream.
    /// </summary>
    public virtual void setDestinationStream(Stream stream) {
      _current_stream = stream;
      _current_offset = 0;
    }

    public void initialiseRenderer() {
      getDocument().initialiseRenderer();
    }

    public FRenderingContext setDestination(Destination_PDF file) {
      _destination = file;
      return this;
    }

    /// <summary>
    /// Once an encryptor is set, writePotentiallyEncryptedString, writeStreamPotentiallyEncrypted
    /// and the Unicode string writer encrypt their output; setting null returns them to plain
    /// output. The plain write overloads never encrypt.
    /// </summary>
    public EncryptorBase setEncryptor(EncryptorBase encryptor) {
      _encryptor = encryptor;
      return _encryptor;
    }

    private void setObjectNumberer(ObjectNumberer a) { _objectNumberer = a; }

    /// <summary>write a string (use this for all internal writes)</summary>
    /// <returns>this</returns>
    public FRenderingContext write(StringBuilder buff) {
      // Converts the text with ByteHelper and writes the bytes, adding the byte count, not the
      // character count, to the offset.
      byte[] b = ByteHelper.getBytes(buff.ToString());
      _current_stream.Write(b, 0, b.Length);
      _current_offset += b.Length;
      return this;
    }

    /// <summary>write an int (use this for all internal writes)</summary>
    /// <returns>this</returns>
    public FRenderingContext write(int i) {
      // ByteHelper.write returns the number of bytes it wrote, which keeps the offset in step for
      // the numeric overloads.
      _current_offset += ByteHelper.write(_current_stream, i);
      return this;
    }

    /// <summary>write a string (use this for all internal writes)</summary>
    /// <returns>this</returns>
    public FRenderingContext write(String str) {
      byte[] b = ByteHelper.getBytes(str);
      _current_stream.Write(b, 0, b.Length);
      _current_offset += b.Length;
      return this;
    }

    /// <summary>write a byte stream (use this for all internal writes)</summary>
    /// <returns>this</returns>
    public FRenderingContext write(byte[] b) {
      _current_stream.Write(b, 0, b.Length);
      _current_offset += b.Length;
      return this;
    }

    /// <summary>write a long (use this for all internal writes)</summary>
    /// <returns>this</returns>
    public FRenderingContext write(long n) {
      _current_offset += ByteHelper.write(_current_stream, n);
      return this;
    }

    /// <summary>write a float (use this for all internal writes)</summary>
    /// <returns>this</returns>
    public FRenderingContext write(float n) {
      _current_offset += ByteHelper.write(_current_stream, n);
      return this;
    }

    /// <summary>write a float (use this for all internal writes)</summary>
    /// <returns>this</returns>
    public FRenderingContext write(float n, int decimals) {
      // Math.Round works on the value widened to double and the result is narrowed back to float;
      // for example 3.14159 with decimals 2 becomes 3.14 before it is written.
      n = (float) Math.Round(n, decimals);
      _current_offset += ByteHelper.write(_current_stream, n);
      return this;
    }

    /// <summary>
    /// Writes the shared space bytes straight to the stream, with the same offset bookkeeping as
    /// the write overloads.
    /// </summary>
    public void space() {
      _current_stream.Write(ColorIndependentCodes.SPACE_BYTES, 0, ColorIndependentCodes.SPACE_BYTES.Length);
      _current_offset += ColorIndependentCodes.SPACE_BYTES.Length;
    }

    public void cr() {
      _current_stream.Write(Bytes.CR, 0, Bytes.CR.Length);
      _current_offset += Bytes.CR.Length;
    }

    /// <summary>Returns a stream of bytes obtained from the Internal Stream</summary>
    /// <returns>byte[]</returns>
    public byte[] toArray() {
      // Only a MemoryStream can hand back its contents; for any other current stream the result is
      // an empty array, not null.
      if (_current_stream is MemoryStream) {
        return ((MemoryStream) _current_stream).ToArray();
      }
      return new byte[0];
    }

    /// <summary>terminate the rendering process. For meaning of terminate see
    /// ibex4.interfaces.IDocument</summary>
    public virtual void terminate() {
      // Renders the document into the current stream first and flushes afterwards, so anything the
      // stream buffers reaches its target only once rendering has finished.
      _document.render();
      _current_stream.Flush(); // if there's a root stream into which we've been
      // copying, then flush it.
    }

    /// <summary>Returns the bytes as an upper case hex string</summary>
    /// <returns>String</returns>
    public static string toUnicode(byte[] source) {
      // Produces hexadecimal text: each byte becomes two upper-case hex digits, padded with a
      // leading zero when Convert gives one digit. For example bytes 0x0A and 0xFF give 0A and FF,
      // making 0AFF; an empty array gives an empty string.
      StringBuilder buff = new StringBuilder();
      for (int _i = 0; _i < source.Length; _i++) {
        string tmp = Convert.ToString(source[_i], 16);
        if (tmp.Length < 2) {
          buff.Append("0");
        }
        buff.Append(tmp.ToUpper());
      }
      return buff.ToString();
    }

    /// <param name="obj">Object</param>
    /// <param name="buff">Buffer</param>
    public void writePotentiallyEncryptedString(PDFObject obj, StringBuilder buff) {
      writePotentiallyEncryptedString(obj, buff.ToString());
    }

    /// <summary>
    /// With an encryptor the bytes are encrypted for obj and written as a hex string between angle
    /// brackets, since encrypted bytes are arbitrary binary; without one the raw bytes go between
    /// round brackets as a literal string.
    /// </summary>
    public void writePotentiallyEncryptedString(PDFObject obj, string str) {
      byte[] strm = ByteHelper.getBytes(str);
      if (_encryptor != null) {
        strm = _encryptor.encryptStream(obj, strm);
        write(Bytes.OPEN_ANGLE);
        write(toUnicode(strm));
        write(Bytes.CLOSE_ANGLE);
      } else {
        write(Bytes.OPEN_ROUND);
        _current_stream.Write(strm, 0, strm.Length);
        _current_offset += strm.Length;
        write(Bytes.CLOSE_ROUND);
      }

    }

    public DocumentBase getDocument() {
      return _document;
    }

    /// <summary>
    /// Object numbers here come from the ObjectNumberer, which is separate from the plain int
    /// counter behind getNextObjectNumber.
    /// </summary>
    public FPDFObjectNum getNext() {
      return _objectNumberer.getNext();
    }

    public FCatalog getCatalog() {
      return Catalog;
    }

    public void setCatalog(FCatalog value) {
      Catalog = value;
    }

    public EncryptorBase getEncryptor() { return _encryptor; }

    /// <summary>
    /// Encrypts the whole block for obj when an encryptor is set and writes the result as it is,
    /// with no stream keywords; callers frame it with startStream and endStream.
    /// </summary>
    public void writeStreamPotentiallyEncrypted(PDFObject obj, byte[] bytes) {
      if (_encryptor != null) {
        bytes = _encryptor.encryptStream(obj, bytes);
      }

      _current_stream.Write(bytes, 0, bytes.Length);
      _current_offset += bytes.Length;
    }

    /// <summary>
    /// startStream and endStream bracket stream data; the newline before endstream puts the keyword
    /// on its own line after the data.
    /// </summary>
    public void startStream() {
      write("stream\n");
    }

    public void endStream() {
      write("\nendstream\n");
    }

    public void openObject(FPDFObjectNum number) {
      openObject(number, 0);
    }

    /// <summary>
    /// Writes the indirect object header. Number 12 with generation 0 gives 12 0 obj, and with
    /// generation 3 gives 12 3 obj; each call is closed by closeObject.
    /// </summary>
    public void openObject(FPDFObjectNum number, int generation) {
      StringBuilder buff = new StringBuilder();
      buff.Append(number.Value);
      if (generation == 0) {
        buff.Append(" 0 obj\n");
      } else {
        buff.Append(" ").Append(generation).Append(" obj\n");
      }
      write(buff);
    }

    public void closeObject() {
      write("endobj\n");
    }

    public void startMap() {
      write(Bytes.MAP);
    }

    public void endMap() {
      write(Bytes.END_MAP);
    }

    public void openSquare() {
      _current_stream.Write(Bytes.OPEN_SQ, 0, Bytes.OPEN_SQ.Length);
      _current_offset += Bytes.OPEN_SQ.Length;
    }

    public void closeSquare() {
      _current_stream.Write(Bytes.CLOSE_SQ, 0, Bytes.CLOSE_SQ.Length);
      _current_offset += Bytes.CLOSE_SQ.Length;
    }

    public Assembler getAssembler() { return _assembler; }

    /// <summary>
    /// Byte offset within the current stream only; after pushStream it counts from zero in the
    /// pushed stream.
    /// </summary>
    public long getOffset() { return _current_offset; }

    /// <summary>Constructs a list of images (for TIFF) or a single image.</summary>
    public ExtendedList<LogicalImage> getImage(string url, ObjectWithAttributes containing_fo,
      int dpi, ExtendedMap<string, string> raw_attributes) {
      if (url == null) {
        return null; // nothing if there is no image
      }
      // explore the options
      int page = 1; // default to the first page
      // The ibex:page attribute picks the page of a multi-page image; a value that fails to parse
      // is logged and page 1 is kept.
      if (raw_attributes != null && raw_attributes.ContainsKey("ibex:page")) {
        try {
          page = IntHelper.intFromString(raw_attributes["ibex:page"]);
        } catch (Exception) {
          Logger.getLogger()
            .warning("exception getting page number from ibex:page=\"" +
                     raw_attributes["ibex:page"] + "\"");
        }
      }
      // The cache key and logical name is the url plus -page- and the page number, so chart.tif
      // with page 2 becomes chart.tif-page-2 and different pages of one file are stored as
      // separate images.
      StringBuilder page_suffixed_url = new StringBuilder(url);
      page_suffixed_url.Append("-page-").Append(page);
      LogicalImage image_to_find = _document.getImage(page_suffixed_url.ToString(), dpi);
      // A hit in the document's image store returns just that image in a one-element list; in this
      // path no mask images are added to the list.
      if (image_to_find != null) {
        return new(){image_to_find};
      }

      // On a miss the loader returns the main image first followed by any further images; only the
      // first gets the page-suffixed name, alt text and anti-alias setting below.
      ImageLoader imageLoader = new(100f, dpi, raw_attributes);
      ExtendedList<LogicalImage> il = imageLoader.load(this, containing_fo, url, page);
      if (il != null && il.Count > 0) {
        LogicalImage main_image_of_set = il.getAt(0); // could use by reference but stick with this for now for
        // clarity
        main_image_of_set.setLogicalName(page_suffixed_url.ToString());
        main_image_of_set.setFileName(page_suffixed_url.ToString());
        // Alt text is copied only when the containing object is an external-graphic.
        if (containing_fo is FOExternalGraphic) {
          FOExternalGraphic xg = containing_fo as FOExternalGraphic;
          main_image_of_set.Alt = xg.GetAlt();
        }
        // Interpolation is turned off only for the exact value false; any other value leaves the
        // loader's setting as it was.
        if (raw_attributes != null && raw_attributes.ContainsKey("ibex:anti-alias")) {
          string value = raw_attributes.get("ibex:anti-alias");
          if ("false".Equals(value)) {
            main_image_of_set.setInterpolate(false);
          }
        }

        // Every image after the first is named with -smask after the page-suffixed url, and all of
        // them, the main image included, are registered with the document at this dpi, which is
        // what lets the lookup above find the main image next time.
        bool first_time = true;
        foreach (LogicalImage li in il) {
          if (first_time) {
            first_time = false;
          } else {
            li.setLogicalName(page_suffixed_url + "-smask");
            li.setFileName(page_suffixed_url + "-smask");
          }
          _document.addLogicalImage(li, dpi); // see if we can optimise later
        }
      }
      return il;
    }
    /// <summary>
    /// Loads SVG markup given inline; the url is used unchanged as both logical and file name, with
    /// no page suffix, and the image is registered only when loading produced one.
    /// </summary>
    public LogicalImage getImage(ObjectWithAttributes containing_fo, string url, string svg, int dpi) {
      ImageLoader imageLoader = new(100f, dpi, null);
      LogicalImage li = imageLoader.loadSVGFromString(this, containing_fo, url, svg);
      if (li != null) {
        li.setLogicalName(url);
        li.setFileName(url);
        _document.addLogicalImage(li, dpi); // see if we can optimise later
      }
      return li;
    }

    public EDocumentColorSpace getDocumentColorSpace() {
      // Falls back to RGB when no document is attached, as after the parameterless constructor.
      if (_document == null) {
        return EDocumentColorSpace.RGB;
      }
      return _document.getDocumentColorSpace();
    }

    public FFontFactory getFontFactory() { return mFontFactory; }

    private void setFontFactory(FFontFactory ff) { mFontFactory = ff; }

    /// <summary>
    /// Records the first and last logical pages on which an id appears. The first call sets both to
    /// the same page; later calls only move the last page forward, so pages 3, 5 and then 4 leave
    /// first 3 and last 5. A page-sequence number of -1 is never stored, and a later real number
    /// fills in a missing one but does not replace one already set.
    /// </summary>
    public void SaveId(string id, FLogicalPageNum LogicalPageNumber, long InObjectNumberOfContainingPageSequence) {
      if (!IDToFirstPageObjectIsOn.ContainsKey(id)) {
        IDToFirstPageObjectIsOn[id] = LogicalPageNumber;
        IDToLastPageObjectIsOn[id] = LogicalPageNumber;
        if (InObjectNumberOfContainingPageSequence != -1) {
          IDToContainingPageSequenceObjectNumber[id] = InObjectNumberOfContainingPageSequence;
        }
      } else {
        if (InObjectNumberOfContainingPageSequence != -1) {
          if (IDToContainingPageSequenceObjectNumber.ContainsKey(id)) {
            if (IDToContainingPageSequenceObjectNumber[id] == -1) {
              IDToContainingPageSequenceObjectNumber[id] = InObjectNumberOfContainingPageSequence;
            }
          } else {
            IDToContainingPageSequenceObjectNumber[id] = InObjectNumberOfContainingPageSequence;
          }
        }
        FLogicalPageNum LastPageNumber = IDToLastPageObjectIsOn[id];
        if (LogicalPageNumber > LastPageNumber) {
          IDToLastPageObjectIsOn[id] = LogicalPageNumber;
        }
      }
    }

    /// <summary>This is used for page-number-citation-last. We can loop, but cannot
    /// write to the pdf. Called by FOPageSequence, which is called by AbstractRenderer</summary>
    public void recordNumberFormatForPageSequence(long pageSequenceObjectID, string format) {
      // The first format stored for a sequence wins; repeated calls for the same sequence leave it
      // alone.
      if (m_pageSeqObjectIDToFormat.ContainsKey(pageSequenceObjectID)) {
        return;
      }
      m_pageSeqObjectIDToFormat.Add(pageSequenceObjectID, format);
    }

    /// <summary>Looks up the number format. This was previously used for getting
    /// the number format at the start or end of a reference, because the result may
    /// be in a different format from the reference.</summary>
    public string getNumberFormatForPageSequence(string wordid) {
      // Two lookups: the id gives the containing page-sequence object number saved by SaveId,
      // which then gives the format. An id never saved with a sequence number returns null.
      string ret = null;
      if (IDToContainingPageSequenceObjectNumber.ContainsKey(wordid)) {
        long object_number = IDToContainingPageSequenceObjectNumber[wordid];
        ret = m_pageSeqObjectIDToFormat[object_number];
      }
      return ret;
    }

    /// <summary>looks up the page sequence id for this part of the output , and
    /// return its format. This is whatever the prevailing page sequence said</summary>
    public string getNumberFormatForPageSequence(long page_sequence_ono) {
      // Unlike the overload taking an id, a sequence with no recorded format gives a default
      // rather than null.
      string ret = "1"; // default format is 1,2,3
      if (m_pageSeqObjectIDToFormat.ContainsKey(page_sequence_ono)) {
        ret = m_pageSeqObjectIDToFormat[page_sequence_ono];
      }
      return ret;
    }

    public FLogicalPageNum getFirstPageNumberForId(String refid) {
      // An unknown ref-id is logged and reported as logical page 0 instead of failing, so callers
      // always receive a page number object; the last-page lookup below does the same.
      if (IDToFirstPageObjectIsOn.ContainsKey(refid)) {
        return IDToFirstPageObjectIsOn[refid];
      } else {
        Logger.getLogger()
          .warning("Cannot find a page number for page-number-citation with ref-id = \"" +
                   refid + "\"");
        return new FLogicalPageNum(0);
      }
    }

    public FLogicalPageNum getLastPageNumberForId(string refid) {
      if (IDToLastPageObjectIsOn.ContainsKey(refid)) {
        return IDToLastPageObjectIsOn[refid];
      } else {
        Logger.getLogger()
          .warning("Cannot find a page number for page-number-citation-last with ref-id = \"" +
                   refid + "\"");
        return new FLogicalPageNum(0);
      }
    }

    /// <summary>Flag for when we are stepping through the document in advance of normal rendering
    /// format. These flags are cleared after the initial look though, when
    /// the flag is set again for the normal rendering</summary>
    public bool getInAdvanceCall() { return _inAdvance; }

    public FRenderingContext setInAdvanceCall(bool val) {
      _inAdvance = val;
      return this;
    }

    public ExtendedList<object> getImageListCleared() {
      _imageList.clear();
      return _imageList;
    }

    public void setCurrentPage(FLogicalPage p) {
      _currentPage = p;
    }

    public FLogicalPage GetLogicalPage() {
      return _currentPage;
    }

    /// <summary>Returns the current page number.</summary>
    public FLogicalPageNum getPageNumberLogical() {
      // Returns -1 when no page is current, so callers can tell that case from a real page; the
      // odd-page and physical-page accessors below have no such check and need a current page.
      if (_currentPage == null) {
        return new FLogicalPageNum(-1);
      }
      return _currentPage.getPageNumberLogical();
    }

    public bool getLogicalPageNumberIsOdd() {
      // Oddness is tested on the logical number, so logical page 3 counts as odd even when it sits
      // on physical page 4.
      return _currentPage.getPageNumberLogical() % 2 == 1;
    }

    public bool onTargetPage() {
      // True only while the current page is physical page 1.
      return getPageNumberPhysical() == 1;
    }

    /// <summary>New function introduced for controlling printing page.</summary>
    public FPhysicalPageNum getPageNumberPhysical() {
      return _currentPage.getPageNumberPhysical();
    }

    /// <param name="page" />
    public void writePage(FLogicalPage page) {
      // Hands the page to the PDF destination, which must have been set through setDestination
      // first.
      _destination.addLogicalPage(page);
    }

    /// <summary>Distiller provide four values to indicate the boundary transitions that should be
    /// current during each page of the body of a document. The starting possibilities are
    /// "first-starting-within-page", "first-including-carryover" and "last-starting-within-page".
    /// Raises anxiety at the moment, because the rules as bad as worded, or I don't read them
    /// right.
    /// I would like to see a definition of how (for example) first-starting-within-page
    /// is supposed to describe the following
    /// Page starting text HelloAAAAA - the previous page ends with an A being written to the page.
    /// BBB - the next page begins with a Bold span, so no matter which setting is chosen, both
    /// HelloAAAAAandBBB must be regarded
    /// CCCCCC - the next page is completely occupied with a Bold + Italic = ItalicBold span
    /// DDD - this last page will not retrieve ItalicBold, since the container (a span) was on a prior
    /// page
    /// it seems like most useful idea is to allow two outcomes, the last thing that started on this
    /// page
    /// "last-starting-within-page"
    /// The first thing that started on this page, which might be a carryover
    /// "first-including-carryover"
    /// </summary>
    private FOMarker getFirstStartingWithinPage(FPhysicalPageNum current_page_no, ExtendedList<object> markers_on_prior_pages,
      ExtendedList<object> markers_on_this_page) {
      // search for the first HEAD, or entire
      foreach (Occurrence o in markers_on_this_page) {
        // Scans this page's occurrences in order and returns the first whose part is all or head,
        // meaning a marker that began here. Failing that it returns the first occurrence on the
        // page, which can only be a tail, then the last occurrence from other pages, then null.
        // With tail A then head B on this page, B is chosen.
        if (o.part == EPart.all || o.part == EPart.head) {
          return o.marker; // means head or entire was started on this page
        }
      }
      // if nothing, search for a TAIL, use it if found;
      if (!ExtendedList<object>.empty(markers_on_this_page)) {
        return ((Occurrence) markers_on_this_page.first()).marker;
      }
      if (!ExtendedList<object>.empty(markers_on_prior_pages)) {
        // otherwise pick the top most which must be the last page to have something in it
        return ((Occurrence) markers_on_prior_pages.last()).marker;
      }
      return null;
    }

    private FOMarker getFirstIncludingCarryover(FPhysicalPageNum current_page_no, ExtendedList<object> markers_on_prior_pages,
      ExtendedList<object> markers_on_this_page) {
      // This one gives precedence to the previous page, but if empty takes the current
      if (!ExtendedList<object>.empty(markers_on_this_page)) {
        // Ignores part altogether: the first occurrence on this page wins whatever it is, else the
        // last one from other pages. With tail A then head B on this page, A is chosen, which is
        // where this differs from first-starting-within-page.
        return ((Occurrence) markers_on_this_page.first()).marker;
      }
      if (!ExtendedList<object>.empty(markers_on_prior_pages)) {
        return ((Occurrence) markers_on_prior_pages.last()).marker;
      }
      return null;
    }

    private FOMarker getLastStartingWithinPage(FPhysicalPageNum current_page_no, ExtendedList<object> markers_on_prior_pages,
      ExtendedList<object> markers_on_this_page) {
      // if there are any head or entire then use the last one
      foreach (Occurrence o in markers_on_this_page.Reversed()) {
        // Walks this page's occurrences from the end and takes the last head or all; if the page
        // holds only tails the last tail is used, then the newest occurrence from other pages.
        // With head A, head B and tail C on this page, B is chosen.
        if (o.part == EPart.all || o.part == EPart.head) {
          return o.marker; // means head or entire was started on this page
        }
      }
      if (!ExtendedList<object>.empty(markers_on_this_page)) {
        return ((Occurrence) markers_on_this_page.last()).marker; // the last TAIL on this page
      }

      // take the newest (or only) value from the prior pages
      if (!ExtendedList<object>.empty(markers_on_prior_pages)) {
        return ((Occurrence) markers_on_prior_pages.last()).marker;
      }
      return null;
    }

    private FOMarker getLastEndingWithinPage(FPhysicalPageNum current_page_no, ExtendedList<object> markers_on_prior_pages,
      ExtendedList<object> markers_on_this_page) {
      // if there are any tail or entire then just take the last one
      foreach (Occurrence o in markers_on_this_page.Reversed()) {
        // Same search as last-starting-within-page with tail in place of head: from the end, the
        // last occurrence that finished on this page wins. With head A, tail B, head C on this
        // page, B is chosen; with only heads, the last head.
        if (o.part == EPart.all || o.part == EPart.tail) {
          return o.marker; // means tail or entire was on this page
        }
      }
      if (!ExtendedList<object>.empty(markers_on_this_page)) {
        return ((Occurrence) markers_on_this_page.last()).marker;
      }

      // take the newest (or only) value from the prior pages
      if (!ExtendedList<object>.empty(markers_on_prior_pages)) {
        return ((Occurrence) markers_on_prior_pages.last()).marker;
      }
      return null;
    }

    public FOMarker getMarker(string id, string position, FPhysicalPageNum current_page_no, string boundary,
      long page_sequence_object_number) {
      // With no markers recorded at all, no class lookup is made and null is returned.
      if (ExtendedMap<object, object>.empty(_markers)) {
        return null;
      }
      ExtendedList<object> ol = (ExtendedList<object>)_markers[id];
      if (ExtendedList<object>.empty(ol)) {
        return null;
      }
      FOMarker ret = null;

      // Any retrieve-boundary other than page-sequence, page or document is logged and treated as
      // page.
      if (!"page-sequence".Equals(boundary) && !"page".Equals(boundary) && !"document".Equals(boundary)) {
        Logger.getLogger()
          .warning("unknown value [" + boundary +
                   "] for retrieve-boundary, using page");
        boundary = "page";
      }
      // take all the occurrances we want for pass down to the routines which select one candidate
      ExtendedList<object> current_page_markers = new ExtendedList<object>();
      ExtendedList<object> other_markers = new ExtendedList<object>();
      // Only occurrences the renderer has already placed are considered. Those on the current
      // physical page go to one list; others go to the second list by boundary: every placed one
      // for document, those whose marker reports being on the current page for page, and those
      // from the given page sequence for page-sequence. The second list keeps registration order,
      // so its last entry is the most recently added candidate.
      foreach (Occurrence o in ol) {
        if (o.marker.getHasBeenPlaced()) {
          // means that it has actually been put on a page by the PDF renderer.
          if (o.page_number == current_page_no) // easy check
          {
            current_page_markers.push_back(o);
          } else if ("document".Equals(boundary)) {
            other_markers.push_back(o);
          } else if ("page".Equals(boundary)) {
            if (o.marker.getIsOnPage(current_page_no)) {
              other_markers.push_back(o);
            }
          } else {
            if ("page-sequence".Equals(boundary)) {
              if (page_sequence_object_number ==
                  o.marker.getContainingPageSequenceObjectNumber()) {
                other_markers.push_back(o);
              }
            }
          }
        }
      }
      // pick the correct one now
      if ("first-starting-within-page".Equals(position)) {
        // An unrecognised retrieve-position matches none of these branches, leaves ret null and so
        // retrieves no marker.
        ret = getFirstStartingWithinPage(current_page_no, other_markers,
          current_page_markers);
      } else if ("first-including-carryover".Equals(position)) {
        ret = getFirstIncludingCarryover(current_page_no, other_markers,
          current_page_markers);
      } else if ("last-ending-within-page".Equals(position)) {
        ret = getLastEndingWithinPage(current_page_no, other_markers,
          current_page_markers);
      } else if ("last-starting-within-page".Equals(position)) {
        ret = getLastStartingWithinPage(current_page_no, other_markers,
          current_page_markers);
      }
      if (ret != null) {
        return ret;
      }
      return null;
    }

    public void addColorProfile(string name, FOColorProfile profile) {
      // Null or empty names and null profiles are ignored; a repeated name replaces the earlier
      // profile.
      if (name == null || name.Length == 0 || profile == null) {
        return;
      }
      _colorProfiles[name] = profile;
    }

    public ShortHandPropertyExpander getExpander(int id) {
      return _expanderCache.get(id);
    }

    public BidiTypeResolver getBidiTypeResolver() {
      return _bidiTypeResolver;
    }

    public FontParser getFontParser() {
      return _fontParser;
    }

    public Justifier getJustifier() {
      return _justifier;
    }

    public AbstractLineStacker getLineStackerMaxHeight() {
      return m_line_stacker_MaxHeight;
    }

    public AbstractLineStacker getLineStackerFontHeight() {
      return m_line_stacker_FontHeight;
    }

    public AbstractLineStacker getLineStackerLineHeight() {
      return m_line_stacker_LineHeight;
    }

    public ShapingWrapper getShapingWrapper() { return _shapingWrapper; }

    /// <summary>
    /// Builds a throwaway block carrying Helvetica 12pt with normal style and weight, asks the font
    /// factory for its font and caches the resulting handle. Zero doubles as not yet computed, so
    /// if the fallback font itself has handle 0 the lookup runs again on each call and
    /// getFontHandle returns the same 0.
    /// </summary>
    public int getFallbackFontHandle() {
      if (m_fallbackFontHandle == 0) {
        FFontFactory ff = getDocument().getFontFactory();
        ObjectWithAttributes dummy = new FOBlock(this);

        dummy.addProperty(Ids.FONT_FAMILY, _factory.make(Ids.FONT_FAMILY, "helvetica", PrecisionLevels.NOT_FROM_SHORTHAND));
        dummy.addProperty(Ids.FONT_SIZE, _factory.make(Ids.FONT_SIZE, "12pt", PrecisionLevels.NOT_FROM_SHORTHAND));
        dummy.addProperty(Ids.FONT_STYLE, _factory.make(Ids.FONT_STYLE, "normal", PrecisionLevels.NOT_FROM_SHORTHAND));
        dummy.addProperty(Ids.FONT_WEIGHT, _factory.make(Ids.FONT_WEIGHT, "normal", PrecisionLevels.NOT_FROM_SHORTHAND));
        m_fallbackFontHandle = GetFontHandleFromFactory(dummy);
      }
      return m_fallbackFontHandle;
    }

    public PDFSignatureField getDigitalSignatureField() {
      // Created once on first request with the same Helvetica 12pt properties as the fallback
      // font, taken straight from the document's font factory rather than through a handle, and
      // given an object number if it has none.
      if (_sig == null) {
        FFontFactory ff = getDocument().getFontFactory();
        ObjectWithAttributes dummy = new FOBlock(this);

        dummy.addProperty(Ids.FONT_FAMILY, _factory.make(Ids.FONT_FAMILY, "helvetica", PrecisionLevels.NOT_FROM_SHORTHAND));
        dummy.addProperty(Ids.FONT_SIZE, _factory.make(Ids.FONT_SIZE, "12pt", PrecisionLevels.NOT_FROM_SHORTHAND));
        dummy.addProperty(Ids.FONT_STYLE, _factory.make(Ids.FONT_STYLE, "normal", PrecisionLevels.NOT_FROM_SHORTHAND));
        dummy.addProperty(Ids.FONT_WEIGHT, _factory.make(Ids.FONT_WEIGHT, "normal", PrecisionLevels.NOT_FROM_SHORTHAND));
        ILogicalFont font = ff.getFont(dummy, -1);

        _sig = new PDFSignatureField(this, font);
        _sig.setNumberIfZero(this);
      }
      return _sig;
    }

    public FPDFXInfo getPDF_X_Info() { return PDFXInfo; }

    /// <summary>
    /// All three overloads ignore the item and return one shared helper per kind, so any state a
    /// helper keeps is shared across every item it is used for.
    /// </summary>
    public VerticalAlignmentHelperForFOBlock getVerticalAlignmentHelper(FOBlock item) {
      return _verticalAlignmentHelperForFOBlock;
    }

    public VerticalAlignmentHelperForBlockWithBlockLevelChildren getVerticalAlignmentHelper(
      BlockWithBlockLevelChildren item) {
      return _verticalAlignmentHelperForBlockWithBlockLevelChildren;
    }

    public VerticalAlignmentHelperForSubRegion getVerticalAlignmentHelper(SubRegion item) {
      return _verticalAlignmentHelperForSubRegion;
    }

    public InlineSpaceResolver2 getInlineSpaceResolver2() {
      return _inlineSpaceResolver2;
    }

    public ExtendedList<object> getWordList() { return _wordList; }

    public ExtendedList<object> getWrapperList() { return _wrapperList; }

    /// <summary>
    /// Creates an empty list on first use of a key and returns the stored list itself, so additions
    /// made by callers go straight into the index.
    /// </summary>
    public List<AbstractIndexingObject> GetOrCreateIndexEntriesForIndexKey(string key) {
      if (!Index.ContainsKey(key)) {
        Index[key] = new List<AbstractIndexingObject>();
      }
      return Index[key];
    }

    /// <summary>Helper function to create a new GState across the document.
    /// In appropriate for pointed fill and stroke opacities
    /// Not appropriate to state whether strokes or fills are being filled.</summary>
    /// <param name="alphaValue">int (0 to 100)</param>
    /// <param name="stroking">if false, then on fill, if true then on stroke</param>
    public NamedExtendedGraphicsState createNewGState(int alphaValue, bool stroking) {
      // Returns null until a catalog is set; otherwise the catalog creates the state for an alpha
      // of 0 to 100 applied to fill or stroke.
      if (Catalog != null) {
        return Catalog.createNewGState(this, alphaValue, stroking);
      }
      return null;
    }

    public void setRunParameter(string paramName, string value) {
      _runParameters.Add(paramName, value);
    }

    public string getRunParameter(string paramName) {
      return (string)_runParameters.getObject(paramName);
    }

    /// <summary>
    /// Forwards to the renderer only when the document is an FODocument_Implementation that has
    /// one; for any other document nothing happens.
    /// </summary>
    public void writeUnwrittenObjects() {
      if (_document is FODocument_Implementation) {
        Renderer physical_render = ((FODocument_Implementation)(_document)).getRenderer();
        if (physical_render != null) {
          physical_render.writeUnwrittenObjects(false);
        }
      }
    }

    /// <summary>web proxy. Used when downloading https XML or images.</summary>
    /// <param name="proxy">the proxy to use.</param>
    public void setWebProxy(IWebProxy proxy) { _proxy = proxy; }

    public IWebProxy getWebProxy() { return _proxy; }

    /// <summary>Adds credentials which are used when accessing any url starting with the given url.</summary>
    /// <param name="url">the start of the urls the credentials apply to</param>
    /// <param name="username">the user name</param>
    /// <param name="password">the password</param>
    /// <param name="domain">the domain</param>
    public void addCredentials(string url, string username, string password, string domain) {
      // Null or empty urls are logged and ignored; the credentials map is created on first use,
      // which is why getCredentials checks it for null.
      if (StringHelper.empty(url)) {
        Logger.getLogger().warning("cannot add credentials for empty or null url");
        return;
      }
      Credentials c = new Credentials();
      c.userName = username;
      c.password = password;
      c.domain = domain;
      if (_credentials == null) {
        _credentials = new ExtendedMap<object, object>();
      }
      _credentials.Add(url, c);
    }

    public Credentials getCredentials(string url) {
      if (_credentials == null || url == null) {
        return null;
      }
      foreach (KeyValuePair<object, object> pair in _credentials) {
        string key = (string)pair.Key;
        if (key != null && url.StartsWith(key)) {
          return (Credentials)pair.Value;
        }
      }
      return null;
    }

    public void writePotentiallyEncryptedStringAsUnicode(PDFObject obj, StringBuilder str) {
      writePotentiallyEncryptedStringAsUnicode(obj, str.ToString());
    }

    public void writePotentiallyEncryptedStringAsUnicode(PDFObject obj, string str) {
      // Encodes as big-endian UTF-16 and places FE FF in front, the byte order mark that
      // identifies a UTF-16BE PDF text string, before any encryption, so the mark is encrypted
      // along with the text. The result is written in hex form whether encrypted or not;
      // unencrypted, A becomes FEFF0041.
      byte[] raw = ByteHelper.getBytesBigEndianUnicode(str);
      byte[] _raw = new byte[raw.Length + 2];
      Array.Copy(raw, 0, _raw, 2, raw.Length);
      _raw[0] = (byte)254;
      _raw[1] = (byte)255;
      raw = _raw;
      if (_encryptor != null) {
        raw = _encryptor.encryptStream(obj, raw);
      }
      write(Bytes.OPEN_ANGLE);
      write(toUnicode(raw));
      write(Bytes.CLOSE_ANGLE);
    }

    public NewFactory getFactory() {
      return _factory;
    }

    public FIntermediateFormat getIntermediateFormat() {
      return _inter;
    }

    public void setLayoutMasterSet(FOLayoutMasterSet lms) {
      _layoutMasterSet = lms;
    }

    public FOLayoutMasterSet getLayoutMasterSet() {
      return _layoutMasterSet;
    }

    public void setDeclarations(Declarations lms) {
      _declarations = lms;
    }

    public Declarations getDeclarations() {
      return _declarations;
    }

    public void setJavascriptNode(JavascriptNode lms) {
      _js = lms;
    }

    public JavascriptNode getJavascriptNode() {
      return _js;
    }

    public void setPropertiesNode(PropertiesNode lms) {
      _propertiesNode = lms;
    }

    public PropertiesNode getPropertiesNode() {
      return _propertiesNode;
    }

    public void setSecurityNode(SecurityNode lms) {
      _securityNode = lms;
    }

    public SecurityNode getSecurityNode() {
      return _securityNode;
    }

    public void setViewerPreferencesNode(ViewerPreferencesNode lms) {
      _viewerPreferencesNode = lms;
    }

    public ViewerPreferencesNode getViewerPreferencesNode() {
      return _viewerPreferencesNode;
    }

    public void setPDFXNode(PDF_X_Node lms) {
      _pdfxNode = lms;
    }

    public PDF_X_Node getPDFXNode() {
      return _pdfxNode;
    }

    public void setPDFANode(FPDFANode lms) {
      _pdfaNode = lms;
    }

    public FPDFANode getPDFANode() {
      return _pdfaNode;
    }

    public void setBookmarkTree(FOBookmarkTree lms) {
      _bookmarkTree = lms;
    }

    public FOBookmarkTree getBookmarkTree() {
      return _bookmarkTree;
    }

    public void setCurrentPageSequenceHeader(IntermediateFormatHeader h) {
      _currentPageSequenceHeader = h;
    }

    public IntermediateFormatHeader getCurrentPageSequenceHeader() {
      return _currentPageSequenceHeader;
    }

    /// <summary>
    /// True as soon as one flow routing has a non-empty footnote list; routings cleared by
    /// clearPendingFoonotes hold null and are checked through ExtendedList.empty like the rest.
    /// </summary>
    public bool anyPendingFootnotesOnAnyRegion() {
      if (_pendingFootnotesMap == null) {
        return false;
      }
      foreach (KeyValuePair<object, object> v in _pendingFootnotesMap) {
        ExtendedList<FOFootnoteBody> footnote_list = (ExtendedList<FOFootnoteBody>)v.Value;
        if (!ExtendedList<FOFootnoteBody>.empty(footnote_list)) {
          return true;
        }
      }
      return false;
    }

    public void clearPendingFoonotes(FlowRouting flowRouting) {
      // Stores null rather than an empty list, so the next getPendingFootnotes call for this
      // routing makes and stores a fresh list.
      _pendingFootnotesMap.setObject(flowRouting, null);
    }

    /// <summary>If we have not got a pending list associated with this region, form a one
    /// currently very likely to be the case, and return it.</summary>
    public ExtendedList<FOFootnoteBody> getPendingFootnotes(FlowRouting fr) {
      // Returns the live per-routing list, creating and storing it on first request; callers add
      // and remove footnotes on it directly.
      ExtendedList<FOFootnoteBody> list = (ExtendedList<FOFootnoteBody>)_pendingFootnotesMap.getObject(fr);
      if (list == null) {
        list = new ExtendedList<FOFootnoteBody>();
        _pendingFootnotesMap.setObject(fr, list);
      }
      return list;
    }

    public FlowRouting getCurrentFlowRouting() { return _currentFlowRouting; }

    public void setCurrentFlowRouting(FlowRouting fr) {
      _currentFlowRouting = fr;
    }

    /// <summary>
    /// Same lazy pattern as the footnote lists: a missing list for the routing is created, stored
    /// and returned, so callers always receive a list.
    /// </summary>
    public ExtendedList<object> getPendingBlocks(FlowRouting fr) {
      ExtendedList<object> list = (ExtendedList<object>)_pendingBlockMap.getObject(fr);
      if (list == null) {
        list = new ExtendedList<object>();
        _pendingBlockMap.setObject(fr, list);
      }
      return list;
    }

    public void setCurrentPageSequence(FOPageSequence ps) {
      _currentPageSequence = ps;
    }

    public FOPageSequence getCurrentPageSequence() {
      return _currentPageSequence;
    }

    public int getElementCount() { return _elementCount; }

    public void incrementElementCount() {
      _elementCount++;
    }

    public void addNamespaceMappings(ExtendedMap<string, string> attrs) {
      if (attrs != null) {
        // Only attributes whose name starts with XMLConstants.XMLNS count; that prefix is cut off,
        // leaving the declared prefix name, which is stored with its namespace value.
        foreach (KeyValuePair<string, string> e in attrs) {
          string ns = e.Key;
          if (ns != null && ns.StartsWith(XMLConstants.XMLNS)) {
            // then we should extract the ibex mapping
            ns = ns.Substring((XMLConstants.XMLNS).Length);
            string value = e.Value;
            addNamespaceMapping(ns, value);
          }
        }
      }
    }

    /// <summary>
    /// Every mapping is kept, and prefixes bound to the FO or Ibex namespace are also recorded in
    /// separate maps so prefixIsFO and prefixIsIbex are plain key lookups. A prefix later rebound
    /// to another namespace stays in the FO or Ibex map, since nothing is removed there.
    /// </summary>
    public void addNamespaceMapping(string ns, string value) {
      if (ns == null || value == null) {
        return;
      }
      _namespace_mappings.setString(ns, value);
      if (Namespaces.FO.Equals(value)) {
        _foNamespacePrefixes.setObject(ns, value);
      } else if (Namespaces.IBEX.Equals(value)) {
        _ibexNamespacePrefixes.setObject(ns, value);
      }
    }

    /// <summary>Returns true if this prefix is for the FO schema</summary>
    public bool prefixIsFO(string prefix) {
      return _foNamespacePrefixes.ContainsKey(prefix);
    }

    /// <summary>Returns true if this prefix is for the Ibex schema</summary>
    public bool prefixIsIbex(string prefix) {
      return _ibexNamespacePrefixes.ContainsKey(prefix);
    }

    public void setJavascriptCodeBlock(JavascriptCodeBlock code) {
      _javascriptCodeBlock = code;
    }

    public JavascriptCodeBlock getJavascriptCodeBlock() {
      return _javascriptCodeBlock;
    }

    /// <summary>
    /// Returns null while the assembler is forcing a blank page and whenever the flow routing, its
    /// multi-flow reader or the reader's flow is missing; the assembler itself must be set.
    /// </summary>
    public AbstractFlowOrStaticContent getCurrentFlowOrStaticContent() {
      Assembler assembler = getAssembler();
      if (assembler.getForcingBlankPage()) {
        return null;
      }
      FlowRouting current_flow_routing = assembler.getCurrentFlowRouting();
      if (current_flow_routing != null) {
        MultiFlowReader reader = current_flow_routing.getMultiFlowReader();
        if (reader != null) {
          AbstractFlowOrStaticContent fosc = reader.getFlow();
          if (fosc != null) {
            return fosc;
          }
        }
      }
      return null;
    }

    public bool getFloatsUsed() { return _floatsUsed; }

    public void setFloatsUsed(bool used) {
      _floatsUsed = used;
    }

    /// <summary>
    /// Returns the current number and then advances it, so the first call gives 101 and the next
    /// 102. When the counter has reached Int32.MaxValue it is reset to 0 before use and numbering
    /// restarts at 0. A non-null id is remembered against the returned number for
    /// GetIdForFootnoteNumber.
    /// </summary>
    public int GetNextFootnoteSequence(string id) {
      if (m_footnoteNumberSequence >= Int32.MaxValue) {
        m_footnoteNumberSequence = 0;
      }

      int ret = m_footnoteNumberSequence++;

      if (id != null) {
        footnoteNumberToId[ret] = id;
      }
      return ret;
    }

    /// <summary>Returns the settings object, or null if none set</summary>
    public IbexSettings Settings { get { return _settings; } }
    public void setSettings(IbexSettings settings) {
      _settings = settings;
    }

    public int getMinFormattingDepth() {
      return 0;
    }

    public void addBadImagePath(string path) {
      if (path != null) {
        // The path serves as both key and value; getIsKnownBadImagePath only tests for the key.
        _badImagePaths.Add(path, path);
      }
    }

    public bool getIsKnownBadImagePath(string path) {
      return _badImagePaths.ContainsKey(path);
    }

    /// <summary>
    /// No null checks here: the assembler and its current flow routing must exist, unlike
    /// getCurrentFlowOrStaticContent, which tolerates missing links.
    /// </summary>
    public MultiFlowReader getCurrentMultiFlowReader() {
      return getAssembler().getCurrentFlowRouting().getMultiFlowReader();
    }

    public ExtendedList<object> getTableFragmentsForTableId(int table_id) {
      // These objects will exist on pages, but only while a table is being laid out - i.e., for the life of a
      // FOTable instance
      if (m_fragmentsByTableIdMap == null) {
        // Null until the first addTableFragment call has created the map.
        return null;
      }
      return (ExtendedList<object>)m_fragmentsByTableIdMap.getObject(table_id);
    }

    public void addTableFragment(int table_id, TableFragment fragment) {
      if (m_fragmentsByTableIdMap == null) {
        m_fragmentsByTableIdMap = new();
      }

      // A fragment is appended only when the table id is already a key in the map; a key present
      // with a null value gets a new list first. Ids not yet in the map are left unchanged by this
      // call.
      if (m_fragmentsByTableIdMap.ContainsKey(table_id)) {
        ExtendedList<TableFragment> list = m_fragmentsByTableIdMap[table_id];
        if (list == null) {
          list = new();
          m_fragmentsByTableIdMap[table_id] = list;
        }
        list.push_back(fragment);
      }
    }

    /// <summary>
    /// Null lists and empty lists both count as nothing pending; one non-empty list for any routing
    /// makes this true.
    /// </summary>
    public bool getAnyPendingBeforeFloatsOnAnyRegion() {
      if (m_pending_before_floats_map == null) {
        return false;
      }
      foreach (KeyValuePair<FlowRouting, ExtendedList<FOFloat_Before>> kvp in m_pending_before_floats_map) {
        ExtendedList<FOFloat_Before> float_list = kvp.Value;
        if (float_list != null && !float_list.empty()) {
          return true;
        }
      }
      return false;
    }

    /// <summary>If we have not got a pending list associated with this region, form a one
    /// currently very likely to be the case, and return it.</summary>
    public ExtendedList<FOFloat_Before> getPendingBeforeFloats(FlowRouting fr) {
      // A missing list for the routing is created and stored, so later calls and the pending check
      // above see the same list object.
      ExtendedList<FOFloat_Before> list = m_pending_before_floats_map.get(fr);
      if (list == null) {
        list = new ExtendedList<FOFloat_Before>();
        m_pending_before_floats_map[fr] = list;
      }
      return list;
    }

    public int getPageSequenceCounter() { return _pageSequenceCounter; }

    public void incrementPageSequenceCounter() {
      _pageSequenceCounter++;
    }

    public void addIndexEntry(string index_key, string index_class, FPhysicalPageNum page_number_physical) {
      // Empty keys are ignored. Only the last entry for the key is compared, so several mentions
      // of a term on page 7 give one entry, while mentions on page 7, then 8, then 7 again give
      // three.
      if (StringHelper.empty(index_key)) {
        return;
      }
      List<AbstractIndexingObject> lis = GetOrCreateIndexEntriesForIndexKey(index_key);
      if (lis.Count > 0) // look at end
      {
        // is the last one the same?
        AbstractIndexingObject aio = lis[^1];
        if (aio is IndexEntry) {
          IndexEntry ie = (IndexEntry)aio;
          if ((ie.index_key == index_key) && (ie.index_class == index_class) &&
              (ie.PageNumberPhysical == page_number_physical)) {
            // reject it silently
            return;
          }
        }
      }
      IndexEntry ie2 = new IndexEntry();
      ie2.index_key = index_key;
      ie2.index_class = index_class;
      ie2.PageNumberPhysical = page_number_physical;
      setContainingPageSequenceObjectNumber(ie2);
      lis.Add(ie2);
    }

    /// <summary>Helper function, used for the Index entries, both point and ranged</summary>
    private void setContainingPageSequenceObjectNumber(AbstractIndexingObject entry) {
      // Without a current page sequence the entry keeps its default sequence number and header
      // offset.
      if (_currentPageSequence != null) // could be null, but post 1.1 indexes can have single
      {
        // regions
        entry.containing_page_sequence_ono = _currentPageSequence.ObjectNumberInternal;
        entry.containing_page_sequence_header_offset = _currentPageSequence.getHeaderOffset();
      }
    }

    public void addIndexBeginEntry(string index_key, string index_class, BlockOrInlineLevelNode index_range_begin,
      FPhysicalPageNum page_number_physical) {
      if (StringHelper.empty(index_key)) {
        return;
      }
      List<AbstractIndexingObject> lis = GetOrCreateIndexEntriesForIndexKey(index_key);
      // Stores the begin node's id so addIndexRangeEnd can later find this entry by its ref-id;
      // the range starts at the physical page given here and stays open until that call.
      IndexEntryRangeBegin t = new();
      t.index_class = index_class;
      t.index_key = index_key;
      t.id = index_range_begin.id();
      t.xml_location = index_range_begin.getXMLLocation();
      t.RangeStartPageNumber = page_number_physical;
      setContainingPageSequenceObjectNumber(t);
      lis.Add(t);
    }

    /// <summary>Facility for ranged indexing. Given an index-range-end this hunts along all the
    /// index-entries and completes a ranged entry for it (can be no such entry!).</summary>
    /// <param name="index_range_end">and all it's attributes.</param>
    /// <param name="page_number_logical"></param>
    /// <param name="page_number_physical">where the matching index-range-begin stuff is.</param>
    public void addIndexRangeEnd(BlockOrInlineLevelNode index_range_end, FLogicalPageNum page_number_logical,
      FPhysicalPageNum page_number_physical) {
      // we've already checked that there is no admin issue. Now read off what we need.
      string ref_id = index_range_end.get(Ids.REF_ID).getSpecifiedWithUnits();
      // The end node names its begin through ref-id; an empty value is logged at info level and
      // nothing is closed.
      if (StringHelper.empty(ref_id)) {
        Logger.getLogger()
          .info("index-range-end element has empty or missing ref-id attribute");
        return;
      }
      // Searches every index key in turn and closes the first range-begin whose id equals ref-id,
      // setting its end page and closed flag, then returns. If nothing matches, the call has no
      // effect and the range stays open.
      foreach (KeyValuePair<string, List<AbstractIndexingObject>> entry in Index) {
        bool found = false;
        foreach (AbstractIndexingObject aio in entry.Value) {
          if (aio is IndexEntryRangeBegin) {
            IndexEntryRangeBegin t = (IndexEntryRangeBegin)aio;
            if (ref_id.Equals(t.id)) {
              t.RangeEndPageNumber = page_number_physical;
              t.bClosed = true;
              found = true;
              break;
            }
          }
        }
        if (found) {
          return;
        }
      }
    }

    /// <summary>
    /// The first bar starts generation 1 holding only that bar. Later bars copy the last generation
    /// under the next number and add to the copy, so the history only grows. Begin A gives
    /// generation 1 with A, begin B gives 2 with A and B, then ending A gives 3 with B.
    /// </summary>
    public void addChangeBar(ChangeBar change_bar) {
      if (ExtendedList<object>.empty(_change_bar_generations)) {
        _change_bar_generation_sequence++;
        ChangeBarGeneration cbg = new();
        cbg.generation = _change_bar_generation_sequence;
        cbg.addBar(change_bar);
        _change_bar_generations.push_back(cbg);
        return;
      }
      ChangeBarGeneration last = getCopyOfLastChangeBarSet();
      last.addBar(change_bar);
      _change_bar_generations.push_back(last);
    }

    /// <summary>
    /// Advances the shared sequence number even though the copy is only returned; each caller here
    /// pushes it straight onto the history, which keeps generation numbers and list order matched.
    /// </summary>
    private ChangeBarGeneration getCopyOfLastChangeBarSet() {
      if (ExtendedList<object>.empty(_change_bar_generations)) {
        return null;
      }
      ChangeBarGeneration last = (ChangeBarGeneration)_change_bar_generations.last();
      _change_bar_generation_sequence++;
      ChangeBarGeneration ret = new();
      ret.generation = _change_bar_generation_sequence;
      ret.addBars(last);
      return ret;
    }

    /// <summary>
    /// Logs a warning and adds no generation when no change bar was ever begun or the end element
    /// lacks a change-bar-class; otherwise the end element is passed to remove on a fresh copy of
    /// the last generation, and that copy becomes the prevailing set.
    /// </summary>
    public void removePrevailingChangeBar(ObjectWithAttributes end) {
      if (ExtendedList<object>.empty(_change_bar_generations)) {
        Logger.getLogger()
          .warning("found a change-bar-end at " + end.getXMLLocation() +
                   " cannot find matching change-bar-begin");
        return;
      }
      if (StringHelper.empty(end.get(Ids.CHANGE_BAR_CLASS).getSpecifiedWithUnits())) {
        Logger.getLogger()
          .warning("found a change-bar-end at " + end.getXMLLocation() +
                   " with missing or empty change-bar-class");
        return;
      }
      ChangeBarGeneration cbg = getCopyOfLastChangeBarSet();
      cbg.remove(end);
      _change_bar_generations.push_back(cbg);
    }

    /// <summary>
    /// Generation 0 means no change bars have been started; otherwise the result is the number of
    /// the latest generation.
    /// </summary>
    public int getChangeBarPrevailingSetNumber() {
      if (ExtendedList<object>.empty(_change_bar_generations)) {
        return 0;
      }
      ChangeBarGeneration cbg = (ChangeBarGeneration)_change_bar_generations.last();
      return cbg.generation;
    }

    /// <summary>
    /// True once any generation has been created, even if every bar has since ended.
    /// </summary>
    public bool getChangeBarsUsedInThisDocument() { return _change_bar_generation_sequence != 0; }

    public bool getBidiProcessingOrShapingRequired() {
      return _bidi_processing_or_shaping_required;
    }

    public void setBidiProcessingOrShapingRequired(bool value) {
      _bidi_processing_or_shaping_required = value;
    }

    public ITemporaryFileManager getTemporaryFileManager() {
      return _temporary_file_manager;
    }

    public void setTemporaryFileManager(ITemporaryFileManager manager) {
      // A null manager is rejected with an exception, so getTemporaryFileManager never returns
      // null.
      if (manager == null) {
        throw new IbexException("cannot set temporary file manager to null");
      }
      _temporary_file_manager = manager;
    }

    public void setLastFormattingResult(FormattingResult result) {
      _last_formatting_result = result;
    }

    public FormattingResult getLastFormattingResult() {
      return _last_formatting_result;
    }

    public HyperObjectsOverflowChecker getHyperObjectsOverflowChecker() {
      // Created on first request and reused for the rest of the run.
      if (_checker == null) {
        _checker = new();
      }
      return _checker;
    }

    public void setUsingDefaultColorProfile(bool value) {
      _using_default_color_profile = value;
    }

    public bool getUsingDefaultColorProfile() {
      return _using_default_color_profile;
    }

    public FRenderingContext setColorSpaceMainObjectNumber(FPDFObjectNum value) {
      _colorspace_main_object_number = value;
      return this;
    }

    public FPDFObjectNum getColorSpaceMainObjectNumber() {
      return _colorspace_main_object_number;
    }

    public FRenderingContext setColorSpaceStreamObjectNumber(FPDFObjectNum value) {
      _colorspace_stream_object_number = value;
      return this;
    }

    public FPDFObjectNum getColorSpaceStreamObjectNumber() {
      return _colorspace_stream_object_number;
    }

    /// <summary>
    /// Both read from the catalog, which must be set before either is called.
    /// </summary>
    public PDFObject getDefaultColorSpace() {
      return Catalog.getDefaultICCColorSpace();
    }

    public PDFObject getDefaultColorSpaceStream() {
      return Catalog.getDefaultColorSpaceStream();
    }

    /// <summary>Return an array (stored indirect) of ICCBased DefaultColorSpaceStream</summary>
    public PrimitiveArrayExpandable getPrimitiveReferenceToDefaultColorStream() {
      // Builds the two-element array ICCBased followed by an indirect reference to the default
      // color space stream.
      PrimitiveArrayExpandable arr = new();
      arr.add(Names.ICCBASED);
      arr.add(new IndirectReference(getDefaultColorSpaceStream()));
      return arr;
    }

    public DateTime getCreationDateTime() {
      // An OverrideCreationDate in the settings takes precedence over the time captured at
      // construction, giving a fixed date whenever it is set.
      if (Settings is { OverrideCreationDate: not null }) {
        return Settings.OverrideCreationDate.Value;
      }
      return _creation_date_time;
    }

    public void setAuthorLoadedFromMetadata(bool value) {
      _author_loaded_from_metadata = value;
    }

    public bool getAuthorLoadedFromMetadata() {
      return _author_loaded_from_metadata;
    }

    public void setSubjectLoadedFromMetadata(bool value) {
      _subject_loaded_from_metadata = value;
    }

    public bool getSubjectLoadedFromMetadata() {
      return _subject_loaded_from_metadata;
    }

    public void setKeywordsLoadedFromMetadata(bool value) {
      _keywords_loaded_from_metadata = value;
    }

    public bool getKeywordsLoadedFromMetadata() {
      return _keywords_loaded_from_metadata;
    }

    public ILogicalFont getFont(int InFontHandle) {
      // Negative handles and handles never issued give null rather than an exception.
      if (InFontHandle < 0 || InFontHandle >= FontsIndexedByHandle.Count) {
        return null;
      }
      return FontsIndexedByHandle[InFontHandle];
    }

    public int GetFontHandleFromFactory(ObjectWithAttributes node) {
      // Passing -1 asks the factory for a font without a specific code point; the next overload
      // passes a code point through instead.
      ILogicalFont font = mFontFactory.getFont(node, -1);
      return getFontHandle(font);
    }

    public int GetFontHandleFromFactory(ObjectWithAttributes node, int code_point) {
      ILogicalFont font = mFontFactory.getFont(node, code_point);
      return getFontHandle(font);
    }

    public List<int> GetFontHandlesFromFactory(ObjectWithAttributes node) {
      // One handle per font returned by the factory, in the same order.
      List<ILogicalFont> fonts = mFontFactory.getFonts(node);
      List<int> ret = new();
      foreach (ILogicalFont font in fonts) {
        ret.Add(getFontHandle(font));
      }
      return ret;
    }

    public bool getUsing40BitEncryptor() { return _using_40_bit_enryptor; }

    public void setUsing40BitEncryptor(bool value) {
      _using_40_bit_enryptor = value;
    }

    public bool GetInFinalBidiProcessing() { return _in_final_bidi_processing; }

    public void setInFinalBidiProcessing(bool value) {
      _in_final_bidi_processing = value;
    }

    /// <summary>
    /// Counters are keyed by counter-name and created on first request. Only the first source to
    /// name a counter sets its starting value and increment flags; later sources with other values
    /// get the existing counter unchanged. A failure while reading those properties is logged and
    /// the counter keeps whatever was set before it.
    /// </summary>
    public CustomNumber getCustomNumber(CustomPageNumberCitationBase source) {
      if (source == null) {
        return null;
      }
      // only return one if it has been configured!
      if (!source.GetHasPropertyNotInherited(Ids.COUNTER_NAME)) {
        Logger.getLogger()
          .warning("ibex:custom-counter element is missing the counter-name attribute");
        return null;
      }
      if (_custom_numbers == null) {
        _custom_numbers = new();
      }
      string counter = source.get(Ids.COUNTER_NAME).getString(source);
      CustomNumber ret = (CustomNumber)_custom_numbers.getObject(counter);
      if (ret == null) {
        Logger.getLogger()
          .info("creating custom number " + counter);
        ret = new();
        _custom_numbers.Add(counter, ret);
        try {
          if (source.GetHasPropertyNotInherited(Ids.VALUE)) {
            int value = source.get(Ids.VALUE).getInteger(source);
            ret.value = value;
          }
          if (source.GetHasPropertyNotInherited(Ids.COUNTER_POST_INCREMENT)) {
            string post = source.get(Ids.COUNTER_POST_INCREMENT).getString(source);
            // The increment flags turn on only for the exact string true.
            if ("true".Equals(post)) {
              ret.post_increment = true;
            }
          }
          if (source.GetHasPropertyNotInherited(Ids.COUNTER_PRE_INCREMENT)) {
            string pre = source.get(Ids.COUNTER_PRE_INCREMENT).getString(source);
            if ("true".Equals(pre)) {
              ret.pre_increment = true;
            }
          }
        } catch (Exception e) {
          Logger.getLogger().warning(e);
        }
      }
      return ret;
    }

    public ChangeBarGeneration getChangeBarGeneration(int generation) {
      if (ExtendedList<object>.empty(_change_bar_generations)) {
        return null;
      }
      // Linear search through the history; an unknown generation number gives null.
      foreach (ChangeBarGeneration cbg in _change_bar_generations) {
        if (cbg.generation == generation) {
          return cbg;
        }
      }
      return null;
    }

    public void clearChangeBarBlockLists() {
      if (ExtendedList<object>.empty(_change_bar_generations)) {
        return;
      }
      // Clears the block lists of every generation, old ones included, not just the prevailing
      // one.
      foreach (object element in _change_bar_generations) {
        ChangeBarGeneration item = (ChangeBarGeneration)element;
        item.clearChangeBarBlockLists();
      }
    }

    public void addMarkerOccurrence(ObjectWithAttributes container, FOMarker marker, FPhysicalPageNum page_number) {
      // Markers without a class name are ignored. Each call appends an Occurrence recording the
      // physical page and whether the container's part is all, head or tail; the order of these
      // calls is the order the retrieve-position searches treat as first and last.
      string class_name = marker.get(Ids.MARKER_CLASS_NAME).getSpecifiedWithUnits();
      if (StringHelper.empty(class_name)) {
        return;
      }
      ExtendedList<object> list = null;
      if (!ExtendedMap<object, object>.empty(_markers)) {
        list = (ExtendedList<object>)_markers[class_name];
      }
      if (list == null) {
        list = new();
        _markers[class_name] = list;
      }
      Occurrence o = new();
      o.class_name = class_name;
      o.marker = marker;
      o.page_number = page_number;
      o.part = container.getPart();
      list.push_back(o);
    }

    public RegexWrapperFactory getRegexWrapperFactory() {
      return _regex_wrapper_factory;
    }

    public bool getMarkersAreUsedInThisDocument() { return _markers_are_used; }

    public FRenderingContext setMarkersAreUsedInThisDocument(bool value) {
      _markers_are_used = value;
      return this;
    }

    /// <summary>
    /// Linear search by reference equality, so two equal but distinct font objects get separate
    /// handles. An unseen font is appended and its index returned: with A and B registered, A gives
    /// 0, a new C gives 2, and C again gives 2.
    /// </summary>
    public int getFontHandle(ILogicalFont InFont) {
      int Size = FontsIndexedByHandle.Count;
      for (int i = 0; i < Size; i++) {
        if (InFont == FontsIndexedByHandle[i]) {
          return i;
        }
      }
      FontsIndexedByHandle.Add(InFont);
      return Size;
    }

    public bool getTransparentImagesUsed() {
      // True if any mapped value is a transparency group rather than a plain image XObject.
      if (ExtendedMap<object, object>.empty(_logical_image_to_xobject_image_or_transparency_group)) {
        return false;
      }
      foreach (KeyValuePair<object, object> pair in _logical_image_to_xobject_image_or_transparency_group) {
        object obj = pair.Value;
        if (obj is PDFTransparencyGroupXObject) {
          return true;
        }
      }
      return false;
    }

    public FloatHelper getFloatHelper() {
      return _float_helper_instance;
    }

    public PathComponentFactory getPathComponentFactory() {
      return _path_component_factory;
    }

    public void setProgressCallback(IProgressCallback callback) {
      _progress_callback = callback;
    }

    public void setPageNumberFormatCallback(IPageNumberFormatCallback callback) {
      _page_number_format_callback = callback;
    }

    public IPageNumberFormatCallback getPageNumberFormatCallback() { return _page_number_format_callback; }

    public IProgressCallback getProgressCallback() { return _progress_callback; }

    public void setFontCallback(IFontCallback callback) {
      _font_callback = callback;
    }

    public IFontCallback getFontCallback() { return _font_callback; }

    public bool getBidiCharactersInDocument() { return m_bidi_characters_in_document; }

    /// <summary>
    /// Sets the same flag that setBidiCharactersFoundFlag raises, and unlike that method can also
    /// clear it.
    /// </summary>
    public void setCharactersInDocument(bool value) {
      m_bidi_characters_in_document = value;
    }

    /// <summary>Parse this string, and if it contains characters that will cause
    /// bidi processing to be required, then set an internal flag</summary>
    public void setBidiCharactersFoundFlag(string text) {
      // Once the flag is set further text is not scanned. Otherwise characters are checked in
      // order and the scan stops at the first one that needs bidi processing or shaping; empty
      // text and a missing resolver leave the flag as it is.
      if (m_bidi_characters_in_document) {
        return;
      }
      if (StringHelper.empty(text)) {
        return;
      }

      BidiTypeResolver resolver = getBidiTypeResolver();
      if (resolver == null) {
        return;
      }
      for (int i = 0; i < text.Length; i++) {
        char c = text[i];
        if (resolver.getRequiresBidiOrShaping(c)) {
          m_bidi_characters_in_document = true;
          return;
        }
      }
    }

    public void incrementBlockElementWrittenCount() { _block_elements_written++; }

    public int getBlockElementsWrittenCount() { return _block_elements_written; }

    public void LoadFontFromMemory(string font_family, bool bold, bool italic, byte[] font_data) {
      // Adds a TrueType font held in memory to the font finder's database, storing the family name
      // in lower case whatever case was passed. A null or empty family name or empty data does
      // nothing.
      if (font_family == null || font_family.Length == 0) {
        return;
      }
      if (font_data == null || font_data.Length == 0) {
        return; // nothing to do.
      }
      FFontDatabase db = m_fontFinder.getDB();

      FontDatabaseEntry ff = new(font_type.truetype_from_memory);
      ff.name = font_family.ToLower();
      ff.font_data = font_data;
      ff.bold = bold;
      ff.italic_or_oblique = italic;
      db.AddFont(ff);
    }

    public void setFontAlias(string font_family, string alias) {
      // Argument order matters: the database call takes the alias first and the real family
      // second.
      m_fontFinder.getDB().setFontSubstitution(alias, font_family);
    }

    public void setNonRegistryFontIdentifier(string font_family, bool bold, bool italic, bool true_type,
      string identifier) {
      // a request to load a font, from the upstream program. Not an embedded font case (see
      // LoadFontFromMemory)
      if (font_family == null) {
        return;
      }
      FFontDatabase db = m_fontFinder.getDB();
      FontDatabaseEntry ff = new(true_type ? font_type.truetype : font_type.type1);
      ff.name = font_family;
      if (true_type) {
        ff.type = font_type.callback_truetype;
      } else {
        ff.type = font_type.callback_type1;
      }
      ff.bold = bold;
      ff.italic_or_oblique = italic;
      ff.callback_identifier = identifier;
      db.AddFont(ff);
    }

    public bool FirstTimeWritingHyperlinkAltText(int HyperlinkNumber) {
      // Paired with RememberFirstTimeWritingHyperlinkAltText: this query is true until that method
      // has been called for the number.
      return !WrittenHyperlinks.Contains(HyperlinkNumber);
    }

    public void RememberFirstTimeWritingHyperlinkAltText(int HyperlinkNumber) {
      WrittenHyperlinks.Add(HyperlinkNumber);
    }

    public void addAttachment(EmbeddedFileNode node) {
      if (node != null) {
        _embedded_files.push_back(node);
      }
    }

    public ExtendedList<object> getEmbeddedFiles() {
      return _embedded_files;
    }

    public void storeEmbeddedFileId(String id, PDFDictionary file) {
      // The value stored is the file's dictionary, and getEmbeddedFileNumber returns that
      // dictionary, or null for an id never stored.
      _embedded_file_id_to_object_number_map.Add(id, file);
    }

    public bool getIdIsEmbeddedFile(String id) {
      return _embedded_file_id_to_object_number_map != null &&
             _embedded_file_id_to_object_number_map.ContainsKey(id);
    }

    public PDFDictionary getEmbeddedFileNumber(String id) {
      if (_embedded_file_id_to_object_number_map == null) {
        return null;
      }
      return !_embedded_file_id_to_object_number_map.ContainsKey(id) ? null : (PDFDictionary)_embedded_file_id_to_object_number_map.getObject(id);
    }

    public void diagnostic(string str) {
      // Each diagnostic ends with a newline, so getDiagnostics returns one message per line.
      _diagnostics.Append(str).Append("\n");
    }

    public StringBuilder getDiagnostics() {
      return _diagnostics;
    }

    public int getNextObjectNumber() {
      if ((_object_counter) > Int32.MaxValue) {
        _object_counter = 0;
      }
      // Increments before returning, so with the counter starting at 1 the first call gives 2 and
      // getLastAllocatedObjectNumber then reports 2.
      _object_counter++; // increment it go the next allocation, which will generally be 1 - because used
      // by the full header
      return _object_counter;
    }

    public int getLastAllocatedObjectNumber() { return _object_counter; }

    public ExtendedMap<object, object> getImageToXObjectMap() {
      return _logical_image_to_xobject_image_or_transparency_group;
    }

    public ExtendedMap<object, object> getLogicalFonts() {
      return _logicalToPhysicalFontMap; // map ILogicalFonts to IPhysicalFonts early on
    }

    public IPhysicalFont getPhysicalFontFromLogicalFont(FRenderingContext rc, int font_handle) {
      ILogicalFont lf = getFont(font_handle);
      return getPhysicalFontFromLogicalFont(rc, lf);
    }

    public IPhysicalFont getPhysicalFontFromLogicalFont(FRenderingContext rc, ILogicalFontRO font) {
      // Could/should be several layers of originally-specified and bold, italic, or
      // oblique-only bits and pieces here and there, but not modelling all this yet
      // Or maybe can? Going to have bold shim. Italic and Oblique are currently not simulated
      // using a shim, probably would be hard since it's a side ways thing not up and down thing.

      if (font is BoldFontShim) {
        font = ((BoldFontShim)font).getRealFont();
      }
      IPhysicalFont ret = (IPhysicalFont)_logicalToPhysicalFontMap.getObject(font);
      if (ret != null) {
        return ret;
      }
      ret = FontObjectFactory.create(rc, font);
      _logicalToPhysicalFontMap[font] = ret; // cache this for later!
      return ret;
    }
    public void createImageXObjectIfNeeded(LogicalImage image) {
      // Builds the XObject only on the first call for an image and gives it an object number if it
      // has none, then sets the image's data to null and stores the XObject on the image; later
      // calls find it there and do nothing.
      XObject xo = image.getXObject();
      if (xo == null) {
        xo = ImageXObjectFactory.create(this, image);
        xo.setNumberIfZero(getObjectNumberer());
        image.setData(null);
        image.setXObject(xo); // put_in_block back into image for later lookup
      }
    }

    public void setImageToXObjectMapping(LogicalImage image, XObject image_or_group) {
      _logical_image_to_xobject_image_or_transparency_group.setObject(image, image_or_group);
    }

    public PDFTransparencyGroupXObject getTransparencyGroupForImage(LogicalImage image) {
      // Returns any group already mapped for the image; a newly built group is not stored here,
      // and setImageToXObjectMapping is the way to record it so later calls find it. The image
      // must already have its XObject, since its name and reference are used below.
      PDFTransparencyGroupXObject group = null;
      // one group per image, for now
      group = (PDFTransparencyGroupXObject)_logical_image_to_xobject_image_or_transparency_group.getObject(image);
      if (group != null) {
        return group;
      }
      group = new PDFTransparencyGroupXObject(this, getObjectNumberer().getNext());

      // Identity matrix: no scaling, rotation or offset is applied to the group's content.
      PrimitiveArrayOfInts matrix = new PrimitiveArrayOfInts(new[] { 1, 0, 0, 1, 0, 0 });
      PDFGroupEntry entry = new PDFGroupEntry();
      entry.addEntry(Names.S, Names.TRANSPARENCY);
      // PDF/X output uses DeviceCMYK as the group color space; every other output type uses the
      // ICCBased default color space stream.
      if (CreatingPDFX()) {
        entry.addEntry(Names.CS, Names.DEVICECMYK);
      } else {
        entry.addEntry(Names.CS, getPrimitiveReferenceToDefaultColorStream());
      }
      XObject ixo = image.getXObject();
      group.setImageXObject(ixo);

      ResourcesDictionary resources = new ResourcesDictionary();
      ProcSet procset = resources.getProcSet();
      // The box runs from 0,0 to the image width and height multiplied by 0.001 and truncated, so
      // a width of 72500 and height of 36000 give a box of 0 0 72 36.
      int[] bb = new int[]{ 0, 0, 1, 1 };
      bb[2] = (int)(image.getWidthMps() * 0.001f);
      bb[3] = (int)(image.getHeightMps() * 0.001f);
      PrimitiveArrayOfInts bbox = new PrimitiveArrayOfInts(bb);
      group.addEntry(Names.MATRIX, matrix).addEntry(Names.TYPE, Names.XOBJECT).addEntry(Names.SUBTYPE, Names.FORM)
        .addEntry(Names.FORMTYPE, new PrimitiveInteger(1)).addEntry(Names.BBOX, bbox).addEntry(Names.RESOURCES,
          resources);
      group.addEntry(Names.GROUP, entry);

      FPrimitiveDictionary image_dict = new FPrimitiveDictionary();
      // now have to draw or use the XObject in the group
      procset.add(Names.IMAGEC).add(Names.IMAGEB).add(Names.IMAGEI);
      resources.addEntry(Names.PROCSET, procset);
      // need to write this out once for each XObject to soft_mask_object_number, but dont' want not used images to be in there
      // so do it only now that we're definately writing them all
      image_dict.addEntry(ixo.getName(), new IndirectReference(ixo));
      // Further bitmap XObjects carried by a bitmap image, such as soft masks, are listed in the
      // group's XObject resources alongside the image itself.
      if (ixo is BitmapImageXObject) {
        // then we might well have some SMask things left to write into the /XObject dictionary
        ExtendedList<object> list = ((BitmapImageXObject)ixo).getAdditionalObjects();
        if (!ExtendedList<object>.empty(list)) {
          foreach (object obj in list) {
            if (obj is BitmapImageXObject) {
              BitmapImageXObject smask = (BitmapImageXObject)obj;
              image_dict.addEntry(smask.getName(), new IndirectReference(smask));
            }
          }
        }
      }
      resources.addEntry(Names.NAME_XOBJECT, image_dict);
      // The group's content is the single operator sequence /Name Do, drawing the image by its
      // resource name.
      group.append("/").append(ixo.getName().getValue()).append(" Do");
      return group;
    }

    /// <summary>called from assembler</summary>
    internal string GetIdForFootnoteNumber(int number) {
      if (footnoteNumberToId.ContainsKey(number)) {
        return footnoteNumberToId[number];
      }
      return "";
    }

    /// <summary>Called during writing of the root of the Structure Tree (reading the Ibex file)</summary>
    public void AddRoleMapEntry(string Role, string MapTo) {
      // Entries with a null or empty role or target are skipped; a repeated role replaces the
      // earlier target.
      if ((Role != null && Role.Length > 0) &&
          (MapTo != null && MapTo.Length > 0)) {
        RoleMap[Role] = MapTo;
      }
    }

    public Dictionary<string, string> GetRoleMap() {
      return RoleMap;
    }

    public string AllocateNextTHID(FPDFObjectNum ObjectNumber) {
      // Issues ids as decimal strings from 10001 upward and records each against the given object
      // number, so every id is unique within the context.
      int ThisKey = THIDKey++;
      string ThisID = ThisKey.ToString();
      IDTreeMap[ThisID] = ObjectNumber;
      return ThisID;
    }
    public Dictionary<string, FPDFObjectNum> GetIDTreeMap() {
      return IDTreeMap;
    }

    public void ClearTHDetails(int HeaderObjectNumber) {
      // Forgets every row stored for that table header; an unknown header number is ignored.
      if (THDetails.Headers.ContainsKey(HeaderObjectNumber)) {
        THDetails.Headers.Remove(HeaderObjectNumber);
      }
    }

    public void StashTHDetails(int HeaderObjectNumber, int RowNum, string THID, int ColumnLow, int ColumnHigh) {
      // Creates the header and row containers on first use and appends a cell covering ColumnLow
      // to ColumnHigh inclusive; repeated calls for the same row add more cells rather than
      // replacing any.
      FTHHeader TheHeader = null;
      if (THDetails.Headers.ContainsKey(HeaderObjectNumber)) {
        TheHeader = THDetails.Headers[HeaderObjectNumber];
      } else {
        TheHeader = new FTHHeader();
        THDetails.Headers[HeaderObjectNumber] = TheHeader;
      }

      List<FTHCell> TheRow = null;
      if (TheHeader.Rows.ContainsKey(RowNum)) {
        TheRow = TheHeader.Rows[RowNum];
      } else {
        TheRow = new List<FTHCell>();
        TheHeader.Rows[RowNum] = TheRow;
      }

      FTHCell TheCell = new FTHCell();
      TheCell.ColumnLow = ColumnLow;
      TheCell.ColumnHigh = ColumnHigh;
      TheCell.THID = THID;
      TheRow.Add(TheCell);
    }

    /// <summary>Given a table header number (object number in the PDF file), a row number, and a cell number,
    /// look through the row, see if there is a TH that the cell specified lies beneath. If so include that
    /// if not look at preceding row, repeat until we run out of rows above (at which point return empty set)
    /// or find a set of TH headers</summary>
    public HashSet<string> GetTDDetailsFromSpecificRowOrAbove(int HeaderObjectNumber, int RowNum, int InColNumLo,
      int InColNumHi) {
      // For each column in the TD's range, takes the first TH cell in the row whose inclusive span
      // contains it, collecting ids without duplicates. The first row, walking upward from RowNum,
      // that yields any id ends the search. If row 1 holds A over 0 to 1 and B over 2 to 3, a TD
      // over columns 1 to 2 gets A and B; if row 1 is absent or yields nothing, row 0 is tried,
      // and an empty set results when no row does.
      HashSet<string> THIDStrings = new HashSet<string>();
      if (THDetails.Headers.ContainsKey(HeaderObjectNumber)) {
        FTHHeader TheHeader = THDetails.Headers[HeaderObjectNumber];
        while (RowNum >= 0) {
          if (TheHeader.Rows.ContainsKey(RowNum)) {
            List<FTHCell> TheRow = TheHeader.Rows[RowNum];
            for (int x = InColNumLo; x <= InColNumHi; x++) {
              foreach (FTHCell TheCell in TheRow) {
                if (x >= TheCell.ColumnLow) {
                  if (x <= TheCell.ColumnHigh) {
                    THIDStrings.Add(TheCell.THID);
                    break;
                  }
                }
              }
            }
            if (THIDStrings.Count > 0) {
              return THIDStrings;
            }
          }
          RowNum--;
        }
      }
      return THIDStrings;
    }

    /// <summary>Look at the last header, the the last row within that header. Search for the TH ids it contains that
    /// any of our cells sit beneath. Try the second last header etc if there are no ids found. Had almost forgotten
    /// the original reason for all this!</summary>
    public HashSet<string> GetTDDetailsFromLastHeaderRow(int HeaderObjectNumber, int InColNumLo, int InColNumHi) {
      // Starts from row Count-1 and relies on each inner call walking upward on its own, so the
      // first non-empty answer is returned; an unknown header gives an empty set.
      if (THDetails.Headers.ContainsKey(HeaderObjectNumber)) {
        FTHHeader TheHeader = THDetails.Headers[HeaderObjectNumber];
        int RowNum = TheHeader.Rows.Count - 1;
        while (RowNum >= 0) {
          HashSet<string> TheIDs = GetTDDetailsFromSpecificRowOrAbove(HeaderObjectNumber, RowNum, InColNumLo, InColNumHi);
          if (TheIDs.Count > 0) {
            return TheIDs;
          }
          RowNum--;
        }
      }
      return new HashSet<string>();
    }

    /// <summary>Provided incase someone wants to debug quickly</summary>
    public bool TopOfStructureElementStackIs(string InType) {
      // An empty stack gives false; the root answers only to Document, a structure element to its
      // own type, and any other stackable to nothing.
      if (StructureElementStack.Count == 0) {
        return false;
      }
      IStructureStackable Top = StructureElementStack.Peek();
      if (Top is FStructElem) {
        return ((FStructElem)Top).ElementType == InType;
      }
      if (Top is FStructTreeRoot) {
        return "Document" == InType;
      }
      return false;
    }

    public FLogicalPageNum getLogicalPageNumberFromPhysical(FPhysicalPageNum PhysPageNumber) {
      if (PhysicalPageNumToLogicalPageNumber.ContainsKey(PhysPageNumber)) {
        return PhysicalPageNumToLogicalPageNumber.get(PhysPageNumber);
      }
      return new FLogicalPageNum(0); // not found
    }

    public IStructureStackable PeekStructureElementStack() {
      // Stack.Peek and Stack.Pop throw InvalidOperationException on an empty stack; after the full
      // constructor that happens only once the root itself has been popped.
      return StructureElementStack.Peek();
    }

    public void PopStructureElementStack() {
      StructureElementStack.Pop();
    }

    public void PushStructureElementStack(IStructureStackable Child) {
      StructureElementStack.Push(Child);
    }

    public int CountStructureElementStack() {
      return StructureElementStack.Count;
    }

    public bool CreatingPDFA() {
      return OutputType == EOutputType.PDFA;
    }

    public bool CreatingPDFX() {
      return OutputType == EOutputType.PDFX;
    }

    public bool CreatingPDFUA() {
      return OutputType == EOutputType.PDFUA;
    }

    /// <summary>Call before indexing or the renderer or anything else that calls into here</summary>
    public void SetCreatingPDFA(bool arg) {
      // The three setters share one output type, so the last call wins and passing false resets to
      // plain PDF whatever was chosen before: SetCreatingPDFA(true) followed by
      // SetCreatingPDFX(false) leaves PDF.
      OutputType = arg ? EOutputType.PDFA : EOutputType.PDF;
    }

    public void SetCreatingPDFX(bool arg) {
      OutputType = arg ? EOutputType.PDFX : EOutputType.PDF;
    }

    public void SetCreatingPDFUA(bool arg) {
      OutputType = arg ? EOutputType.PDFUA : EOutputType.PDF;
    }

    public bool RenderPagesAsSoonAsTheyAreFilled() {
      // False only for PDF/UA output; every other output type renders pages as they fill.
      return OutputType != EOutputType.PDFUA; // too tied to the logical structure writing
    }

    /// <summary>Flag for indexing or renderer. This one is for altering Renderer only</summary>
    public bool UseDeferredLines() {
      // Deferred lines are likewise switched off only for PDF/UA output.
      return (OutputType != EOutputType.PDFUA); // too tied to the logical structure writing
    }

    /// <summary>Release memory.</summary>
    public virtual void disposePage(FLogicalPage page) {
      // Virtual, so a subclass can change how a page is released.
      page.Dispose(); ;
    }

    /// <summary>A number of tweaks needed for PDFUA, or TAW specifically, use of AT reader. The first tweak is that
    /// each word needs to write it's own annotation, and must write it's own content with it's own final MCID.
    /// This means that if a line is justified (stretch or shrink) then there's real problems. As a result of
    /// sorting out this requirement, there are any number of other small changes cascading from that one.
    /// The logical structure writing could not have known this was going to be the case. I tried traditional
    /// patching and a two pass rendering algorithm, but this is another approach again, I am hoping it's better
    /// than what I was doing before</summary>
    internal bool EveryWordCreatesSeparateAnnotation() {
      // Constant true, so every caller takes the per-word annotation path whatever the output
      // type.
      return true; // for the moment at any rate
    }

    /// <summary>
    /// PDF is the zero value, so a context on which no SetCreating method was called produces plain
    /// PDF.
    /// </summary>
    internal enum EOutputType {
      PDF,
      PDFA,
      PDFUA,
      PDFX
    }

    /// <summary>This is used when checking /pdf:parent on an incoming structure tree element, and will also be used on
    /// return to /pdf:parent to see whether the element concerned will cause a byte sequence to be written into the
    /// content stream. This is done in case we are nested deep in structure when we should not be - voiding requirement
    /// for logical nesting rules that child structure elements must be contained within a parent structure element
    /// that has a lower MCID.</summary>
    public static HashSet<string> StructureItemsContainingText = new HashSet<string>() {
                                                                  "Annot",
                                                                  "BlockQuote",
                                                                  "P",
                                                                  "TOC",
                                                                  "TOCI",
                                                                  "BibEntry",
                                                                  "Code",
                                                                  "Figure",
                                                                  "Formula",
                                                                  "H",
                                                                  "H1",
                                                                  "H2",
                                                                  "H3",
                                                                  "H4",
                                                                  "H5",
                                                                  "H6",
                                                                  "Index",
                                                                  "Link",
                                                                  "Span",
                                                                  "P",
                                                                  "Quote"
                                                                };

    public class FTHDetails {
      public Dictionary<int, FTHHeader> Headers = new();
    }

    public class FTHHeader {
      public Dictionary<int, List<FTHCell>> Rows = new();
    }

    public class FTHCell {
      public string THID = "";
      /// <summary>
      /// With both columns at -1 a default cell matches no column index from 0 up; StashTHDetails
      /// sets both before adding a cell.
      /// </summary>
      public int ColumnLow = -1;
      public int ColumnHigh = -1;
    }
  }
}
