/*
 * Assigns a fixed integer id to each attribute name and builds lookup tables indexed by that id.
 * The ids are compile-time constants. The static constructor writes each name into a string-to-id
 * map and an id-to-string array, then sets per-id boolean flags: cached, shared, inherited,
 * allowsInherit, relative and appendEvenIfNotInherited. For the sixteen ids flagged relative, it
 * also stores in lrtb and rltb the absolute id each one stands for in each of two direction
 * tables. Every table is a public static field sized by MAX and indexed directly by id, so the
 * static constructor must run before any table is read.
 */
using System;
using ibex4.collections;

namespace ibex4.constants {
    /**
	* Constants for published Ibex attributes and their values.
	**/
    class Ids {
        /// <summary>
        /// Ids run from 1 to 350 with no gaps and no repeats, and each value is used directly as an
        /// index into the arrays declared after MAX. No id is 0, so slot 0 of each array is never
        /// written by the static constructor: names[0] stays null, every flag array holds false
        /// there, and lrtb[0] and rltb[0] hold 0. A new id needs the next free number and a
        /// matching increase of MAX, otherwise its writes fall outside the arrays during type
        /// initialization.
        /// </summary>
        public const int SOURCE_DOCUMENT = 1;
        /// <summary>
        /// ROLE gets cached and allowsInherit but not shared, which separates it from the five
        /// position ids that follow. SOURCE_DOCUMENT before it gets allowsInherit and nothing else.
        /// </summary>
        public const int ROLE = 2;
        /// <summary>
        /// ABSOLUTE_POSITION through LEFT (3 to 7) get an identical flag set from the static
        /// constructor: cached, allowsInherit and shared. None of them is flagged relative, so even
        /// RIGHT and LEFT have no lrtb or rltb entry of their own.
        /// </summary>
        public const int ABSOLUTE_POSITION = 3;
        public const int TOP = 4;
        public const int RIGHT = 5;
        public const int BOTTOM = 6;
        public const int LEFT = 7;
        public const int AZIMUTH = 8;
        /// <summary>
        /// CUE_AFTER belongs to the run AZIMUTH through VOLUME (8 to 25), which is registered by
        /// name only. For every id in that run, all six flag arrays read false and lrtb and rltb
        /// read 0.
        /// </summary>
        public const int CUE_AFTER = 9;
        public const int CUE_BEFORE = 10;
        public const int ELEVATION = 11;
        public const int PAUSE_AFTER = 12;
        public const int PAUSE_BEFORE = 13;
        public const int PITCH = 14;
        public const int PITCH_RANGE = 15;
        public const int PLAY_DURING = 16;
        public const int RICHNESS = 17;
        public const int SPEAK = 18;
        public const int SPEAK_HEADER = 19;
        public const int SPEAK_NUMERAL = 20;
        public const int SPEAK_PUNCTUATION = 21;
        public const int SPEAK_RATE = 22;
        public const int STRESS = 23;
        public const int VOICE_FAMILY = 24;
        public const int VOLUME = 25;
        /// <summary>
        /// The six background ids (26 to 31) all get allowsInherit and shared, and five of them
        /// also get cached; BACKGROUND_ATTACHMENT is the one without cached. The shorthand names
        /// BACKGROUND and BACKGROUND_POSITION have their own ids, 234 and 235, and no flags.
        /// </summary>
        public const int BACKGROUND_ATTACHMENT = 26;
        public const int BACKGROUND_COLOR = 27;
        public const int BACKGROUND_IMAGE = 28;
        public const int BACKGROUND_REPEAT = 29;
        public const int BACKGROUND_POSITION_HORIZONTAL = 30;
        public const int BACKGROUND_POSITION_VERTICAL = 31;
        /// <summary>
        /// Ids 32 to 43 are the before, after, start and end border entries, three per side in the
        /// order color, style, width. They are the only border ids flagged relative. For each one
        /// the constructor stores a partner among 44 to 55 in lrtb and rltb. Example:
        /// BORDER_START_WIDTH (40) gets lrtb 52, BORDER_LEFT_WIDTH, and rltb 55,
        /// BORDER_RIGHT_WIDTH.
        /// </summary>
        public const int BORDER_BEFORE_COLOR = 32;
        public const int BORDER_BEFORE_STYLE = 33;
        public const int BORDER_BEFORE_WIDTH = 34;
        public const int BORDER_AFTER_COLOR = 35;
        public const int BORDER_AFTER_STYLE = 36;
        public const int BORDER_AFTER_WIDTH = 37;
        public const int BORDER_START_COLOR = 38;
        public const int BORDER_START_STYLE = 39;
        public const int BORDER_START_WIDTH = 40;
        public const int BORDER_END_COLOR = 41;
        public const int BORDER_END_STYLE = 42;
        public const int BORDER_END_WIDTH = 43;
        /// <summary>
        /// Ids 44 to 55 are the top, bottom, left and right border entries, and the relative border
        /// ids point at them. They are not flagged relative, so their own lrtb and rltb slots keep
        /// the array default 0, a value no constant uses. The color entries get cached and
        /// allowsInherit; the style and width entries also get shared.
        /// </summary>
        public const int BORDER_TOP_COLOR = 44;
        public const int BORDER_TOP_STYLE = 45;
        public const int BORDER_TOP_WIDTH = 46;
        public const int BORDER_BOTTOM_COLOR = 47;
        public const int BORDER_BOTTOM_STYLE = 48;
        public const int BORDER_BOTTOM_WIDTH = 49;
        public const int BORDER_LEFT_COLOR = 50;
        public const int BORDER_LEFT_STYLE = 51;
        public const int BORDER_LEFT_WIDTH = 52;
        public const int BORDER_RIGHT_COLOR = 53;
        public const int BORDER_RIGHT_STYLE = 54;
        public const int BORDER_RIGHT_WIDTH = 55;
        /// <summary>
        /// PADDING_BEFORE to PADDING_END (56 to 59) use the same relative scheme as the border ids
        /// and point at PADDING_TOP to PADDING_RIGHT (60 to 63) through lrtb and rltb. All eight
        /// padding ids get cached, allowsInherit and shared, and only the first four get relative
        /// as well.
        /// </summary>
        public const int PADDING_BEFORE = 56;
        public const int PADDING_AFTER = 57;
        public const int PADDING_START = 58;
        public const int PADDING_END = 59;
        public const int PADDING_TOP = 60;
        public const int PADDING_BOTTOM = 61;
        public const int PADDING_LEFT = 62;
        public const int PADDING_RIGHT = 63;
        /// <summary>
        /// The font ids (64 to 72) do not share one flag pattern. FONT_SIZE and
        /// CALCULATED_FONT_SIZE lack shared. FONT_SELECTION_STRATEGY lacks cached. FONT_STRETCH and
        /// FONT_SIZE_ADJUST get only cached and shared, with neither inheritance flag. The
        /// remaining ids get cached, inherited, allowsInherit and shared. The FONT shorthand is the
        /// separate, unflagged id 246.
        /// </summary>
        public const int FONT_FAMILY = 64;
        public const int FONT_SELECTION_STRATEGY = 65;
        public const int FONT_SIZE = 66;
        public const int CALCULATED_FONT_SIZE = 67;
        public const int FONT_STRETCH = 68;
        public const int FONT_SIZE_ADJUST = 69;
        public const int FONT_STYLE = 70;
        public const int FONT_VARIANT = 71;
        public const int FONT_WEIGHT = 72;
        /// <summary>
        /// COUNTRY, LANGUAGE and SCRIPT are all shared, and none of them has an inheritance flag;
        /// only LANGUAGE is also cached. XML_LANG (349) has its own name string and flags, so it
        /// does not alias LANGUAGE in any table here.
        /// </summary>
        public const int COUNTRY = 73;
        public const int LANGUAGE = 74;
        public const int SCRIPT = 75;
        /// <summary>
        /// HYPHENATE (76) is cached and inherited but not allowsInherit. The four hyphenation ids
        /// after it (77 to 80) are inherited and allowsInherit but not cached. HYPHENATION_KEEP
        /// sits apart at 104.
        /// </summary>
        public const int HYPHENATE = 76;
        public const int HYPHENATION_CHARACTER = 77;
        public const int HYPHENATION_PUSH_CHARACTER_COUNT = 78;
        public const int HYPHENATION_REMAIN_CHARACTER_COUNT = 79;
        public const int HYPHENATION_LADDER_COUNT = 80;
        /// <summary>
        /// The four margin ids (81 to 84) each get cached, allowsInherit and shared. This class has
        /// no before, after, start or end margin ids, so no lrtb or rltb entry points at these; the
        /// MARGIN shorthand is id 247.
        /// </summary>
        public const int MARGIN_TOP = 81;
        public const int MARGIN_BOTTOM = 82;
        public const int MARGIN_LEFT = 83;
        public const int MARGIN_RIGHT = 84;
        /// <summary>
        /// SPACE_BEFORE, SPACE_AFTER, SPACE_END and SPACE_START get only allowsInherit.
        /// START_INDENT and END_INDENT, numbered between them, get cached, inherited, allowsInherit
        /// and shared. SPACE_END (89) comes before SPACE_START (90), so code must use the names and
        /// not assume start precedes end.
        /// </summary>
        public const int SPACE_BEFORE = 85;
        public const int SPACE_AFTER = 86;
        public const int START_INDENT = 87;
        public const int END_INDENT = 88;
        public const int SPACE_END = 89;
        public const int SPACE_START = 90;
        /// <summary>
        /// Ids 91 to 97 cover positioning and alignment. DISPLAY_ALIGN is the only inherited one.
        /// RELATIVE_ALIGN is cached only. ALIGNMENT_ADJUST and the three baseline ids are cached
        /// and shared. RELATIVE_POSITION and RELATIVE_ALIGN are not flagged relative, because that
        /// flag belongs only to the border and padding side entries.
        /// </summary>
        public const int RELATIVE_POSITION = 91;
        public const int ALIGNMENT_ADJUST = 92;
        public const int ALIGNMENT_BASELINE = 93;
        public const int BASELINE_SHIFT = 94;
        public const int DISPLAY_ALIGN = 95;
        public const int DOMINANT_BASELINE = 96;
        public const int RELATIVE_ALIGN = 97;
        /// <summary>
        /// In the dimension ids 98 to 103, BLOCK_PROGRESSION_DIMENSION has no flags and
        /// INLINE_PROGRESSION_DIMENSION has shared only. CONTENT_HEIGHT and CONTENT_WIDTH are
        /// cached and shared, while SCALING and SCALING_METHOD are cached, allowsInherit and
        /// shared.
        /// </summary>
        public const int BLOCK_PROGRESSION_DIMENSION = 98;
        public const int CONTENT_HEIGHT = 99;
        public const int CONTENT_WIDTH = 100;
        public const int INLINE_PROGRESSION_DIMENSION = 101;
        public const int SCALING = 102;
        public const int SCALING_METHOD = 103;
        /// <summary>
        /// Ids 104 to 117 are line and text layout entries, and eleven of the fourteen get cached,
        /// inherited, allowsInherit and shared together. The exceptions are HYPHENATION_KEEP, which
        /// lacks cached, and LINE_HEIGHT and LINE_HEIGHT_SHIFT_ADJUSTMENT, which lack shared.
        /// </summary>
        public const int HYPHENATION_KEEP = 104;
        public const int LAST_LINE_END_INDENT = 105;
        public const int LINE_HEIGHT = 106;
        public const int LINE_HEIGHT_SHIFT_ADJUSTMENT = 107;
        public const int LINE_STACKING_STRATEGY = 108;
        public const int LINEFEED_TREATMENT = 109;
        public const int WHITE_SPACE_TREATMENT = 110;
        public const int TEXT_ALIGN = 111;
        public const int TEXT_ALIGN_LAST = 112;
        /// <summary>
        /// The names of these two ids begin with ibex and a colon, so a name lookup must include
        /// that prefix exactly. Their flags match TEXT_ALIGN and TEXT_ALIGN_LAST.
        /// </summary>
        public const int IBEX_TEXT_ALIGN_ONLY = 113;
        public const int IBEX_TEXT_ALIGN_FIRST = 114;
        public const int TEXT_INDENT = 115;
        public const int WHITE_SPACE_COLLAPSE = 116;
        public const int WRAP_OPTION = 117;
        /// <summary>
        /// Ids 118 to 127 are character and word level entries. The three TEXT_DECORATION_* ids get
        /// cached, inherited, allowsInherit and shared. TEXT_SHADOW gets shared only and
        /// TREAT_AS_WORD_SPACE gets nothing. TEXT_TRANSFORM is cached, inherited and shared without
        /// allowsInherit. The TEXT_DECORATION shorthand is id 245.
        /// </summary>
        public const int CHARACTER = 118;
        public const int LETTER_SPACING = 119;
        public const int SUPPRESS_AT_LINE_BREAK = 120;
        public const int TEXT_DECORATION_UNDERLINE = 121;
        public const int TEXT_DECORATION_OVERLINE = 122;
        public const int TEXT_DECORATION_LINE_THROUGH = 123;
        public const int TEXT_SHADOW = 124;
        public const int TEXT_TRANSFORM = 125;
        public const int TREAT_AS_WORD_SPACE = 126;
        public const int WORD_SPACING = 127;
        /// <summary>
        /// COLOR is cached, inherited and allowsInherit but not shared. COLOR_PROFILE_NAME has
        /// allowsInherit only and RENDERING_INTENT has no flags. CLEAR and FLOAT after them are
        /// cached only.
        /// </summary>
        public const int COLOR = 128;
        public const int COLOR_PROFILE_NAME = 129;
        public const int RENDERING_INTENT = 130;
        public const int CLEAR = 131;
        public const int FLOAT = 132;
        public const int INTRUSION_DISPLACE = 133;
        /// <summary>
        /// BREAK_AFTER to WIDOWS (134 to 140) are the break and keep entries. KEEP_TOGETHER,
        /// ORPHANS and WIDOWS are the inherited ones. Both break ids are cached, and the two
        /// keep-with ids are not. PAGE_BREAK_AFTER, PAGE_BREAK_BEFORE and PAGE_BREAK_INSIDE (249 to
        /// 251) are separate ids with no flags.
        /// </summary>
        public const int BREAK_AFTER = 134;
        public const int BREAK_BEFORE = 135;
        public const int KEEP_TOGETHER = 136;
        public const int KEEP_WITH_NEXT = 137;
        public const int KEEP_WITH_PREVIOUS = 138;
        public const int ORPHANS = 139;
        public const int WIDOWS = 140;
        /// <summary>
        /// In CLIP to RULE_THICKNESS (141 to 150), CLIP and OVERFLOW are cached only.
        /// REFERENCE_ORIENTATION, LEADER_PATTERN_WIDTH and LEADER_LENGTH are cached and
        /// allowsInherit. RULE_THICKNESS is the one inherited id in the range and does not get
        /// allowsInherit.
        /// </summary>
        public const int CLIP = 141;
        public const int OVERFLOW = 142;
        public const int REFERENCE_ORIENTATION = 143;
        public const int SPAN = 144;
        public const int LEADER_ALIGNMENT = 145;
        public const int LEADER_PATTERN = 146;
        public const int LEADER_PATTERN_WIDTH = 147;
        public const int LEADER_LENGTH = 148;
        public const int RULE_STYLE = 149;
        public const int RULE_THICKNESS = 150;
        /// <summary>
        /// Ids 151 to 164 run from ACTIVE_STATE to TARGET_STYLESHEET, and ten of the fourteen have
        /// no flags. SHOW_DESTINATION and STARTING_STATE are cached. EXTERNAL_DESTINATION and
        /// INTERNAL_DESTINATION are two of the three ids flagged appendEvenIfNotInherited.
        /// </summary>
        public const int ACTIVE_STATE = 151;
        public const int AUTO_RESTORE = 152;
        public const int CASE_NAME = 153;
        public const int CASE_TITLE = 154;
        public const int DESTINATION_PLACEMENT_OFFSET = 155;
        public const int EXTERNAL_DESTINATION = 156;
        public const int INTERNAL_DESTINATION = 157;
        public const int INDICATE_DESTINATION = 158;
        public const int SHOW_DESTINATION = 159;
        public const int STARTING_STATE = 160;
        public const int SWITCH_TO = 161;
        public const int TARGET_PRESENTATION_CONTEXT = 162;
        public const int TARGET_PROCESSING_CONTEXT = 163;
        public const int TARGET_STYLESHEET = 164;
        /// <summary>
        /// The marker and retrieve ids (165 to 170) are all shared. The four without "within table"
        /// in their names are also cached; the two table variants are not.
        /// </summary>
        public const int MARKER_CLASS_NAME = 165;
        public const int RETRIEVE_CLASS_NAME = 166;
        public const int RETRIEVE_POSITION = 167;
        public const int RETRIEVE_BOUNDARY = 168;
        public const int RETRIEVE_POSITION_WITHIN_TABLE = 169;
        public const int RETRIEVE_BOUNDARY_WITHIN_TABLE = 170;
        /// <summary>
        /// FORMAT to LETTER_VALUE (171 to 174) are shared, and FORMAT alone is also cached.
        /// BLANK_OR_NOT_BLANK (175) gets cached, allowsInherit and shared.
        /// </summary>
        public const int FORMAT = 171;
        public const int GROUPING_SEPARATOR = 172;
        public const int GROUPING_SIZE = 173;
        public const int LETTER_VALUE = 174;
        public const int BLANK_OR_NOT_BLANK = 175;
        /// <summary>
        /// In COLUMN_COUNT to REGION_NAME (176 to 192), FLOW_NAME, MASTER_NAME, MASTER_REFERENCE
        /// and REGION_NAME are cached and shared without allowsInherit, and MEDIA_USAGE is shared
        /// only. Each of the other twelve gets cached, allowsInherit and shared.
        /// </summary>
        public const int COLUMN_COUNT = 176;
        public const int COLUMN_GAP = 177;
        public const int EXTENT = 178;
        public const int DISTANCE = 179;
        public const int FLOW_NAME = 180;
        public const int FORCE_PAGE_COUNT = 181;
        public const int INITIAL_PAGE_NUMBER = 182;
        public const int MASTER_NAME = 183;
        public const int MASTER_REFERENCE = 184;
        public const int MAXIMUM_REPEATS = 185;
        public const int MEDIA_USAGE = 186;
        public const int ODD_OR_EVEN = 187;
        public const int PAGE_HEIGHT = 188;
        public const int PAGE_POSITION = 189;
        public const int PAGE_WIDTH = 190;
        public const int PRECEDENCE = 191;
        public const int REGION_NAME = 192;
        /// <summary>
        /// Table ids 193 to 210. Of the four border precedence ids, only BORDER_END_PRECEDENCE has
        /// a flag (shared). BORDER_COLLAPSE and BORDER_SEPARATION are inherited without
        /// allowsInherit. CAPTION_SIDE has all four common flags, and COLUMN_NUMBER and
        /// COLUMN_WIDTH are cached only.
        /// </summary>
        public const int BORDER_AFTER_PRECEDENCE = 193;
        public const int BORDER_BEFORE_PRECEDENCE = 194;
        public const int BORDER_COLLAPSE = 195;
        public const int BORDER_END_PRECEDENCE = 196;
        public const int BORDER_SEPARATION = 197;
        public const int BORDER_START_PRECEDENCE = 198;
        public const int CAPTION_SIDE = 199;
        public const int COLUMN_NUMBER = 200;
        public const int COLUMN_WIDTH = 201;
        public const int EMPTY_CELLS = 202;
        public const int ENDS_ROW = 203;
        public const int NUMBER_COLUMNS_REPEATED = 204;
        public const int NUMBER_COLUMNS_SPANNED = 205;
        public const int STARTS_ROW = 206;
        public const int NUMBER_ROWS_SPANNED = 207;
        public const int TABLE_LAYOUT = 208;
        public const int TABLE_OMIT_FOOTER_AT_BREAK = 209;
        public const int TABLE_OMIT_HEADER_AT_BREAK = 210;
        /// <summary>
        /// Writing-direction ids 211 to 217. WRITING_MODE is the only inherited one, and it lacks
        /// allowsInherit. TEXT_ALTITUDE and TEXT_DEPTH have allowsInherit alone, the two glyph
        /// orientation ids have shared alone, and DIRECTION and UNICODE_BIDI are cached and shared.
        /// </summary>
        public const int DIRECTION = 211;
        public const int GLYPH_ORIENTATION_HORIZONTAL = 212;
        public const int GLYPH_ORIENTATION_VERTICAL = 213;
        public const int TEXT_ALTITUDE = 214;
        public const int TEXT_DEPTH = 215;
        public const int UNICODE_BIDI = 216;
        public const int WRITING_MODE = 217;
        /// <summary>
        /// In CONTENT_TYPE to Z_INDEX (218 to 226), ID is cached and flagged
        /// appendEvenIfNotInherited without being inherited. REF_ID and SRC have only
        /// allowsInherit. PROVISIONAL_DISTANCE_BETWEEN_STARTS is inherited, while
        /// PROVISIONAL_LABEL_SEPARATION is not.
        /// </summary>
        public const int CONTENT_TYPE = 218;
        public const int ID = 219;
        public const int PROVISIONAL_LABEL_SEPARATION = 220;
        public const int PROVISIONAL_DISTANCE_BETWEEN_STARTS = 221;
        public const int REF_ID = 222;
        public const int SCORE_SPACES = 223;
        public const int SRC = 224;
        public const int VISIBILITY = 225;
        public const int Z_INDEX = 226;
        /// <summary>
        /// Index ids 227 to 233. INDEX_CLASS and PAGE_NUMBER_TREATMENT have no flags, and INDEX_KEY
        /// and REF_INDEX_KEY are cached only. The three MERGE_* ids get cached, allowsInherit and
        /// shared.
        /// </summary>
        public const int INDEX_CLASS = 227;
        public const int INDEX_KEY = 228;
        public const int REF_INDEX_KEY = 229;
        public const int PAGE_NUMBER_TREATMENT = 230;
        public const int MERGE_PAGES_ACROSS_INDEX_KEY_REFERENCES = 231;
        public const int MERGE_SEQUENTIAL_PAGE_NUMBERS = 232;
        public const int MERGE_RANGES_ACROSS_INDEX_KEY_REFERENCES = 233;
        /// <summary>
        /// BACKGROUND to WHITE_SPACE (234 to 255) are shorthand names. The static constructor only
        /// registers their names, so every flag for them reads false and lrtb and rltb read 0.
        /// Nothing in this class splits a shorthand into the individual ids above.
        /// </summary>
        public const int BACKGROUND = 234;
        public const int BACKGROUND_POSITION = 235;
        public const int BORDER = 236;
        public const int BORDER_BOTTOM = 237;
        public const int BORDER_COLOR = 238;
        public const int BORDER_LEFT = 239;
        public const int BORDER_RIGHT = 240;
        public const int BORDER_STYLE = 241;
        public const int BORDER_SPACING = 242;
        public const int BORDER_TOP = 243;
        public const int BORDER_WIDTH = 244;
        public const int TEXT_DECORATION = 245;
        public const int FONT = 246;
        public const int MARGIN = 247;
        public const int PADDING = 248;
        public const int PAGE_BREAK_AFTER = 249;
        public const int PAGE_BREAK_BEFORE = 250;
        public const int PAGE_BREAK_INSIDE = 251;
        public const int POSITION = 252;
        public const int SIZE = 253;
        public const int VERTICAL_ALIGN = 254;
        public const int WHITE_SPACE = 255;
        /// <summary>
        /// Of SPACE_MINIMUM to BLOCK_PROGRESSION_DIRECTION (256 to 263), the four space component
        /// ids are cached only. The precedence, conditionality and two progression direction ids
        /// are shared only.
        /// </summary>
        public const int SPACE_MINIMUM = 256;
        public const int SPACE_MAXIMUM = 257;
        public const int SPACE_OPTIMUM = 258;
        public const int SPACE_RETAIN = 259;
        public const int SPACE_PRECEDENCE = 260;
        public const int LENGTH_CONDITIONAL_CONDITIONALITY = 261;
        public const int INLINE_PROGRESSION_DIRECTION = 262;
        public const int BLOCK_PROGRESSION_DIRECTION = 263;
        /// <summary>
        /// Ids 264 to 277 run from HYPERLINKNUMBER to KERN. HYPERLINKNUMBER and KERN are flagged
        /// inherited and nothing else, and TITLE is cached. Every other id in the range is
        /// registered by name only.
        /// </summary>
        public const int HYPERLINKNUMBER = 264;
        public const int SUBJECT = 265;
        public const int AUTHOR = 266;
        public const int KEYWORDS = 267;
        public const int TITLE = 268;
        public const int CREATOR = 269;
        public const int PAGE_MODE = 270;
        public const int PRODUCER = 271;
        public const int PRINT_SCALING = 272;
        public const int DPI = 273;
        public const int DESCRIPTION = 274;
        public const int MIME_TYPE = 275;
        public const int OPEN = 276;
        public const int KERN = 277;
        /// <summary>
        /// The four counter ids (278 to 281) are cached only. The three score color ids after them
        /// (282 to 284) have no flags.
        /// </summary>
        public const int COUNTER_NAME = 278;
        public const int COUNTER_POST_INCREMENT = 279;
        public const int COUNTER_PRE_INCREMENT = 280;
        public const int COUNTER_INITIAL_VALUE = 281;
        public const int UNDERLINE_SCORE_COLOR = 282;
        public const int OVERLINE_SCORE_COLOR = 283;
        public const int THROUGH_SCORE_COLOR = 284;
        /// <summary>
        /// WITHIN_COLUMN to IBEX_WARNING_ON_OVERFLOW (285 to 298) are all name-only registrations.
        /// They include generic names such as minimum, length and conditionality, which go into
        /// nameToId like any other entry.
        /// </summary>
        public const int WITHIN_COLUMN = 285;
        public const int WITHIN_PAGE = 286;
        public const int WITHIN_LINE = 287;
        public const int MINIMUM = 288;
        public const int MAXIMUM = 289;
        public const int OPTIMUM = 290;
        public const int CONDITIONALITY = 291;
        public const int LENGTH = 292;
        public const int RANGE_MINIMUM = 293;
        public const int RANGE_MAXIMUM = 294;
        public const int RANGE_OPTIMUM = 295;
        public const int BSEP_BLOCK_PROGRESSION_DIRECTION = 296;
        public const int BSEP_INLINE_PROGRESSION_DIRECTION = 297;
        /// <summary>
        /// The name for this id starts with ibex followed by a hyphen, not the ibex-and-colon
        /// prefix used by the other IBEX_ ids, so a lookup must use the hyphenated spelling.
        /// </summary>
        public const int IBEX_WARNING_ON_OVERFLOW = 298;
        /// <summary>
        /// FLOW_MAP_NAME to REGION_NAME_REFERENCE (299 to 302) each get cached and shared, the same
        /// pair as FLOW_NAME and REGION_NAME.
        /// </summary>
        public const int FLOW_MAP_NAME = 299;
        public const int FLOW_NAME_REFERENCE = 300;
        public const int FLOW_MAP_REFERENCE = 301;
        public const int REGION_NAME_REFERENCE = 302;
        /// <summary>
        /// Bleed and trim ids 303 to 312. The four per-side ids in each group get allowsInherit and
        /// shared. IBEX_BLEED_WIDTH and IBEX_TRIM_WIDTH have no flags, and none of these ids takes
        /// part in the lrtb or rltb mapping.
        /// </summary>
        public const int IBEX_BLEED_TOP_WIDTH = 303;
        public const int IBEX_BLEED_LEFT_WIDTH = 304;
        public const int IBEX_BLEED_BOTTOM_WIDTH = 305;
        public const int IBEX_BLEED_RIGHT_WIDTH = 306;
        public const int IBEX_BLEED_WIDTH = 307;
        public const int IBEX_TRIM_TOP_WIDTH = 308;
        public const int IBEX_TRIM_LEFT_WIDTH = 309;
        public const int IBEX_TRIM_BOTTOM_WIDTH = 310;
        public const int IBEX_TRIM_RIGHT_WIDTH = 311;
        public const int IBEX_TRIM_WIDTH = 312;
        /// <summary>
        /// The three overprint ids are shared only. The four IBEX_RADIUS_* ids and
        /// IBEX_KEEP_WITH_BODY after them have no flags.
        /// </summary>
        public const int IBEX_OVERPRINT_STROKING = 313;
        public const int IBEX_OVERPRINT_NONSTROKING = 314;
        public const int IBEX_OVERPRINT_MODE = 315;
        public const int IBEX_RADIUS_TOP_LEFT = 316;
        public const int IBEX_RADIUS_TOP_RIGHT = 317;
        public const int IBEX_RADIUS_BOTTOM_LEFT = 318;
        public const int IBEX_RADIUS_BOTTOM_RIGHT = 319;
        public const int IBEX_KEEP_WITH_BODY = 320;
        /// <summary>
        /// All six change-bar ids (321 to 326) are shared. CHANGE_BAR_CLASS and
        /// CHANGE_BAR_PLACEMENT lack the allowsInherit flag that the other four have.
        /// </summary>
        public const int CHANGE_BAR_CLASS = 321;
        public const int CHANGE_BAR_COLOR = 322;
        public const int CHANGE_BAR_OFFSET = 323;
        public const int CHANGE_BAR_PLACEMENT = 324;
        public const int CHANGE_BAR_STYLE = 325;
        public const int CHANGE_BAR_WIDTH = 326;
        /// <summary>
        /// XMP_UPDATE_CREATION_DATE through SUBSAMPLE_SAMPLE_SIZE (327 to 337) each get shared and
        /// no other flag.
        /// </summary>
        public const int XMP_UPDATE_CREATION_DATE = 327;
        public const int XMP_UPDATE_MODIFICATION_DATE = 328;
        public const int XMP_UPDATE_PRODUCER = 329;
        public const int HIDE_TOOLBAR = 330;
        public const int HIDE_MENUBAR = 331;
        public const int HIDE_WINDOW_UI = 332;
        public const int FIT_WINDOW = 333;
        public const int CENTER_WINDOW = 334;
        public const int DISPLAY_DOC_TITLE = 335;
        public const int SUBSAMPLE_THRESHOLD = 336;
        public const int SUBSAMPLE_SAMPLE_SIZE = 337;
        /// <summary>
        /// In NAME (338) to BORDER_END_BREAK (346), only BORDER_TYPE has flags, inherited and
        /// shared. The rest, including the five border break ids, are name-only.
        /// </summary>
        public const int NAME = 338;
        public const int VALUE = 339;
        public const int BORDER_TYPE = 340;
        public const int MARGINALIA_DESTINATION_AREA = 341;
        public const int BORDER_BREAK = 342;
        public const int BORDER_BEFORE_BREAK = 343;
        public const int BORDER_AFTER_BREAK = 344;
        public const int BORDER_START_BREAK = 345;
        public const int BORDER_END_BREAK = 346;
        /// <summary>
        /// IBEX_ALT is shared only. IBEX_ABBREV and XML_LANG are inherited and shared, without
        /// allowsInherit. IGNORE_ROLE_ATTRIBUTES, the highest id, is shared only.
        /// </summary>
        public const int IBEX_ALT = 347;
        public const int IBEX_ABBREV = 348;
        public const int XML_LANG = 349;
        public const int IGNORE_ROLE_ATTRIBUTES = 350;
        /// <summary>
        /// MAX is one more than the largest id, so arrays of length MAX have slots 0 to 350. As a
        /// const, its value is compiled into each allocation below and into any caller that reads
        /// it, so a change needs those callers rebuilt too.
        /// </summary>
        public const int MAX = 351;

        /// <summary>
        /// The id-to-name table, where names[id] is the exact string registered for that id. An
        /// index of MAX or more, or below 0, throws IndexOutOfRangeException.
        /// </summary>
        public static string[] names = new string[MAX];
        /// <summary>
        /// The name-to-id map, filled by indexer assignment in the static constructor. For each
        /// entry the constructor writes the map and names from the same local string, so for every
        /// registered id, names[id] is the key under which this map holds that id.
        /// </summary>
        public static ExtendedMap<string, int> nameToId = new ExtendedMap<string, int>();
        /// <summary>
        /// This flag is set on most font, line-layout and text entries, and on a few others.
        /// Thirteen ids have it without allowsInherit, among them HYPHENATE, TEXT_TRANSFORM,
        /// WRITING_MODE and XML_LANG, so code cannot derive one flag from the other.
        /// </summary>
        public static bool[] inherited = new bool[MAX];
        /// <summary>
        /// This flag is set independently of inherited. Many ids have it without inherited, such as
        /// the margin, padding and border ids, and some ids have inherited without it. A test on
        /// one flag says nothing about the other.
        /// </summary>
        public static bool[] allowsInherit = new bool[MAX];
        /// <summary>
        /// True for exactly sixteen ids: the twelve before, after, start and end border ids and the
        /// four matching padding ids. These are also the only ids with non-zero lrtb and rltb
        /// entries, so this flag tells whether those two arrays hold a target.
        /// </summary>
        public static bool[] relative = new bool[MAX];
        /// <summary>
        /// True for exactly three ids: EXTERNAL_DESTINATION, INTERNAL_DESTINATION and ID. The first
        /// two are also inherited; ID is not, so it is the only id with this flag and without
        /// inherited.
        /// </summary>
        public static bool[] appendEvenIfNotInherited = new bool[MAX];
        /// <summary>
        /// Set on a large share of the ids, often as their only flag. Examples are COUNTRY,
        /// TEXT_SHADOW, MEDIA_USAGE and the XMP, window and subsample ids near the end.
        /// </summary>
        public static bool[] shared = new bool[MAX];
        /// <summary>
        /// Set on most layout entries, sometimes alone (CLEAR, FLOAT, CHARACTER and the counter
        /// ids). It is never set on the shorthand ids 234 to 255.
        /// </summary>
        public static bool[] cached = new bool[MAX];
        /// <summary>
        /// For each relative id, the absolute id it stands for in this table: before to top, after
        /// to bottom, start to left and end to right. Every other slot keeps the default 0.
        /// Example: lrtb[PADDING_START] is 62, PADDING_LEFT.
        /// </summary>
        public static int[] lrtb = new int[MAX];
        /// <summary>
        /// Like lrtb, but with start and end swapped: start maps to right and end to left, while
        /// before and after still map to top and bottom. Example: rltb[PADDING_END] is 62,
        /// PADDING_LEFT, where lrtb[PADDING_END] is 63, PADDING_RIGHT.
        /// </summary>
        public static int[] rltb = new int[MAX];

        /// <summary>
        /// The runtime runs this static constructor once, after the field initializers have
        /// allocated the arrays and the map and before any static field is first used. Reading a
        /// const such as Ids.TOP does not trigger it, because const values are inlined. If any
        /// assignment here throws, the type fails to initialize, and each later access to its
        /// static fields throws TypeInitializationException.
        /// </summary>
        static Ids()
        {

            // Every entry follows the same steps: put the name in s, map s to the id in nameToId,
            // store s at the id's slot in names, then set that id's flags. The local s is
            // overwritten for the next entry, so both writes must happen before it moves on.
            string s = "source-document";
            nameToId[s] = SOURCE_DOCUMENT;
            names[SOURCE_DOCUMENT] = s;
            allowsInherit[SOURCE_DOCUMENT] = true;

            // ROLE gets cached and allowsInherit but not shared, unlike the five position entries
            // that follow.
            s = "role";
            nameToId[s] = ROLE;
            names[ROLE] = s;
            cached[ROLE] = true;
            allowsInherit[ROLE] = true;

            // The five position entries each get cached, allowsInherit and shared. None is
            // relative, so their lrtb and rltb slots stay 0.
            s = "absolute-position";
            nameToId[s] = ABSOLUTE_POSITION;
            names[ABSOLUTE_POSITION] = s;
            cached[ABSOLUTE_POSITION] = true;
            allowsInherit[ABSOLUTE_POSITION] = true;
            shared[ABSOLUTE_POSITION] = true;

            s = "top";
            nameToId[s] = TOP;
            names[TOP] = s;
            cached[TOP] = true;
            allowsInherit[TOP] = true;
            shared[TOP] = true;

            s = "right";
            nameToId[s] = RIGHT;
            names[RIGHT] = s;
            cached[RIGHT] = true;
            allowsInherit[RIGHT] = true;
            shared[RIGHT] = true;

            s = "bottom";
            nameToId[s] = BOTTOM;
            names[BOTTOM] = s;
            cached[BOTTOM] = true;
            allowsInherit[BOTTOM] = true;
            shared[BOTTOM] = true;

            s = "left";
            nameToId[s] = LEFT;
            names[LEFT] = s;
            cached[LEFT] = true;
            allowsInherit[LEFT] = true;
            shared[LEFT] = true;

            // From azimuth to volume each entry is only named, so it reads false in all six flag
            // arrays and 0 in lrtb and rltb.
            s = "azimuth";
            nameToId[s] = AZIMUTH;
            names[AZIMUTH] = s;
                        
            s = "cue-after";
            nameToId[s] = CUE_AFTER;
            names[CUE_AFTER] = s;
            
            s = "cue-before";
            nameToId[s] = CUE_BEFORE;
            names[CUE_BEFORE] = s;
            
            s = "elevation";
            nameToId[s] = ELEVATION;
            names[ELEVATION] = s;
            
            s = "pause-after";
            nameToId[s] = PAUSE_AFTER;
            names[PAUSE_AFTER] = s;
            
            s = "pause-before";
            nameToId[s] = PAUSE_BEFORE;
            names[PAUSE_BEFORE] = s;
            
            s = "pitch";
            nameToId[s] = PITCH;
            names[PITCH] = s;
            
            s = "pitch-range";
            nameToId[s] = PITCH_RANGE;
            names[PITCH_RANGE] = s;
            
            s = "play-during";
            nameToId[s] = PLAY_DURING;
            names[PLAY_DURING] = s;
            
            s = "richness";
            nameToId[s] = RICHNESS;
            names[RICHNESS] = s;
            
            s = "speak";
            nameToId[s] = SPEAK;
            names[SPEAK] = s;
            
            s = "speak-header";
            nameToId[s] = SPEAK_HEADER;
            names[SPEAK_HEADER] = s;
            
            s = "speak-numeral";
            nameToId[s] = SPEAK_NUMERAL;
            names[SPEAK_NUMERAL] = s;
            
            s = "speak-punctuation";
            nameToId[s] = SPEAK_PUNCTUATION;
            names[SPEAK_PUNCTUATION] = s;
            
            s = "speak-rate";
            nameToId[s] = SPEAK_RATE;
            names[SPEAK_RATE] = s;
            
            s = "stress";
            nameToId[s] = STRESS;
            names[STRESS] = s;
            
            s = "voice-family";
            nameToId[s] = VOICE_FAMILY;
            names[VOICE_FAMILY] = s;
            
            s = "volume";
            nameToId[s] = VOLUME;
            names[VOLUME] = s;

            // background-attachment is the only background entry without cached; the next five
            // each get cached, allowsInherit and shared.
            s = "background-attachment";
            nameToId[s] = BACKGROUND_ATTACHMENT;
            names[BACKGROUND_ATTACHMENT] = s;
            allowsInherit[BACKGROUND_ATTACHMENT] = true;
            shared[BACKGROUND_ATTACHMENT] = true;

            s = "background-color";
            nameToId[s] = BACKGROUND_COLOR;
            names[BACKGROUND_COLOR] = s;
            cached[BACKGROUND_COLOR] = true;
            allowsInherit[BACKGROUND_COLOR] = true;
            shared[BACKGROUND_COLOR] = true;

            s = "background-image";
            nameToId[s] = BACKGROUND_IMAGE;
            names[BACKGROUND_IMAGE] = s;
            cached[BACKGROUND_IMAGE] = true;
            allowsInherit[BACKGROUND_IMAGE] = true;
            shared[BACKGROUND_IMAGE] = true;

            s = "background-repeat";
            nameToId[s] = BACKGROUND_REPEAT;
            names[BACKGROUND_REPEAT] = s;
            cached[BACKGROUND_REPEAT] = true;
            allowsInherit[BACKGROUND_REPEAT] = true;
            shared[BACKGROUND_REPEAT] = true;

            s = "background-position-horizontal";
            nameToId[s] = BACKGROUND_POSITION_HORIZONTAL;
            names[BACKGROUND_POSITION_HORIZONTAL] = s;
            cached[BACKGROUND_POSITION_HORIZONTAL] = true;
            allowsInherit[BACKGROUND_POSITION_HORIZONTAL] = true;
            shared[BACKGROUND_POSITION_HORIZONTAL] = true;

            s = "background-position-vertical";
            nameToId[s] = BACKGROUND_POSITION_VERTICAL;
            names[BACKGROUND_POSITION_VERTICAL] = s;
            cached[BACKGROUND_POSITION_VERTICAL] = true;
            allowsInherit[BACKGROUND_POSITION_VERTICAL] = true;
            shared[BACKGROUND_POSITION_VERTICAL] = true;

            // This is the first relative entry. Before maps to top in both tables, so lrtb[32] and
            // rltb[32] are both 44, BORDER_TOP_COLOR. Only start and end give different targets in
            // the two tables.
            s = "border-before-color";
            nameToId[s] = BORDER_BEFORE_COLOR;
            names[BORDER_BEFORE_COLOR] = s;
            cached[BORDER_BEFORE_COLOR] = true;
            relative[BORDER_BEFORE_COLOR] = true;
            allowsInherit[BORDER_BEFORE_COLOR] = true;
            lrtb[BORDER_BEFORE_COLOR] = BORDER_TOP_COLOR;
            rltb[BORDER_BEFORE_COLOR] = BORDER_TOP_COLOR;

            s = "border-before-style";
            nameToId[s] = BORDER_BEFORE_STYLE;
            names[BORDER_BEFORE_STYLE] = s;
            cached[BORDER_BEFORE_STYLE] = true;
            relative[BORDER_BEFORE_STYLE] = true;
            allowsInherit[BORDER_BEFORE_STYLE] = true;
            shared[BORDER_BEFORE_STYLE] = true;
            lrtb[BORDER_BEFORE_STYLE] = BORDER_TOP_STYLE;
            rltb[BORDER_BEFORE_STYLE] = BORDER_TOP_STYLE;

            s = "border-before-width";
            nameToId[s] = BORDER_BEFORE_WIDTH;
            names[BORDER_BEFORE_WIDTH] = s;
            cached[BORDER_BEFORE_WIDTH] = true;
            relative[BORDER_BEFORE_WIDTH] = true;
            allowsInherit[BORDER_BEFORE_WIDTH] = true;
            shared[BORDER_BEFORE_WIDTH] = true;
            lrtb[BORDER_BEFORE_WIDTH] = BORDER_TOP_WIDTH;
            rltb[BORDER_BEFORE_WIDTH] = BORDER_TOP_WIDTH;

            // After maps to bottom in both tables, so the three after entries all point at
            // BORDER_BOTTOM_COLOR, BORDER_BOTTOM_STYLE and BORDER_BOTTOM_WIDTH (47 to 49) in lrtb
            // and rltb alike.
            s = "border-after-color";
            nameToId[s] = BORDER_AFTER_COLOR;
            names[BORDER_AFTER_COLOR] = s;
            cached[BORDER_AFTER_COLOR] = true;
            relative[BORDER_AFTER_COLOR] = true;
            allowsInherit[BORDER_AFTER_COLOR] = true;
            lrtb[BORDER_AFTER_COLOR] = BORDER_BOTTOM_COLOR;
            rltb[BORDER_AFTER_COLOR] = BORDER_BOTTOM_COLOR;

            s = "border-after-style";
            nameToId[s] = BORDER_AFTER_STYLE;
            names[BORDER_AFTER_STYLE] = s;
            cached[BORDER_AFTER_STYLE] = true;
            relative[BORDER_AFTER_STYLE] = true;
            allowsInherit[BORDER_AFTER_STYLE] = true;
            shared[BORDER_AFTER_STYLE] = true;
            lrtb[BORDER_AFTER_STYLE] = BORDER_BOTTOM_STYLE;
            rltb[BORDER_AFTER_STYLE] = BORDER_BOTTOM_STYLE;

            s = "border-after-width";
            nameToId[s] = BORDER_AFTER_WIDTH;
            names[BORDER_AFTER_WIDTH] = s;
            cached[BORDER_AFTER_WIDTH] = true;
            relative[BORDER_AFTER_WIDTH] = true;
            allowsInherit[BORDER_AFTER_WIDTH] = true;
            shared[BORDER_AFTER_WIDTH] = true;
            lrtb[BORDER_AFTER_WIDTH] =BORDER_BOTTOM_WIDTH;
            rltb[BORDER_AFTER_WIDTH] =BORDER_BOTTOM_WIDTH;

            s = "border-start-color";
            nameToId[s] = BORDER_START_COLOR;
            names[BORDER_START_COLOR] = s;
            cached[BORDER_START_COLOR] = true;
            relative[BORDER_START_COLOR] = true;
            allowsInherit[BORDER_START_COLOR] = true;
            shared[BORDER_START_COLOR] = true;
            // Here the two tables diverge: lrtb[38] is 50, BORDER_LEFT_COLOR, and rltb[38] is 53,
            // BORDER_RIGHT_COLOR. The style and width entries below follow the same rule: 39 maps
            // to 51 or 54, and 40 maps to 52 or 55.
            lrtb[BORDER_START_COLOR] = BORDER_LEFT_COLOR;
            rltb[BORDER_START_COLOR] = BORDER_RIGHT_COLOR;

            s = "border-start-style";
            nameToId[s] = BORDER_START_STYLE;
            names[BORDER_START_STYLE] = s;
            cached[BORDER_START_STYLE] = true;
            relative[BORDER_START_STYLE] = true;
            allowsInherit[BORDER_START_STYLE] = true;
            shared[BORDER_START_STYLE] = true;
            lrtb[BORDER_START_STYLE] = BORDER_LEFT_STYLE;
            rltb[BORDER_START_STYLE] = BORDER_RIGHT_STYLE;

            s = "border-start-width";
            nameToId[s] = BORDER_START_WIDTH;
            names[BORDER_START_WIDTH] = s;
            cached[BORDER_START_WIDTH] = true;
            relative[BORDER_START_WIDTH] = true;
            allowsInherit[BORDER_START_WIDTH] = true;
            shared[BORDER_START_WIDTH] = true;
            lrtb[BORDER_START_WIDTH] =BORDER_LEFT_WIDTH;
            rltb[BORDER_START_WIDTH] =BORDER_RIGHT_WIDTH;

            s = "border-end-color";
            nameToId[s] = BORDER_END_COLOR;
            names[BORDER_END_COLOR] = s;
            cached[BORDER_END_COLOR] = true;
            relative[BORDER_END_COLOR] = true;
            allowsInherit[BORDER_END_COLOR] = true;
            // End mirrors start: for border-end-color, lrtb[41] is 53, the right border, and
            // rltb[41] is 50, the left border.
            lrtb[BORDER_END_COLOR] = BORDER_RIGHT_COLOR;
            rltb[BORDER_END_COLOR] = BORDER_LEFT_COLOR;

            s = "border-end-style";
            nameToId[s] = BORDER_END_STYLE;
            names[BORDER_END_STYLE] = s;
            cached[BORDER_END_STYLE] = true;
            relative[BORDER_END_STYLE] = true;
            allowsInherit[BORDER_END_STYLE] = true;
            shared[BORDER_END_STYLE] = true;
            lrtb[BORDER_END_STYLE] = BORDER_RIGHT_STYLE;
            rltb[BORDER_END_STYLE] = BORDER_LEFT_STYLE;

            s = "border-end-width";
            nameToId[s] = BORDER_END_WIDTH;
            names[BORDER_END_WIDTH] = s;
            cached[BORDER_END_WIDTH] = true;
            relative[BORDER_END_WIDTH] = true;
            allowsInherit[BORDER_END_WIDTH] = true;
            shared[BORDER_END_WIDTH] = true;
            lrtb[BORDER_END_WIDTH] =BORDER_RIGHT_WIDTH;
            rltb[BORDER_END_WIDTH] =BORDER_LEFT_WIDTH;

            // The absolute border entries start here. They get no relative flag and no lrtb or
            // rltb entry, because they are the targets of the mapping rather than sources. Colors
            // get cached and allowsInherit; style and width also get shared.
            s = "border-top-color";
            nameToId[s] = BORDER_TOP_COLOR;
            names[BORDER_TOP_COLOR] = s;
            cached[BORDER_TOP_COLOR] = true;
            allowsInherit[BORDER_TOP_COLOR] = true;

            s = "border-top-style";
            nameToId[s] = BORDER_TOP_STYLE;
            names[BORDER_TOP_STYLE] = s;
            cached[BORDER_TOP_STYLE] = true;
            allowsInherit[BORDER_TOP_STYLE] = true;
            shared[BORDER_TOP_STYLE] = true;

            s = "border-top-width";
            nameToId[s] = BORDER_TOP_WIDTH;
            names[BORDER_TOP_WIDTH] = s;
            cached[BORDER_TOP_WIDTH] = true;
            allowsInherit[BORDER_TOP_WIDTH] = true;
            shared[BORDER_TOP_WIDTH] = true;

            s = "border-bottom-color";
            nameToId[s] = BORDER_BOTTOM_COLOR;
            names[BORDER_BOTTOM_COLOR] = s;
            cached[BORDER_BOTTOM_COLOR] = true;
            allowsInherit[BORDER_BOTTOM_COLOR] = true;

            s = "border-bottom-style";
            nameToId[s] = BORDER_BOTTOM_STYLE;
            names[BORDER_BOTTOM_STYLE] = s;
            cached[BORDER_BOTTOM_STYLE] = true;
            allowsInherit[BORDER_BOTTOM_STYLE] = true;
            shared[BORDER_BOTTOM_STYLE] = true;

            s = "border-bottom-width";
            nameToId[s] = BORDER_BOTTOM_WIDTH;
            names[BORDER_BOTTOM_WIDTH] = s;
            cached[BORDER_BOTTOM_WIDTH] = true;
            allowsInherit[BORDER_BOTTOM_WIDTH] = true;
            shared[BORDER_BOTTOM_WIDTH] = true;

            s = "border-left-color";
            nameToId[s] = BORDER_LEFT_COLOR;
            names[BORDER_LEFT_COLOR] = s;
            cached[BORDER_LEFT_COLOR] = true;
            allowsInherit[BORDER_LEFT_COLOR] = true;

            s = "border-left-style";
            nameToId[s] = BORDER_LEFT_STYLE;
            names[BORDER_LEFT_STYLE] = s;
            cached[BORDER_LEFT_STYLE] = true;
            allowsInherit[BORDER_LEFT_STYLE] = true;
            shared[BORDER_LEFT_STYLE] = true;

            s = "border-left-width";
            nameToId[s] = BORDER_LEFT_WIDTH;
            names[BORDER_LEFT_WIDTH] = s;
            cached[BORDER_LEFT_WIDTH] = true;
            allowsInherit[BORDER_LEFT_WIDTH] = true;
            shared[BORDER_LEFT_WIDTH] = true;

            s = "border-right-color";
            nameToId[s] = BORDER_RIGHT_COLOR;
            names[BORDER_RIGHT_COLOR] = s;
            cached[BORDER_RIGHT_COLOR] = true;
            allowsInherit[BORDER_RIGHT_COLOR] = true;

            s = "border-right-style";
            nameToId[s] = BORDER_RIGHT_STYLE;
            names[BORDER_RIGHT_STYLE] = s;
            cached[BORDER_RIGHT_STYLE] = true;
            allowsInherit[BORDER_RIGHT_STYLE] = true;
            shared[BORDER_RIGHT_STYLE] = true;

            s = "border-right-width";
            nameToId[s] = BORDER_RIGHT_WIDTH;
            names[BORDER_RIGHT_WIDTH] = s;
            cached[BORDER_RIGHT_WIDTH] = true;
            allowsInherit[BORDER_RIGHT_WIDTH] = true;
            shared[BORDER_RIGHT_WIDTH] = true;

            // The relative padding entries work like the border ones. Before maps to PADDING_TOP
            // (60) and after maps to PADDING_BOTTOM (61) in both tables.
            s = "padding-before";
            nameToId[s] = PADDING_BEFORE;
            names[PADDING_BEFORE] = s;
            cached[PADDING_BEFORE] = true;
            relative[PADDING_BEFORE] = true;
            allowsInherit[PADDING_BEFORE] = true;
            shared[PADDING_BEFORE] = true;
            lrtb[PADDING_BEFORE] = PADDING_TOP;
            rltb[PADDING_BEFORE] = PADDING_TOP;

            s = "padding-after";
            nameToId[s] = PADDING_AFTER;
            names[PADDING_AFTER] = s;
            cached[PADDING_AFTER] = true;
            relative[PADDING_AFTER] = true;
            allowsInherit[PADDING_AFTER] = true;
            shared[PADDING_AFTER] = true;
            lrtb[PADDING_AFTER] = PADDING_BOTTOM;
            rltb[PADDING_AFTER] = PADDING_BOTTOM;

            s = "padding-start";
            nameToId[s] = PADDING_START;
            names[PADDING_START] = s;
            cached[PADDING_START] = true;
            relative[PADDING_START] = true;
            allowsInherit[PADDING_START] = true;
            shared[PADDING_START] = true;
            // padding-start maps to PADDING_LEFT (62) in lrtb and PADDING_RIGHT (63) in rltb.
            // padding-end below does the reverse, so choosing the other table swaps the two sides.
            lrtb[PADDING_START] = PADDING_LEFT;
            rltb[PADDING_START] = PADDING_RIGHT;

            s = "padding-end";
            nameToId[s] = PADDING_END;
            names[PADDING_END] = s;
            cached[PADDING_END] = true;
            relative[PADDING_END] = true;
            allowsInherit[PADDING_END] = true;
            shared[PADDING_END] = true;
            lrtb[PADDING_END] = PADDING_RIGHT;
            rltb[PADDING_END] = PADDING_LEFT;

            // The absolute padding entries get cached, allowsInherit and shared but not relative,
            // so their lrtb and rltb stay 0.
            s = "padding-top";
            nameToId[s] = PADDING_TOP;
            names[PADDING_TOP] = s;
            cached[PADDING_TOP] = true;
            allowsInherit[PADDING_TOP] = true;
            shared[PADDING_TOP] = true;

            s = "padding-bottom";
            nameToId[s] = PADDING_BOTTOM;
            names[PADDING_BOTTOM] = s;
            cached[PADDING_BOTTOM] = true;
            allowsInherit[PADDING_BOTTOM] = true;
            shared[PADDING_BOTTOM] = true;

            s = "padding-left";
            nameToId[s] = PADDING_LEFT;
            names[PADDING_LEFT] = s;
            cached[PADDING_LEFT] = true;
            allowsInherit[PADDING_LEFT] = true;
            shared[PADDING_LEFT] = true;

            s = "padding-right";
            nameToId[s] = PADDING_RIGHT;
            names[PADDING_RIGHT] = s;
            cached[PADDING_RIGHT] = true;
            allowsInherit[PADDING_RIGHT] = true;
            shared[PADDING_RIGHT] = true;

            // font-family is the first entry flagged inherited. inherited and allowsInherit are
            // separate arrays, so a new entry needs an explicit write for each flag it should
            // have.
            s = "font-family";
            nameToId[s] = FONT_FAMILY;
            names[FONT_FAMILY] = s;
            cached[FONT_FAMILY] = true;
            inherited[FONT_FAMILY] = true;
            allowsInherit[FONT_FAMILY] = true;
            shared[FONT_FAMILY] = true;

            // font-selection-strategy gets inherited, allowsInherit and shared but, unlike the
            // entries around it, not cached.
            s = "font-selection-strategy";
            nameToId[s] = FONT_SELECTION_STRATEGY;
            names[FONT_SELECTION_STRATEGY] = s;
            inherited[FONT_SELECTION_STRATEGY] = true;
            allowsInherit[FONT_SELECTION_STRATEGY] = true;
            shared[FONT_SELECTION_STRATEGY] = true;

            // font-size and calculated-font-size are cached, inherited and allowsInherit but not
            // shared.
            s = "font-size";
            nameToId[s] = FONT_SIZE;
            names[FONT_SIZE] = s;
            cached[FONT_SIZE] = true;
            inherited[FONT_SIZE] = true;
            allowsInherit[FONT_SIZE] = true;

            s = "calculated-font-size";
            nameToId[s] = CALCULATED_FONT_SIZE;
            names[CALCULATED_FONT_SIZE] = s;
            cached[CALCULATED_FONT_SIZE] = true;
            inherited[CALCULATED_FONT_SIZE] = true;
            allowsInherit[CALCULATED_FONT_SIZE] = true;

            // font-stretch and font-size-adjust get cached and shared, with neither inheritance
            // flag.
            s = "font-stretch";
            nameToId[s] = FONT_STRETCH;
            names[FONT_STRETCH] = s;
            cached[FONT_STRETCH] = true;
            shared[FONT_STRETCH] = true;

            s = "font-size-adjust";
            nameToId[s] = FONT_SIZE_ADJUST;
            names[FONT_SIZE_ADJUST] = s;
            cached[FONT_SIZE_ADJUST] = true;
            shared[FONT_SIZE_ADJUST] = true;

            s = "font-style";
            nameToId[s] = FONT_STYLE;
            names[FONT_STYLE] = s;
            cached[FONT_STYLE] = true;
            inherited[FONT_STYLE] = true;
            allowsInherit[FONT_STYLE] = true;
            shared[FONT_STYLE] = true;

            s = "font-variant";
            nameToId[s] = FONT_VARIANT;
            names[FONT_VARIANT] = s;
            cached[FONT_VARIANT] = true;
            inherited[FONT_VARIANT] = true;
            allowsInherit[FONT_VARIANT] = true;
            shared[FONT_VARIANT] = true;

            s = "font-weight";
            nameToId[s] = FONT_WEIGHT;
            names[FONT_WEIGHT] = s;
            cached[FONT_WEIGHT] = true;
            inherited[FONT_WEIGHT] = true;
            allowsInherit[FONT_WEIGHT] = true;
            shared[FONT_WEIGHT] = true;

            // country and script are shared only; language between them also gets cached.
            s = "country";
            nameToId[s] = COUNTRY;
            names[COUNTRY] = s;
            shared[COUNTRY] = true;

            s = "language";
            nameToId[s] = LANGUAGE;
            names[LANGUAGE] = s;
            cached[LANGUAGE] = true;
            shared[LANGUAGE] = true;

            s = "script";
            nameToId[s] = SCRIPT;
            names[SCRIPT] = s;
            shared[SCRIPT] = true;

            // hyphenate is cached and inherited without allowsInherit. The four hyphenation
            // entries after it get both inheritance flags but no cached.
            s = "hyphenate";
            nameToId[s] = HYPHENATE;
            names[HYPHENATE] = s;
            cached[HYPHENATE] = true;
            inherited[HYPHENATE] = true;

            s = "hyphenation-character";
            nameToId[s] = HYPHENATION_CHARACTER;
            names[HYPHENATION_CHARACTER] = s;
            inherited[HYPHENATION_CHARACTER] = true;
            allowsInherit[HYPHENATION_CHARACTER] = true;

            s = "hyphenation-push-character-count";
            nameToId[s] = HYPHENATION_PUSH_CHARACTER_COUNT;
            names[HYPHENATION_PUSH_CHARACTER_COUNT] = s;
            inherited[HYPHENATION_PUSH_CHARACTER_COUNT] = true;
            allowsInherit[HYPHENATION_PUSH_CHARACTER_COUNT] = true;

            s = "hyphenation-remain-character-count";
            nameToId[s] = HYPHENATION_REMAIN_CHARACTER_COUNT;
            names[HYPHENATION_REMAIN_CHARACTER_COUNT] = s;
            inherited[HYPHENATION_REMAIN_CHARACTER_COUNT] = true;
            allowsInherit[HYPHENATION_REMAIN_CHARACTER_COUNT] = true;

            s = "hyphenation-ladder-count";
            nameToId[s] = HYPHENATION_LADDER_COUNT;
            names[HYPHENATION_LADDER_COUNT] = s;
            inherited[HYPHENATION_LADDER_COUNT] = true;
            allowsInherit[HYPHENATION_LADDER_COUNT] = true;

            // Each margin entry gets cached, allowsInherit and shared. None is relative, so these
            // have no lrtb or rltb entry.
            s = "margin-top";
            nameToId[s] = MARGIN_TOP;
            names[MARGIN_TOP] = s;
            cached[MARGIN_TOP] = true;
            allowsInherit[MARGIN_TOP] = true;
            shared[MARGIN_TOP] = true;

            s = "margin-bottom";
            nameToId[s] = MARGIN_BOTTOM;
            names[MARGIN_BOTTOM] = s;
            cached[MARGIN_BOTTOM] = true;
            allowsInherit[MARGIN_BOTTOM] = true;
            shared[MARGIN_BOTTOM] = true;

            s = "margin-left";
            nameToId[s] = MARGIN_LEFT;
            names[MARGIN_LEFT] = s;
            cached[MARGIN_LEFT] = true;
            allowsInherit[MARGIN_LEFT] = true;
            shared[MARGIN_LEFT] = true;

            s = "margin-right";
            nameToId[s] = MARGIN_RIGHT;
            names[MARGIN_RIGHT] = s;
            cached[MARGIN_RIGHT] = true;
            allowsInherit[MARGIN_RIGHT] = true;
            shared[MARGIN_RIGHT] = true;

            // The four space entries in this block get only allowsInherit. The two indent entries
            // between them get cached, inherited, allowsInherit and shared.
            s = "space-before";
            nameToId[s] = SPACE_BEFORE;
            names[SPACE_BEFORE] = s;
            allowsInherit[SPACE_BEFORE] = true;
            
            s = "space-after";
            nameToId[s] = SPACE_AFTER;
            names[SPACE_AFTER] = s;
            allowsInherit[SPACE_AFTER] = true;
            
            s = "start-indent";
            nameToId[s] = START_INDENT;
            names[START_INDENT] = s;
            cached[START_INDENT] = true;
            inherited[START_INDENT] = true;
            allowsInherit[START_INDENT] = true;
            shared[START_INDENT] = true;
            
            s = "end-indent";
            nameToId[s] = END_INDENT;
            names[END_INDENT] = s;
            cached[END_INDENT] = true;
            inherited[END_INDENT] = true;
            allowsInherit[END_INDENT] = true;
            shared[END_INDENT] = true;

            s = "space-end";
            nameToId[s] = SPACE_END;
            names[SPACE_END] = s;
            allowsInherit[SPACE_END] = true;

            s = "space-start";
            nameToId[s] = SPACE_START;
            names[SPACE_START] = s;
            allowsInherit[SPACE_START] = true;

            // relative-position is cached, allowsInherit and shared. It is not flagged relative,
            // because that flag is set only on the border and padding side entries.
            s = "relative-position";
            nameToId[s] = RELATIVE_POSITION;
            names[RELATIVE_POSITION] = s;
            cached[RELATIVE_POSITION] = true;
            allowsInherit[RELATIVE_POSITION] = true;
            shared[RELATIVE_POSITION] = true;

            // alignment-adjust, alignment-baseline and baseline-shift are cached and shared, with
            // no inheritance flag.
            s = "alignment-adjust";
            nameToId[s] = ALIGNMENT_ADJUST;
            names[ALIGNMENT_ADJUST] = s;
            cached[ALIGNMENT_ADJUST] = true;
            shared[ALIGNMENT_ADJUST] = true;

            s = "alignment-baseline";
            nameToId[s] = ALIGNMENT_BASELINE;
            names[ALIGNMENT_BASELINE] = s;
            cached[ALIGNMENT_BASELINE] = true;
            shared[ALIGNMENT_BASELINE] = true;

            s = "baseline-shift";
            nameToId[s] = BASELINE_SHIFT;
            names[BASELINE_SHIFT] = s;
            cached[BASELINE_SHIFT] = true;
            shared[BASELINE_SHIFT] = true;

            // display-align is the one alignment entry flagged inherited; the following
            // dominant-baseline is only cached and shared.
            s = "display-align";
            nameToId[s] = DISPLAY_ALIGN;
            names[DISPLAY_ALIGN] = s;
            cached[DISPLAY_ALIGN] = true;
            inherited[DISPLAY_ALIGN] = true;
            allowsInherit[DISPLAY_ALIGN] = true;
            shared[DISPLAY_ALIGN] = true;

            s = "dominant-baseline";
            nameToId[s] = DOMINANT_BASELINE;
            names[DOMINANT_BASELINE] = s;
            cached[DOMINANT_BASELINE] = true;
            shared[DOMINANT_BASELINE] = true;

            // relative-align is cached only and, like relative-position, not flagged relative.
            s = "relative-align";
            nameToId[s] = RELATIVE_ALIGN;
            names[RELATIVE_ALIGN] = s;
            cached[RELATIVE_ALIGN] = true;

            // block-progression-dimension gets no flags at all, while inline-progression-dimension
            // below is shared only.
            s = "block-progression-dimension";
            nameToId[s] = BLOCK_PROGRESSION_DIMENSION;
            names[BLOCK_PROGRESSION_DIMENSION] = s;

            // content-height and content-width are cached and shared; scaling and scaling-method
            // below also get allowsInherit.
            s = "content-height";
            nameToId[s] = CONTENT_HEIGHT;
            names[CONTENT_HEIGHT] = s;
            cached[CONTENT_HEIGHT] = true;
            shared[CONTENT_HEIGHT] = true;
                       
            s = "content-width";
            nameToId[s] = CONTENT_WIDTH;
            names[CONTENT_WIDTH] = s;
            cached[CONTENT_WIDTH] = true;
            shared[CONTENT_WIDTH] = true;
                       
            s = "inline-progression-dimension";
            nameToId[s] = INLINE_PROGRESSION_DIMENSION;
            names[INLINE_PROGRESSION_DIMENSION] = s;
            shared[INLINE_PROGRESSION_DIMENSION] = true;

            s = "scaling";
            nameToId[s] = SCALING;
            names[SCALING] = s;
            cached[SCALING] = true;
            allowsInherit[SCALING] = true;
            shared[SCALING] = true;
            
            s = "scaling-method";
            nameToId[s] = SCALING_METHOD;
            names[SCALING_METHOD] = s;
            cached[SCALING_METHOD] = true;
            allowsInherit[SCALING_METHOD] = true;
            shared[SCALING_METHOD] = true;
            
            // hyphenation-keep gets inherited, allowsInherit and shared but not cached.
            s = "hyphenation-keep";
            nameToId[s] = HYPHENATION_KEEP;
            names[HYPHENATION_KEEP] = s;
            inherited[HYPHENATION_KEEP] = true;
            allowsInherit[HYPHENATION_KEEP] = true;
            shared[HYPHENATION_KEEP] = true;

            s = "last-line-end-indent";
            nameToId[s] = LAST_LINE_END_INDENT;
            names[LAST_LINE_END_INDENT] = s;
            cached[LAST_LINE_END_INDENT] = true;
            inherited[LAST_LINE_END_INDENT] = true;
            allowsInherit[LAST_LINE_END_INDENT] = true;
            shared[LAST_LINE_END_INDENT] = true;

            // line-height and line-height-shift-adjustment are cached, inherited and allowsInherit
            // but not shared. The text and white-space entries after them get all four flags.
            s = "line-height";
            nameToId[s] = LINE_HEIGHT;
            names[LINE_HEIGHT] = s;
            cached[LINE_HEIGHT] = true;
            inherited[LINE_HEIGHT] = true;
            allowsInherit[LINE_HEIGHT] = true;
            
            s = "line-height-shift-adjustment";
            nameToId[s] = LINE_HEIGHT_SHIFT_ADJUSTMENT;
            names[LINE_HEIGHT_SHIFT_ADJUSTMENT] = s;
            cached[LINE_HEIGHT_SHIFT_ADJUSTMENT] = true;
            inherited[LINE_HEIGHT_SHIFT_ADJUSTMENT] = true;
            allowsInherit[LINE_HEIGHT_SHIFT_ADJUSTMENT] = true;

            s = "line-stacking-strategy";
            nameToId[s] = LINE_STACKING_STRATEGY;
            names[LINE_STACKING_STRATEGY] = s;
            cached[LINE_STACKING_STRATEGY] = true;
            inherited[LINE_STACKING_STRATEGY] = true;
            allowsInherit[LINE_STACKING_STRATEGY] = true;
            shared[LINE_STACKING_STRATEGY] = true;

            s = "linefeed-treatment";
            nameToId[s] = LINEFEED_TREATMENT;
            names[LINEFEED_TREATMENT] = s;
            cached[LINEFEED_TREATMENT] = true;
            inherited[LINEFEED_TREATMENT] = true;
            allowsInherit[LINEFEED_TREATMENT] = true;
            shared[LINEFEED_TREATMENT] = true;
                       
            s = "white-space-treatment";
            nameToId[s] = WHITE_SPACE_TREATMENT;
            names[WHITE_SPACE_TREATMENT] = s;
            cached[WHITE_SPACE_TREATMENT] = true;
            inherited[WHITE_SPACE_TREATMENT] = true;
            allowsInherit[WHITE_SPACE_TREATMENT] = true;
            shared[WHITE_SPACE_TREATMENT] = true;

            s = "text-align";
            nameToId[s] = TEXT_ALIGN;
            names[TEXT_ALIGN] = s;
            cached[TEXT_ALIGN] = true;
            inherited[TEXT_ALIGN] = true;
            allowsInherit[TEXT_ALIGN] = true;
            shared[TEXT_ALIGN] = true;
            
            s = "text-align-last";
            nameToId[s] = TEXT_ALIGN_LAST;
            names[TEXT_ALIGN_LAST] = s;
            cached[TEXT_ALIGN_LAST] = true;
            inherited[TEXT_ALIGN_LAST] = true;
            allowsInherit[TEXT_ALIGN_LAST] = true;
            shared[TEXT_ALIGN_LAST] = true;
                       
            // These two entries are stored under their full colon-prefixed names, so nameToId
            // needs that exact string and names returns it with the prefix.
            s = "ibex:text-align-only";
            nameToId[s] = IBEX_TEXT_ALIGN_ONLY;
            names[IBEX_TEXT_ALIGN_ONLY] = s;
            cached[IBEX_TEXT_ALIGN_ONLY] = true;
            inherited[IBEX_TEXT_ALIGN_ONLY] = true;
            allowsInherit[IBEX_TEXT_ALIGN_ONLY] = true;
            shared[IBEX_TEXT_ALIGN_ONLY] = true;

            s = "ibex:text-align-first";
            nameToId[s] = IBEX_TEXT_ALIGN_FIRST;
            names[IBEX_TEXT_ALIGN_FIRST] = s;
            cached[IBEX_TEXT_ALIGN_FIRST] = true;
            inherited[IBEX_TEXT_ALIGN_FIRST] = true;
            allowsInherit[IBEX_TEXT_ALIGN_FIRST] = true;
            shared[IBEX_TEXT_ALIGN_FIRST] = true;

            s = "text-indent";
            nameToId[s] = TEXT_INDENT;
            names[TEXT_INDENT] = s;
            cached[TEXT_INDENT] = true;
            inherited[TEXT_INDENT] = true;
            allowsInherit[TEXT_INDENT] = true;
            shared[TEXT_INDENT] = true;

            s = "white-space-collapse";
            nameToId[s] = WHITE_SPACE_COLLAPSE;
            names[WHITE_SPACE_COLLAPSE] = s;
            cached[WHITE_SPACE_COLLAPSE] = true;
            inherited[WHITE_SPACE_COLLAPSE] = true;
            allowsInherit[WHITE_SPACE_COLLAPSE] = true;
            shared[WHITE_SPACE_COLLAPSE] = true;
            
            s = "wrap-option";
            nameToId[s] = WRAP_OPTION;
            names[WRAP_OPTION] = s;
            cached[WRAP_OPTION] = true;
            inherited[WRAP_OPTION] = true;
            allowsInherit[WRAP_OPTION] = true;
            shared[WRAP_OPTION] = true;
                        
            // character is cached only; letter-spacing after it gets all four flags.
            s = "character";
            nameToId[s] = CHARACTER;
            names[CHARACTER] = s;
            cached[CHARACTER] = true;
            
            s = "letter-spacing";
            nameToId[s] = LETTER_SPACING;
            names[LETTER_SPACING] = s;
            cached[LETTER_SPACING] = true;
            inherited[LETTER_SPACING] = true;
            allowsInherit[LETTER_SPACING] = true;
            shared[LETTER_SPACING] = true;
                       
            // suppress-at-line-break gets allowsInherit and shared, but neither cached nor
            // inherited.
            s = "suppress-at-line-break";
            nameToId[s] = SUPPRESS_AT_LINE_BREAK;
            names[SUPPRESS_AT_LINE_BREAK] = s;
            allowsInherit[SUPPRESS_AT_LINE_BREAK] = true;
            shared[SUPPRESS_AT_LINE_BREAK] = true;
            
            // Each of the three text-decoration entries gets cached, inherited, allowsInherit and
            // shared.
            s = "text-decoration-underline";
            nameToId[s] = TEXT_DECORATION_UNDERLINE;
            names[TEXT_DECORATION_UNDERLINE] = s;
            cached[TEXT_DECORATION_UNDERLINE] = true;
            inherited[TEXT_DECORATION_UNDERLINE] = true;
            allowsInherit[TEXT_DECORATION_UNDERLINE] = true;
            shared[TEXT_DECORATION_UNDERLINE] = true;

            s = "text-decoration-overline";
            nameToId[s] = TEXT_DECORATION_OVERLINE;
            names[TEXT_DECORATION_OVERLINE] = s;
            cached[TEXT_DECORATION_OVERLINE] = true;
            inherited[TEXT_DECORATION_OVERLINE] = true;
            allowsInherit[TEXT_DECORATION_OVERLINE] = true;
            shared[TEXT_DECORATION_OVERLINE] = true;

            s = "text-decoration-line-through";
            nameToId[s] = TEXT_DECORATION_LINE_THROUGH;
            names[TEXT_DECORATION_LINE_THROUGH] = s;
            cached[TEXT_DECORATION_LINE_THROUGH] = true;
            inherited[TEXT_DECORATION_LINE_THROUGH] = true;
            allowsInherit[TEXT_DECORATION_LINE_THROUGH] = true;
            shared[TEXT_DECORATION_LINE_THROUGH] = true;
                        
            // text-shadow is shared only.
            s = "text-shadow";
            nameToId[s] = TEXT_SHADOW;
            names[TEXT_SHADOW] = s;
            shared[TEXT_SHADOW] = true;
                        
            // text-transform is cached, inherited and shared without allowsInherit.
            s = "text-transform";
            nameToId[s] = TEXT_TRANSFORM;
            names[TEXT_TRANSFORM] = s;
            cached[TEXT_TRANSFORM] = true;
            inherited[TEXT_TRANSFORM] = true;
            shared[TEXT_TRANSFORM] = true;
                        
            // treat-as-word-space has no flags; word-spacing below is inherited, allowsInherit and
            // shared but not cached.
            s = "treat-as-word-space";
            nameToId[s] = TREAT_AS_WORD_SPACE;
            names[TREAT_AS_WORD_SPACE] = s;
            
            s = "word-spacing";
            nameToId[s] = WORD_SPACING;
            names[WORD_SPACING] = s;
            inherited[WORD_SPACING] = true;
            allowsInherit[WORD_SPACING] = true;
            shared[WORD_SPACING] = true;

            // color is cached, inherited and allowsInherit, but not shared.
            s = "color";
            nameToId[s] = COLOR;
            names[COLOR] = s;
            cached[COLOR] = true;
            inherited[COLOR] = true;
            allowsInherit[COLOR] = true;

            // color-profile-name gets allowsInherit only, and rendering-intent below gets nothing.
            s = "color-profile-name";
            nameToId[s] = COLOR_PROFILE_NAME;
            names[COLOR_PROFILE_NAME] = s;
            allowsInherit[COLOR_PROFILE_NAME] = true;

            s = "rendering-intent";
            nameToId[s] = RENDERING_INTENT;
            names[RENDERING_INTENT] = s;

            // clear and float are cached only; intrusion-displace below also gets inherited and
            // allowsInherit.
            s = "clear";
            nameToId[s] = CLEAR;
            names[CLEAR] = s;
            cached[CLEAR] = true;

            s = "float";
            nameToId[s] = FLOAT;
            names[FLOAT] = s;
            cached[FLOAT] = true;

            s = "intrusion-displace";
            nameToId[s] = INTRUSION_DISPLACE;
            names[INTRUSION_DISPLACE] = s;
            cached[INTRUSION_DISPLACE] = true;
            inherited[INTRUSION_DISPLACE] = true;
            allowsInherit[INTRUSION_DISPLACE] = true;
            
            // break-after and break-before each get cached, allowsInherit and shared.
            s = "break-after";
            nameToId[s] = BREAK_AFTER;
            names[BREAK_AFTER] = s;
            cached[BREAK_AFTER] = true;
            allowsInherit[BREAK_AFTER] = true;
            shared[BREAK_AFTER] = true;
                       
            s = "break-before";
            nameToId[s] = BREAK_BEFORE;
            names[BREAK_BEFORE] = s;
            cached[BREAK_BEFORE] = true;
            allowsInherit[BREAK_BEFORE] = true;
            shared[BREAK_BEFORE] = true;
                      
            // keep-together is inherited; keep-with-next and keep-with-previous below are not, and
            // none of the three is cached.
            s = "keep-together";
            nameToId[s] = KEEP_TOGETHER;
            names[KEEP_TOGETHER] = s;
            inherited[KEEP_TOGETHER] = true;
            allowsInherit[KEEP_TOGETHER] = true;
            shared[KEEP_TOGETHER] = true;

            s = "keep-with-next";
            nameToId[s] = KEEP_WITH_NEXT;
            names[KEEP_WITH_NEXT] = s;
            allowsInherit[KEEP_WITH_NEXT] = true;
            shared[KEEP_WITH_NEXT] = true;
            
            s = "keep-with-previous";
            nameToId[s] = KEEP_WITH_PREVIOUS;
            names[KEEP_WITH_PREVIOUS] = s;
            allowsInherit[KEEP_WITH_PREVIOUS] = true;
            shared[KEEP_WITH_PREVIOUS] = true;
            
            // orphans and widows each get all four of cached, inherited, allowsInherit and shared.
            s = "orphans";
            nameToId[s] = ORPHANS;
            names[ORPHANS] = s;
            cached[ORPHANS] = true;
            inherited[ORPHANS] = true;
            allowsInherit[ORPHANS] = true;
            shared[ORPHANS] = true;
                       
            s = "widows";
            nameToId[s] = WIDOWS;
            names[WIDOWS] = s;
            cached[WIDOWS] = true;
            inherited[WIDOWS] = true;
            allowsInherit[WIDOWS] = true;
            shared[WIDOWS] = true;
                       
            // clip and overflow are cached only.
            s = "clip";
            nameToId[s] = CLIP;
            names[CLIP] = s;
            cached[CLIP] = true;
                        
            s = "overflow";
            nameToId[s] = OVERFLOW;
            names[OVERFLOW] = s;
            cached[OVERFLOW] = true;
            
            // reference-orientation is cached and allowsInherit without shared; span after it also
            // gets shared.
            s = "reference-orientation";
            nameToId[s] = REFERENCE_ORIENTATION;
            names[REFERENCE_ORIENTATION] = s;
            cached[REFERENCE_ORIENTATION] = true;
            allowsInherit[REFERENCE_ORIENTATION] = true;
                        
            s = "span";
            nameToId[s] = SPAN;
            names[SPAN] = s;
            cached[SPAN] = true;
            allowsInherit[SPAN] = true;
            shared[SPAN] = true;
           
            s = "leader-alignment";
            nameToId[s] = LEADER_ALIGNMENT;
            names[LEADER_ALIGNMENT] = s;
            cached[LEADER_ALIGNMENT] = true;
            allowsInherit[LEADER_ALIGNMENT] = true;
            shared[LEADER_ALIGNMENT] = true;

            s = "leader-pattern";
            nameToId[s] = LEADER_PATTERN;
            names[LEADER_PATTERN] = s;
            cached[LEADER_PATTERN] = true;
            allowsInherit[LEADER_PATTERN] = true;
            shared[LEADER_PATTERN] = true;
            
            // leader-pattern-width and leader-length are cached and allowsInherit without shared,
            // unlike leader-alignment and leader-pattern before them.
            s = "leader-pattern-width";
            nameToId[s] = LEADER_PATTERN_WIDTH;
            names[LEADER_PATTERN_WIDTH] = s;
            cached[LEADER_PATTERN_WIDTH] = true;
            allowsInherit[LEADER_PATTERN_WIDTH] = true;
            
            s = "leader-length";
            nameToId[s] = LEADER_LENGTH;
            names[LEADER_LENGTH] = s;
            cached[LEADER_LENGTH] = true;
            allowsInherit[LEADER_LENGTH] = true;

            s = "rule-style";
            nameToId[s] = RULE_STYLE;
            names[RULE_STYLE] = s;
            cached[RULE_STYLE] = true;
            allowsInherit[RULE_STYLE] = true;
            shared[RULE_STYLE] = true;

            // rule-thickness is cached, inherited and shared without allowsInherit, while
            // rule-style above gets allowsInherit and no inherited.
            s = "rule-thickness";
            nameToId[s] = RULE_THICKNESS;
            names[RULE_THICKNESS] = s;
            cached[RULE_THICKNESS] = true;
            inherited[RULE_THICKNESS] = true;
            shared[RULE_THICKNESS] = true;
                       
            // The entries from active-state to destination-placement-offset are name-only.
            s = "active-state";
            nameToId[s] = ACTIVE_STATE;
            names[ACTIVE_STATE] = s;
            
            s = "auto-restore";
            nameToId[s] = AUTO_RESTORE;
            names[AUTO_RESTORE] = s;
            
            s = "case-name";
            nameToId[s] = CASE_NAME;
            names[CASE_NAME] = s;
            
            s = "case-title";
            nameToId[s] = CASE_TITLE;
            names[CASE_TITLE] = s;
            
            s = "destination-placement-offset";
            nameToId[s] = DESTINATION_PLACEMENT_OFFSET;
            names[DESTINATION_PLACEMENT_OFFSET] = s;
            
            // external-destination is inherited and flagged appendEvenIfNotInherited, but not
            // cached. internal-destination below gets the same two flags plus cached.
            s = "external-destination";
            nameToId[s] = EXTERNAL_DESTINATION;
            names[EXTERNAL_DESTINATION] = s;
            inherited[EXTERNAL_DESTINATION] = true;
            appendEvenIfNotInherited[EXTERNAL_DESTINATION] = true;

            s = "internal-destination";
            nameToId[s] = INTERNAL_DESTINATION;
            names[INTERNAL_DESTINATION] = s;
            cached[INTERNAL_DESTINATION] = true;
            inherited[INTERNAL_DESTINATION] = true;
            appendEvenIfNotInherited[INTERNAL_DESTINATION] = true;

            // indicate-destination has no flags; show-destination and starting-state are cached
            // only.
            s = "indicate-destination";
            nameToId[s] = INDICATE_DESTINATION;
            names[INDICATE_DESTINATION] = s;

            s = "show-destination";
            nameToId[s] = SHOW_DESTINATION;
            names[SHOW_DESTINATION] = s;
            cached[SHOW_DESTINATION] = true;

            s = "starting-state";
            nameToId[s] = STARTING_STATE;
            names[STARTING_STATE] = s;
            cached[STARTING_STATE] = true;

            // switch-to and the three target entries after it are name-only.
            s = "switch-to";
            nameToId[s] = SWITCH_TO;
            names[SWITCH_TO] = s;
            
            s = "target-presentation-context";
            nameToId[s] = TARGET_PRESENTATION_CONTEXT;
            names[TARGET_PRESENTATION_CONTEXT] = s;
            
            s = "target-processing-context";
            nameToId[s] = TARGET_PROCESSING_CONTEXT;
            names[TARGET_PROCESSING_CONTEXT] = s;
            
            s = "target-stylesheet";
            nameToId[s] = TARGET_STYLESHEET;
            names[TARGET_STYLESHEET] = s;
            
            // The four marker and retrieve entries from here are each cached and shared.
            s = "marker-class-name";
            nameToId[s] = MARKER_CLASS_NAME;
            names[MARKER_CLASS_NAME] = s;
            cached[MARKER_CLASS_NAME] = true;
            shared[MARKER_CLASS_NAME] = true;

            s = "retrieve-class-name";
            nameToId[s] = RETRIEVE_CLASS_NAME;
            names[RETRIEVE_CLASS_NAME] = s;
            cached[RETRIEVE_CLASS_NAME] = true;
            shared[RETRIEVE_CLASS_NAME] = true;

            s = "retrieve-position";
            nameToId[s] = RETRIEVE_POSITION;
            names[RETRIEVE_POSITION] = s;
            cached[RETRIEVE_POSITION] = true;
            shared[RETRIEVE_POSITION] = true;

            s = "retrieve-boundary";
            nameToId[s] = RETRIEVE_BOUNDARY;
            names[RETRIEVE_BOUNDARY] = s;
            cached[RETRIEVE_BOUNDARY] = true;
            shared[RETRIEVE_BOUNDARY] = true;

            // The two within-table retrieve entries are shared but not cached.
            s = "retrieve-position-within-table";
            nameToId[s] = RETRIEVE_POSITION_WITHIN_TABLE;
            names[RETRIEVE_POSITION_WITHIN_TABLE] = s;
            shared[RETRIEVE_POSITION_WITHIN_TABLE] = true;
            
            s = "retrieve-boundary-within-table";
            nameToId[s] = RETRIEVE_BOUNDARY_WITHIN_TABLE;
            names[RETRIEVE_BOUNDARY_WITHIN_TABLE] = s;
            shared[RETRIEVE_BOUNDARY_WITHIN_TABLE] = true;

            // format is cached and shared; the three grouping and letter entries after it are
            // shared only.
            s = "format";
            nameToId[s] = FORMAT;
            names[FORMAT] = s;
            cached[FORMAT] = true;
            shared[FORMAT] = true;
                       
            s = "grouping-separator";
            nameToId[s] = GROUPING_SEPARATOR;
            names[GROUPING_SEPARATOR] = s;
            shared[GROUPING_SEPARATOR] = true;
            
            s = "grouping-size";
            nameToId[s] = GROUPING_SIZE;
            names[GROUPING_SIZE] = s;
            shared[GROUPING_SIZE] = true;
            
            s = "letter-value";
            nameToId[s] = LETTER_VALUE;
            names[LETTER_VALUE] = s;
            shared[LETTER_VALUE] = true;

            // blank-or-not-blank starts a run of page-master entries with cached, allowsInherit
            // and shared.
            s = "blank-or-not-blank";
            nameToId[s] = BLANK_OR_NOT_BLANK;
            names[BLANK_OR_NOT_BLANK] = s;
            cached[BLANK_OR_NOT_BLANK] = true;
            allowsInherit[BLANK_OR_NOT_BLANK] = true;
            shared[BLANK_OR_NOT_BLANK] = true;
                       
            s = "column-count";
            nameToId[s] = COLUMN_COUNT;
            names[COLUMN_COUNT] = s;
            cached[COLUMN_COUNT] = true;
            allowsInherit[COLUMN_COUNT] = true;
            shared[COLUMN_COUNT] = true;
                        
            s = "column-gap";
            nameToId[s] = COLUMN_GAP;
            names[COLUMN_GAP] = s;
            cached[COLUMN_GAP] = true;
            allowsInherit[COLUMN_GAP] = true;
            shared[COLUMN_GAP] = true;
            
            s = "extent";
            nameToId[s] = EXTENT;
            names[EXTENT] = s;
            cached[EXTENT] = true;
            allowsInherit[EXTENT] = true;
            shared[EXTENT] = true;

            s = "distance";
            nameToId[s] = DISTANCE;
            names[DISTANCE] = s;
            cached[DISTANCE] = true;
            allowsInherit[DISTANCE] = true;
            shared[DISTANCE] = true;

            // flow-name is cached and shared without allowsInherit, like master-name,
            // master-reference and region-name further on.
            s = "flow-name";
            nameToId[s] = FLOW_NAME;
            names[FLOW_NAME] = s;
            cached[FLOW_NAME] = true;
            shared[FLOW_NAME] = true;

            s = "force-page-count";
            nameToId[s] = FORCE_PAGE_COUNT;
            names[FORCE_PAGE_COUNT] = s;
            cached[FORCE_PAGE_COUNT] = true;
            allowsInherit[FORCE_PAGE_COUNT] = true;
            shared[FORCE_PAGE_COUNT] = true;
            
            s = "initial-page-number";
            nameToId[s] = INITIAL_PAGE_NUMBER;
            names[INITIAL_PAGE_NUMBER] = s;
            cached[INITIAL_PAGE_NUMBER] = true;
            allowsInherit[INITIAL_PAGE_NUMBER] = true;
            shared[INITIAL_PAGE_NUMBER] = true;
                        
            s = "master-name";
            nameToId[s] = MASTER_NAME;
            names[MASTER_NAME] = s;
            cached[MASTER_NAME] = true;
            shared[MASTER_NAME] = true;
            
            s = "master-reference";
            nameToId[s] = MASTER_REFERENCE;
            names[MASTER_REFERENCE] = s;
            cached[MASTER_REFERENCE] = true;
            shared[MASTER_REFERENCE] = true;
            
            s = "maximum-repeats";
            nameToId[s] = MAXIMUM_REPEATS;
            names[MAXIMUM_REPEATS] = s;
            cached[MAXIMUM_REPEATS] = true;
            allowsInherit[MAXIMUM_REPEATS] = true;
            shared[MAXIMUM_REPEATS] = true;
                        
            // media-usage is shared only.
            s = "media-usage";
            nameToId[s] = MEDIA_USAGE;
            names[MEDIA_USAGE] = s;
            shared[MEDIA_USAGE] = true;
                        
            s = "odd-or-even";
            nameToId[s] = ODD_OR_EVEN;
            names[ODD_OR_EVEN] = s;
            cached[ODD_OR_EVEN] = true;
            allowsInherit[ODD_OR_EVEN] = true;
            shared[ODD_OR_EVEN] = true;
            
            s = "page-height";
            nameToId[s] = PAGE_HEIGHT;
            names[PAGE_HEIGHT] = s;
            cached[PAGE_HEIGHT] = true;
            allowsInherit[PAGE_HEIGHT] = true;
            shared[PAGE_HEIGHT] = true;
                        
            s = "page-position";
            nameToId[s] = PAGE_POSITION;
            names[PAGE_POSITION] = s;
            cached[PAGE_POSITION] = true;
            allowsInherit[PAGE_POSITION] = true;
            shared[PAGE_POSITION] = true;
                        
            s = "page-width";
            nameToId[s] = PAGE_WIDTH;
            names[PAGE_WIDTH] = s;
            cached[PAGE_WIDTH] = true;
            allowsInherit[PAGE_WIDTH] = true;
            shared[PAGE_WIDTH] = true;

            s = "precedence";
            nameToId[s] = PRECEDENCE;
            names[PRECEDENCE] = s;
            cached[PRECEDENCE] = true;
            allowsInherit[PRECEDENCE] = true;
            shared[PRECEDENCE] = true;
                        
            s = "region-name";
            nameToId[s] = REGION_NAME;
            names[REGION_NAME] = s;
            cached[REGION_NAME] = true;
            shared[REGION_NAME] = true;
            
            // The before, after and start precedence entries have no flags; border-end-precedence
            // below is shared.
            s = "border-after-precedence";
            nameToId[s] = BORDER_AFTER_PRECEDENCE;
            names[BORDER_AFTER_PRECEDENCE] = s;
                        
            s = "border-before-precedence";
            nameToId[s] = BORDER_BEFORE_PRECEDENCE;
            names[BORDER_BEFORE_PRECEDENCE] = s;
                        
            // border-collapse is cached, inherited and shared without allowsInherit;
            // border-separation below is inherited and shared, with neither cached nor
            // allowsInherit.
            s = "border-collapse";
            nameToId[s] = BORDER_COLLAPSE;
            names[BORDER_COLLAPSE] = s;
            cached[BORDER_COLLAPSE] = true;
            inherited[BORDER_COLLAPSE] = true;
            shared[BORDER_COLLAPSE] = true;
                        
            s = "border-end-precedence";
            nameToId[s] = BORDER_END_PRECEDENCE;
            names[BORDER_END_PRECEDENCE] = s;
            shared[BORDER_END_PRECEDENCE] = true;
                        
            s = "border-separation";
            nameToId[s] = BORDER_SEPARATION;
            names[BORDER_SEPARATION] = s;
            inherited[BORDER_SEPARATION] = true;
            shared[BORDER_SEPARATION] = true;
                        
            s = "border-start-precedence";
            nameToId[s] = BORDER_START_PRECEDENCE;
            names[BORDER_START_PRECEDENCE] = s;
                        
            // caption-side gets all four of cached, inherited, allowsInherit and shared.
            s = "caption-side";
            nameToId[s] = CAPTION_SIDE;
            names[CAPTION_SIDE] = s;
            cached[CAPTION_SIDE] = true;
            inherited[CAPTION_SIDE] = true;
            allowsInherit[CAPTION_SIDE] = true;
            shared[CAPTION_SIDE] = true;

            // column-number and column-width are cached only, and empty-cells below has no flags.
            s = "column-number";
            nameToId[s] = COLUMN_NUMBER;
            names[COLUMN_NUMBER] = s;
            cached[COLUMN_NUMBER] = true;
            
            s = "column-width";
            nameToId[s] = COLUMN_WIDTH;
            names[COLUMN_WIDTH] = s;
            cached[COLUMN_WIDTH] = true;
            
            s = "empty-cells";
            nameToId[s] = EMPTY_CELLS;
            names[EMPTY_CELLS] = s;
            
            // ends-row, the two number-columns entries and number-rows-spanned are cached and
            // shared. starts-row between them is shared only.
            s = "ends-row";
            nameToId[s] = ENDS_ROW;
            names[ENDS_ROW] = s;
            cached[ENDS_ROW] = true;
            shared[ENDS_ROW] = true;
            
            s = "number-columns-repeated";
            nameToId[s] = NUMBER_COLUMNS_REPEATED;
            names[NUMBER_COLUMNS_REPEATED] = s;
            cached[NUMBER_COLUMNS_REPEATED] = true;
            shared[NUMBER_COLUMNS_REPEATED] = true;
            
            s = "number-columns-spanned";
            nameToId[s] = NUMBER_COLUMNS_SPANNED;
            names[NUMBER_COLUMNS_SPANNED] = s;
            cached[NUMBER_COLUMNS_SPANNED] = true;
            shared[NUMBER_COLUMNS_SPANNED] = true;
            
            s = "starts-row";
            nameToId[s] = STARTS_ROW;
            names[STARTS_ROW] = s;
            shared[STARTS_ROW] = true;
            
            s = "number-rows-spanned";
            nameToId[s] = NUMBER_ROWS_SPANNED;
            names[NUMBER_ROWS_SPANNED] = s;
            cached[NUMBER_ROWS_SPANNED] = true;
            shared[NUMBER_ROWS_SPANNED] = true;

            // table-layout and the two table-omit entries are cached and shared.
            s = "table-layout";
            nameToId[s] = TABLE_LAYOUT;
            names[TABLE_LAYOUT] = s;
            cached[TABLE_LAYOUT] = true;
            shared[TABLE_LAYOUT] = true;

            s = "table-omit-footer-at-break";
            nameToId[s] = TABLE_OMIT_FOOTER_AT_BREAK;
            names[TABLE_OMIT_FOOTER_AT_BREAK] = s;
            cached[TABLE_OMIT_FOOTER_AT_BREAK] = true;
            shared[TABLE_OMIT_FOOTER_AT_BREAK] = true;

            s = "table-omit-header-at-break";
            nameToId[s] = TABLE_OMIT_HEADER_AT_BREAK;
            names[TABLE_OMIT_HEADER_AT_BREAK] = s;
            cached[TABLE_OMIT_HEADER_AT_BREAK] = true;
            shared[TABLE_OMIT_HEADER_AT_BREAK] = true;

            // direction is cached and shared; the two glyph orientation entries after it are
            // shared only.
            s = "direction";
            nameToId[s] = DIRECTION;
            names[DIRECTION] = s;
            cached[DIRECTION] = true;
            shared[DIRECTION] = true;
                        
            s = "glyph-orientation-horizontal";
            nameToId[s] = GLYPH_ORIENTATION_HORIZONTAL;
            names[GLYPH_ORIENTATION_HORIZONTAL] = s;
            shared[GLYPH_ORIENTATION_HORIZONTAL] = true;
            
            s = "glyph-orientation-vertical";
            nameToId[s] = GLYPH_ORIENTATION_VERTICAL;
            names[GLYPH_ORIENTATION_VERTICAL] = s;
            shared[GLYPH_ORIENTATION_VERTICAL] = true;

            // text-altitude and text-depth get allowsInherit only.
            s = "text-altitude";
            nameToId[s] = TEXT_ALTITUDE;
            names[TEXT_ALTITUDE] = s;
            allowsInherit[TEXT_ALTITUDE] = true;

            s = "text-depth";
            nameToId[s] = TEXT_DEPTH;
            names[TEXT_DEPTH] = s;
            allowsInherit[TEXT_DEPTH] = true;

            s = "unicode-bidi";
            nameToId[s] = UNICODE_BIDI;
            names[UNICODE_BIDI] = s;
            cached[UNICODE_BIDI] = true;
            shared[UNICODE_BIDI] = true;
                        
            // writing-mode is cached, inherited and shared without allowsInherit.
            s = "writing-mode";
            nameToId[s] = WRITING_MODE;
            names[WRITING_MODE] = s;
            cached[WRITING_MODE] = true;
            inherited[WRITING_MODE] = true;
            shared[WRITING_MODE] = true;
            
            // content-type is shared only.
            s = "content-type";
            nameToId[s] = CONTENT_TYPE;
            names[CONTENT_TYPE] = s;
            shared[CONTENT_TYPE] = true;
            
            // id is cached and flagged appendEvenIfNotInherited without inherited, the only entry
            // with that combination.
            s = "id";
            nameToId[s] = ID;
            names[ID] = s;
            cached[ID] = true;
            appendEvenIfNotInherited[ID] = true;

            // provisional-label-separation is cached, allowsInherit and shared.
            // provisional-distance-between-starts below also adds inherited.
            s = "provisional-label-separation";
            nameToId[s] = PROVISIONAL_LABEL_SEPARATION;
            names[PROVISIONAL_LABEL_SEPARATION] = s;
            cached[PROVISIONAL_LABEL_SEPARATION] = true;
            allowsInherit[PROVISIONAL_LABEL_SEPARATION] = true;
            shared[PROVISIONAL_LABEL_SEPARATION] = true;

            s = "provisional-distance-between-starts";
            nameToId[s] = PROVISIONAL_DISTANCE_BETWEEN_STARTS;
            names[PROVISIONAL_DISTANCE_BETWEEN_STARTS] = s;
            cached[PROVISIONAL_DISTANCE_BETWEEN_STARTS] = true;
            inherited[PROVISIONAL_DISTANCE_BETWEEN_STARTS] = true;
            allowsInherit[PROVISIONAL_DISTANCE_BETWEEN_STARTS] = true;
            shared[PROVISIONAL_DISTANCE_BETWEEN_STARTS] = true;
            
            // ref-id and src get allowsInherit only; score-spaces between them is inherited,
            // allowsInherit and shared.
            s = "ref-id";
            nameToId[s] = REF_ID;
            names[REF_ID] = s;
            allowsInherit[REF_ID] = true;
            
            s = "score-spaces";
            nameToId[s] = SCORE_SPACES;
            names[SCORE_SPACES] = s;
            inherited[SCORE_SPACES] = true;
            allowsInherit[SCORE_SPACES] = true;
            shared[SCORE_SPACES] = true;
            
            s = "src";
            nameToId[s] = SRC;
            names[SRC] = s;
            allowsInherit[SRC] = true;

            // visibility is inherited, allowsInherit and shared but not cached; z-index below is
            // cached, allowsInherit and shared.
            s = "visibility";
            nameToId[s] = VISIBILITY;
            names[VISIBILITY] = s;
            inherited[VISIBILITY] = true;
            allowsInherit[VISIBILITY] = true;
            shared[VISIBILITY] = true;
            
            s = "z-index";
            nameToId[s] = Z_INDEX;
            names[Z_INDEX] = s;
            cached[Z_INDEX] = true;
            allowsInherit[Z_INDEX] = true;
            shared[Z_INDEX] = true;

            // index-class has no flags; index-key and ref-index-key are cached only.
            s = "index-class";
            nameToId[s] = INDEX_CLASS;
            names[INDEX_CLASS] = s;
            
            s = "index-key";
            nameToId[s] = INDEX_KEY;
            names[INDEX_KEY] = s;
            cached[INDEX_KEY] = true;
            
            s = "ref-index-key";
            nameToId[s] = REF_INDEX_KEY;
            names[REF_INDEX_KEY] = s;
            cached[REF_INDEX_KEY] = true;
            
            // page-number-treatment has no flags; the three merge entries after it each get
            // cached, allowsInherit and shared.
            s = "page-number-treatment";
            nameToId[s] = PAGE_NUMBER_TREATMENT;
            names[PAGE_NUMBER_TREATMENT] = s;
            
            s = "merge-pages-across-index-key-references";
            nameToId[s] = MERGE_PAGES_ACROSS_INDEX_KEY_REFERENCES;
            names[MERGE_PAGES_ACROSS_INDEX_KEY_REFERENCES] = s;
            cached[MERGE_PAGES_ACROSS_INDEX_KEY_REFERENCES] = true;
            allowsInherit[MERGE_PAGES_ACROSS_INDEX_KEY_REFERENCES] = true;
            shared[MERGE_PAGES_ACROSS_INDEX_KEY_REFERENCES] = true;

            s = "merge-sequential-page-numbers";
            nameToId[s] = MERGE_SEQUENTIAL_PAGE_NUMBERS;
            names[MERGE_SEQUENTIAL_PAGE_NUMBERS] = s;
            cached[MERGE_SEQUENTIAL_PAGE_NUMBERS] = true;
            allowsInherit[MERGE_SEQUENTIAL_PAGE_NUMBERS] = true;
            shared[MERGE_SEQUENTIAL_PAGE_NUMBERS] = true;

            s = "merge-ranges-across-index-key-references";
            nameToId[s] = MERGE_RANGES_ACROSS_INDEX_KEY_REFERENCES;
            names[MERGE_RANGES_ACROSS_INDEX_KEY_REFERENCES] = s;
            cached[MERGE_RANGES_ACROSS_INDEX_KEY_REFERENCES] = true;
            allowsInherit[MERGE_RANGES_ACROSS_INDEX_KEY_REFERENCES] = true;
            shared[MERGE_RANGES_ACROSS_INDEX_KEY_REFERENCES] = true;


            // The shorthand entries from here to white-space are registered by name only. The
            // constructor sets no flag and no lrtb or rltb value for them.
            s = "background";
            nameToId[s] = BACKGROUND;
            names[BACKGROUND] = s;
            
            s = "background-position";
            nameToId[s] = BACKGROUND_POSITION;
            names[BACKGROUND_POSITION] = s;
            
            s = "border";
            nameToId[s] = BORDER;
            names[BORDER] = s;
            
            s = "border-bottom";
            nameToId[s] = BORDER_BOTTOM;
            names[BORDER_BOTTOM] = s;
            
            s = "border-color";
            nameToId[s] = BORDER_COLOR;
            names[BORDER_COLOR] = s;
            
            s = "border-left";
            nameToId[s] = BORDER_LEFT;
            names[BORDER_LEFT] = s;
            
            s = "border-right";
            nameToId[s] = BORDER_RIGHT;
            names[BORDER_RIGHT] = s;
            
            s = "border-style";
            nameToId[s] = BORDER_STYLE;
            names[BORDER_STYLE] = s;

            s = "border-spacing";
            nameToId[s] = BORDER_SPACING;
            names[BORDER_SPACING] = s;

            s = "border-top";
            nameToId[s] = BORDER_TOP;
            names[BORDER_TOP] = s;
            
            s = "border-width";
            nameToId[s] = BORDER_WIDTH;
            names[BORDER_WIDTH] = s;
            
            s = "text-decoration";
            nameToId[s] = TEXT_DECORATION;
            names[TEXT_DECORATION] = s;
            
            s = "font";
            nameToId[s] = FONT;
            names[FONT] = s;
            
            s = "margin";
            nameToId[s] = MARGIN;
            names[MARGIN] = s;
            
            s = "padding";
            nameToId[s] = PADDING;
            names[PADDING] = s;
            
            s = "page-break-after";
            nameToId[s] = PAGE_BREAK_AFTER;
            names[PAGE_BREAK_AFTER] = s;
            
            s = "page-break-before";
            nameToId[s] = PAGE_BREAK_BEFORE;
            names[PAGE_BREAK_BEFORE] = s;
            
            s = "page-break-inside";
            nameToId[s] = PAGE_BREAK_INSIDE;
            names[PAGE_BREAK_INSIDE] = s;
            
            s = "position";
            nameToId[s] = POSITION;
            names[POSITION] = s;
            
            s = "size";
            nameToId[s] = SIZE;
            names[SIZE] = s;
            
            s = "vertical-align";
            nameToId[s] = VERTICAL_ALIGN;
            names[VERTICAL_ALIGN] = s;
            
            s = "white-space";
            nameToId[s] = WHITE_SPACE;
            names[WHITE_SPACE] = s;

            // The four space component entries are cached only.
            s = "space-minimum";
            nameToId[s] = SPACE_MINIMUM;
            names[SPACE_MINIMUM] = s;
            cached[SPACE_MINIMUM] = true;

            s = "space-maximum";
            nameToId[s] = SPACE_MAXIMUM;
            names[SPACE_MAXIMUM] = s;
            cached[SPACE_MAXIMUM] = true;

            s = "space-optimum";
            nameToId[s] = SPACE_OPTIMUM;
            names[SPACE_OPTIMUM] = s;
            cached[SPACE_OPTIMUM] = true;

            s = "space-retain";
            nameToId[s] = SPACE_RETAIN;
            names[SPACE_RETAIN] = s;
            cached[SPACE_RETAIN] = true;

            // space-precedence, length-conditional-conditionality and the two
            // progression-direction entries are shared only.
            s = "space-precedence";
            nameToId[s] = SPACE_PRECEDENCE;
            names[SPACE_PRECEDENCE] = s;
            shared[SPACE_PRECEDENCE] = true;

            s = "length-conditional-conditionality";
            nameToId[s] = LENGTH_CONDITIONAL_CONDITIONALITY;
            names[LENGTH_CONDITIONAL_CONDITIONALITY] = s;
            shared[LENGTH_CONDITIONAL_CONDITIONALITY] = true;

            s = "inline-progression-direction";
            nameToId[s] = INLINE_PROGRESSION_DIRECTION;
            names[INLINE_PROGRESSION_DIRECTION] = s;
            shared[INLINE_PROGRESSION_DIRECTION] = true;

            s = "block-progression-direction";
            nameToId[s] = BLOCK_PROGRESSION_DIRECTION;
            names[BLOCK_PROGRESSION_DIRECTION] = s;
            shared[BLOCK_PROGRESSION_DIRECTION] = true;

            // hyperlinknumber is inherited and nothing else.
            s = "hyperlinknumber";
            nameToId[s] = HYPERLINKNUMBER;
            names[HYPERLINKNUMBER] = s;
            inherited[HYPERLINKNUMBER] = true;
                       
            // subject, author and keywords are name-only; title below is cached only.
            s = "subject";
            nameToId[s] = SUBJECT;
            names[SUBJECT] = s;
            
            s = "author";
            nameToId[s] = AUTHOR;
            names[AUTHOR] = s;
            
            s = "keywords";
            nameToId[s] = KEYWORDS;
            names[KEYWORDS] = s;
            
            s = "title";
            nameToId[s] = TITLE;
            names[TITLE] = s;
            cached[TITLE] = true;
            
            // creator through open are name-only.
            s = "creator";
            nameToId[s] = CREATOR;
            names[CREATOR] = s;
            
            s = "page-mode";
            nameToId[s] = PAGE_MODE;
            names[PAGE_MODE] = s;
            
            s = "producer";
            nameToId[s] = PRODUCER;
            names[PRODUCER] = s;
            
            s = "print-scaling";
            nameToId[s] = PRINT_SCALING;
            names[PRINT_SCALING] = s;
            
            s = "dpi";
            nameToId[s] = DPI;
            names[DPI] = s;
            
            s = "description";
            nameToId[s] = DESCRIPTION;
            names[DESCRIPTION] = s;
            
            s = "mime-type";
            nameToId[s] = MIME_TYPE;
            names[MIME_TYPE] = s;
            
            s = "open";
            nameToId[s] = OPEN;
            names[OPEN] = s;
            
            // kern is inherited and nothing else.
            s = "kern";
            nameToId[s] = KERN;
            names[KERN] = s;
            inherited[KERN] = true;
            
            // The four counter entries are cached only.
            s = "counter-name";
            nameToId[s] = COUNTER_NAME;
            names[COUNTER_NAME] = s;
            cached[COUNTER_NAME] = true;
            
            s = "counter-post-increment";
            nameToId[s] = COUNTER_POST_INCREMENT;
            names[COUNTER_POST_INCREMENT] = s;
            cached[COUNTER_POST_INCREMENT] = true;
            
            s = "counter-pre-increment";
            nameToId[s] = COUNTER_PRE_INCREMENT;
            names[COUNTER_PRE_INCREMENT] = s;
            cached[COUNTER_PRE_INCREMENT] = true;
            
            s = "counter-initial-value";
            nameToId[s] = COUNTER_INITIAL_VALUE;
            names[COUNTER_INITIAL_VALUE] = s;
            cached[COUNTER_INITIAL_VALUE] = true;

            // The three score color entries have no flags.
            s = "underline-score-color";
            nameToId[s] = UNDERLINE_SCORE_COLOR;
            names[UNDERLINE_SCORE_COLOR] = s;

            s = "overline-score-color";
            nameToId[s] = OVERLINE_SCORE_COLOR;
            names[OVERLINE_SCORE_COLOR] = s;

            s = "through-score-color";
            nameToId[s] = THROUGH_SCORE_COLOR;
            names[THROUGH_SCORE_COLOR] = s;
            
            // The within entries, the generic minimum, maximum, optimum, conditionality and length
            // names, and the range entries are all name-only.
            s = "within-column";
            nameToId[s] = WITHIN_COLUMN;
            names[WITHIN_COLUMN] = s;
            
            s = "within-page";
            nameToId[s] = WITHIN_PAGE;
            names[WITHIN_PAGE] = s;
            
            s = "within-line";
            nameToId[s] = WITHIN_LINE;
            names[WITHIN_LINE] = s;
            
            s = "minimum";
            nameToId[s] = MINIMUM;
            names[MINIMUM] = s;
            
            s = "maximum";
            nameToId[s] = MAXIMUM;
            names[MAXIMUM] = s;
            
            s = "optimum";
            nameToId[s] = OPTIMUM;
            names[OPTIMUM] = s;
            
            s = "conditionality";
            nameToId[s] = CONDITIONALITY;
            names[CONDITIONALITY] = s;
            
            s = "length";
            nameToId[s] = LENGTH;
            names[LENGTH] = s;
            
            s = "range-minimum";
            nameToId[s] = RANGE_MINIMUM;
            names[RANGE_MINIMUM] = s;
            
            s = "range-maximum";
            nameToId[s] = RANGE_MAXIMUM;
            names[RANGE_MAXIMUM] = s;
            
            s = "range-optimum";
            nameToId[s] = RANGE_OPTIMUM;
            names[RANGE_OPTIMUM] = s;
            
            // The two bsep entries have no flags.
            s = "bsep-block-progression-direction";
            nameToId[s] = BSEP_BLOCK_PROGRESSION_DIRECTION;
            names[BSEP_BLOCK_PROGRESSION_DIRECTION] = s;
            
            s = "bsep-inline-progression-direction";
            nameToId[s] = BSEP_INLINE_PROGRESSION_DIRECTION;
            names[BSEP_INLINE_PROGRESSION_DIRECTION] = s;

            // This name uses ibex and a hyphen, not the colon prefix of the other ibex entries,
            // and the entry has no flags.
            s = "ibex-warning-on-overflow";
            nameToId[s] = IBEX_WARNING_ON_OVERFLOW;
            names[IBEX_WARNING_ON_OVERFLOW] = s;

            // The four flow-map and reference entries from here are each cached and shared.
            s = "flow-map-name";
            nameToId[s] = FLOW_MAP_NAME;
            names[FLOW_MAP_NAME] = s;
            cached[FLOW_MAP_NAME] = true;
            shared[FLOW_MAP_NAME] = true;
            
            s = "flow-name-reference";
            nameToId[s] = FLOW_NAME_REFERENCE;
            names[FLOW_NAME_REFERENCE] = s;
            cached[FLOW_NAME_REFERENCE] = true;
            shared[FLOW_NAME_REFERENCE] = true;

            s = "flow-map-reference";
            nameToId[s] = FLOW_MAP_REFERENCE;
            names[FLOW_MAP_REFERENCE] = s;
            cached[FLOW_MAP_REFERENCE] = true;
            shared[FLOW_MAP_REFERENCE] = true;

            s = "region-name-reference";
            nameToId[s] = REGION_NAME_REFERENCE;
            names[REGION_NAME_REFERENCE] = s;
            cached[REGION_NAME_REFERENCE] = true;
            shared[REGION_NAME_REFERENCE] = true;            

            // Each per-side bleed entry gets allowsInherit and shared.
            s = "ibex:bleed-top-width";
            nameToId[s] = IBEX_BLEED_TOP_WIDTH;
            names[IBEX_BLEED_TOP_WIDTH] = s;
            allowsInherit[IBEX_BLEED_TOP_WIDTH] = true;
            shared[IBEX_BLEED_TOP_WIDTH] = true;

            s = "ibex:bleed-left-width";
            nameToId[s] = IBEX_BLEED_LEFT_WIDTH;
            names[IBEX_BLEED_LEFT_WIDTH] = s;
            allowsInherit[IBEX_BLEED_LEFT_WIDTH] = true;
            shared[IBEX_BLEED_LEFT_WIDTH] = true;

            s = "ibex:bleed-bottom-width";
            nameToId[s] = IBEX_BLEED_BOTTOM_WIDTH;
            names[IBEX_BLEED_BOTTOM_WIDTH] = s;
            allowsInherit[IBEX_BLEED_BOTTOM_WIDTH] = true;
            shared[IBEX_BLEED_BOTTOM_WIDTH] = true;

            s = "ibex:bleed-right-width";
            nameToId[s] = IBEX_BLEED_RIGHT_WIDTH;
            names[IBEX_BLEED_RIGHT_WIDTH] = s;
            allowsInherit[IBEX_BLEED_RIGHT_WIDTH] = true;
            shared[IBEX_BLEED_RIGHT_WIDTH] = true;

            // ibex:bleed-width has no flags, unlike the four per-side bleed entries.
            s = "ibex:bleed-width";
            nameToId[s] = IBEX_BLEED_WIDTH;
            names[IBEX_BLEED_WIDTH] = s;

            // Each per-side trim entry gets allowsInherit and shared, and ibex:trim-width after
            // them has none.
            s = "ibex:trim-top-width";
            nameToId[s] = IBEX_TRIM_TOP_WIDTH;
            names[IBEX_TRIM_TOP_WIDTH] = s;
            allowsInherit[IBEX_TRIM_TOP_WIDTH] = true;
            shared[IBEX_TRIM_TOP_WIDTH] = true;

            s = "ibex:trim-left-width";
            nameToId[s] = IBEX_TRIM_LEFT_WIDTH;
            names[IBEX_TRIM_LEFT_WIDTH] = s;
            allowsInherit[IBEX_TRIM_LEFT_WIDTH] = true;
            shared[IBEX_TRIM_LEFT_WIDTH] = true;

            s = "ibex:trim-bottom-width";
            nameToId[s] = IBEX_TRIM_BOTTOM_WIDTH;
            names[IBEX_TRIM_BOTTOM_WIDTH] = s;
            allowsInherit[IBEX_TRIM_BOTTOM_WIDTH] = true;
            shared[IBEX_TRIM_BOTTOM_WIDTH] = true;

            s = "ibex:trim-right-width";
            nameToId[s] = IBEX_TRIM_RIGHT_WIDTH;
            names[IBEX_TRIM_RIGHT_WIDTH] = s;
            allowsInherit[IBEX_TRIM_RIGHT_WIDTH] = true;
            shared[IBEX_TRIM_RIGHT_WIDTH] = true;

            s = "ibex:trim-width";
            nameToId[s] = IBEX_TRIM_WIDTH;
            names[IBEX_TRIM_WIDTH] = s;

            // The three overprint entries are shared only.
            s = "ibex:overprint-stroking";
            nameToId[s] = IBEX_OVERPRINT_STROKING;
            names[IBEX_OVERPRINT_STROKING] = s;
            shared[IBEX_OVERPRINT_STROKING] = true;        

            s = "ibex:overprint-nonstroking";
            nameToId[s] = IBEX_OVERPRINT_NONSTROKING;
            names[IBEX_OVERPRINT_NONSTROKING] = s;
            shared[IBEX_OVERPRINT_NONSTROKING] = true;

            s = "ibex:overprint-mode";
            nameToId[s] = IBEX_OVERPRINT_MODE;
            names[IBEX_OVERPRINT_MODE] = s;
            shared[IBEX_OVERPRINT_MODE] = true;

            // The four radius entries and ibex:keep-with-body are name-only.
            s = "ibex:radius-top-left";
            nameToId[s] = IBEX_RADIUS_TOP_LEFT;
            names[IBEX_RADIUS_TOP_LEFT] = s;
            
            s = "ibex:radius-top-right";
            nameToId[s] = IBEX_RADIUS_TOP_RIGHT;
            names[IBEX_RADIUS_TOP_RIGHT] = s;
            
            s = "ibex:radius-bottom-left";
            nameToId[s] = IBEX_RADIUS_BOTTOM_LEFT;
            names[IBEX_RADIUS_BOTTOM_LEFT] = s;
            
            s = "ibex:radius-bottom-right";
            nameToId[s] = IBEX_RADIUS_BOTTOM_RIGHT;
            names[IBEX_RADIUS_BOTTOM_RIGHT] = s;

            s = "ibex:keep-with-body";
            nameToId[s] = IBEX_KEEP_WITH_BODY;
            names[IBEX_KEEP_WITH_BODY] = s;

            // change-bar-class is shared only; color, offset, style and width also get
            // allowsInherit, and placement does not.
            s = "change-bar-class";
            nameToId[s] = CHANGE_BAR_CLASS;
            names[CHANGE_BAR_CLASS] = s;
            shared[CHANGE_BAR_CLASS] = true;

            s = "change-bar-color";
            nameToId[s] = CHANGE_BAR_COLOR;
            names[CHANGE_BAR_COLOR] = s;
            allowsInherit[CHANGE_BAR_COLOR] = true;
            shared[CHANGE_BAR_COLOR] = true;

            s = "change-bar-offset";
            nameToId[s] = CHANGE_BAR_OFFSET;
            names[CHANGE_BAR_OFFSET] = s;
            allowsInherit[CHANGE_BAR_OFFSET] = true;
            shared[CHANGE_BAR_OFFSET] = true;

            s = "change-bar-placement";
            nameToId[s] = CHANGE_BAR_PLACEMENT;
            names[CHANGE_BAR_PLACEMENT] = s;
            shared[CHANGE_BAR_PLACEMENT] = true;

            s = "change-bar-style";
            nameToId[s] = CHANGE_BAR_STYLE;
            names[CHANGE_BAR_STYLE] = s;
            allowsInherit[CHANGE_BAR_STYLE] = true;
            shared[CHANGE_BAR_STYLE] = true;

            s = "change-bar-width";
            nameToId[s] = CHANGE_BAR_WIDTH;
            names[CHANGE_BAR_WIDTH] = s;
            allowsInherit[CHANGE_BAR_WIDTH] = true;
            shared[CHANGE_BAR_WIDTH] = true;

            // The three xmp-update entries are shared only.
            s = "xmp-update-creation-date";
            nameToId[s] = XMP_UPDATE_CREATION_DATE;
            names[XMP_UPDATE_CREATION_DATE] = s;
            shared[XMP_UPDATE_CREATION_DATE] = true;

            s = "xmp-update-modification-date";
            nameToId[s] = XMP_UPDATE_MODIFICATION_DATE;
            names[XMP_UPDATE_MODIFICATION_DATE] = s;
            shared[XMP_UPDATE_MODIFICATION_DATE] = true;

            s = "xmp-update-producer";
            nameToId[s] = XMP_UPDATE_PRODUCER;
            names[XMP_UPDATE_PRODUCER] = s;
            shared[XMP_UPDATE_PRODUCER] = true;

            // The six window and display entries from here are shared only.
            s = "hide-toolbar";
            nameToId[s] = HIDE_TOOLBAR;
            names[HIDE_TOOLBAR] = s;
            shared[HIDE_TOOLBAR] = true;

            s = "hide-menubar";
            nameToId[s] = HIDE_MENUBAR;
            names[HIDE_MENUBAR] = s;
            shared[HIDE_MENUBAR] = true;

            s = "hide-window-ui";
            nameToId[s] = HIDE_WINDOW_UI;
            names[HIDE_WINDOW_UI] = s;
            shared[HIDE_WINDOW_UI] = true;

            s = "fit-window";
            nameToId[s] = FIT_WINDOW;
            names[FIT_WINDOW] = s;
            shared[FIT_WINDOW] = true;

            s = "center-window";
            nameToId[s] = CENTER_WINDOW;
            names[CENTER_WINDOW] = s;
            shared[CENTER_WINDOW] = true;

            s = "display-doc-title";
            nameToId[s] = DISPLAY_DOC_TITLE;
            names[DISPLAY_DOC_TITLE] = s;
            shared[DISPLAY_DOC_TITLE] = true;

            // The two subsample entries are shared only.
            s = "subsample-threshold";
            nameToId[s] = SUBSAMPLE_THRESHOLD;
            names[SUBSAMPLE_THRESHOLD] = s;
            shared[SUBSAMPLE_THRESHOLD] = true;

            s = "subsample-sample-size";
            nameToId[s] = SUBSAMPLE_SAMPLE_SIZE;
            names[SUBSAMPLE_SAMPLE_SIZE] = s;
            shared[SUBSAMPLE_SAMPLE_SIZE] = true;

            // name and value have no flags.
            s = "name";
            nameToId[s] = NAME;
            names[NAME] = s;

            s = "value";
            nameToId[s] = VALUE;
            names[VALUE] = s;

            // border-type is inherited and shared without allowsInherit.
            s = "border-type";
            nameToId[s] = BORDER_TYPE;
            names[BORDER_TYPE] = s;
            inherited[BORDER_TYPE] = true;
            shared[BORDER_TYPE] = true;

            // marginalia-destination-area and the five border break entries are name-only.
            s = "marginalia-destination-area";
            nameToId[s] = MARGINALIA_DESTINATION_AREA;
            names[MARGINALIA_DESTINATION_AREA] = s;

            s = "border-break";
            nameToId[s] = BORDER_BREAK;
            names[BORDER_BREAK] = s;

            s = "border-before-break";
            nameToId[s] = BORDER_BEFORE_BREAK;
            names[BORDER_BEFORE_BREAK] = s;

            s = "border-after-break";
            nameToId[s] = BORDER_AFTER_BREAK;
            names[BORDER_AFTER_BREAK] = s;

            s = "border-start-break";
            nameToId[s] = BORDER_START_BREAK;
            names[BORDER_START_BREAK] = s;

            s = "border-end-break";
            nameToId[s] = BORDER_END_BREAK;
            names[BORDER_END_BREAK] = s;

            // ibex:alt is shared only.
            s = "ibex:alt";
            nameToId[s] = IBEX_ALT;
            names[IBEX_ALT] = s;
            shared[IBEX_ALT] = true;

            // ibex:abbrev is inherited and shared without allowsInherit.
            s = "ibex:abbrev";
            nameToId[s] = IBEX_ABBREV;
            names[IBEX_ABBREV] = s;
            inherited[IBEX_ABBREV] = true;
            shared[IBEX_ABBREV] = true;            
            
            // xml:lang is inherited and shared. It is a separate entry from language, which is not
            // inherited.
            s = "xml:lang";
            nameToId[s] = XML_LANG;
            names[XML_LANG] = s;
            inherited[XML_LANG] = true;
            shared[XML_LANG] = true;

            // ignore-role-attributes is shared only. Its id, 350, is the last slot that arrays of
            // length MAX can hold.
            s = "ignore-role-attributes";
            nameToId[s] = IGNORE_ROLE_ATTRIBUTES;
            names[IGNORE_ROLE_ATTRIBUTES] = s;
            shared[IGNORE_ROLE_ATTRIBUTES] = true;

            _ = new Type[0];
        }
    }
}
