/*
 * Declares the string keys for formatting-object properties. Each constant holds a lowercase,
 * hyphenated property name as it would be written in input, so code can name a property through
 * one symbol instead of repeating a literal. The class has no state and no methods. Every member
 * is a compile-time const, so the compiler copies the string into each place that uses it. Most
 * names follow XSL-FO property names. The later part adds extension keys, several of which carry
 * an "ibex:" prefix.
 */
namespace ibex4.constants
{
	/// <summary>
	/// Internal, so these names can be used only inside this assembly. No instance is needed
	/// because every member is const and is read as PropertyNames.X. Changing a value changes the
	/// text at every use of that constant, but string literals typed elsewhere keep the old
	/// spelling.
	/// </summary>
	internal class PropertyNames
	{
		/// <summary>
		/// source-document and role are the XSL-FO common accessibility properties, which any
		/// formatting object may carry.
		/// </summary>
		public const string SOURCE_DOCUMENT = "source-document";
		public const string ROLE = "role";
		/// <summary>
		/// absolute-position goes with the four offsets that follow. Those offsets use fixed page
		/// sides rather than writing-mode-relative ones.
		/// </summary>
		public const string ABSOLUTE_POSITION = "absolute-position";
		public const string TOP = "top";
		public const string RIGHT = "right";
		public const string BOTTOM = "bottom";
		public const string LEFT = "left";
		// aural properties
		public const string AZIMUTH = "azimuth";
		/// <summary>
		/// These follow the CSS2 aural properties, which describe spoken rather than visual
		/// rendering.
		/// </summary>
		public const string CUE_AFTER = "cue-after";
		public const string CUE_BEFORE = "cue-before";
		public const string ELEVATION = "elevation";
		public const string PAUSE_AFTER = "pause-after";
		public const string PAUSE_BEFORE = "pause-before";
		public const string PITCH = "pitch";
		public const string PITCH_RANGE = "pitch-range";
		public const string PLAY_DURING = "play-during";
		public const string RICHNESS = "richness";
		public const string SPEAK = "speak";
		public const string SPEAK_HEADER = "speak-header";
		public const string SPEAK_NUMERAL = "speak-numeral";
		public const string SPEAK_PUNCTUATION = "speak-punctuation";
		public const string SPEAK_RATE = "speak-rate";
		public const string STRESS = "stress";
		public const string VOICE_FAMILY = "voice-family";
		public const string VOLUME = "volume";
		// background
		public const string BACKGROUND_ATTACHMENT = "background-attachment";
		/// <summary>
		/// Background position has separate horizontal and vertical keys here. The combined
		/// background-position shorthand has its own key among the compound names at the end, so
		/// both forms exist as distinct keys.
		/// </summary>
		public const string BACKGROUND_COLOR = "background-color";
		public const string BACKGROUND_IMAGE = "background-image";
		public const string BACKGROUND_REPEAT = "background-repeat";
		public const string BACKGROUND_POSITION_HORIZONTAL = "background-position-horizontal";
		public const string BACKGROUND_POSITION_VERTICAL = "background-position-vertical";
		// border-before group
		public const string BORDER_BEFORE_COLOR = "border-before-color";
		/// <summary>
		/// before, after, start and end name sides relative to the writing mode. The top, bottom,
		/// left and right groups below name fixed page sides. Each of the 8 sides has a color,
		/// style and width key, which gives 24 keys across these groups.
		/// </summary>
		public const string BORDER_BEFORE_STYLE = "border-before-style";
		public const string BORDER_BEFORE_WIDTH = "border-before-width";
		// border-after group
		public const string BORDER_AFTER_COLOR = "border-after-color";
		public const string BORDER_AFTER_STYLE = "border-after-style";
		public const string BORDER_AFTER_WIDTH = "border-after-width";
		// border-start group
		public const string BORDER_START_COLOR = "border-start-color";
		public const string BORDER_START_STYLE = "border-start-style";
		public const string BORDER_START_WIDTH = "border-start-width";
		// border-end group
		public const string BORDER_END_COLOR = "border-end-color";
		public const string BORDER_END_STYLE = "border-end-style";
		public const string BORDER_END_WIDTH = "border-end-width";
		// border-top group
		public const string BORDER_TOP_COLOR = "border-top-color";
		/// <summary>
		/// These absolute-side groups repeat the color/style/width triple, so a border can be given
		/// either way.
		/// </summary>
		public const string BORDER_TOP_STYLE = "border-top-style";
		public const string BORDER_TOP_WIDTH = "border-top-width";
		// border-bottom group
		public const string BORDER_BOTTOM_COLOR = "border-bottom-color";
		public const string BORDER_BOTTOM_STYLE = "border-bottom-style";
		public const string BORDER_BOTTOM_WIDTH = "border-bottom-width";
		// border-left group
		public const string BORDER_LEFT_COLOR = "border-left-color";
		public const string BORDER_LEFT_STYLE = "border-left-style";
		public const string BORDER_LEFT_WIDTH = "border-left-width";
		// border-right group
		public const string BORDER_RIGHT_COLOR = "border-right-color";
		public const string BORDER_RIGHT_STYLE = "border-right-style";
		public const string BORDER_RIGHT_WIDTH = "border-right-width";
		// padding
		public const string PADDING_BEFORE = "padding-before";
		/// <summary>
		/// Padding uses the same pairing as borders: four writing-mode-relative sides followed by
		/// four fixed sides, 8 keys in all.
		/// </summary>
		public const string PADDING_AFTER = "padding-after";
		public const string PADDING_START = "padding-start";
		public const string PADDING_END = "padding-end";
		public const string PADDING_TOP = "padding-top";
		public const string PADDING_BOTTOM = "padding-bottom";
		public const string PADDING_LEFT = "padding-left";
		public const string PADDING_RIGHT = "padding-right";
		/// <summary>
		/// country sits here next to padding but belongs with script and language at the end of the
		/// hyphenation group; the three together make up the locale properties in XSL-FO.
		/// </summary>
		public const string COUNTRY = "country";
		// font
		public const string FONT_FAMILY = "font-family";
		/// <summary>
		/// calculated-font-size is a key separate from font-size. It is not part of the font-* name
		/// family used by the keys around it.
		/// </summary>
		public const string FONT_SELECTION_STRATEGY = "font-selection-strategy";
		public const string FONT_SIZE = "font-size";
		public const string CALCULATED_FONT_SIZE = "calculated-font-size";
		public const string FONT_STRETCH = "font-stretch";
		public const string FONT_SIZE_ADJUST = "font-size-adjust";
		public const string FONT_STYLE = "font-style";
		public const string FONT_VARIANT = "font-variant";
		public const string FONT_WEIGHT = "font-weight";
		// hyphenation
		public const string HYPHENATE = "hyphenate";
		/// <summary>
		/// In XSL-FO, the push and remain counts set the minimum number of characters after and
		/// before a hyphenation point. The ladder count limits how many consecutive lines may end
		/// in a hyphen.
		/// </summary>
		public const string HYPHENATION_CHARACTER = "hyphenation-character";
		public const string HYPHENATION_PUSH_CHARACTER_COUNT = "hyphenation-push-character-count";
		public const string HYPHENATION_REMAIN_CHARACTER_COUNT = "hyphenation-remain-character-count";
		public const string HYPHENATION_LADDER_COUNT = "hyphenation-ladder-count";
		public const string SCRIPT = "script";
		public const string LANGUAGE = "language";
		// margin
		public const string MARGIN_TOP = "margin-top";
		/// <summary>
		/// This group mixes the fixed-side margins with the relative space-before/after,
		/// space-start/end and start/end-indent keys. relative-position is also listed here.
		/// </summary>
		public const string MARGIN_BOTTOM = "margin-bottom";
		public const string MARGIN_LEFT = "margin-left";
		public const string MARGIN_RIGHT = "margin-right";
		public const string SPACE_AFTER = "space-after";
		public const string SPACE_BEFORE = "space-before";
		public const string START_INDENT = "start-indent";
		public const string END_INDENT = "end-indent";
		public const string SPACE_END = "space-end";
		public const string SPACE_START = "space-start";
		public const string RELATIVE_POSITION = "relative-position";
		// alignment
		public const string ALIGNMENT_ADJUST = "alignment-adjust";
		/// <summary>
		/// These keys control alignment across the writing-mode axes: baselines, the shift from the
		/// baseline, and display-align, which places content in the block-progression direction.
		/// </summary>
		public const string ALIGNMENT_BASELINE = "alignment-baseline";
		public const string BASELINE_SHIFT = "baseline-shift";
		public const string DISPLAY_ALIGN = "display-align";
		public const string DOMINANT_BASELINE = "dominant-baseline";
		public const string RELATIVE_ALIGN = "relative-align";
		// dimensions
		public const string BLOCK_PROGRESSION_DIMENSION = "block-progression-dimension";
		/// <summary>
		/// block-progression-dimension and inline-progression-dimension are the
		/// writing-mode-relative height and width. content-height, content-width, scaling and
		/// scaling-method size replaced content such as images.
		/// </summary>
		public const string CONTENT_HEIGHT = "content-height";
		public const string CONTENT_WIDTH = "content-width";
		public const string INLINE_PROGRESSION_DIMENSION = "inline-progression-dimension";
		public const string SCALING = "scaling";
		public const string SCALING_METHOD = "scaling-method";
		// lines and text
		public const string HYPHENATION_KEEP = "hyphenation-keep";
		/// <summary>
		/// ibex:text-align-only and ibex:text-align-first are prefixed extension keys placed beside
		/// the standard text-align and text-align-last. Text decoration is split into separate
		/// underline, overline and line-through keys, and the text-decoration shorthand appears at
		/// the end.
		/// </summary>
		public const string LAST_LINE_END_INDENT = "last-line-end-indent";
		public const string LINE_HEIGHT = "line-height";
		public const string LINE_HEIGHT_SHIFT_ADJUSTMENT = "line-height-shift-adjustment";
		public const string LINE_STACKING_STRATEGY = "line-stacking-strategy";
		public const string LINEFEED_TREATMENT = "linefeed-treatment";
		public const string WHITE_SPACE_TREATMENT = "white-space-treatment";
		public const string TEXT_ALIGN = "text-align";
		public const string TEXT_ALIGN_LAST = "text-align-last";
		public const string IBEX_TEXT_ALIGN_ONLY = "ibex:text-align-only";
		public const string IBEX_TEXT_ALIGN_FIRST = "ibex:text-align-first";
		public const string TEXT_INDENT = "text-indent";
		public const string WHITE_SPACE_COLLAPSE = "white-space-collapse";
		public const string WRAP_OPTION = "wrap-option";
		public const string VERTICAL_ALIGN = "vertical-align";
		public const string CHARACTER = "character";
		public const string LETTER_SPACING = "letter-spacing";
		public const string SUPPRESS_AT_LINE_BREAK = "suppress-at-line-break";
		public const string TEXT_DECORATION_UNDERLINE = "text-decoration-underline";
		public const string TEXT_DECORATION_OVERLINE = "text-decoration-overline";
		public const string TEXT_DECORATION_LINE_THROUGH = "text-decoration-line-through";
		public const string TEXT_SHADOW = "text-shadow";
		public const string TEXT_TRANSFORM = "text-transform";
		public const string TREAT_AS_WORD_SPACE = "treat-as-word-space";
		public const string WORD_SPACING = "word-spacing";
		// color
		public const string COLOR = "color";
		/// <summary>
		/// color-profile-name and rendering-intent are paired with color here.
		/// </summary>
		public const string COLOR_PROFILE_NAME = "color-profile-name";
		public const string RENDERING_INTENT = "rendering-intent";
		// float
		public const string CLEAR = "clear";
		/// <summary>
		/// clear and float control side floats, and intrusion-displace controls how neighbouring
		/// content gives way to them.
		/// </summary>
		public const string FLOAT = "float";
		public const string INTRUSION_DISPLACE = "intrusion-displace";
		// keeps and breaks
		public const string BREAK_AFTER = "break-after";
		/// <summary>
		/// break-before and break-after force breaks. The keep-* keys, orphans and widows limit
		/// where breaks may fall.
		/// </summary>
		public const string BREAK_BEFORE = "break-before";
		public const string KEEP_TOGETHER = "keep-together";
		public const string KEEP_WITH_NEXT = "keep-with-next";
		public const string KEEP_WITH_PREVIOUS = "keep-with-previous";
		public const string ORPHANS = "orphans";
		public const string WIDOWS = "widows";
		// layout
		public const string CLIP = "clip";
		/// <summary>
		/// clip, overflow, reference-orientation and span describe areas. In XSL-FO, span selects
		/// whether a block spans all columns.
		/// </summary>
		public const string OVERFLOW = "overflow";
		public const string REFERENCE_ORIENTATION = "reference-orientation";
		public const string SPAN = "span";
		// leader and rule
		public const string LEADER_ALIGNMENT = "leader-alignment";
		/// <summary>
		/// white-space is the XSL-FO shorthand for whitespace handling and is listed here away from
		/// the text group. ibex:bleed-width and ibex:trim-width are single-value keys; per-side
		/// versions follow in the bleed and trim group.
		/// </summary>
		public const string LEADER_PATTERN = "leader-pattern";
		public const string LEADER_PATTERN_WIDTH = "leader-pattern-width";
		public const string LEADER_LENGTH = "leader-length";
		public const string RULE_STYLE = "rule-style";
		public const string RULE_THICKNESS = "rule-thickness";
		public const string WHITE_SPACE = "white-space";
		public const string IBEX_BLEED_WIDTH = "ibex:bleed-width";
		public const string IBEX_TRIM_WIDTH = "ibex:trim-width";
		// dynamic effects
		public const string ACTIVE_STATE = "active-state";
		/// <summary>
		/// internal-destination names an id in the same document, and external-destination names an
		/// outside target. The remaining keys drive link presentation and multi-switch state
		/// changes.
		/// </summary>
		public const string AUTO_RESTORE = "auto-restore";
		public const string CASE_NAME = "case-name";
		public const string CASE_TITLE = "case-title";
		public const string DESTINATION_PLACEMENT_OFFSET = "destination-placement-offset";
		public const string EXTERNAL_DESTINATION = "external-destination";
		public const string INTERNAL_DESTINATION = "internal-destination";
		public const string INDICATE_DESTINATION = "indicate-destination";
		public const string SHOW_DESTINATION = "show-destination";
		public const string STARTING_STATE = "starting-state";
		public const string SWITCH_TO = "switch-to";
		public const string TARGET_PRESENTATION_CONTEXT = "target-presentation-context";
		public const string TARGET_PROCESSING_CONTEXT = "target-processing-context";
		public const string TARGET_STYLESHEET = "target-stylesheet";
		// markers
		public const string MARKER_CLASS_NAME = "marker-class-name";
		/// <summary>
		/// A marker's marker-class-name is matched against a retrieve-marker's retrieve-class-name,
		/// so both keys carry the same class names. The within-table variants apply to table
		/// retrieval.
		/// </summary>
		public const string RETRIEVE_CLASS_NAME = "retrieve-class-name";
		public const string RETRIEVE_POSITION = "retrieve-position";
		public const string RETRIEVE_BOUNDARY = "retrieve-boundary";
		public const string RETRIEVE_POSITION_WITHIN_TABLE = "retrieve-position-within-table";
		public const string RETRIEVE_BOUNDARY_WITHIN_TABLE = "retrieve-boundary-within-table";
		// number to string conversion
		public const string FORMAT = "format";
		/// <summary>
		/// These keys turn a number into text: the format pattern, digit grouping by separator and
		/// size, and letter-value.
		/// </summary>
		public const string GROUPING_SEPARATOR = "grouping-separator";
		public const string GROUPING_SIZE = "grouping-size";
		public const string LETTER_VALUE = "letter-value";
		// pagination
		public const string BLANK_OR_NOT_BLANK = "blank-or-not-blank";
		/// <summary>
		/// These keys cover page masters and sequences. master-name defines a master and
		/// master-reference points to one, and region-name and flow-name link content to regions in
		/// the same way.
		/// </summary>
		public const string COLUMN_COUNT = "column-count";
		public const string COLUMN_GAP = "column-gap";
		public const string EXTENT = "extent";
		public const string DISTANCE = "distance";
		public const string FLOW_NAME = "flow-name";
		public const string FORCE_PAGE_COUNT = "force-page-count";
		public const string INITIAL_PAGE_NUMBER = "initial-page-number";
		public const string MASTER_NAME = "master-name";
		public const string MASTER_REFERENCE = "master-reference";
		public const string MAXIMUM_REPEATS = "maximum-repeats";
		public const string MEDIA_USAGE = "media-usage";
		public const string ODD_OR_EVEN = "odd-or-even";
		public const string PAGE_HEIGHT = "page-height";
		public const string PAGE_POSITION = "page-position";
		public const string PAGE_WIDTH = "page-width";
		public const string PRECEDENCE = "precedence";
		public const string REGION_NAME = "region-name";
		// tables
		public const string BORDER_AFTER_PRECEDENCE = "border-after-precedence";
		/// <summary>
		/// The border-*-precedence keys rank competing borders when table borders collapse. The
		/// number-columns and number-rows keys count the columns or rows a cell or column spans or
		/// repeats.
		/// </summary>
		public const string BORDER_BEFORE_PRECEDENCE = "border-before-precedence";
		public const string BORDER_COLLAPSE = "border-collapse";
		public const string BORDER_END_PRECEDENCE = "border-end-precedence";
		public const string BORDER_SEPARATION = "border-separation";
		public const string BORDER_START_PRECEDENCE = "border-start-precedence";
		public const string CAPTION_SIDE = "caption-side";
		public const string COLUMN_NUMBER = "column-number";
		public const string COLUMN_WIDTH = "column-width";
		public const string EMPTY_CELLS = "empty-cells";
		public const string ENDS_ROW = "ends-row";
		public const string NUMBER_COLUMNS_REPEATED = "number-columns-repeated";
		public const string NUMBER_COLUMNS_SPANNED = "number-columns-spanned";
		public const string STARTS_ROW = "starts-row";
		public const string NUMBER_ROWS_SPANNED = "number-rows-spanned";
		public const string TABLE_LAYOUT = "table-layout";
		public const string TABLE_OMIT_FOOTER_AT_BREAK = "table-omit-footer-at-break";
		public const string TABLE_OMIT_HEADER_AT_BREAK = "table-omit-header-at-break";
		// writing mode
		public const string DIRECTION = "direction";
		/// <summary>
		/// direction, unicode-bidi and writing-mode set text direction. The glyph-orientation keys
		/// rotate glyphs, and text-altitude and text-depth adjust line metrics.
		/// </summary>
		public const string GLYPH_ORIENTATION_HORIZONTAL = "glyph-orientation-horizontal";
		public const string GLYPH_ORIENTATION_VERTICAL = "glyph-orientation-vertical";
		public const string TEXT_ALTITUDE = "text-altitude";
		public const string TEXT_DEPTH = "text-depth";
		public const string UNICODE_BIDI = "unicode-bidi";
		public const string WRITING_MODE = "writing-mode";
		// miscellaneous
		public const string CONTENT_TYPE = "content-type";
		/// <summary>
		/// id and ref-id form a pair: ref-id names the id of another object, for example the target
		/// of a page-number citation.
		/// </summary>
		public const string ID = "id";
		public const string PROVISIONAL_LABEL_SEPARATION = "provisional-label-separation";
		public const string PROVISIONAL_DISTANCE_BETWEEN_STARTS = "provisional-distance-between-starts";
		public const string REF_ID = "ref-id";
		public const string SCORE_SPACES = "score-spaces";
		public const string SRC = "src";
		public const string VISIBILITY = "visibility";
		public const string Z_INDEX = "z-index";
		// index
		public const string INDEX_CLASS = "index-class";
		/// <summary>
		/// index-class, index-key and ref-index-key link index entries to their references. The
		/// merge-* keys control how collected page numbers are combined into ranges.
		/// </summary>
		public const string INDEX_KEY = "index-key";
		public const string REF_INDEX_KEY = "ref-index-key";
		public const string PAGE_NUMBER_TREATMENT = "page-number-treatment";
		public const string MERGE_PAGES_ACROSS_INDEX_KEY_REFERENCES = "merge-pages-across-index-key-references";
		public const string MERGE_SEQUENTIAL_PAGE_NUMBERS = "merge-sequential-page-numbers";
		public const string MERGE_RANGES_ACROSS_INDEX_KEY_REFERENCES = "merge-ranges-across-index-key-references";
		public const string SPACE_MINIMUM = "space-minimum";
		/// <summary>
		/// These names follow the parts that XSL-FO space and length values carry: minimum,
		/// optimum, maximum, precedence and conditionality. The two *-progression-direction names
		/// are the component names of border-separation.
		/// </summary>
		public const string SPACE_MAXIMUM = "space-maximum";
		public const string SPACE_OPTIMUM = "space-optimum";
		public const string SPACE_RETAIN = "space-retain";
		public const string SPACE_PRECEDENCE = "space-precedence";
		public const string LENGTH_CONDITIONAL_CONDITIONALITY = "length-conditional-conditionality";
		public const string INLINE_PROGRESSION_DIRECTION = "inline-progression-direction";
		public const string BLOCK_PROGRESSION_DIRECTION = "block-progression-direction";

		// metadata properties
		public const string SUBJECT = "subject";
		/// <summary>
		/// This group holds document information keys such as subject, author, keywords, title,
		/// creator and producer, together with page-mode, print-scaling, dpi, description and
		/// mime-type.
		/// </summary>
		public const string AUTHOR = "author";
		public const string KEYWORDS = "keywords";
		public const string TITLE = "title";
		public const string CREATOR = "creator";
		public const string PAGE_MODE = "page-mode";
		public const string PRODUCER = "producer";
		public const string PRINT_SCALING = "print-scaling";
		public const string DPI = "dpi";
		public const string DESCRIPTION = "description";
		public const string MIME_TYPE = "mime-type";

		/// <summary>
		/// open and kern are stand-alone keys. The counter-* keys name a counter together with its
		/// increments before and after use.
		/// </summary>
		public const string OPEN = "open";
		public const string KERN = "kern";
		public const string COUNTER_NAME = "counter-name";
		public const string COUNTER_POST_INCREMENT = "counter-post-increment";
		public const string COUNTER_PRE_INCREMENT = "counter-pre-increment";

		public const string COUNTER_INITIAL_VALUE = "counter-initial-value";
		/// <summary>
		/// counter-initial-value and the range-minimum/optimum/maximum triple share this block,
		/// each range key named by its part.
		/// </summary>
		public const string RANGE_MINIMUM = "range-minimum";
		public const string RANGE_MAXIMUM = "range-maximum";
		public const string RANGE_OPTIMUM = "range-optimum";

		/// <summary>
		/// The bsep- prefix keeps these separate from the plain *-progression-direction names
		/// above, for the two directions of border-separation.
		/// </summary>
		public const string BSEP_BLOCK_PROGRESSION_DIRECTION = "bsep-block-progression-direction";
		public const string BSEP_INLINE_PROGRESSION_DIRECTION = "bsep-inline-progression-direction";
		//
		// IBEX PROPERTIES START HERE
		
		public const string IBEX_WARNING_ON_OVERFLOW = "ibex-warning-on-overflow";

		/// <summary>
		/// flow-map-name and the three *-reference keys link a named flow map to the flows and
		/// regions it assigns.
		/// </summary>
		public const string FLOW_MAP_NAME = "flow-map-name";
		public const string FLOW_NAME_REFERENCE = "flow-name-reference";
		public const string FLOW_MAP_REFERENCE = "flow-map-reference";
		public const string REGION_NAME_REFERENCE = "region-name-reference";

		// 'bleed' and 'trim' ability
		public const string IBEX_BLEED_TOP_WIDTH = "ibex:bleed-top-width";
		/// <summary>
		/// Each page side has its own bleed and trim key. These sit beside the single
		/// ibex:bleed-width and ibex:trim-width keys in the leader and rule group.
		/// </summary>
		public const string IBEX_BLEED_LEFT_WIDTH = "ibex:bleed-left-width";
		public const string IBEX_BLEED_BOTTOM_WIDTH = "ibex:bleed-bottom-width";
		public const string IBEX_BLEED_RIGHT_WIDTH = "ibex:bleed-right-width";
		public const string IBEX_TRIM_TOP_WIDTH = "ibex:trim-top-width";
		public const string IBEX_TRIM_LEFT_WIDTH = "ibex:trim-left-width";
		public const string IBEX_TRIM_BOTTOM_WIDTH = "ibex:trim-bottom-width";
		public const string IBEX_TRIM_RIGHT_WIDTH = "ibex:trim-right-width";

		// Overprinting
		public const string IBEX_OVERPRINT_STROKING = "ibex:overprint-stroking";
		/// <summary>
		/// Stroking and non-stroking overprint are separate keys, and the overprint mode is a
		/// third.
		/// </summary>
		public const string IBEX_OVERPRINT_NONSTROKING = "ibex:overprint-nonstroking";
		public const string IBEX_OVERPRINT_MODE = "ibex:overprint-mode";

		// Rounded corners
		public const string IBEX_RADIUS_TOP_LEFT = "ibex:radius-top-left";
		/// <summary>
		/// Each corner has its own radius key; no single all-corners radius key is declared.
		/// </summary>
		public const string IBEX_RADIUS_TOP_RIGHT = "ibex:radius-top-right";
		public const string IBEX_RADIUS_BOTTOM_LEFT = "ibex:radius-bottom-left";
		public const string IBEX_RADIUS_BOTTOM_RIGHT = "ibex:radius-bottom-right";

		/// <summary>
		/// ibex:keep-with-body is a prefixed keep key. It is separate from the keep-* keys in the
		/// keeps and breaks group.
		/// </summary>
		public const string IBEX_KEEP_WITH_BODY = "ibex:keep-with-body";

		// "Change bars"
		public const string CHANGE_BAR_CLASS = "change-bar-class";
		/// <summary>
		/// A change bar is described by its class, color, offset, placement, style and width, one
		/// key each.
		/// </summary>
		public const string CHANGE_BAR_COLOR = "change-bar-color";
		public const string CHANGE_BAR_OFFSET = "change-bar-offset";
		public const string CHANGE_BAR_PLACEMENT = "change-bar-placement";
		public const string CHANGE_BAR_STYLE = "change-bar-style";
		public const string CHANGE_BAR_WIDTH = "change-bar-width";

		public const string XMP_UPDATE_CREATION_DATE = "xmp-update-creation-date";
		/// <summary>
		/// These three keys each govern one field of XMP metadata: creation date, modification date
		/// and producer.
		/// </summary>
		public const string XMP_UPDATE_MODIFICATION_DATE = "xmp-update-modification-date";
		public const string XMP_UPDATE_PRODUCER = "xmp-update-producer";

		// viewer preferences
		public const string HIDE_TOOLBAR = "hide-toolbar"; // true|false
		/// <summary>
		/// These six keys are the viewer preference settings.
		/// </summary>
		public const string HIDE_MENUBAR = "hide-menubar"; // true|false
		public const string HIDE_WINDOW_UI = "hide-window-ui"; // true|false
		public const string FIT_WINDOW = "fit-window"; // true|false
		public const string CENTER_WINDOW = "center-window"; // true|false
		public const string DISPLAY_DOC_TITLE = "display-doc-title"; // true|false

		public const string SUBSAMPLE_THRESHOLD = "subsample-threshold";
		/// <summary>
		/// The subsample threshold and sample size are a pair of keys.
		/// </summary>
		public const string SUBSAMPLE_SAMPLE_SIZE = "subsample-sample-size";

		public const string NAME = "name";
		/// <summary>
		/// name and value form a generic key/value pair.
		/// </summary>
		public const string VALUE = "value";

		public const string BORDER_TYPE = "border-type";
		/// <summary>
		/// border-type and marginalia-destination-area are single keys with no related group.
		/// </summary>
		public const string MARGINALIA_DESTINATION_AREA = "marginalia-destination-area";

		// border properties at break - before, after, start, end
		public const string BORDER_BEFORE_BREAK = "border-before-break";
		/// <summary>
		/// There is one break key for each writing-mode-relative side. The border-break shorthand
		/// that covers them is the last key in the class.
		/// </summary>
		public const string BORDER_AFTER_BREAK = "border-after-break";
		public const string BORDER_START_BREAK = "border-start-break";
		public const string BORDER_END_BREAK = "border-end-break";

		public const string IBEX_ALT = "ibex:alt";
		/// <summary>
		/// ibex:alt and ibex:abbrev carry alternate and abbreviated text under the ibex: prefix.
		/// </summary>
		public const string IBEX_ABBREV = "ibex:abbrev";

		// xml:lang property
		public const string XML_LANG = "xml:lang";

		/// <summary>
		/// ignore-role-attributes is a single flag key beside xml:lang. xml:lang keeps the XML
		/// namespace prefix in its text.
		/// </summary>
		public const string IGNORE_ROLE_ATTRIBUTES = "ignore-role-attributes";

		// compound properties
		public const string BACKGROUND = "background";
		/// <summary>
		/// Each shorthand groups values that the individual keys above hold separately. For
		/// example, border-top covers border-top-color, border-top-style and border-top-width. The
		/// page-break-*, position and size names follow CSS.
		/// </summary>
		public const string BACKGROUND_POSITION = "background-position";
		public const string BORDER = "border";
		public const string BORDER_BOTTOM = "border-bottom";
		public const string BORDER_COLOR = "border-color";
		public const string BORDER_LEFT = "border-left";
		public const string BORDER_RIGHT = "border-right";
		public const string BORDER_STYLE = "border-style";
		public const string BORDER_SPACING = "border-spacing";
		public const string BORDER_TOP = "border-top";
		public const string BORDER_WIDTH = "border-width";
		public const string TEXT_DECORATION = "text-decoration";
		public const string FONT = "font";
		public const string MARGIN = "margin";
		public const string PADDING = "padding";
		public const string PAGE_BREAK_AFTER = "page-break-after";
		public const string PAGE_BREAK_BEFORE = "page-break-before";
		public const string PAGE_BREAK_INSIDE = "page-break-inside";
		public const string POSITION = "position";
		public const string SIZE = "size";
		public const string BORDER_BREAK = "border-break";
	}
}
