/*
 * Builds, for each factory instance, a set of parallel lookup tables keyed by an integer property
 * id from 1 to 350. The tables are a name-to-id map, the id-to-name array, several independent
 * boolean flag arrays, two id-to-id arrays (lrtb and rltb) and an array of reflected constructors
 * that each take a rendering context. The constructor fills every table in one pass, registering
 * names and flags first and then looking up constructors. populateSharedProperties is a separate,
 * later step: it asks the subclass, through the abstract makeSingleSharedInstance, for one
 * instance per id. It stores each result in _sharedProperties and calls setReadOnly(true) on every
 * non-null one. Because all tables share the same id, an id resolved through nameToId can index
 * any array here directly, and unregistered ids simply keep the array defaults of false, null or
 * 0.
 */
using System;

namespace ibex4.properties
{
	/// <summary>
	/// Abstract because makeSingleSharedInstance has no body here, so a concrete subclass must
	/// supply it before populateSharedProperties can run. All the tables are instance fields
	/// allocated by field initializers, so every factory object repeats the registration and
	/// reflection work and owns its own copy of each table. The tables are public and mutable, so
	/// code in the same assembly can read or overwrite entries after construction, and nothing here
	/// guards against that.
	/// </summary>
	internal abstract class BasePropertyFactory
	{
		/// <summary>
		/// True only for ids 32-43 and 56-59, and those are exactly the ids that receive non-zero
		/// lrtb and rltb entries. A caller can therefore test this flag before consulting either
		/// remapping array. Every flag array has length 351 so that the highest registered id, 350,
		/// is a valid index; index 0 is never assigned in any table.
		/// </summary>
		public bool[] relative = new bool[351];
		/// <summary>
		/// Inverse of names. Each registration writes nameToId[name] = id and names[id] = name back
		/// to back, so for every registered id, names[nameToId[n]] equals n. For example,
		/// nameToId["padding-start"] is 58 and names[58] is "padding-start". Keys are the exact
		/// literals used below, including colon-prefixed ones such as "xml:lang", so a lookup must
		/// use the same spelling and prefix to find an entry.
		/// </summary>
		public ibex4.collections.ExtendedMap<string, int> nameToId = new ibex4.collections.ExtendedMap<string, int>();
		/// <summary>
		/// Set independently of allowsInherit. The ids that set inherited without allowsInherit are
		/// 76, 125, 150, 156, 157, 195, 197, 217, 264, 277, 340, 348 and 349. Code that checks one
		/// flag cannot assume the other from it. For example, writing-mode (217) is inherited but
		/// leaves allowsInherit false, while margin-top (81) is the reverse.
		/// </summary>
		public bool[] inherited = new bool[351];
		/// <summary>
		/// Set only for external-destination (156), internal-destination (157) and id (219). The
		/// two destination entries are also flagged inherited, while id is not, so id is the one
		/// entry where this flag stands without inherited beside it.
		/// </summary>
		public bool[] appendEvenIfNotInherited = new bool[351];
		/// <summary>
		/// Independent of inherited. Many entries, such as the margins (81-84), the relative and
		/// absolute borders, and the page dimensions (188, 190), have allowsInherit without
		/// inherited, and the inherited field lists the reverse cases. Ids 8-25 leave it false, as
		/// do most of the entries from 151 upward that carry no flags at all.
		/// </summary>
		public bool[] allowsInherit = new bool[351];
		/// <summary>
		/// Marks ids as shared. Nothing in this class reads it: populateSharedProperties asks
		/// makeSingleSharedInstance about each id it visits whether or not this flag is true. The
		/// flag therefore only has an effect where other code consults it.
		/// </summary>
		public bool[] shared = new bool[351];
		/// <summary>
		/// Another independent flag that nothing in this class reads. It does not track shared. For
		/// example, calculated-font-size (67) and line-height (106) are cached but not shared,
		/// while keep-together (136) and word-spacing (127) are shared but not cached.
		/// </summary>
		public bool[] cached = new bool[351];
		/// <summary>
		/// Id-to-name table, filled alongside nameToId. Slots for ids that are never registered (0,
		/// 234-255, 307, 312 and 342) stay null, so code that walks the whole array must skip null
		/// entries rather than treat every index as a property.
		/// </summary>
		public string[] names = new string[351];
		/// <summary>
		/// Maps a relative id to an absolute id. For example, border-start-color (38) maps to 50,
		/// and names[50] is "border-left-color"; padding-end (59) maps to 63, which is
		/// "padding-right". Every other id keeps 0. Since no property is registered at id 0, a 0
		/// here cannot be mistaken for a real target.
		/// </summary>
		public int[] lrtb = new int[351];
		/// <summary>
		/// Same shape as lrtb, but with start and end swapped. Here border-start-color (38) maps to
		/// 53, "border-right-color", and border-end-color (41) maps to 50, "border-left-color". For
		/// the before and after entries the two tables agree: border-before-width (34) maps to 46,
		/// "border-top-width", in both.
		/// </summary>
		public int[] rltb = new int[351];
		/// <summary>
		/// Holds, per id, the public constructor of that id's property type that takes exactly one
		/// FRenderingContext. A slot is null where no lookup is made (0, 234-255, 282-292, 307, 312
		/// and 342). It is also null where the type has no such constructor, because
		/// Type.GetConstructor returns null rather than throwing when nothing matches the parameter
		/// list.
		/// </summary>
		public System.Reflection.ConstructorInfo[] _constructors = new System.Reflection.ConstructorInfo[351];
		/// <summary>
		/// Written only by populateSharedProperties, so every slot is null until that method runs.
		/// Protected, so subclasses can reach it. Each non-null entry stored by that method has had
		/// setReadOnly(true) called on it. Slots stay null when the override returned null for that
		/// id, or when the method never visits the id: 0, 234-255, 264, 282-292, 307, 312 and 342.
		/// </summary>
		protected Property[] _sharedProperties = new Property[351];

		/// <summary>
		/// Works in two phases. First the name and flag tables are written id by id in ascending
		/// order. Then the constructor table is filled by reflection inside a try block. Field
		/// initializers have already allocated every array at length 351 before this body runs, so
		/// the writes here only overwrite defaults. Ids are not contiguous, so any loop over 1..350
		/// will meet unregistered gaps that must be handled.
		/// </summary>
		public BasePropertyFactory()
		{
			// Each registration follows the same order: the nameToId entry, then the names entry,
			// then whichever flags apply, and any flag not written keeps false. source-document
			// (1) gets allowsInherit only.
			this.nameToId["source-document"] = 1;
			names[1] = "source-document";
			allowsInherit[1] = true;
			// role (2) is allowsInherit and cached but not shared. Ids 3-7 below add shared as
			// well.
			this.nameToId["role"] = 2;
			names[2] = "role";
			allowsInherit[2] = true;
			cached[2] = true;
			// absolute-position and the four offsets top, right, bottom and left (3-7) share one
			// pattern: allowsInherit, shared and cached. They set no relative flag and get no lrtb
			// or rltb entry.
			this.nameToId["absolute-position"] = 3;
			names[3] = "absolute-position";
			allowsInherit[3] = true;
			shared[3] = true;
			cached[3] = true;
			this.nameToId["top"] = 4;
			names[4] = "top";
			allowsInherit[4] = true;
			shared[4] = true;
			cached[4] = true;
			this.nameToId["right"] = 5;
			names[5] = "right";
			allowsInherit[5] = true;
			shared[5] = true;
			cached[5] = true;
			this.nameToId["bottom"] = 6;
			names[6] = "bottom";
			allowsInherit[6] = true;
			shared[6] = true;
			cached[6] = true;
			this.nameToId["left"] = 7;
			names[7] = "left";
			allowsInherit[7] = true;
			shared[7] = true;
			cached[7] = true;
			// Ids 8-25 register a name and nothing else: every flag stays false and their lrtb and
			// rltb entries stay 0. Each still receives a constructor lookup and a
			// makeSingleSharedInstance request later, so a false flag set does not mean an id is
			// unused.
			this.nameToId["azimuth"] = 8;
			names[8] = "azimuth";
			this.nameToId["cue-after"] = 9;
			names[9] = "cue-after";
			this.nameToId["cue-before"] = 10;
			names[10] = "cue-before";
			this.nameToId["elevation"] = 11;
			names[11] = "elevation";
			this.nameToId["pause-after"] = 12;
			names[12] = "pause-after";
			this.nameToId["pause-before"] = 13;
			names[13] = "pause-before";
			this.nameToId["pitch"] = 14;
			names[14] = "pitch";
			this.nameToId["pitch-range"] = 15;
			names[15] = "pitch-range";
			this.nameToId["play-during"] = 16;
			names[16] = "play-during";
			this.nameToId["richness"] = 17;
			names[17] = "richness";
			this.nameToId["speak"] = 18;
			names[18] = "speak";
			this.nameToId["speak-header"] = 19;
			names[19] = "speak-header";
			this.nameToId["speak-numeral"] = 20;
			names[20] = "speak-numeral";
			this.nameToId["speak-punctuation"] = 21;
			names[21] = "speak-punctuation";
			this.nameToId["speak-rate"] = 22;
			names[22] = "speak-rate";
			this.nameToId["stress"] = 23;
			names[23] = "stress";
			this.nameToId["voice-family"] = 24;
			names[24] = "voice-family";
			this.nameToId["volume"] = 25;
			names[25] = "volume";
			// The background entries 26-31 are allowsInherit and shared. background-attachment
			// (26) is the only one of them that is not cached.
			this.nameToId["background-attachment"] = 26;
			names[26] = "background-attachment";
			allowsInherit[26] = true;
			shared[26] = true;
			this.nameToId["background-color"] = 27;
			names[27] = "background-color";
			allowsInherit[27] = true;
			shared[27] = true;
			cached[27] = true;
			this.nameToId["background-image"] = 28;
			names[28] = "background-image";
			allowsInherit[28] = true;
			shared[28] = true;
			cached[28] = true;
			this.nameToId["background-repeat"] = 29;
			names[29] = "background-repeat";
			allowsInherit[29] = true;
			shared[29] = true;
			cached[29] = true;
			this.nameToId["background-position-horizontal"] = 30;
			names[30] = "background-position-horizontal";
			allowsInherit[30] = true;
			shared[30] = true;
			cached[30] = true;
			this.nameToId["background-position-vertical"] = 31;
			names[31] = "background-position-vertical";
			allowsInherit[31] = true;
			shared[31] = true;
			cached[31] = true;
			// First of the relative border entries, 32-43. All twelve set relative, allowsInherit
			// and cached, and each fills both lrtb and rltb. shared is uneven among the color
			// entries: 32, 35 and 41 leave it false, while border-start-color (38) sets it. The
			// style and width entries are all shared.
			this.nameToId["border-before-color"] = 32;
			names[32] = "border-before-color";
			relative[32] = true;
			allowsInherit[32] = true;
			cached[32] = true;
			// In both tables, before maps to top: 32 goes to 44 ("border-top-color"), so lrtb[32]
			// and rltb[32] are both 44. The before style and width keep the same offset: 33 goes
			// to 45 and 34 goes to 46.
			lrtb[32] = 44;
			rltb[32] = 44;
			this.nameToId["border-before-style"] = 33;
			names[33] = "border-before-style";
			relative[33] = true;
			allowsInherit[33] = true;
			shared[33] = true;
			cached[33] = true;
			lrtb[33] = 45;
			rltb[33] = 45;
			this.nameToId["border-before-width"] = 34;
			names[34] = "border-before-width";
			relative[34] = true;
			allowsInherit[34] = true;
			shared[34] = true;
			cached[34] = true;
			lrtb[34] = 46;
			rltb[34] = 46;
			// In both tables, after maps to bottom: 35, 36 and 37 go to 47, 48 and 49, which are
			// the bottom border color, style and width.
			this.nameToId["border-after-color"] = 35;
			names[35] = "border-after-color";
			relative[35] = true;
			allowsInherit[35] = true;
			cached[35] = true;
			lrtb[35] = 47;
			rltb[35] = 47;
			this.nameToId["border-after-style"] = 36;
			names[36] = "border-after-style";
			relative[36] = true;
			allowsInherit[36] = true;
			shared[36] = true;
			cached[36] = true;
			lrtb[36] = 48;
			rltb[36] = 48;
			this.nameToId["border-after-width"] = 37;
			names[37] = "border-after-width";
			relative[37] = true;
			allowsInherit[37] = true;
			shared[37] = true;
			cached[37] = true;
			lrtb[37] = 49;
			rltb[37] = 49;
			// Start is the first case where the two tables differ. lrtb sends 38, 39 and 40 to the
			// left border ids 50-52, and rltb sends them to the right border ids 53-55.
			this.nameToId["border-start-color"] = 38;
			names[38] = "border-start-color";
			relative[38] = true;
			allowsInherit[38] = true;
			shared[38] = true;
			cached[38] = true;
			// Tracing one lookup: nameToId["border-start-color"] gives 38 and relative[38] is
			// true. lrtb[38] is 50, and names[50] is "border-left-color". rltb[38] is 53, and
			// names[53] is "border-right-color".
			lrtb[38] = 50;
			rltb[38] = 53;
			this.nameToId["border-start-style"] = 39;
			names[39] = "border-start-style";
			relative[39] = true;
			allowsInherit[39] = true;
			shared[39] = true;
			cached[39] = true;
			lrtb[39] = 51;
			rltb[39] = 54;
			this.nameToId["border-start-width"] = 40;
			names[40] = "border-start-width";
			relative[40] = true;
			allowsInherit[40] = true;
			shared[40] = true;
			cached[40] = true;
			lrtb[40] = 52;
			rltb[40] = 55;
			// End mirrors start. lrtb sends 41-43 to the right ids 53-55, and rltb sends them to
			// the left ids 50-52. As a result, the start entry's lrtb value equals the matching
			// end entry's rltb value: lrtb[38] and rltb[41] are both 50, and lrtb[40] and rltb[43]
			// are both 52.
			this.nameToId["border-end-color"] = 41;
			names[41] = "border-end-color";
			relative[41] = true;
			allowsInherit[41] = true;
			cached[41] = true;
			lrtb[41] = 53;
			rltb[41] = 50;
			this.nameToId["border-end-style"] = 42;
			names[42] = "border-end-style";
			relative[42] = true;
			allowsInherit[42] = true;
			shared[42] = true;
			cached[42] = true;
			lrtb[42] = 54;
			rltb[42] = 51;
			this.nameToId["border-end-width"] = 43;
			names[43] = "border-end-width";
			relative[43] = true;
			allowsInherit[43] = true;
			shared[43] = true;
			cached[43] = true;
			lrtb[43] = 55;
			rltb[43] = 52;
			// The absolute border entries 44-55 are the targets of the mappings above. They set
			// allowsInherit and cached but not relative, and their own lrtb and rltb entries stay
			// 0, so resolving an absolute id through the tables stops here. Style and width are
			// shared; the four colors (44, 47, 50 and 53) are not.
			this.nameToId["border-top-color"] = 44;
			names[44] = "border-top-color";
			allowsInherit[44] = true;
			cached[44] = true;
			this.nameToId["border-top-style"] = 45;
			names[45] = "border-top-style";
			allowsInherit[45] = true;
			shared[45] = true;
			cached[45] = true;
			this.nameToId["border-top-width"] = 46;
			names[46] = "border-top-width";
			allowsInherit[46] = true;
			shared[46] = true;
			cached[46] = true;
			this.nameToId["border-bottom-color"] = 47;
			names[47] = "border-bottom-color";
			allowsInherit[47] = true;
			cached[47] = true;
			this.nameToId["border-bottom-style"] = 48;
			names[48] = "border-bottom-style";
			allowsInherit[48] = true;
			shared[48] = true;
			cached[48] = true;
			this.nameToId["border-bottom-width"] = 49;
			names[49] = "border-bottom-width";
			allowsInherit[49] = true;
			shared[49] = true;
			cached[49] = true;
			// The left triple 50-52 is the lrtb target of the start entries and the rltb target of
			// the end entries.
			this.nameToId["border-left-color"] = 50;
			names[50] = "border-left-color";
			allowsInherit[50] = true;
			cached[50] = true;
			this.nameToId["border-left-style"] = 51;
			names[51] = "border-left-style";
			allowsInherit[51] = true;
			shared[51] = true;
			cached[51] = true;
			this.nameToId["border-left-width"] = 52;
			names[52] = "border-left-width";
			allowsInherit[52] = true;
			shared[52] = true;
			cached[52] = true;
			// The right triple 53-55 is the lrtb target of the end entries and the rltb target of
			// the start entries.
			this.nameToId["border-right-color"] = 53;
			names[53] = "border-right-color";
			allowsInherit[53] = true;
			cached[53] = true;
			this.nameToId["border-right-style"] = 54;
			names[54] = "border-right-style";
			allowsInherit[54] = true;
			shared[54] = true;
			cached[54] = true;
			this.nameToId["border-right-width"] = 55;
			names[55] = "border-right-width";
			allowsInherit[55] = true;
			shared[55] = true;
			cached[55] = true;
			// The relative padding entries 56-59 set relative, allowsInherit, shared and cached.
			// They map to the absolute padding ids 60-63 with the same pattern as the borders:
			// before maps to top (60) and after maps to bottom (61) in both tables.
			this.nameToId["padding-before"] = 56;
			names[56] = "padding-before";
			relative[56] = true;
			allowsInherit[56] = true;
			shared[56] = true;
			cached[56] = true;
			lrtb[56] = 60;
			rltb[56] = 60;
			this.nameToId["padding-after"] = 57;
			names[57] = "padding-after";
			relative[57] = true;
			allowsInherit[57] = true;
			shared[57] = true;
			cached[57] = true;
			lrtb[57] = 61;
			rltb[57] = 61;
			// padding-start (58) maps to padding-left (62) under lrtb and to padding-right (63)
			// under rltb. padding-end (59) below is the mirror image, mapping to 63 and 62.
			this.nameToId["padding-start"] = 58;
			names[58] = "padding-start";
			relative[58] = true;
			allowsInherit[58] = true;
			shared[58] = true;
			cached[58] = true;
			lrtb[58] = 62;
			rltb[58] = 63;
			this.nameToId["padding-end"] = 59;
			names[59] = "padding-end";
			relative[59] = true;
			allowsInherit[59] = true;
			shared[59] = true;
			cached[59] = true;
			lrtb[59] = 63;
			rltb[59] = 62;
			// The absolute padding entries 60-63 are allowsInherit, shared and cached, with no
			// relative flag and zero mapping entries of their own.
			this.nameToId["padding-top"] = 60;
			names[60] = "padding-top";
			allowsInherit[60] = true;
			shared[60] = true;
			cached[60] = true;
			this.nameToId["padding-bottom"] = 61;
			names[61] = "padding-bottom";
			allowsInherit[61] = true;
			shared[61] = true;
			cached[61] = true;
			this.nameToId["padding-left"] = 62;
			names[62] = "padding-left";
			allowsInherit[62] = true;
			shared[62] = true;
			cached[62] = true;
			this.nameToId["padding-right"] = 63;
			names[63] = "padding-right";
			allowsInherit[63] = true;
			shared[63] = true;
			cached[63] = true;
			// The font entries run from 64 to 72, and most are inherited and allowsInherit.
			// font-stretch (68) and font-size-adjust (69) are neither and carry only shared and
			// cached. font-selection-strategy (65) is shared without cached, while font-size (66)
			// and calculated-font-size (67) are cached without shared.
			this.nameToId["font-family"] = 64;
			names[64] = "font-family";
			inherited[64] = true;
			allowsInherit[64] = true;
			shared[64] = true;
			cached[64] = true;
			this.nameToId["font-selection-strategy"] = 65;
			names[65] = "font-selection-strategy";
			inherited[65] = true;
			allowsInherit[65] = true;
			shared[65] = true;
			this.nameToId["font-size"] = 66;
			names[66] = "font-size";
			inherited[66] = true;
			allowsInherit[66] = true;
			cached[66] = true;
			this.nameToId["calculated-font-size"] = 67;
			names[67] = "calculated-font-size";
			inherited[67] = true;
			allowsInherit[67] = true;
			cached[67] = true;
			this.nameToId["font-stretch"] = 68;
			names[68] = "font-stretch";
			shared[68] = true;
			cached[68] = true;
			this.nameToId["font-size-adjust"] = 69;
			names[69] = "font-size-adjust";
			shared[69] = true;
			cached[69] = true;
			this.nameToId["font-style"] = 70;
			names[70] = "font-style";
			inherited[70] = true;
			allowsInherit[70] = true;
			shared[70] = true;
			cached[70] = true;
			this.nameToId["font-variant"] = 71;
			names[71] = "font-variant";
			inherited[71] = true;
			allowsInherit[71] = true;
			shared[71] = true;
			cached[71] = true;
			this.nameToId["font-weight"] = 72;
			names[72] = "font-weight";
			inherited[72] = true;
			allowsInherit[72] = true;
			shared[72] = true;
			cached[72] = true;
			// country, language and script (73-75) are shared only, and language (74) is also
			// cached.
			this.nameToId["country"] = 73;
			names[73] = "country";
			shared[73] = true;
			this.nameToId["language"] = 74;
			names[74] = "language";
			shared[74] = true;
			cached[74] = true;
			this.nameToId["script"] = 75;
			names[75] = "script";
			shared[75] = true;
			// hyphenate (76) is inherited and cached but leaves allowsInherit false. The
			// hyphenation counts and character at 77-80, by contrast, are inherited and
			// allowsInherit with neither shared nor cached.
			this.nameToId["hyphenate"] = 76;
			names[76] = "hyphenate";
			inherited[76] = true;
			cached[76] = true;
			this.nameToId["hyphenation-character"] = 77;
			names[77] = "hyphenation-character";
			inherited[77] = true;
			allowsInherit[77] = true;
			this.nameToId["hyphenation-push-character-count"] = 78;
			names[78] = "hyphenation-push-character-count";
			inherited[78] = true;
			allowsInherit[78] = true;
			this.nameToId["hyphenation-remain-character-count"] = 79;
			names[79] = "hyphenation-remain-character-count";
			inherited[79] = true;
			allowsInherit[79] = true;
			this.nameToId["hyphenation-ladder-count"] = 80;
			names[80] = "hyphenation-ladder-count";
			inherited[80] = true;
			allowsInherit[80] = true;
			// The absolute margins 81-84 are allowsInherit, shared and cached. No relative margin
			// id is registered, so no lrtb or rltb entry ever points at them.
			this.nameToId["margin-top"] = 81;
			names[81] = "margin-top";
			allowsInherit[81] = true;
			shared[81] = true;
			cached[81] = true;
			this.nameToId["margin-bottom"] = 82;
			names[82] = "margin-bottom";
			allowsInherit[82] = true;
			shared[82] = true;
			cached[82] = true;
			this.nameToId["margin-left"] = 83;
			names[83] = "margin-left";
			allowsInherit[83] = true;
			shared[83] = true;
			cached[83] = true;
			this.nameToId["margin-right"] = 84;
			names[84] = "margin-right";
			allowsInherit[84] = true;
			shared[84] = true;
			cached[84] = true;
			// space-before and space-after (85, 86), and space-end and space-start (89, 90), set
			// only allowsInherit. The indents between them (87, 88) carry all four of inherited,
			// allowsInherit, shared and cached. None of the space entries is relative, so despite
			// their before, after, start and end names they get no lrtb or rltb mapping.
			this.nameToId["space-before"] = 85;
			names[85] = "space-before";
			allowsInherit[85] = true;
			this.nameToId["space-after"] = 86;
			names[86] = "space-after";
			allowsInherit[86] = true;
			this.nameToId["start-indent"] = 87;
			names[87] = "start-indent";
			inherited[87] = true;
			allowsInherit[87] = true;
			shared[87] = true;
			cached[87] = true;
			this.nameToId["end-indent"] = 88;
			names[88] = "end-indent";
			inherited[88] = true;
			allowsInherit[88] = true;
			shared[88] = true;
			cached[88] = true;
			this.nameToId["space-end"] = 89;
			names[89] = "space-end";
			allowsInherit[89] = true;
			this.nameToId["space-start"] = 90;
			names[90] = "space-start";
			allowsInherit[90] = true;
			// relative-position (91) uses the same pattern as absolute-position (3):
			// allowsInherit, shared and cached.
			this.nameToId["relative-position"] = 91;
			names[91] = "relative-position";
			allowsInherit[91] = true;
			shared[91] = true;
			cached[91] = true;
			// Ids 92-96 are shared and cached, and display-align (95) alone among them also sets
			// inherited and allowsInherit. relative-align (97) is cached only.
			this.nameToId["alignment-adjust"] = 92;
			names[92] = "alignment-adjust";
			shared[92] = true;
			cached[92] = true;
			this.nameToId["alignment-baseline"] = 93;
			names[93] = "alignment-baseline";
			shared[93] = true;
			cached[93] = true;
			this.nameToId["baseline-shift"] = 94;
			names[94] = "baseline-shift";
			shared[94] = true;
			cached[94] = true;
			this.nameToId["display-align"] = 95;
			names[95] = "display-align";
			inherited[95] = true;
			allowsInherit[95] = true;
			shared[95] = true;
			cached[95] = true;
			this.nameToId["dominant-baseline"] = 96;
			names[96] = "dominant-baseline";
			shared[96] = true;
			cached[96] = true;
			this.nameToId["relative-align"] = 97;
			names[97] = "relative-align";
			cached[97] = true;
			// block-progression-dimension (98) carries no flags, while
			// inline-progression-dimension (101) is shared without cached. content-height and
			// content-width (99, 100) are shared and cached.
			this.nameToId["block-progression-dimension"] = 98;
			names[98] = "block-progression-dimension";
			this.nameToId["content-height"] = 99;
			names[99] = "content-height";
			shared[99] = true;
			cached[99] = true;
			this.nameToId["content-width"] = 100;
			names[100] = "content-width";
			shared[100] = true;
			cached[100] = true;
			this.nameToId["inline-progression-dimension"] = 101;
			names[101] = "inline-progression-dimension";
			shared[101] = true;
			// scaling and scaling-method (102, 103) add allowsInherit to shared and cached.
			this.nameToId["scaling"] = 102;
			names[102] = "scaling";
			allowsInherit[102] = true;
			shared[102] = true;
			cached[102] = true;
			this.nameToId["scaling-method"] = 103;
			names[103] = "scaling-method";
			allowsInherit[103] = true;
			shared[103] = true;
			cached[103] = true;
			// From 104 to 117, every entry is inherited and allowsInherit. Within that run,
			// hyphenation-keep (104) is shared without cached, and line-height and
			// line-height-shift-adjustment (106, 107) are cached without shared. All the others,
			// 105 and 108-117, carry both shared and cached.
			this.nameToId["hyphenation-keep"] = 104;
			names[104] = "hyphenation-keep";
			inherited[104] = true;
			allowsInherit[104] = true;
			shared[104] = true;
			this.nameToId["last-line-end-indent"] = 105;
			names[105] = "last-line-end-indent";
			inherited[105] = true;
			allowsInherit[105] = true;
			shared[105] = true;
			cached[105] = true;
			this.nameToId["line-height"] = 106;
			names[106] = "line-height";
			inherited[106] = true;
			allowsInherit[106] = true;
			cached[106] = true;
			this.nameToId["line-height-shift-adjustment"] = 107;
			names[107] = "line-height-shift-adjustment";
			inherited[107] = true;
			allowsInherit[107] = true;
			cached[107] = true;
			this.nameToId["line-stacking-strategy"] = 108;
			names[108] = "line-stacking-strategy";
			inherited[108] = true;
			allowsInherit[108] = true;
			shared[108] = true;
			cached[108] = true;
			this.nameToId["linefeed-treatment"] = 109;
			names[109] = "linefeed-treatment";
			inherited[109] = true;
			allowsInherit[109] = true;
			shared[109] = true;
			cached[109] = true;
			this.nameToId["white-space-treatment"] = 110;
			names[110] = "white-space-treatment";
			inherited[110] = true;
			allowsInherit[110] = true;
			shared[110] = true;
			cached[110] = true;
			this.nameToId["text-align"] = 111;
			names[111] = "text-align";
			inherited[111] = true;
			allowsInherit[111] = true;
			shared[111] = true;
			cached[111] = true;
			this.nameToId["text-align-last"] = 112;
			names[112] = "text-align-last";
			inherited[112] = true;
			allowsInherit[112] = true;
			shared[112] = true;
			cached[112] = true;
			// Ids 113 and 114 use colon-prefixed names. The prefix is part of the key, so nameToId
			// finds them only under the full string.
			this.nameToId["ibex:text-align-only"] = 113;
			names[113] = "ibex:text-align-only";
			inherited[113] = true;
			allowsInherit[113] = true;
			shared[113] = true;
			cached[113] = true;
			this.nameToId["ibex:text-align-first"] = 114;
			names[114] = "ibex:text-align-first";
			inherited[114] = true;
			allowsInherit[114] = true;
			shared[114] = true;
			cached[114] = true;
			this.nameToId["text-indent"] = 115;
			names[115] = "text-indent";
			inherited[115] = true;
			allowsInherit[115] = true;
			shared[115] = true;
			cached[115] = true;
			this.nameToId["white-space-collapse"] = 116;
			names[116] = "white-space-collapse";
			inherited[116] = true;
			allowsInherit[116] = true;
			shared[116] = true;
			cached[116] = true;
			this.nameToId["wrap-option"] = 117;
			names[117] = "wrap-option";
			inherited[117] = true;
			allowsInherit[117] = true;
			shared[117] = true;
			cached[117] = true;
			// The entries 118-123 mix patterns. character (118) is cached only. letter-spacing
			// (119) and the three text-decoration entries (121-123) carry all four of inherited,
			// allowsInherit, shared and cached. suppress-at-line-break (120) is allowsInherit and
			// shared.
			this.nameToId["character"] = 118;
			names[118] = "character";
			cached[118] = true;
			this.nameToId["letter-spacing"] = 119;
			names[119] = "letter-spacing";
			inherited[119] = true;
			allowsInherit[119] = true;
			shared[119] = true;
			cached[119] = true;
			this.nameToId["suppress-at-line-break"] = 120;
			names[120] = "suppress-at-line-break";
			allowsInherit[120] = true;
			shared[120] = true;
			this.nameToId["text-decoration-underline"] = 121;
			names[121] = "text-decoration-underline";
			inherited[121] = true;
			allowsInherit[121] = true;
			shared[121] = true;
			cached[121] = true;
			this.nameToId["text-decoration-overline"] = 122;
			names[122] = "text-decoration-overline";
			inherited[122] = true;
			allowsInherit[122] = true;
			shared[122] = true;
			cached[122] = true;
			this.nameToId["text-decoration-line-through"] = 123;
			names[123] = "text-decoration-line-through";
			inherited[123] = true;
			allowsInherit[123] = true;
			shared[123] = true;
			cached[123] = true;
			// text-shadow (124) is shared only. text-transform (125) is inherited, shared and
			// cached without allowsInherit. treat-as-word-space (126) has no flags.
			this.nameToId["text-shadow"] = 124;
			names[124] = "text-shadow";
			shared[124] = true;
			this.nameToId["text-transform"] = 125;
			names[125] = "text-transform";
			inherited[125] = true;
			shared[125] = true;
			cached[125] = true;
			this.nameToId["treat-as-word-space"] = 126;
			names[126] = "treat-as-word-space";
			// word-spacing (127) is inherited, allowsInherit and shared but not cached, whereas
			// letter-spacing (119) is also cached. color (128) is inherited, allowsInherit and
			// cached but not shared. color-profile-name (129) is allowsInherit only, and
			// rendering-intent (130) has no flags.
			this.nameToId["word-spacing"] = 127;
			names[127] = "word-spacing";
			inherited[127] = true;
			allowsInherit[127] = true;
			shared[127] = true;
			this.nameToId["color"] = 128;
			names[128] = "color";
			inherited[128] = true;
			allowsInherit[128] = true;
			cached[128] = true;
			this.nameToId["color-profile-name"] = 129;
			names[129] = "color-profile-name";
			allowsInherit[129] = true;
			this.nameToId["rendering-intent"] = 130;
			names[130] = "rendering-intent";
			// clear and float (131, 132) are cached only. intrusion-displace (133) adds inherited
			// and allowsInherit.
			this.nameToId["clear"] = 131;
			names[131] = "clear";
			cached[131] = true;
			this.nameToId["float"] = 132;
			names[132] = "float";
			cached[132] = true;
			this.nameToId["intrusion-displace"] = 133;
			names[133] = "intrusion-displace";
			inherited[133] = true;
			allowsInherit[133] = true;
			cached[133] = true;
			// The break and keep entries 134-138 all set allowsInherit and shared. The two breaks
			// (134, 135) also set cached, and keep-together (136) also sets inherited.
			// keep-with-next and keep-with-previous (137, 138) set neither of those.
			this.nameToId["break-after"] = 134;
			names[134] = "break-after";
			allowsInherit[134] = true;
			shared[134] = true;
			cached[134] = true;
			this.nameToId["break-before"] = 135;
			names[135] = "break-before";
			allowsInherit[135] = true;
			shared[135] = true;
			cached[135] = true;
			this.nameToId["keep-together"] = 136;
			names[136] = "keep-together";
			inherited[136] = true;
			allowsInherit[136] = true;
			shared[136] = true;
			this.nameToId["keep-with-next"] = 137;
			names[137] = "keep-with-next";
			allowsInherit[137] = true;
			shared[137] = true;
			this.nameToId["keep-with-previous"] = 138;
			names[138] = "keep-with-previous";
			allowsInherit[138] = true;
			shared[138] = true;
			// orphans and widows (139, 140) carry all four of inherited, allowsInherit, shared and
			// cached. clip and overflow (141, 142) are cached only.
			this.nameToId["orphans"] = 139;
			names[139] = "orphans";
			inherited[139] = true;
			allowsInherit[139] = true;
			shared[139] = true;
			cached[139] = true;
			this.nameToId["widows"] = 140;
			names[140] = "widows";
			inherited[140] = true;
			allowsInherit[140] = true;
			shared[140] = true;
			cached[140] = true;
			this.nameToId["clip"] = 141;
			names[141] = "clip";
			cached[141] = true;
			this.nameToId["overflow"] = 142;
			names[142] = "overflow";
			cached[142] = true;
			// In 143-150, reference-orientation (143), leader-pattern-width (147) and
			// leader-length (148) are allowsInherit and cached. span, leader-alignment,
			// leader-pattern and rule-style (144-146, 149) add shared. rule-thickness (150) is
			// inherited, shared and cached without allowsInherit.
			this.nameToId["reference-orientation"] = 143;
			names[143] = "reference-orientation";
			allowsInherit[143] = true;
			cached[143] = true;
			this.nameToId["span"] = 144;
			names[144] = "span";
			allowsInherit[144] = true;
			shared[144] = true;
			cached[144] = true;
			this.nameToId["leader-alignment"] = 145;
			names[145] = "leader-alignment";
			allowsInherit[145] = true;
			shared[145] = true;
			cached[145] = true;
			this.nameToId["leader-pattern"] = 146;
			names[146] = "leader-pattern";
			allowsInherit[146] = true;
			shared[146] = true;
			cached[146] = true;
			this.nameToId["leader-pattern-width"] = 147;
			names[147] = "leader-pattern-width";
			allowsInherit[147] = true;
			cached[147] = true;
			this.nameToId["leader-length"] = 148;
			names[148] = "leader-length";
			allowsInherit[148] = true;
			cached[148] = true;
			this.nameToId["rule-style"] = 149;
			names[149] = "rule-style";
			allowsInherit[149] = true;
			shared[149] = true;
			cached[149] = true;
			this.nameToId["rule-thickness"] = 150;
			names[150] = "rule-thickness";
			inherited[150] = true;
			shared[150] = true;
			cached[150] = true;
			// Ids 151-164 are mostly bare names. Only external-destination (156) and
			// internal-destination (157) set inherited together with appendEvenIfNotInherited.
			// internal-destination, show-destination and starting-state (157, 159, 160) set
			// cached.
			this.nameToId["active-state"] = 151;
			names[151] = "active-state";
			this.nameToId["auto-restore"] = 152;
			names[152] = "auto-restore";
			this.nameToId["case-name"] = 153;
			names[153] = "case-name";
			this.nameToId["case-title"] = 154;
			names[154] = "case-title";
			this.nameToId["destination-placement-offset"] = 155;
			names[155] = "destination-placement-offset";
			this.nameToId["external-destination"] = 156;
			names[156] = "external-destination";
			inherited[156] = true;
			appendEvenIfNotInherited[156] = true;
			this.nameToId["internal-destination"] = 157;
			names[157] = "internal-destination";
			inherited[157] = true;
			appendEvenIfNotInherited[157] = true;
			cached[157] = true;
			this.nameToId["indicate-destination"] = 158;
			names[158] = "indicate-destination";
			this.nameToId["show-destination"] = 159;
			names[159] = "show-destination";
			cached[159] = true;
			this.nameToId["starting-state"] = 160;
			names[160] = "starting-state";
			cached[160] = true;
			this.nameToId["switch-to"] = 161;
			names[161] = "switch-to";
			this.nameToId["target-presentation-context"] = 162;
			names[162] = "target-presentation-context";
			this.nameToId["target-processing-context"] = 163;
			names[163] = "target-processing-context";
			this.nameToId["target-stylesheet"] = 164;
			names[164] = "target-stylesheet";
			// In 165-174, marker-class-name, the retrieve class, position and boundary entries
			// (165-168) and format (171) are shared and cached. The within-table retrieve entries
			// (169, 170) and grouping-separator, grouping-size and letter-value (172-174) are
			// shared only.
			this.nameToId["marker-class-name"] = 165;
			names[165] = "marker-class-name";
			shared[165] = true;
			cached[165] = true;
			this.nameToId["retrieve-class-name"] = 166;
			names[166] = "retrieve-class-name";
			shared[166] = true;
			cached[166] = true;
			this.nameToId["retrieve-position"] = 167;
			names[167] = "retrieve-position";
			shared[167] = true;
			cached[167] = true;
			this.nameToId["retrieve-boundary"] = 168;
			names[168] = "retrieve-boundary";
			shared[168] = true;
			cached[168] = true;
			this.nameToId["retrieve-position-within-table"] = 169;
			names[169] = "retrieve-position-within-table";
			shared[169] = true;
			this.nameToId["retrieve-boundary-within-table"] = 170;
			names[170] = "retrieve-boundary-within-table";
			shared[170] = true;
			this.nameToId["format"] = 171;
			names[171] = "format";
			shared[171] = true;
			cached[171] = true;
			this.nameToId["grouping-separator"] = 172;
			names[172] = "grouping-separator";
			shared[172] = true;
			this.nameToId["grouping-size"] = 173;
			names[173] = "grouping-size";
			shared[173] = true;
			this.nameToId["letter-value"] = 174;
			names[174] = "letter-value";
			shared[174] = true;
			// Every entry from 175 to 192 is shared, and all but media-usage (186) are also
			// cached. allowsInherit is set on 175-179, 181, 182, 185 and 187-191. It stays false
			// on flow-name (180), master-name (183), master-reference (184), media-usage (186) and
			// region-name (192).
			this.nameToId["blank-or-not-blank"] = 175;
			names[175] = "blank-or-not-blank";
			allowsInherit[175] = true;
			shared[175] = true;
			cached[175] = true;
			this.nameToId["column-count"] = 176;
			names[176] = "column-count";
			allowsInherit[176] = true;
			shared[176] = true;
			cached[176] = true;
			this.nameToId["column-gap"] = 177;
			names[177] = "column-gap";
			allowsInherit[177] = true;
			shared[177] = true;
			cached[177] = true;
			this.nameToId["extent"] = 178;
			names[178] = "extent";
			allowsInherit[178] = true;
			shared[178] = true;
			cached[178] = true;
			this.nameToId["distance"] = 179;
			names[179] = "distance";
			allowsInherit[179] = true;
			shared[179] = true;
			cached[179] = true;
			this.nameToId["flow-name"] = 180;
			names[180] = "flow-name";
			shared[180] = true;
			cached[180] = true;
			this.nameToId["force-page-count"] = 181;
			names[181] = "force-page-count";
			allowsInherit[181] = true;
			shared[181] = true;
			cached[181] = true;
			this.nameToId["initial-page-number"] = 182;
			names[182] = "initial-page-number";
			allowsInherit[182] = true;
			shared[182] = true;
			cached[182] = true;
			this.nameToId["master-name"] = 183;
			names[183] = "master-name";
			shared[183] = true;
			cached[183] = true;
			this.nameToId["master-reference"] = 184;
			names[184] = "master-reference";
			shared[184] = true;
			cached[184] = true;
			this.nameToId["maximum-repeats"] = 185;
			names[185] = "maximum-repeats";
			allowsInherit[185] = true;
			shared[185] = true;
			cached[185] = true;
			this.nameToId["media-usage"] = 186;
			names[186] = "media-usage";
			shared[186] = true;
			this.nameToId["odd-or-even"] = 187;
			names[187] = "odd-or-even";
			allowsInherit[187] = true;
			shared[187] = true;
			cached[187] = true;
			this.nameToId["page-height"] = 188;
			names[188] = "page-height";
			allowsInherit[188] = true;
			shared[188] = true;
			cached[188] = true;
			this.nameToId["page-position"] = 189;
			names[189] = "page-position";
			allowsInherit[189] = true;
			shared[189] = true;
			cached[189] = true;
			this.nameToId["page-width"] = 190;
			names[190] = "page-width";
			allowsInherit[190] = true;
			shared[190] = true;
			cached[190] = true;
			this.nameToId["precedence"] = 191;
			names[191] = "precedence";
			allowsInherit[191] = true;
			shared[191] = true;
			cached[191] = true;
			this.nameToId["region-name"] = 192;
			names[192] = "region-name";
			shared[192] = true;
			cached[192] = true;
			// The precedence ids are uneven. border-after-, border-before- and
			// border-start-precedence (193, 194, 198) carry no flags, while border-end-precedence
			// (196) is shared. border-collapse (195) is inherited, shared and cached, and
			// border-separation (197) is inherited and shared.
			this.nameToId["border-after-precedence"] = 193;
			names[193] = "border-after-precedence";
			this.nameToId["border-before-precedence"] = 194;
			names[194] = "border-before-precedence";
			this.nameToId["border-collapse"] = 195;
			names[195] = "border-collapse";
			inherited[195] = true;
			shared[195] = true;
			cached[195] = true;
			this.nameToId["border-end-precedence"] = 196;
			names[196] = "border-end-precedence";
			shared[196] = true;
			this.nameToId["border-separation"] = 197;
			names[197] = "border-separation";
			inherited[197] = true;
			shared[197] = true;
			this.nameToId["border-start-precedence"] = 198;
			names[198] = "border-start-precedence";
			// caption-side (199) is the only entry from 193 to 210 that sets allowsInherit, and it
			// carries all four flags.
			this.nameToId["caption-side"] = 199;
			names[199] = "caption-side";
			inherited[199] = true;
			allowsInherit[199] = true;
			shared[199] = true;
			cached[199] = true;
			// column-number and column-width (200, 201) are cached only, and empty-cells (202) has
			// no flags. From 203 to 210 every entry is shared, and all of them except starts-row
			// (206) are also cached.
			this.nameToId["column-number"] = 200;
			names[200] = "column-number";
			cached[200] = true;
			this.nameToId["column-width"] = 201;
			names[201] = "column-width";
			cached[201] = true;
			this.nameToId["empty-cells"] = 202;
			names[202] = "empty-cells";
			this.nameToId["ends-row"] = 203;
			names[203] = "ends-row";
			shared[203] = true;
			cached[203] = true;
			this.nameToId["number-columns-repeated"] = 204;
			names[204] = "number-columns-repeated";
			shared[204] = true;
			cached[204] = true;
			this.nameToId["number-columns-spanned"] = 205;
			names[205] = "number-columns-spanned";
			shared[205] = true;
			cached[205] = true;
			this.nameToId["starts-row"] = 206;
			names[206] = "starts-row";
			shared[206] = true;
			this.nameToId["number-rows-spanned"] = 207;
			names[207] = "number-rows-spanned";
			shared[207] = true;
			cached[207] = true;
			this.nameToId["table-layout"] = 208;
			names[208] = "table-layout";
			shared[208] = true;
			cached[208] = true;
			this.nameToId["table-omit-footer-at-break"] = 209;
			names[209] = "table-omit-footer-at-break";
			shared[209] = true;
			cached[209] = true;
			this.nameToId["table-omit-header-at-break"] = 210;
			names[210] = "table-omit-header-at-break";
			shared[210] = true;
			cached[210] = true;
			// In 211-218, direction, unicode-bidi and writing-mode (211, 216, 217) are shared and
			// cached, and writing-mode is also inherited. The two glyph orientations (212, 213)
			// and content-type (218) are shared only. text-altitude and text-depth (214, 215) are
			// allowsInherit only.
			this.nameToId["direction"] = 211;
			names[211] = "direction";
			shared[211] = true;
			cached[211] = true;
			this.nameToId["glyph-orientation-horizontal"] = 212;
			names[212] = "glyph-orientation-horizontal";
			shared[212] = true;
			this.nameToId["glyph-orientation-vertical"] = 213;
			names[213] = "glyph-orientation-vertical";
			shared[213] = true;
			this.nameToId["text-altitude"] = 214;
			names[214] = "text-altitude";
			allowsInherit[214] = true;
			this.nameToId["text-depth"] = 215;
			names[215] = "text-depth";
			allowsInherit[215] = true;
			this.nameToId["unicode-bidi"] = 216;
			names[216] = "unicode-bidi";
			shared[216] = true;
			cached[216] = true;
			this.nameToId["writing-mode"] = 217;
			names[217] = "writing-mode";
			inherited[217] = true;
			shared[217] = true;
			cached[217] = true;
			this.nameToId["content-type"] = 218;
			names[218] = "content-type";
			shared[218] = true;
			// id (219) sets appendEvenIfNotInherited and cached but not inherited, unlike the
			// destination entries at 156 and 157, which set both.
			this.nameToId["id"] = 219;
			names[219] = "id";
			appendEvenIfNotInherited[219] = true;
			cached[219] = true;
			// provisional-label-separation (220) is allowsInherit, shared and cached, and
			// provisional-distance-between-starts (221) adds inherited. ref-id and src (222, 224)
			// are allowsInherit only. score-spaces and visibility (223, 225) are inherited,
			// allowsInherit and shared. z-index (226) is allowsInherit, shared and cached.
			this.nameToId["provisional-label-separation"] = 220;
			names[220] = "provisional-label-separation";
			allowsInherit[220] = true;
			shared[220] = true;
			cached[220] = true;
			this.nameToId["provisional-distance-between-starts"] = 221;
			names[221] = "provisional-distance-between-starts";
			inherited[221] = true;
			allowsInherit[221] = true;
			shared[221] = true;
			cached[221] = true;
			this.nameToId["ref-id"] = 222;
			names[222] = "ref-id";
			allowsInherit[222] = true;
			this.nameToId["score-spaces"] = 223;
			names[223] = "score-spaces";
			inherited[223] = true;
			allowsInherit[223] = true;
			shared[223] = true;
			this.nameToId["src"] = 224;
			names[224] = "src";
			allowsInherit[224] = true;
			this.nameToId["visibility"] = 225;
			names[225] = "visibility";
			inherited[225] = true;
			allowsInherit[225] = true;
			shared[225] = true;
			this.nameToId["z-index"] = 226;
			names[226] = "z-index";
			allowsInherit[226] = true;
			shared[226] = true;
			cached[226] = true;
			// index-class and page-number-treatment (227, 230) carry no flags, and index-key and
			// ref-index-key (228, 229) are cached only. The three merge settings (231-233) are
			// allowsInherit, shared and cached.
			this.nameToId["index-class"] = 227;
			names[227] = "index-class";
			this.nameToId["index-key"] = 228;
			names[228] = "index-key";
			cached[228] = true;
			this.nameToId["ref-index-key"] = 229;
			names[229] = "ref-index-key";
			cached[229] = true;
			this.nameToId["page-number-treatment"] = 230;
			names[230] = "page-number-treatment";
			this.nameToId["merge-pages-across-index-key-references"] = 231;
			names[231] = "merge-pages-across-index-key-references";
			allowsInherit[231] = true;
			shared[231] = true;
			cached[231] = true;
			this.nameToId["merge-sequential-page-numbers"] = 232;
			names[232] = "merge-sequential-page-numbers";
			allowsInherit[232] = true;
			shared[232] = true;
			cached[232] = true;
			this.nameToId["merge-ranges-across-index-key-references"] = 233;
			names[233] = "merge-ranges-across-index-key-references";
			allowsInherit[233] = true;
			shared[233] = true;
			cached[233] = true;
			// Registration jumps from 233 to 256. Ids 234-255 are never written, so their names
			// slots stay null, nameToId has no key for them and every flag stays false.
			// space-minimum through space-retain (256-259) are cached only.
			this.nameToId["space-minimum"] = 256;
			names[256] = "space-minimum";
			cached[256] = true;
			this.nameToId["space-maximum"] = 257;
			names[257] = "space-maximum";
			cached[257] = true;
			this.nameToId["space-optimum"] = 258;
			names[258] = "space-optimum";
			cached[258] = true;
			this.nameToId["space-retain"] = 259;
			names[259] = "space-retain";
			cached[259] = true;
			// Ids 260-263 are shared only.
			this.nameToId["space-precedence"] = 260;
			names[260] = "space-precedence";
			shared[260] = true;
			this.nameToId["length-conditional-conditionality"] = 261;
			names[261] = "length-conditional-conditionality";
			shared[261] = true;
			this.nameToId["inline-progression-direction"] = 262;
			names[262] = "inline-progression-direction";
			shared[262] = true;
			this.nameToId["block-progression-direction"] = 263;
			names[263] = "block-progression-direction";
			shared[263] = true;
			// hyperlinknumber (264) is inherited and nothing else. It is the only registered id
			// whose constructor lookup draws on the special namespace, and
			// populateSharedProperties passes over it.
			this.nameToId["hyperlinknumber"] = 264;
			names[264] = "hyperlinknumber";
			inherited[264] = true;
			// Entries 265-276 carry no flags except title (268), which is cached. kern (277) is
			// inherited only, and the counter entries (278-281) are cached only.
			this.nameToId["subject"] = 265;
			names[265] = "subject";
			this.nameToId["author"] = 266;
			names[266] = "author";
			this.nameToId["keywords"] = 267;
			names[267] = "keywords";
			this.nameToId["title"] = 268;
			names[268] = "title";
			cached[268] = true;
			this.nameToId["creator"] = 269;
			names[269] = "creator";
			this.nameToId["page-mode"] = 270;
			names[270] = "page-mode";
			this.nameToId["producer"] = 271;
			names[271] = "producer";
			this.nameToId["print-scaling"] = 272;
			names[272] = "print-scaling";
			this.nameToId["dpi"] = 273;
			names[273] = "dpi";
			this.nameToId["description"] = 274;
			names[274] = "description";
			this.nameToId["mime-type"] = 275;
			names[275] = "mime-type";
			this.nameToId["open"] = 276;
			names[276] = "open";
			this.nameToId["kern"] = 277;
			names[277] = "kern";
			inherited[277] = true;
			this.nameToId["counter-name"] = 278;
			names[278] = "counter-name";
			cached[278] = true;
			this.nameToId["counter-post-increment"] = 279;
			names[279] = "counter-post-increment";
			cached[279] = true;
			this.nameToId["counter-pre-increment"] = 280;
			names[280] = "counter-pre-increment";
			cached[280] = true;
			this.nameToId["counter-initial-value"] = 281;
			names[281] = "counter-initial-value";
			cached[281] = true;
			// Ids 282-298 set no flags. Of these, 282-292 receive a name and a nameToId key but no
			// constructor lookup and no shared-instance request, so their _constructors and
			// _sharedProperties slots stay null. Ids 293-298 do get both.
			this.nameToId["underline-score-color"] = 282;
			names[282] = "underline-score-color";
			this.nameToId["overline-score-color"] = 283;
			names[283] = "overline-score-color";
			this.nameToId["through-score-color"] = 284;
			names[284] = "through-score-color";
			this.nameToId["within-column"] = 285;
			names[285] = "within-column";
			this.nameToId["within-page"] = 286;
			names[286] = "within-page";
			this.nameToId["within-line"] = 287;
			names[287] = "within-line";
			this.nameToId["minimum"] = 288;
			names[288] = "minimum";
			this.nameToId["maximum"] = 289;
			names[289] = "maximum";
			this.nameToId["optimum"] = 290;
			names[290] = "optimum";
			this.nameToId["conditionality"] = 291;
			names[291] = "conditionality";
			this.nameToId["length"] = 292;
			names[292] = "length";
			this.nameToId["range-minimum"] = 293;
			names[293] = "range-minimum";
			this.nameToId["range-maximum"] = 294;
			names[294] = "range-maximum";
			this.nameToId["range-optimum"] = 295;
			names[295] = "range-optimum";
			this.nameToId["bsep-block-progression-direction"] = 296;
			names[296] = "bsep-block-progression-direction";
			this.nameToId["bsep-inline-progression-direction"] = 297;
			names[297] = "bsep-inline-progression-direction";
			this.nameToId["ibex-warning-on-overflow"] = 298;
			names[298] = "ibex-warning-on-overflow";
			// The flow and region name and reference entries, 299-302, are shared and cached.
			this.nameToId["flow-map-name"] = 299;
			names[299] = "flow-map-name";
			shared[299] = true;
			cached[299] = true;
			this.nameToId["flow-name-reference"] = 300;
			names[300] = "flow-name-reference";
			shared[300] = true;
			cached[300] = true;
			this.nameToId["flow-map-reference"] = 301;
			names[301] = "flow-map-reference";
			shared[301] = true;
			cached[301] = true;
			this.nameToId["region-name-reference"] = 302;
			names[302] = "region-name-reference";
			shared[302] = true;
			cached[302] = true;
			// The bleed widths (303-306) and trim widths (308-311) are allowsInherit and shared.
			// Ids 307 and 312, next to those runs, are never registered, so their names slots stay
			// null and their flags false.
			this.nameToId["ibex:bleed-top-width"] = 303;
			names[303] = "ibex:bleed-top-width";
			allowsInherit[303] = true;
			shared[303] = true;
			this.nameToId["ibex:bleed-left-width"] = 304;
			names[304] = "ibex:bleed-left-width";
			allowsInherit[304] = true;
			shared[304] = true;
			this.nameToId["ibex:bleed-bottom-width"] = 305;
			names[305] = "ibex:bleed-bottom-width";
			allowsInherit[305] = true;
			shared[305] = true;
			this.nameToId["ibex:bleed-right-width"] = 306;
			names[306] = "ibex:bleed-right-width";
			allowsInherit[306] = true;
			shared[306] = true;
			this.nameToId["ibex:trim-top-width"] = 308;
			names[308] = "ibex:trim-top-width";
			allowsInherit[308] = true;
			shared[308] = true;
			this.nameToId["ibex:trim-left-width"] = 309;
			names[309] = "ibex:trim-left-width";
			allowsInherit[309] = true;
			shared[309] = true;
			this.nameToId["ibex:trim-bottom-width"] = 310;
			names[310] = "ibex:trim-bottom-width";
			allowsInherit[310] = true;
			shared[310] = true;
			this.nameToId["ibex:trim-right-width"] = 311;
			names[311] = "ibex:trim-right-width";
			allowsInherit[311] = true;
			shared[311] = true;
			// Ids 313-315 are shared only. The four corner radius entries (316-319) and 320 set no
			// flags.
			this.nameToId["ibex:overprint-stroking"] = 313;
			names[313] = "ibex:overprint-stroking";
			shared[313] = true;
			this.nameToId["ibex:overprint-nonstroking"] = 314;
			names[314] = "ibex:overprint-nonstroking";
			shared[314] = true;
			this.nameToId["ibex:overprint-mode"] = 315;
			names[315] = "ibex:overprint-mode";
			shared[315] = true;
			this.nameToId["ibex:radius-top-left"] = 316;
			names[316] = "ibex:radius-top-left";
			this.nameToId["ibex:radius-top-right"] = 317;
			names[317] = "ibex:radius-top-right";
			this.nameToId["ibex:radius-bottom-left"] = 318;
			names[318] = "ibex:radius-bottom-left";
			this.nameToId["ibex:radius-bottom-right"] = 319;
			names[319] = "ibex:radius-bottom-right";
			this.nameToId["ibex:keep-with-body"] = 320;
			names[320] = "ibex:keep-with-body";
			// Every change-bar entry from 321 to 326 is shared. Color, offset, style and width
			// (322, 323, 325, 326) also set allowsInherit, while class and placement (321, 324) do
			// not.
			this.nameToId["change-bar-class"] = 321;
			names[321] = "change-bar-class";
			shared[321] = true;
			this.nameToId["change-bar-color"] = 322;
			names[322] = "change-bar-color";
			allowsInherit[322] = true;
			shared[322] = true;
			this.nameToId["change-bar-offset"] = 323;
			names[323] = "change-bar-offset";
			allowsInherit[323] = true;
			shared[323] = true;
			this.nameToId["change-bar-placement"] = 324;
			names[324] = "change-bar-placement";
			shared[324] = true;
			this.nameToId["change-bar-style"] = 325;
			names[325] = "change-bar-style";
			allowsInherit[325] = true;
			shared[325] = true;
			this.nameToId["change-bar-width"] = 326;
			names[326] = "change-bar-width";
			allowsInherit[326] = true;
			shared[326] = true;
			// Ids 327-337, covering the xmp-update switches, the window and toolbar options and
			// the two subsample settings, are all shared only.
			this.nameToId["xmp-update-creation-date"] = 327;
			names[327] = "xmp-update-creation-date";
			shared[327] = true;
			this.nameToId["xmp-update-modification-date"] = 328;
			names[328] = "xmp-update-modification-date";
			shared[328] = true;
			this.nameToId["xmp-update-producer"] = 329;
			names[329] = "xmp-update-producer";
			shared[329] = true;
			this.nameToId["hide-toolbar"] = 330;
			names[330] = "hide-toolbar";
			shared[330] = true;
			this.nameToId["hide-menubar"] = 331;
			names[331] = "hide-menubar";
			shared[331] = true;
			this.nameToId["hide-window-ui"] = 332;
			names[332] = "hide-window-ui";
			shared[332] = true;
			this.nameToId["fit-window"] = 333;
			names[333] = "fit-window";
			shared[333] = true;
			this.nameToId["center-window"] = 334;
			names[334] = "center-window";
			shared[334] = true;
			this.nameToId["display-doc-title"] = 335;
			names[335] = "display-doc-title";
			shared[335] = true;
			this.nameToId["subsample-threshold"] = 336;
			names[336] = "subsample-threshold";
			shared[336] = true;
			this.nameToId["subsample-sample-size"] = 337;
			names[337] = "subsample-sample-size";
			shared[337] = true;
			// name and value (338, 339) carry no flags. border-type (340) is inherited and shared.
			// marginalia-destination-area (341) carries no flags.
			this.nameToId["name"] = 338;
			names[338] = "name";
			this.nameToId["value"] = 339;
			names[339] = "value";
			this.nameToId["border-type"] = 340;
			names[340] = "border-type";
			inherited[340] = true;
			shared[340] = true;
			this.nameToId["marginalia-destination-area"] = 341;
			names[341] = "marginalia-destination-area";
			// Registration skips 342, which stays unregistered. The break entries 343-346 carry no
			// flags and are not relative, so despite their before, after, start and end names they
			// get no lrtb or rltb mapping.
			this.nameToId["border-before-break"] = 343;
			names[343] = "border-before-break";
			this.nameToId["border-after-break"] = 344;
			names[344] = "border-after-break";
			this.nameToId["border-start-break"] = 345;
			names[345] = "border-start-break";
			this.nameToId["border-end-break"] = 346;
			names[346] = "border-end-break";
			// 347 is shared only. 348 and xml:lang (349) are inherited and shared, the same
			// pattern as border-type (340).
			this.nameToId["ibex:alt"] = 347;
			names[347] = "ibex:alt";
			shared[347] = true;
			this.nameToId["ibex:abbrev"] = 348;
			names[348] = "ibex:abbrev";
			inherited[348] = true;
			shared[348] = true;
			this.nameToId["xml:lang"] = 349;
			names[349] = "xml:lang";
			inherited[349] = true;
			shared[349] = true;
			// ignore-role-attributes (350) is shared only. It is the highest id, which is why
			// every array has length 351.
			this.nameToId["ignore-role-attributes"] = 350;
			names[350] = "ignore-role-attributes";
			shared[350] = true;

			{
				// The signature used for every lookup is one parameter of type FRenderingContext.
				// GetConstructor matches only public instance constructors with exactly this
				// parameter list, so a property type that offers just a parameterless constructor,
				// or one with extra parameters, yields null in its slot.
				Type[] args = [typeof(ibex4.renderer.FRenderingContext)];
				// An exception thrown anywhere in this block stops the assignments at that point
				// and leaves every later slot null. The catch below then lets the constructor
				// complete normally.
				try
				{
					// Slots are filled in ascending order using the same ids as the registration
					// pass, so _constructors[id] belongs to the property named by names[id].
					// typeof fixes each type when the code is compiled; only the constructor
					// lookup happens at run time.
					_constructors[1] = typeof(ibex4.properties.generated.SourceDocumentProperty).GetConstructor(args);
					_constructors[2] = typeof(ibex4.properties.generated.RoleProperty).GetConstructor(args);
					_constructors[3] = typeof(ibex4.properties.generated.AbsolutePositionProperty).GetConstructor(args);
					_constructors[4] = typeof(ibex4.properties.generated.TopProperty).GetConstructor(args);
					_constructors[5] = typeof(ibex4.properties.generated.RightProperty).GetConstructor(args);
					_constructors[6] = typeof(ibex4.properties.generated.BottomProperty).GetConstructor(args);
					_constructors[7] = typeof(ibex4.properties.generated.LeftProperty).GetConstructor(args);
					// The flagless ids 8-25 still get constructors, so a property type stands
					// behind each of them.
					_constructors[8] = typeof(ibex4.properties.generated.AzimuthProperty).GetConstructor(args);
					_constructors[9] = typeof(ibex4.properties.generated.CueAfterProperty).GetConstructor(args);
					_constructors[10] = typeof(ibex4.properties.generated.CueBeforeProperty).GetConstructor(args);
					_constructors[11] = typeof(ibex4.properties.generated.ElevationProperty).GetConstructor(args);
					_constructors[12] = typeof(ibex4.properties.generated.PauseAfterProperty).GetConstructor(args);
					_constructors[13] = typeof(ibex4.properties.generated.PauseBeforeProperty).GetConstructor(args);
					_constructors[14] = typeof(ibex4.properties.generated.PitchProperty).GetConstructor(args);
					_constructors[15] = typeof(ibex4.properties.generated.PitchRangeProperty).GetConstructor(args);
					_constructors[16] = typeof(ibex4.properties.generated.PlayDuringProperty).GetConstructor(args);
					_constructors[17] = typeof(ibex4.properties.generated.RichnessProperty).GetConstructor(args);
					_constructors[18] = typeof(ibex4.properties.generated.SpeakProperty).GetConstructor(args);
					_constructors[19] = typeof(ibex4.properties.generated.SpeakHeaderProperty).GetConstructor(args);
					_constructors[20] = typeof(ibex4.properties.generated.SpeakNumeralProperty).GetConstructor(args);
					_constructors[21] = typeof(ibex4.properties.generated.SpeakPunctuationProperty).GetConstructor(args);
					_constructors[22] = typeof(ibex4.properties.generated.SpeakRateProperty).GetConstructor(args);
					_constructors[23] = typeof(ibex4.properties.generated.StressProperty).GetConstructor(args);
					_constructors[24] = typeof(ibex4.properties.generated.VoiceFamilyProperty).GetConstructor(args);
					_constructors[25] = typeof(ibex4.properties.generated.VolumeProperty).GetConstructor(args);
					_constructors[26] = typeof(ibex4.properties.generated.BackgroundAttachmentProperty).GetConstructor(args);
					_constructors[27] = typeof(ibex4.properties.generated.BackgroundColorProperty).GetConstructor(args);
					_constructors[28] = typeof(ibex4.properties.generated.BackgroundImageProperty).GetConstructor(args);
					_constructors[29] = typeof(ibex4.properties.generated.BackgroundRepeatProperty).GetConstructor(args);
					_constructors[30] = typeof(ibex4.properties.generated.BackgroundPositionHorizontalProperty).GetConstructor(args);
					_constructors[31] = typeof(ibex4.properties.generated.BackgroundPositionVerticalProperty).GetConstructor(args);
					// Each relative id gets its own property type here. lrtb and rltb relate ids
					// only and do not change which constructor a slot holds, so border-start-color
					// (38) keeps its own type rather than reusing the one at 50 or 53.
					_constructors[32] = typeof(ibex4.properties.generated.BorderBeforeColorProperty).GetConstructor(args);
					_constructors[33] = typeof(ibex4.properties.generated.BorderBeforeStyleProperty).GetConstructor(args);
					_constructors[34] = typeof(ibex4.properties.generated.BorderBeforeWidthProperty).GetConstructor(args);
					_constructors[35] = typeof(ibex4.properties.generated.BorderAfterColorProperty).GetConstructor(args);
					_constructors[36] = typeof(ibex4.properties.generated.BorderAfterStyleProperty).GetConstructor(args);
					_constructors[37] = typeof(ibex4.properties.generated.BorderAfterWidthProperty).GetConstructor(args);
					_constructors[38] = typeof(ibex4.properties.generated.BorderStartColorProperty).GetConstructor(args);
					_constructors[39] = typeof(ibex4.properties.generated.BorderStartStyleProperty).GetConstructor(args);
					_constructors[40] = typeof(ibex4.properties.generated.BorderStartWidthProperty).GetConstructor(args);
					_constructors[41] = typeof(ibex4.properties.generated.BorderEndColorProperty).GetConstructor(args);
					_constructors[42] = typeof(ibex4.properties.generated.BorderEndStyleProperty).GetConstructor(args);
					_constructors[43] = typeof(ibex4.properties.generated.BorderEndWidthProperty).GetConstructor(args);
					// The absolute border types 44-55 follow in the same side order as their
					// names: top, bottom, left, right.
					_constructors[44] = typeof(ibex4.properties.generated.BorderTopColorProperty).GetConstructor(args);
					_constructors[45] = typeof(ibex4.properties.generated.BorderTopStyleProperty).GetConstructor(args);
					_constructors[46] = typeof(ibex4.properties.generated.BorderTopWidthProperty).GetConstructor(args);
					_constructors[47] = typeof(ibex4.properties.generated.BorderBottomColorProperty).GetConstructor(args);
					_constructors[48] = typeof(ibex4.properties.generated.BorderBottomStyleProperty).GetConstructor(args);
					_constructors[49] = typeof(ibex4.properties.generated.BorderBottomWidthProperty).GetConstructor(args);
					_constructors[50] = typeof(ibex4.properties.generated.BorderLeftColorProperty).GetConstructor(args);
					_constructors[51] = typeof(ibex4.properties.generated.BorderLeftStyleProperty).GetConstructor(args);
					_constructors[52] = typeof(ibex4.properties.generated.BorderLeftWidthProperty).GetConstructor(args);
					_constructors[53] = typeof(ibex4.properties.generated.BorderRightColorProperty).GetConstructor(args);
					_constructors[54] = typeof(ibex4.properties.generated.BorderRightStyleProperty).GetConstructor(args);
					_constructors[55] = typeof(ibex4.properties.generated.BorderRightWidthProperty).GetConstructor(args);
					_constructors[56] = typeof(ibex4.properties.generated.PaddingBeforeProperty).GetConstructor(args);
					_constructors[57] = typeof(ibex4.properties.generated.PaddingAfterProperty).GetConstructor(args);
					_constructors[58] = typeof(ibex4.properties.generated.PaddingStartProperty).GetConstructor(args);
					_constructors[59] = typeof(ibex4.properties.generated.PaddingEndProperty).GetConstructor(args);
					// The absolute padding types 60-63 follow the relative ones 56-59, so each
					// padding id still maps to a constructor for its own name.
					_constructors[60] = typeof(ibex4.properties.generated.PaddingTopProperty).GetConstructor(args);
					_constructors[61] = typeof(ibex4.properties.generated.PaddingBottomProperty).GetConstructor(args);
					_constructors[62] = typeof(ibex4.properties.generated.PaddingLeftProperty).GetConstructor(args);
					_constructors[63] = typeof(ibex4.properties.generated.PaddingRightProperty).GetConstructor(args);
					_constructors[64] = typeof(ibex4.properties.generated.FontFamilyProperty).GetConstructor(args);
					_constructors[65] = typeof(ibex4.properties.generated.FontSelectionStrategyProperty).GetConstructor(args);
					_constructors[66] = typeof(ibex4.properties.generated.FontSizeProperty).GetConstructor(args);
					_constructors[67] = typeof(ibex4.properties.generated.CalculatedFontSizeProperty).GetConstructor(args);
					_constructors[68] = typeof(ibex4.properties.generated.FontStretchProperty).GetConstructor(args);
					_constructors[69] = typeof(ibex4.properties.generated.FontSizeAdjustProperty).GetConstructor(args);
					_constructors[70] = typeof(ibex4.properties.generated.FontStyleProperty).GetConstructor(args);
					_constructors[71] = typeof(ibex4.properties.generated.FontVariantProperty).GetConstructor(args);
					_constructors[72] = typeof(ibex4.properties.generated.FontWeightProperty).GetConstructor(args);
					_constructors[73] = typeof(ibex4.properties.generated.CountryProperty).GetConstructor(args);
					_constructors[74] = typeof(ibex4.properties.generated.LanguageProperty).GetConstructor(args);
					_constructors[75] = typeof(ibex4.properties.generated.ScriptProperty).GetConstructor(args);
					_constructors[76] = typeof(ibex4.properties.generated.HyphenateProperty).GetConstructor(args);
					_constructors[77] = typeof(ibex4.properties.generated.HyphenationCharacterProperty).GetConstructor(args);
					_constructors[78] = typeof(ibex4.properties.generated.HyphenationPushCharacterCountProperty).GetConstructor(args);
					_constructors[79] = typeof(ibex4.properties.generated.HyphenationRemainCharacterCountProperty).GetConstructor(args);
					_constructors[80] = typeof(ibex4.properties.generated.HyphenationLadderCountProperty).GetConstructor(args);
					_constructors[81] = typeof(ibex4.properties.generated.MarginTopProperty).GetConstructor(args);
					_constructors[82] = typeof(ibex4.properties.generated.MarginBottomProperty).GetConstructor(args);
					_constructors[83] = typeof(ibex4.properties.generated.MarginLeftProperty).GetConstructor(args);
					_constructors[84] = typeof(ibex4.properties.generated.MarginRightProperty).GetConstructor(args);
					_constructors[85] = typeof(ibex4.properties.generated.SpaceBeforeProperty).GetConstructor(args);
					_constructors[86] = typeof(ibex4.properties.generated.SpaceAfterProperty).GetConstructor(args);
					_constructors[87] = typeof(ibex4.properties.generated.StartIndentProperty).GetConstructor(args);
					_constructors[88] = typeof(ibex4.properties.generated.EndIndentProperty).GetConstructor(args);
					_constructors[89] = typeof(ibex4.properties.generated.SpaceEndProperty).GetConstructor(args);
					_constructors[90] = typeof(ibex4.properties.generated.SpaceStartProperty).GetConstructor(args);
					_constructors[91] = typeof(ibex4.properties.generated.RelativePositionProperty).GetConstructor(args);
					_constructors[92] = typeof(ibex4.properties.generated.AlignmentAdjustProperty).GetConstructor(args);
					_constructors[93] = typeof(ibex4.properties.generated.AlignmentBaselineProperty).GetConstructor(args);
					_constructors[94] = typeof(ibex4.properties.generated.BaselineShiftProperty).GetConstructor(args);
					_constructors[95] = typeof(ibex4.properties.generated.DisplayAlignProperty).GetConstructor(args);
					_constructors[96] = typeof(ibex4.properties.generated.DominantBaselineProperty).GetConstructor(args);
					_constructors[97] = typeof(ibex4.properties.generated.RelativeAlignProperty).GetConstructor(args);
					_constructors[98] = typeof(ibex4.properties.generated.BlockProgressionDimensionProperty).GetConstructor(args);
					_constructors[99] = typeof(ibex4.properties.generated.ContentHeightProperty).GetConstructor(args);
					_constructors[100] = typeof(ibex4.properties.generated.ContentWidthProperty).GetConstructor(args);
					_constructors[101] = typeof(ibex4.properties.generated.InlineProgressionDimensionProperty).GetConstructor(args);
					_constructors[102] = typeof(ibex4.properties.generated.ScalingProperty).GetConstructor(args);
					_constructors[103] = typeof(ibex4.properties.generated.ScalingMethodProperty).GetConstructor(args);
					_constructors[104] = typeof(ibex4.properties.generated.HyphenationKeepProperty).GetConstructor(args);
					_constructors[105] = typeof(ibex4.properties.generated.LastLineEndIndentProperty).GetConstructor(args);
					_constructors[106] = typeof(ibex4.properties.generated.LineHeightProperty).GetConstructor(args);
					_constructors[107] = typeof(ibex4.properties.generated.LineHeightShiftAdjustmentProperty).GetConstructor(args);
					_constructors[108] = typeof(ibex4.properties.generated.LineStackingStrategyProperty).GetConstructor(args);
					_constructors[109] = typeof(ibex4.properties.generated.LinefeedTreatmentProperty).GetConstructor(args);
					_constructors[110] = typeof(ibex4.properties.generated.WhiteSpaceTreatmentProperty).GetConstructor(args);
					_constructors[111] = typeof(ibex4.properties.generated.TextAlignProperty).GetConstructor(args);
					_constructors[112] = typeof(ibex4.properties.generated.TextAlignLastProperty).GetConstructor(args);
					// The slot index, not the type name, is what ties these two types to
					// names[113] and names[114].
					_constructors[113] = typeof(ibex4.properties.generated.Ibex_textAlignOnlyProperty).GetConstructor(args);
					_constructors[114] = typeof(ibex4.properties.generated.Ibex_textAlignFirstProperty).GetConstructor(args);
					_constructors[115] = typeof(ibex4.properties.generated.TextIndentProperty).GetConstructor(args);
					_constructors[116] = typeof(ibex4.properties.generated.WhiteSpaceCollapseProperty).GetConstructor(args);
					_constructors[117] = typeof(ibex4.properties.generated.WrapOptionProperty).GetConstructor(args);
					_constructors[118] = typeof(ibex4.properties.generated.CharacterProperty).GetConstructor(args);
					_constructors[119] = typeof(ibex4.properties.generated.LetterSpacingProperty).GetConstructor(args);
					_constructors[120] = typeof(ibex4.properties.generated.SuppressAtLineBreakProperty).GetConstructor(args);
					_constructors[121] = typeof(ibex4.properties.generated.TextDecorationUnderlineProperty).GetConstructor(args);
					_constructors[122] = typeof(ibex4.properties.generated.TextDecorationOverlineProperty).GetConstructor(args);
					_constructors[123] = typeof(ibex4.properties.generated.TextDecorationLineThroughProperty).GetConstructor(args);
					_constructors[124] = typeof(ibex4.properties.generated.TextShadowProperty).GetConstructor(args);
					_constructors[125] = typeof(ibex4.properties.generated.TextTransformProperty).GetConstructor(args);
					_constructors[126] = typeof(ibex4.properties.generated.TreatAsWordSpaceProperty).GetConstructor(args);
					_constructors[127] = typeof(ibex4.properties.generated.WordSpacingProperty).GetConstructor(args);
					_constructors[128] = typeof(ibex4.properties.generated.ColorProperty).GetConstructor(args);
					_constructors[129] = typeof(ibex4.properties.generated.ColorProfileNameProperty).GetConstructor(args);
					_constructors[130] = typeof(ibex4.properties.generated.RenderingIntentProperty).GetConstructor(args);
					_constructors[131] = typeof(ibex4.properties.generated.ClearProperty).GetConstructor(args);
					_constructors[132] = typeof(ibex4.properties.generated.FloatProperty).GetConstructor(args);
					_constructors[133] = typeof(ibex4.properties.generated.IntrusionDisplaceProperty).GetConstructor(args);
					_constructors[134] = typeof(ibex4.properties.generated.BreakAfterProperty).GetConstructor(args);
					_constructors[135] = typeof(ibex4.properties.generated.BreakBeforeProperty).GetConstructor(args);
					_constructors[136] = typeof(ibex4.properties.generated.KeepTogetherProperty).GetConstructor(args);
					_constructors[137] = typeof(ibex4.properties.generated.KeepWithNextProperty).GetConstructor(args);
					_constructors[138] = typeof(ibex4.properties.generated.KeepWithPreviousProperty).GetConstructor(args);
					_constructors[139] = typeof(ibex4.properties.generated.OrphansProperty).GetConstructor(args);
					_constructors[140] = typeof(ibex4.properties.generated.WidowsProperty).GetConstructor(args);
					_constructors[141] = typeof(ibex4.properties.generated.ClipProperty).GetConstructor(args);
					_constructors[142] = typeof(ibex4.properties.generated.OverflowProperty).GetConstructor(args);
					_constructors[143] = typeof(ibex4.properties.generated.ReferenceOrientationProperty).GetConstructor(args);
					_constructors[144] = typeof(ibex4.properties.generated.SpanProperty).GetConstructor(args);
					_constructors[145] = typeof(ibex4.properties.generated.LeaderAlignmentProperty).GetConstructor(args);
					_constructors[146] = typeof(ibex4.properties.generated.LeaderPatternProperty).GetConstructor(args);
					_constructors[147] = typeof(ibex4.properties.generated.LeaderPatternWidthProperty).GetConstructor(args);
					_constructors[148] = typeof(ibex4.properties.generated.LeaderLengthProperty).GetConstructor(args);
					_constructors[149] = typeof(ibex4.properties.generated.RuleStyleProperty).GetConstructor(args);
					_constructors[150] = typeof(ibex4.properties.generated.RuleThicknessProperty).GetConstructor(args);
					_constructors[151] = typeof(ibex4.properties.generated.ActiveStateProperty).GetConstructor(args);
					_constructors[152] = typeof(ibex4.properties.generated.AutoRestoreProperty).GetConstructor(args);
					_constructors[153] = typeof(ibex4.properties.generated.CaseNameProperty).GetConstructor(args);
					_constructors[154] = typeof(ibex4.properties.generated.CaseTitleProperty).GetConstructor(args);
					_constructors[155] = typeof(ibex4.properties.generated.DestinationPlacementOffsetProperty).GetConstructor(args);
					_constructors[156] = typeof(ibex4.properties.generated.ExternalDestinationProperty).GetConstructor(args);
					_constructors[157] = typeof(ibex4.properties.generated.InternalDestinationProperty).GetConstructor(args);
					_constructors[158] = typeof(ibex4.properties.generated.IndicateDestinationProperty).GetConstructor(args);
					_constructors[159] = typeof(ibex4.properties.generated.ShowDestinationProperty).GetConstructor(args);
					_constructors[160] = typeof(ibex4.properties.generated.StartingStateProperty).GetConstructor(args);
					_constructors[161] = typeof(ibex4.properties.generated.SwitchToProperty).GetConstructor(args);
					_constructors[162] = typeof(ibex4.properties.generated.TargetPresentationContextProperty).GetConstructor(args);
					_constructors[163] = typeof(ibex4.properties.generated.TargetProcessingContextProperty).GetConstructor(args);
					_constructors[164] = typeof(ibex4.properties.generated.TargetStylesheetProperty).GetConstructor(args);
					_constructors[165] = typeof(ibex4.properties.generated.MarkerClassNameProperty).GetConstructor(args);
					_constructors[166] = typeof(ibex4.properties.generated.RetrieveClassNameProperty).GetConstructor(args);
					_constructors[167] = typeof(ibex4.properties.generated.RetrievePositionProperty).GetConstructor(args);
					_constructors[168] = typeof(ibex4.properties.generated.RetrieveBoundaryProperty).GetConstructor(args);
					_constructors[169] = typeof(ibex4.properties.generated.RetrievePositionWithinTableProperty).GetConstructor(args);
					_constructors[170] = typeof(ibex4.properties.generated.RetrieveBoundaryWithinTableProperty).GetConstructor(args);
					_constructors[171] = typeof(ibex4.properties.generated.FormatProperty).GetConstructor(args);
					_constructors[172] = typeof(ibex4.properties.generated.GroupingSeparatorProperty).GetConstructor(args);
					_constructors[173] = typeof(ibex4.properties.generated.GroupingSizeProperty).GetConstructor(args);
					_constructors[174] = typeof(ibex4.properties.generated.LetterValueProperty).GetConstructor(args);
					_constructors[175] = typeof(ibex4.properties.generated.BlankOrNotBlankProperty).GetConstructor(args);
					_constructors[176] = typeof(ibex4.properties.generated.ColumnCountProperty).GetConstructor(args);
					_constructors[177] = typeof(ibex4.properties.generated.ColumnGapProperty).GetConstructor(args);
					_constructors[178] = typeof(ibex4.properties.generated.ExtentProperty).GetConstructor(args);
					_constructors[179] = typeof(ibex4.properties.generated.DistanceProperty).GetConstructor(args);
					_constructors[180] = typeof(ibex4.properties.generated.FlowNameProperty).GetConstructor(args);
					_constructors[181] = typeof(ibex4.properties.generated.ForcePageCountProperty).GetConstructor(args);
					_constructors[182] = typeof(ibex4.properties.generated.InitialPageNumberProperty).GetConstructor(args);
					_constructors[183] = typeof(ibex4.properties.generated.MasterNameProperty).GetConstructor(args);
					_constructors[184] = typeof(ibex4.properties.generated.MasterReferenceProperty).GetConstructor(args);
					_constructors[185] = typeof(ibex4.properties.generated.MaximumRepeatsProperty).GetConstructor(args);
					_constructors[186] = typeof(ibex4.properties.generated.MediaUsageProperty).GetConstructor(args);
					_constructors[187] = typeof(ibex4.properties.generated.OddOrEvenProperty).GetConstructor(args);
					_constructors[188] = typeof(ibex4.properties.generated.PageHeightProperty).GetConstructor(args);
					_constructors[189] = typeof(ibex4.properties.generated.PagePositionProperty).GetConstructor(args);
					_constructors[190] = typeof(ibex4.properties.generated.PageWidthProperty).GetConstructor(args);
					_constructors[191] = typeof(ibex4.properties.generated.PrecedenceProperty).GetConstructor(args);
					_constructors[192] = typeof(ibex4.properties.generated.RegionNameProperty).GetConstructor(args);
					_constructors[193] = typeof(ibex4.properties.generated.BorderAfterPrecedenceProperty).GetConstructor(args);
					_constructors[194] = typeof(ibex4.properties.generated.BorderBeforePrecedenceProperty).GetConstructor(args);
					_constructors[195] = typeof(ibex4.properties.generated.BorderCollapseProperty).GetConstructor(args);
					_constructors[196] = typeof(ibex4.properties.generated.BorderEndPrecedenceProperty).GetConstructor(args);
					_constructors[197] = typeof(ibex4.properties.generated.BorderSeparationProperty).GetConstructor(args);
					_constructors[198] = typeof(ibex4.properties.generated.BorderStartPrecedenceProperty).GetConstructor(args);
					_constructors[199] = typeof(ibex4.properties.generated.CaptionSideProperty).GetConstructor(args);
					_constructors[200] = typeof(ibex4.properties.generated.ColumnNumberProperty).GetConstructor(args);
					_constructors[201] = typeof(ibex4.properties.generated.ColumnWidthProperty).GetConstructor(args);
					_constructors[202] = typeof(ibex4.properties.generated.EmptyCellsProperty).GetConstructor(args);
					_constructors[203] = typeof(ibex4.properties.generated.EndsRowProperty).GetConstructor(args);
					_constructors[204] = typeof(ibex4.properties.generated.NumberColumnsRepeatedProperty).GetConstructor(args);
					_constructors[205] = typeof(ibex4.properties.generated.NumberColumnsSpannedProperty).GetConstructor(args);
					_constructors[206] = typeof(ibex4.properties.generated.StartsRowProperty).GetConstructor(args);
					_constructors[207] = typeof(ibex4.properties.generated.NumberRowsSpannedProperty).GetConstructor(args);
					_constructors[208] = typeof(ibex4.properties.generated.TableLayoutProperty).GetConstructor(args);
					_constructors[209] = typeof(ibex4.properties.generated.TableOmitFooterAtBreakProperty).GetConstructor(args);
					_constructors[210] = typeof(ibex4.properties.generated.TableOmitHeaderAtBreakProperty).GetConstructor(args);
					_constructors[211] = typeof(ibex4.properties.generated.DirectionProperty).GetConstructor(args);
					_constructors[212] = typeof(ibex4.properties.generated.GlyphOrientationHorizontalProperty).GetConstructor(args);
					_constructors[213] = typeof(ibex4.properties.generated.GlyphOrientationVerticalProperty).GetConstructor(args);
					_constructors[214] = typeof(ibex4.properties.generated.TextAltitudeProperty).GetConstructor(args);
					_constructors[215] = typeof(ibex4.properties.generated.TextDepthProperty).GetConstructor(args);
					_constructors[216] = typeof(ibex4.properties.generated.UnicodeBidiProperty).GetConstructor(args);
					_constructors[217] = typeof(ibex4.properties.generated.WritingModeProperty).GetConstructor(args);
					_constructors[218] = typeof(ibex4.properties.generated.ContentTypeProperty).GetConstructor(args);
					_constructors[219] = typeof(ibex4.properties.generated.IdProperty).GetConstructor(args);
					_constructors[220] = typeof(ibex4.properties.generated.ProvisionalLabelSeparationProperty).GetConstructor(args);
					_constructors[221] = typeof(ibex4.properties.generated.ProvisionalDistanceBetweenStartsProperty).GetConstructor(args);
					_constructors[222] = typeof(ibex4.properties.generated.RefIdProperty).GetConstructor(args);
					_constructors[223] = typeof(ibex4.properties.generated.ScoreSpacesProperty).GetConstructor(args);
					_constructors[224] = typeof(ibex4.properties.generated.SrcProperty).GetConstructor(args);
					_constructors[225] = typeof(ibex4.properties.generated.VisibilityProperty).GetConstructor(args);
					_constructors[226] = typeof(ibex4.properties.generated.ZIndexProperty).GetConstructor(args);
					_constructors[227] = typeof(ibex4.properties.generated.IndexClassProperty).GetConstructor(args);
					_constructors[228] = typeof(ibex4.properties.generated.IndexKeyProperty).GetConstructor(args);
					_constructors[229] = typeof(ibex4.properties.generated.RefIndexKeyProperty).GetConstructor(args);
					_constructors[230] = typeof(ibex4.properties.generated.PageNumberTreatmentProperty).GetConstructor(args);
					_constructors[231] = typeof(ibex4.properties.generated.MergePagesAcrossIndexKeyReferencesProperty).GetConstructor(args);
					_constructors[232] = typeof(ibex4.properties.generated.MergeSequentialPageNumbersProperty).GetConstructor(args);
					_constructors[233] = typeof(ibex4.properties.generated.MergeRangesAcrossIndexKeyReferencesProperty).GetConstructor(args);
					// Lookups jump from 233 to 256, just as registration does, so slots 234-255
					// stay null.
					_constructors[256] = typeof(ibex4.properties.generated.SpaceMinimumProperty).GetConstructor(args);
					_constructors[257] = typeof(ibex4.properties.generated.SpaceMaximumProperty).GetConstructor(args);
					_constructors[258] = typeof(ibex4.properties.generated.SpaceOptimumProperty).GetConstructor(args);
					_constructors[259] = typeof(ibex4.properties.generated.SpaceRetainProperty).GetConstructor(args);
					_constructors[260] = typeof(ibex4.properties.generated.SpacePrecedenceProperty).GetConstructor(args);
					_constructors[261] = typeof(ibex4.properties.generated.LengthConditionalConditionalityProperty).GetConstructor(args);
					_constructors[262] = typeof(ibex4.properties.generated.InlineProgressionDirectionProperty).GetConstructor(args);
					_constructors[263] = typeof(ibex4.properties.generated.BlockProgressionDirectionProperty).GetConstructor(args);
					// Slot 264 is the only one filled from the special namespace.
					// populateSharedProperties never calls makeSingleSharedInstance(264), so of
					// the two per-id tables filled by this class, only _constructors gets an entry
					// for 264.
					_constructors[264] = typeof(ibex4.properties.special.HyperlinknumberProperty).GetConstructor(args);
					_constructors[265] = typeof(ibex4.properties.generated.SubjectProperty).GetConstructor(args);
					_constructors[266] = typeof(ibex4.properties.generated.AuthorProperty).GetConstructor(args);
					_constructors[267] = typeof(ibex4.properties.generated.KeywordsProperty).GetConstructor(args);
					_constructors[268] = typeof(ibex4.properties.generated.TitleProperty).GetConstructor(args);
					_constructors[269] = typeof(ibex4.properties.generated.CreatorProperty).GetConstructor(args);
					_constructors[270] = typeof(ibex4.properties.generated.PageModeProperty).GetConstructor(args);
					_constructors[271] = typeof(ibex4.properties.generated.ProducerProperty).GetConstructor(args);
					_constructors[272] = typeof(ibex4.properties.generated.PrintScalingProperty).GetConstructor(args);
					_constructors[273] = typeof(ibex4.properties.generated.DpiProperty).GetConstructor(args);
					_constructors[274] = typeof(ibex4.properties.generated.DescriptionProperty).GetConstructor(args);
					_constructors[275] = typeof(ibex4.properties.generated.MimeTypeProperty).GetConstructor(args);
					_constructors[276] = typeof(ibex4.properties.generated.OpenProperty).GetConstructor(args);
					_constructors[277] = typeof(ibex4.properties.generated.KernProperty).GetConstructor(args);
					_constructors[278] = typeof(ibex4.properties.generated.CounterNameProperty).GetConstructor(args);
					_constructors[279] = typeof(ibex4.properties.generated.CounterPostIncrementProperty).GetConstructor(args);
					_constructors[280] = typeof(ibex4.properties.generated.CounterPreIncrementProperty).GetConstructor(args);
					_constructors[281] = typeof(ibex4.properties.generated.CounterInitialValueProperty).GetConstructor(args);
					// Lookups resume at 293. Ids 282-292 have names and nameToId keys but no
					// constructor entry, so code that creates properties through _constructors has
					// to handle a null slot for them.
					_constructors[293] = typeof(ibex4.properties.generated.RangeMinimumProperty).GetConstructor(args);
					_constructors[294] = typeof(ibex4.properties.generated.RangeMaximumProperty).GetConstructor(args);
					_constructors[295] = typeof(ibex4.properties.generated.RangeOptimumProperty).GetConstructor(args);
					_constructors[296] = typeof(ibex4.properties.generated.BsepBlockProgressionDirectionProperty).GetConstructor(args);
					_constructors[297] = typeof(ibex4.properties.generated.BsepInlineProgressionDirectionProperty).GetConstructor(args);
					_constructors[298] = typeof(ibex4.properties.generated.IbexWarningOnOverflowProperty).GetConstructor(args);
					_constructors[299] = typeof(ibex4.properties.generated.FlowMapNameProperty).GetConstructor(args);
					_constructors[300] = typeof(ibex4.properties.generated.FlowNameReferenceProperty).GetConstructor(args);
					_constructors[301] = typeof(ibex4.properties.generated.FlowMapReferenceProperty).GetConstructor(args);
					_constructors[302] = typeof(ibex4.properties.generated.RegionNameReferenceProperty).GetConstructor(args);
					_constructors[303] = typeof(ibex4.properties.generated.Ibex_bleedTopWidthProperty).GetConstructor(args);
					_constructors[304] = typeof(ibex4.properties.generated.Ibex_bleedLeftWidthProperty).GetConstructor(args);
					_constructors[305] = typeof(ibex4.properties.generated.Ibex_bleedBottomWidthProperty).GetConstructor(args);
					_constructors[306] = typeof(ibex4.properties.generated.Ibex_bleedRightWidthProperty).GetConstructor(args);
					// 307 is skipped because it is not registered, and its slot stays null.
					_constructors[308] = typeof(ibex4.properties.generated.Ibex_trimTopWidthProperty).GetConstructor(args);
					_constructors[309] = typeof(ibex4.properties.generated.Ibex_trimLeftWidthProperty).GetConstructor(args);
					_constructors[310] = typeof(ibex4.properties.generated.Ibex_trimBottomWidthProperty).GetConstructor(args);
					_constructors[311] = typeof(ibex4.properties.generated.Ibex_trimRightWidthProperty).GetConstructor(args);
					// 312 is skipped in the same way.
					_constructors[313] = typeof(ibex4.properties.generated.Ibex_overprintStrokingProperty).GetConstructor(args);
					_constructors[314] = typeof(ibex4.properties.generated.Ibex_overprintNonstrokingProperty).GetConstructor(args);
					_constructors[315] = typeof(ibex4.properties.generated.Ibex_overprintModeProperty).GetConstructor(args);
					_constructors[316] = typeof(ibex4.properties.generated.Ibex_radiusTopLeftProperty).GetConstructor(args);
					_constructors[317] = typeof(ibex4.properties.generated.Ibex_radiusTopRightProperty).GetConstructor(args);
					_constructors[318] = typeof(ibex4.properties.generated.Ibex_radiusBottomLeftProperty).GetConstructor(args);
					_constructors[319] = typeof(ibex4.properties.generated.Ibex_radiusBottomRightProperty).GetConstructor(args);
					_constructors[320] = typeof(ibex4.properties.generated.Ibex_keepWithBodyProperty).GetConstructor(args);
					_constructors[321] = typeof(ibex4.properties.generated.ChangeBarClassProperty).GetConstructor(args);
					_constructors[322] = typeof(ibex4.properties.generated.ChangeBarColorProperty).GetConstructor(args);
					_constructors[323] = typeof(ibex4.properties.generated.ChangeBarOffsetProperty).GetConstructor(args);
					_constructors[324] = typeof(ibex4.properties.generated.ChangeBarPlacementProperty).GetConstructor(args);
					_constructors[325] = typeof(ibex4.properties.generated.ChangeBarStyleProperty).GetConstructor(args);
					_constructors[326] = typeof(ibex4.properties.generated.ChangeBarWidthProperty).GetConstructor(args);
					_constructors[327] = typeof(ibex4.properties.generated.XmpUpdateCreationDateProperty).GetConstructor(args);
					_constructors[328] = typeof(ibex4.properties.generated.XmpUpdateModificationDateProperty).GetConstructor(args);
					_constructors[329] = typeof(ibex4.properties.generated.XmpUpdateProducerProperty).GetConstructor(args);
					_constructors[330] = typeof(ibex4.properties.generated.HideToolbarProperty).GetConstructor(args);
					_constructors[331] = typeof(ibex4.properties.generated.HideMenubarProperty).GetConstructor(args);
					_constructors[332] = typeof(ibex4.properties.generated.HideWindowUiProperty).GetConstructor(args);
					_constructors[333] = typeof(ibex4.properties.generated.FitWindowProperty).GetConstructor(args);
					_constructors[334] = typeof(ibex4.properties.generated.CenterWindowProperty).GetConstructor(args);
					_constructors[335] = typeof(ibex4.properties.generated.DisplayDocTitleProperty).GetConstructor(args);
					_constructors[336] = typeof(ibex4.properties.generated.SubsampleThresholdProperty).GetConstructor(args);
					_constructors[337] = typeof(ibex4.properties.generated.SubsampleSampleSizeProperty).GetConstructor(args);
					_constructors[338] = typeof(ibex4.properties.generated.NameProperty).GetConstructor(args);
					_constructors[339] = typeof(ibex4.properties.generated.ValueProperty).GetConstructor(args);
					_constructors[340] = typeof(ibex4.properties.generated.BorderTypeProperty).GetConstructor(args);
					_constructors[341] = typeof(ibex4.properties.generated.MarginaliaDestinationAreaProperty).GetConstructor(args);
					// 342 is skipped, and lookups resume at 343.
					_constructors[343] = typeof(ibex4.properties.generated.BorderBeforeBreakProperty).GetConstructor(args);
					_constructors[344] = typeof(ibex4.properties.generated.BorderAfterBreakProperty).GetConstructor(args);
					_constructors[345] = typeof(ibex4.properties.generated.BorderStartBreakProperty).GetConstructor(args);
					_constructors[346] = typeof(ibex4.properties.generated.BorderEndBreakProperty).GetConstructor(args);
					_constructors[347] = typeof(ibex4.properties.generated.Ibex_altProperty).GetConstructor(args);
					_constructors[348] = typeof(ibex4.properties.generated.Ibex_abbrevProperty).GetConstructor(args);
					_constructors[349] = typeof(ibex4.properties.generated.Xml_langProperty).GetConstructor(args);
					// The last lookup fills slot 350, the highest valid index for an array of
					// length 351.
					_constructors[350] = typeof(ibex4.properties.generated.IgnoreRoleAttributesProperty).GetConstructor(args);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Supplies the shared instance for one id. populateSharedProperties calls it once per
		/// visited id and treats a null return as no instance: it stores null and skips
		/// setReadOnly. From that caller the id is always a registered one, never 0 or an id in one
		/// of the unregistered gaps. Since the shared and cached flags are not checked before the
		/// call, an override that should return null for some ids has to decide that itself.
		/// </summary>
		public abstract Property makeSingleSharedInstance(int id);

		/// <summary>
		/// Visits ids in ascending order: 1-233, 256-263, 265-281, 293-306, 308-311, 313-341 and
		/// 343-350. That is the same set that gets constructor lookups, minus 264. For each id it
		/// stores whatever the override returns and calls setReadOnly(true) only on a non-null
		/// result. The constructor does not call this method, so _sharedProperties stays all null
		/// until it is run, and the override then runs on a fully constructed subclass instance.
		/// Calling it again replaces every visited slot with a fresh result.
		/// </summary>
		public void populateSharedProperties() {
			// The pattern repeats for every visited id: assign first, then null-check the stored
			// slot. For example, if the override returns null for 1 and an instance for 2, slot 1
			// stays null and only the instance in slot 2 gets setReadOnly(true).
			_sharedProperties[1] = makeSingleSharedInstance(1);
			if (_sharedProperties[1] != null) {
				_sharedProperties[1].setReadOnly(true);
			}
			_sharedProperties[2] = makeSingleSharedInstance(2);
			if (_sharedProperties[2] != null) {
				_sharedProperties[2].setReadOnly(true);
			}
			_sharedProperties[3] = makeSingleSharedInstance(3);
			if (_sharedProperties[3] != null) {
				_sharedProperties[3].setReadOnly(true);
			}
			_sharedProperties[4] = makeSingleSharedInstance(4);
			if (_sharedProperties[4] != null) {
				_sharedProperties[4].setReadOnly(true);
			}
			_sharedProperties[5] = makeSingleSharedInstance(5);
			if (_sharedProperties[5] != null) {
				_sharedProperties[5].setReadOnly(true);
			}
			_sharedProperties[6] = makeSingleSharedInstance(6);
			if (_sharedProperties[6] != null) {
				_sharedProperties[6].setReadOnly(true);
			}
			_sharedProperties[7] = makeSingleSharedInstance(7);
			if (_sharedProperties[7] != null) {
				_sharedProperties[7].setReadOnly(true);
			}
			// The flagless ids 8-25 are requested too. Since shared[8] is false and is not
			// checked, whether these come back null depends only on the override.
			_sharedProperties[8] = makeSingleSharedInstance(8);
			if (_sharedProperties[8] != null) {
				_sharedProperties[8].setReadOnly(true);
			}
			_sharedProperties[9] = makeSingleSharedInstance(9);
			if (_sharedProperties[9] != null) {
				_sharedProperties[9].setReadOnly(true);
			}
			_sharedProperties[10] = makeSingleSharedInstance(10);
			if (_sharedProperties[10] != null) {
				_sharedProperties[10].setReadOnly(true);
			}
			_sharedProperties[11] = makeSingleSharedInstance(11);
			if (_sharedProperties[11] != null) {
				_sharedProperties[11].setReadOnly(true);
			}
			_sharedProperties[12] = makeSingleSharedInstance(12);
			if (_sharedProperties[12] != null) {
				_sharedProperties[12].setReadOnly(true);
			}
			_sharedProperties[13] = makeSingleSharedInstance(13);
			if (_sharedProperties[13] != null) {
				_sharedProperties[13].setReadOnly(true);
			}
			_sharedProperties[14] = makeSingleSharedInstance(14);
			if (_sharedProperties[14] != null) {
				_sharedProperties[14].setReadOnly(true);
			}
			_sharedProperties[15] = makeSingleSharedInstance(15);
			if (_sharedProperties[15] != null) {
				_sharedProperties[15].setReadOnly(true);
			}
			_sharedProperties[16] = makeSingleSharedInstance(16);
			if (_sharedProperties[16] != null) {
				_sharedProperties[16].setReadOnly(true);
			}
			_sharedProperties[17] = makeSingleSharedInstance(17);
			if (_sharedProperties[17] != null) {
				_sharedProperties[17].setReadOnly(true);
			}
			_sharedProperties[18] = makeSingleSharedInstance(18);
			if (_sharedProperties[18] != null) {
				_sharedProperties[18].setReadOnly(true);
			}
			_sharedProperties[19] = makeSingleSharedInstance(19);
			if (_sharedProperties[19] != null) {
				_sharedProperties[19].setReadOnly(true);
			}
			_sharedProperties[20] = makeSingleSharedInstance(20);
			if (_sharedProperties[20] != null) {
				_sharedProperties[20].setReadOnly(true);
			}
			_sharedProperties[21] = makeSingleSharedInstance(21);
			if (_sharedProperties[21] != null) {
				_sharedProperties[21].setReadOnly(true);
			}
			_sharedProperties[22] = makeSingleSharedInstance(22);
			if (_sharedProperties[22] != null) {
				_sharedProperties[22].setReadOnly(true);
			}
			_sharedProperties[23] = makeSingleSharedInstance(23);
			if (_sharedProperties[23] != null) {
				_sharedProperties[23].setReadOnly(true);
			}
			_sharedProperties[24] = makeSingleSharedInstance(24);
			if (_sharedProperties[24] != null) {
				_sharedProperties[24].setReadOnly(true);
			}
			_sharedProperties[25] = makeSingleSharedInstance(25);
			if (_sharedProperties[25] != null) {
				_sharedProperties[25].setReadOnly(true);
			}
			// Background ids 26-31 are requested one by one like the rest. background-attachment
			// (26) being uncached makes no difference to this call.
			_sharedProperties[26] = makeSingleSharedInstance(26);
			if (_sharedProperties[26] != null) {
				_sharedProperties[26].setReadOnly(true);
			}
			_sharedProperties[27] = makeSingleSharedInstance(27);
			if (_sharedProperties[27] != null) {
				_sharedProperties[27].setReadOnly(true);
			}
			_sharedProperties[28] = makeSingleSharedInstance(28);
			if (_sharedProperties[28] != null) {
				_sharedProperties[28].setReadOnly(true);
			}
			_sharedProperties[29] = makeSingleSharedInstance(29);
			if (_sharedProperties[29] != null) {
				_sharedProperties[29].setReadOnly(true);
			}
			_sharedProperties[30] = makeSingleSharedInstance(30);
			if (_sharedProperties[30] != null) {
				_sharedProperties[30].setReadOnly(true);
			}
			_sharedProperties[31] = makeSingleSharedInstance(31);
			if (_sharedProperties[31] != null) {
				_sharedProperties[31].setReadOnly(true);
			}
			// Each relative id 32-43 gets its own request. Nothing here links slot 38 to slot 50
			// or 53, so the lrtb and rltb mappings play no part in which instances exist.
			_sharedProperties[32] = makeSingleSharedInstance(32);
			if (_sharedProperties[32] != null) {
				_sharedProperties[32].setReadOnly(true);
			}
			_sharedProperties[33] = makeSingleSharedInstance(33);
			if (_sharedProperties[33] != null) {
				_sharedProperties[33].setReadOnly(true);
			}
			_sharedProperties[34] = makeSingleSharedInstance(34);
			if (_sharedProperties[34] != null) {
				_sharedProperties[34].setReadOnly(true);
			}
			_sharedProperties[35] = makeSingleSharedInstance(35);
			if (_sharedProperties[35] != null) {
				_sharedProperties[35].setReadOnly(true);
			}
			_sharedProperties[36] = makeSingleSharedInstance(36);
			if (_sharedProperties[36] != null) {
				_sharedProperties[36].setReadOnly(true);
			}
			_sharedProperties[37] = makeSingleSharedInstance(37);
			if (_sharedProperties[37] != null) {
				_sharedProperties[37].setReadOnly(true);
			}
			_sharedProperties[38] = makeSingleSharedInstance(38);
			if (_sharedProperties[38] != null) {
				_sharedProperties[38].setReadOnly(true);
			}
			_sharedProperties[39] = makeSingleSharedInstance(39);
			if (_sharedProperties[39] != null) {
				_sharedProperties[39].setReadOnly(true);
			}
			_sharedProperties[40] = makeSingleSharedInstance(40);
			if (_sharedProperties[40] != null) {
				_sharedProperties[40].setReadOnly(true);
			}
			_sharedProperties[41] = makeSingleSharedInstance(41);
			if (_sharedProperties[41] != null) {
				_sharedProperties[41].setReadOnly(true);
			}
			_sharedProperties[42] = makeSingleSharedInstance(42);
			if (_sharedProperties[42] != null) {
				_sharedProperties[42].setReadOnly(true);
			}
			_sharedProperties[43] = makeSingleSharedInstance(43);
			if (_sharedProperties[43] != null) {
				_sharedProperties[43].setReadOnly(true);
			}
			// The absolute border ids 44-55, which are the lrtb and rltb targets, follow in their
			// own slots.
			_sharedProperties[44] = makeSingleSharedInstance(44);
			if (_sharedProperties[44] != null) {
				_sharedProperties[44].setReadOnly(true);
			}
			_sharedProperties[45] = makeSingleSharedInstance(45);
			if (_sharedProperties[45] != null) {
				_sharedProperties[45].setReadOnly(true);
			}
			_sharedProperties[46] = makeSingleSharedInstance(46);
			if (_sharedProperties[46] != null) {
				_sharedProperties[46].setReadOnly(true);
			}
			_sharedProperties[47] = makeSingleSharedInstance(47);
			if (_sharedProperties[47] != null) {
				_sharedProperties[47].setReadOnly(true);
			}
			_sharedProperties[48] = makeSingleSharedInstance(48);
			if (_sharedProperties[48] != null) {
				_sharedProperties[48].setReadOnly(true);
			}
			_sharedProperties[49] = makeSingleSharedInstance(49);
			if (_sharedProperties[49] != null) {
				_sharedProperties[49].setReadOnly(true);
			}
			_sharedProperties[50] = makeSingleSharedInstance(50);
			if (_sharedProperties[50] != null) {
				_sharedProperties[50].setReadOnly(true);
			}
			_sharedProperties[51] = makeSingleSharedInstance(51);
			if (_sharedProperties[51] != null) {
				_sharedProperties[51].setReadOnly(true);
			}
			_sharedProperties[52] = makeSingleSharedInstance(52);
			if (_sharedProperties[52] != null) {
				_sharedProperties[52].setReadOnly(true);
			}
			_sharedProperties[53] = makeSingleSharedInstance(53);
			if (_sharedProperties[53] != null) {
				_sharedProperties[53].setReadOnly(true);
			}
			_sharedProperties[54] = makeSingleSharedInstance(54);
			if (_sharedProperties[54] != null) {
				_sharedProperties[54].setReadOnly(true);
			}
			_sharedProperties[55] = makeSingleSharedInstance(55);
			if (_sharedProperties[55] != null) {
				_sharedProperties[55].setReadOnly(true);
			}
			_sharedProperties[56] = makeSingleSharedInstance(56);
			if (_sharedProperties[56] != null) {
				_sharedProperties[56].setReadOnly(true);
			}
			_sharedProperties[57] = makeSingleSharedInstance(57);
			if (_sharedProperties[57] != null) {
				_sharedProperties[57].setReadOnly(true);
			}
			_sharedProperties[58] = makeSingleSharedInstance(58);
			if (_sharedProperties[58] != null) {
				_sharedProperties[58].setReadOnly(true);
			}
			_sharedProperties[59] = makeSingleSharedInstance(59);
			if (_sharedProperties[59] != null) {
				_sharedProperties[59].setReadOnly(true);
			}
			_sharedProperties[60] = makeSingleSharedInstance(60);
			if (_sharedProperties[60] != null) {
				_sharedProperties[60].setReadOnly(true);
			}
			_sharedProperties[61] = makeSingleSharedInstance(61);
			if (_sharedProperties[61] != null) {
				_sharedProperties[61].setReadOnly(true);
			}
			_sharedProperties[62] = makeSingleSharedInstance(62);
			if (_sharedProperties[62] != null) {
				_sharedProperties[62].setReadOnly(true);
			}
			_sharedProperties[63] = makeSingleSharedInstance(63);
			if (_sharedProperties[63] != null) {
				_sharedProperties[63].setReadOnly(true);
			}
			// A subclass reading the shared font-family instance by name goes through two tables:
			// nameToId["font-family"] gives 64, and _sharedProperties[64] is whatever this call
			// stored.
			_sharedProperties[64] = makeSingleSharedInstance(64);
			if (_sharedProperties[64] != null) {
				_sharedProperties[64].setReadOnly(true);
			}
			_sharedProperties[65] = makeSingleSharedInstance(65);
			if (_sharedProperties[65] != null) {
				_sharedProperties[65].setReadOnly(true);
			}
			_sharedProperties[66] = makeSingleSharedInstance(66);
			if (_sharedProperties[66] != null) {
				_sharedProperties[66].setReadOnly(true);
			}
			_sharedProperties[67] = makeSingleSharedInstance(67);
			if (_sharedProperties[67] != null) {
				_sharedProperties[67].setReadOnly(true);
			}
			_sharedProperties[68] = makeSingleSharedInstance(68);
			if (_sharedProperties[68] != null) {
				_sharedProperties[68].setReadOnly(true);
			}
			_sharedProperties[69] = makeSingleSharedInstance(69);
			if (_sharedProperties[69] != null) {
				_sharedProperties[69].setReadOnly(true);
			}
			_sharedProperties[70] = makeSingleSharedInstance(70);
			if (_sharedProperties[70] != null) {
				_sharedProperties[70].setReadOnly(true);
			}
			_sharedProperties[71] = makeSingleSharedInstance(71);
			if (_sharedProperties[71] != null) {
				_sharedProperties[71].setReadOnly(true);
			}
			_sharedProperties[72] = makeSingleSharedInstance(72);
			if (_sharedProperties[72] != null) {
				_sharedProperties[72].setReadOnly(true);
			}
			_sharedProperties[73] = makeSingleSharedInstance(73);
			if (_sharedProperties[73] != null) {
				_sharedProperties[73].setReadOnly(true);
			}
			_sharedProperties[74] = makeSingleSharedInstance(74);
			if (_sharedProperties[74] != null) {
				_sharedProperties[74].setReadOnly(true);
			}
			_sharedProperties[75] = makeSingleSharedInstance(75);
			if (_sharedProperties[75] != null) {
				_sharedProperties[75].setReadOnly(true);
			}
			_sharedProperties[76] = makeSingleSharedInstance(76);
			if (_sharedProperties[76] != null) {
				_sharedProperties[76].setReadOnly(true);
			}
			_sharedProperties[77] = makeSingleSharedInstance(77);
			if (_sharedProperties[77] != null) {
				_sharedProperties[77].setReadOnly(true);
			}
			_sharedProperties[78] = makeSingleSharedInstance(78);
			if (_sharedProperties[78] != null) {
				_sharedProperties[78].setReadOnly(true);
			}
			_sharedProperties[79] = makeSingleSharedInstance(79);
			if (_sharedProperties[79] != null) {
				_sharedProperties[79].setReadOnly(true);
			}
			_sharedProperties[80] = makeSingleSharedInstance(80);
			if (_sharedProperties[80] != null) {
				_sharedProperties[80].setReadOnly(true);
			}
			_sharedProperties[81] = makeSingleSharedInstance(81);
			if (_sharedProperties[81] != null) {
				_sharedProperties[81].setReadOnly(true);
			}
			_sharedProperties[82] = makeSingleSharedInstance(82);
			if (_sharedProperties[82] != null) {
				_sharedProperties[82].setReadOnly(true);
			}
			_sharedProperties[83] = makeSingleSharedInstance(83);
			if (_sharedProperties[83] != null) {
				_sharedProperties[83].setReadOnly(true);
			}
			_sharedProperties[84] = makeSingleSharedInstance(84);
			if (_sharedProperties[84] != null) {
				_sharedProperties[84].setReadOnly(true);
			}
			_sharedProperties[85] = makeSingleSharedInstance(85);
			if (_sharedProperties[85] != null) {
				_sharedProperties[85].setReadOnly(true);
			}
			_sharedProperties[86] = makeSingleSharedInstance(86);
			if (_sharedProperties[86] != null) {
				_sharedProperties[86].setReadOnly(true);
			}
			_sharedProperties[87] = makeSingleSharedInstance(87);
			if (_sharedProperties[87] != null) {
				_sharedProperties[87].setReadOnly(true);
			}
			_sharedProperties[88] = makeSingleSharedInstance(88);
			if (_sharedProperties[88] != null) {
				_sharedProperties[88].setReadOnly(true);
			}
			_sharedProperties[89] = makeSingleSharedInstance(89);
			if (_sharedProperties[89] != null) {
				_sharedProperties[89].setReadOnly(true);
			}
			_sharedProperties[90] = makeSingleSharedInstance(90);
			if (_sharedProperties[90] != null) {
				_sharedProperties[90].setReadOnly(true);
			}
			_sharedProperties[91] = makeSingleSharedInstance(91);
			if (_sharedProperties[91] != null) {
				_sharedProperties[91].setReadOnly(true);
			}
			_sharedProperties[92] = makeSingleSharedInstance(92);
			if (_sharedProperties[92] != null) {
				_sharedProperties[92].setReadOnly(true);
			}
			_sharedProperties[93] = makeSingleSharedInstance(93);
			if (_sharedProperties[93] != null) {
				_sharedProperties[93].setReadOnly(true);
			}
			_sharedProperties[94] = makeSingleSharedInstance(94);
			if (_sharedProperties[94] != null) {
				_sharedProperties[94].setReadOnly(true);
			}
			_sharedProperties[95] = makeSingleSharedInstance(95);
			if (_sharedProperties[95] != null) {
				_sharedProperties[95].setReadOnly(true);
			}
			_sharedProperties[96] = makeSingleSharedInstance(96);
			if (_sharedProperties[96] != null) {
				_sharedProperties[96].setReadOnly(true);
			}
			_sharedProperties[97] = makeSingleSharedInstance(97);
			if (_sharedProperties[97] != null) {
				_sharedProperties[97].setReadOnly(true);
			}
			_sharedProperties[98] = makeSingleSharedInstance(98);
			if (_sharedProperties[98] != null) {
				_sharedProperties[98].setReadOnly(true);
			}
			_sharedProperties[99] = makeSingleSharedInstance(99);
			if (_sharedProperties[99] != null) {
				_sharedProperties[99].setReadOnly(true);
			}
			_sharedProperties[100] = makeSingleSharedInstance(100);
			if (_sharedProperties[100] != null) {
				_sharedProperties[100].setReadOnly(true);
			}
			_sharedProperties[101] = makeSingleSharedInstance(101);
			if (_sharedProperties[101] != null) {
				_sharedProperties[101].setReadOnly(true);
			}
			_sharedProperties[102] = makeSingleSharedInstance(102);
			if (_sharedProperties[102] != null) {
				_sharedProperties[102].setReadOnly(true);
			}
			_sharedProperties[103] = makeSingleSharedInstance(103);
			if (_sharedProperties[103] != null) {
				_sharedProperties[103].setReadOnly(true);
			}
			_sharedProperties[104] = makeSingleSharedInstance(104);
			if (_sharedProperties[104] != null) {
				_sharedProperties[104].setReadOnly(true);
			}
			_sharedProperties[105] = makeSingleSharedInstance(105);
			if (_sharedProperties[105] != null) {
				_sharedProperties[105].setReadOnly(true);
			}
			_sharedProperties[106] = makeSingleSharedInstance(106);
			if (_sharedProperties[106] != null) {
				_sharedProperties[106].setReadOnly(true);
			}
			_sharedProperties[107] = makeSingleSharedInstance(107);
			if (_sharedProperties[107] != null) {
				_sharedProperties[107].setReadOnly(true);
			}
			_sharedProperties[108] = makeSingleSharedInstance(108);
			if (_sharedProperties[108] != null) {
				_sharedProperties[108].setReadOnly(true);
			}
			_sharedProperties[109] = makeSingleSharedInstance(109);
			if (_sharedProperties[109] != null) {
				_sharedProperties[109].setReadOnly(true);
			}
			_sharedProperties[110] = makeSingleSharedInstance(110);
			if (_sharedProperties[110] != null) {
				_sharedProperties[110].setReadOnly(true);
			}
			_sharedProperties[111] = makeSingleSharedInstance(111);
			if (_sharedProperties[111] != null) {
				_sharedProperties[111].setReadOnly(true);
			}
			_sharedProperties[112] = makeSingleSharedInstance(112);
			if (_sharedProperties[112] != null) {
				_sharedProperties[112].setReadOnly(true);
			}
			_sharedProperties[113] = makeSingleSharedInstance(113);
			if (_sharedProperties[113] != null) {
				_sharedProperties[113].setReadOnly(true);
			}
			_sharedProperties[114] = makeSingleSharedInstance(114);
			if (_sharedProperties[114] != null) {
				_sharedProperties[114].setReadOnly(true);
			}
			_sharedProperties[115] = makeSingleSharedInstance(115);
			if (_sharedProperties[115] != null) {
				_sharedProperties[115].setReadOnly(true);
			}
			_sharedProperties[116] = makeSingleSharedInstance(116);
			if (_sharedProperties[116] != null) {
				_sharedProperties[116].setReadOnly(true);
			}
			_sharedProperties[117] = makeSingleSharedInstance(117);
			if (_sharedProperties[117] != null) {
				_sharedProperties[117].setReadOnly(true);
			}
			_sharedProperties[118] = makeSingleSharedInstance(118);
			if (_sharedProperties[118] != null) {
				_sharedProperties[118].setReadOnly(true);
			}
			_sharedProperties[119] = makeSingleSharedInstance(119);
			if (_sharedProperties[119] != null) {
				_sharedProperties[119].setReadOnly(true);
			}
			_sharedProperties[120] = makeSingleSharedInstance(120);
			if (_sharedProperties[120] != null) {
				_sharedProperties[120].setReadOnly(true);
			}
			_sharedProperties[121] = makeSingleSharedInstance(121);
			if (_sharedProperties[121] != null) {
				_sharedProperties[121].setReadOnly(true);
			}
			_sharedProperties[122] = makeSingleSharedInstance(122);
			if (_sharedProperties[122] != null) {
				_sharedProperties[122].setReadOnly(true);
			}
			_sharedProperties[123] = makeSingleSharedInstance(123);
			if (_sharedProperties[123] != null) {
				_sharedProperties[123].setReadOnly(true);
			}
			_sharedProperties[124] = makeSingleSharedInstance(124);
			if (_sharedProperties[124] != null) {
				_sharedProperties[124].setReadOnly(true);
			}
			_sharedProperties[125] = makeSingleSharedInstance(125);
			if (_sharedProperties[125] != null) {
				_sharedProperties[125].setReadOnly(true);
			}
			_sharedProperties[126] = makeSingleSharedInstance(126);
			if (_sharedProperties[126] != null) {
				_sharedProperties[126].setReadOnly(true);
			}
			_sharedProperties[127] = makeSingleSharedInstance(127);
			if (_sharedProperties[127] != null) {
				_sharedProperties[127].setReadOnly(true);
			}
			_sharedProperties[128] = makeSingleSharedInstance(128);
			if (_sharedProperties[128] != null) {
				_sharedProperties[128].setReadOnly(true);
			}
			_sharedProperties[129] = makeSingleSharedInstance(129);
			if (_sharedProperties[129] != null) {
				_sharedProperties[129].setReadOnly(true);
			}
			_sharedProperties[130] = makeSingleSharedInstance(130);
			if (_sharedProperties[130] != null) {
				_sharedProperties[130].setReadOnly(true);
			}
			_sharedProperties[131] = makeSingleSharedInstance(131);
			if (_sharedProperties[131] != null) {
				_sharedProperties[131].setReadOnly(true);
			}
			_sharedProperties[132] = makeSingleSharedInstance(132);
			if (_sharedProperties[132] != null) {
				_sharedProperties[132].setReadOnly(true);
			}
			_sharedProperties[133] = makeSingleSharedInstance(133);
			if (_sharedProperties[133] != null) {
				_sharedProperties[133].setReadOnly(true);
			}
			_sharedProperties[134] = makeSingleSharedInstance(134);
			if (_sharedProperties[134] != null) {
				_sharedProperties[134].setReadOnly(true);
			}
			_sharedProperties[135] = makeSingleSharedInstance(135);
			if (_sharedProperties[135] != null) {
				_sharedProperties[135].setReadOnly(true);
			}
			_sharedProperties[136] = makeSingleSharedInstance(136);
			if (_sharedProperties[136] != null) {
				_sharedProperties[136].setReadOnly(true);
			}
			_sharedProperties[137] = makeSingleSharedInstance(137);
			if (_sharedProperties[137] != null) {
				_sharedProperties[137].setReadOnly(true);
			}
			_sharedProperties[138] = makeSingleSharedInstance(138);
			if (_sharedProperties[138] != null) {
				_sharedProperties[138].setReadOnly(true);
			}
			_sharedProperties[139] = makeSingleSharedInstance(139);
			if (_sharedProperties[139] != null) {
				_sharedProperties[139].setReadOnly(true);
			}
			_sharedProperties[140] = makeSingleSharedInstance(140);
			if (_sharedProperties[140] != null) {
				_sharedProperties[140].setReadOnly(true);
			}
			_sharedProperties[141] = makeSingleSharedInstance(141);
			if (_sharedProperties[141] != null) {
				_sharedProperties[141].setReadOnly(true);
			}
			_sharedProperties[142] = makeSingleSharedInstance(142);
			if (_sharedProperties[142] != null) {
				_sharedProperties[142].setReadOnly(true);
			}
			_sharedProperties[143] = makeSingleSharedInstance(143);
			if (_sharedProperties[143] != null) {
				_sharedProperties[143].setReadOnly(true);
			}
			_sharedProperties[144] = makeSingleSharedInstance(144);
			if (_sharedProperties[144] != null) {
				_sharedProperties[144].setReadOnly(true);
			}
			_sharedProperties[145] = makeSingleSharedInstance(145);
			if (_sharedProperties[145] != null) {
				_sharedProperties[145].setReadOnly(true);
			}
			_sharedProperties[146] = makeSingleSharedInstance(146);
			if (_sharedProperties[146] != null) {
				_sharedProperties[146].setReadOnly(true);
			}
			_sharedProperties[147] = makeSingleSharedInstance(147);
			if (_sharedProperties[147] != null) {
				_sharedProperties[147].setReadOnly(true);
			}
			_sharedProperties[148] = makeSingleSharedInstance(148);
			if (_sharedProperties[148] != null) {
				_sharedProperties[148].setReadOnly(true);
			}
			_sharedProperties[149] = makeSingleSharedInstance(149);
			if (_sharedProperties[149] != null) {
				_sharedProperties[149].setReadOnly(true);
			}
			_sharedProperties[150] = makeSingleSharedInstance(150);
			if (_sharedProperties[150] != null) {
				_sharedProperties[150].setReadOnly(true);
			}
			_sharedProperties[151] = makeSingleSharedInstance(151);
			if (_sharedProperties[151] != null) {
				_sharedProperties[151].setReadOnly(true);
			}
			_sharedProperties[152] = makeSingleSharedInstance(152);
			if (_sharedProperties[152] != null) {
				_sharedProperties[152].setReadOnly(true);
			}
			_sharedProperties[153] = makeSingleSharedInstance(153);
			if (_sharedProperties[153] != null) {
				_sharedProperties[153].setReadOnly(true);
			}
			_sharedProperties[154] = makeSingleSharedInstance(154);
			if (_sharedProperties[154] != null) {
				_sharedProperties[154].setReadOnly(true);
			}
			_sharedProperties[155] = makeSingleSharedInstance(155);
			if (_sharedProperties[155] != null) {
				_sharedProperties[155].setReadOnly(true);
			}
			// The two destination ids, 156 and 157, are requested like any other.
			// appendEvenIfNotInherited is not read here.
			_sharedProperties[156] = makeSingleSharedInstance(156);
			if (_sharedProperties[156] != null) {
				_sharedProperties[156].setReadOnly(true);
			}
			_sharedProperties[157] = makeSingleSharedInstance(157);
			if (_sharedProperties[157] != null) {
				_sharedProperties[157].setReadOnly(true);
			}
			_sharedProperties[158] = makeSingleSharedInstance(158);
			if (_sharedProperties[158] != null) {
				_sharedProperties[158].setReadOnly(true);
			}
			_sharedProperties[159] = makeSingleSharedInstance(159);
			if (_sharedProperties[159] != null) {
				_sharedProperties[159].setReadOnly(true);
			}
			_sharedProperties[160] = makeSingleSharedInstance(160);
			if (_sharedProperties[160] != null) {
				_sharedProperties[160].setReadOnly(true);
			}
			_sharedProperties[161] = makeSingleSharedInstance(161);
			if (_sharedProperties[161] != null) {
				_sharedProperties[161].setReadOnly(true);
			}
			_sharedProperties[162] = makeSingleSharedInstance(162);
			if (_sharedProperties[162] != null) {
				_sharedProperties[162].setReadOnly(true);
			}
			_sharedProperties[163] = makeSingleSharedInstance(163);
			if (_sharedProperties[163] != null) {
				_sharedProperties[163].setReadOnly(true);
			}
			_sharedProperties[164] = makeSingleSharedInstance(164);
			if (_sharedProperties[164] != null) {
				_sharedProperties[164].setReadOnly(true);
			}
			_sharedProperties[165] = makeSingleSharedInstance(165);
			if (_sharedProperties[165] != null) {
				_sharedProperties[165].setReadOnly(true);
			}
			_sharedProperties[166] = makeSingleSharedInstance(166);
			if (_sharedProperties[166] != null) {
				_sharedProperties[166].setReadOnly(true);
			}
			_sharedProperties[167] = makeSingleSharedInstance(167);
			if (_sharedProperties[167] != null) {
				_sharedProperties[167].setReadOnly(true);
			}
			_sharedProperties[168] = makeSingleSharedInstance(168);
			if (_sharedProperties[168] != null) {
				_sharedProperties[168].setReadOnly(true);
			}
			_sharedProperties[169] = makeSingleSharedInstance(169);
			if (_sharedProperties[169] != null) {
				_sharedProperties[169].setReadOnly(true);
			}
			_sharedProperties[170] = makeSingleSharedInstance(170);
			if (_sharedProperties[170] != null) {
				_sharedProperties[170].setReadOnly(true);
			}
			_sharedProperties[171] = makeSingleSharedInstance(171);
			if (_sharedProperties[171] != null) {
				_sharedProperties[171].setReadOnly(true);
			}
			_sharedProperties[172] = makeSingleSharedInstance(172);
			if (_sharedProperties[172] != null) {
				_sharedProperties[172].setReadOnly(true);
			}
			_sharedProperties[173] = makeSingleSharedInstance(173);
			if (_sharedProperties[173] != null) {
				_sharedProperties[173].setReadOnly(true);
			}
			_sharedProperties[174] = makeSingleSharedInstance(174);
			if (_sharedProperties[174] != null) {
				_sharedProperties[174].setReadOnly(true);
			}
			_sharedProperties[175] = makeSingleSharedInstance(175);
			if (_sharedProperties[175] != null) {
				_sharedProperties[175].setReadOnly(true);
			}
			_sharedProperties[176] = makeSingleSharedInstance(176);
			if (_sharedProperties[176] != null) {
				_sharedProperties[176].setReadOnly(true);
			}
			_sharedProperties[177] = makeSingleSharedInstance(177);
			if (_sharedProperties[177] != null) {
				_sharedProperties[177].setReadOnly(true);
			}
			_sharedProperties[178] = makeSingleSharedInstance(178);
			if (_sharedProperties[178] != null) {
				_sharedProperties[178].setReadOnly(true);
			}
			_sharedProperties[179] = makeSingleSharedInstance(179);
			if (_sharedProperties[179] != null) {
				_sharedProperties[179].setReadOnly(true);
			}
			_sharedProperties[180] = makeSingleSharedInstance(180);
			if (_sharedProperties[180] != null) {
				_sharedProperties[180].setReadOnly(true);
			}
			_sharedProperties[181] = makeSingleSharedInstance(181);
			if (_sharedProperties[181] != null) {
				_sharedProperties[181].setReadOnly(true);
			}
			_sharedProperties[182] = makeSingleSharedInstance(182);
			if (_sharedProperties[182] != null) {
				_sharedProperties[182].setReadOnly(true);
			}
			_sharedProperties[183] = makeSingleSharedInstance(183);
			if (_sharedProperties[183] != null) {
				_sharedProperties[183].setReadOnly(true);
			}
			_sharedProperties[184] = makeSingleSharedInstance(184);
			if (_sharedProperties[184] != null) {
				_sharedProperties[184].setReadOnly(true);
			}
			_sharedProperties[185] = makeSingleSharedInstance(185);
			if (_sharedProperties[185] != null) {
				_sharedProperties[185].setReadOnly(true);
			}
			_sharedProperties[186] = makeSingleSharedInstance(186);
			if (_sharedProperties[186] != null) {
				_sharedProperties[186].setReadOnly(true);
			}
			_sharedProperties[187] = makeSingleSharedInstance(187);
			if (_sharedProperties[187] != null) {
				_sharedProperties[187].setReadOnly(true);
			}
			_sharedProperties[188] = makeSingleSharedInstance(188);
			if (_sharedProperties[188] != null) {
				_sharedProperties[188].setReadOnly(true);
			}
			_sharedProperties[189] = makeSingleSharedInstance(189);
			if (_sharedProperties[189] != null) {
				_sharedProperties[189].setReadOnly(true);
			}
			_sharedProperties[190] = makeSingleSharedInstance(190);
			if (_sharedProperties[190] != null) {
				_sharedProperties[190].setReadOnly(true);
			}
			_sharedProperties[191] = makeSingleSharedInstance(191);
			if (_sharedProperties[191] != null) {
				_sharedProperties[191].setReadOnly(true);
			}
			_sharedProperties[192] = makeSingleSharedInstance(192);
			if (_sharedProperties[192] != null) {
				_sharedProperties[192].setReadOnly(true);
			}
			_sharedProperties[193] = makeSingleSharedInstance(193);
			if (_sharedProperties[193] != null) {
				_sharedProperties[193].setReadOnly(true);
			}
			_sharedProperties[194] = makeSingleSharedInstance(194);
			if (_sharedProperties[194] != null) {
				_sharedProperties[194].setReadOnly(true);
			}
			_sharedProperties[195] = makeSingleSharedInstance(195);
			if (_sharedProperties[195] != null) {
				_sharedProperties[195].setReadOnly(true);
			}
			_sharedProperties[196] = makeSingleSharedInstance(196);
			if (_sharedProperties[196] != null) {
				_sharedProperties[196].setReadOnly(true);
			}
			_sharedProperties[197] = makeSingleSharedInstance(197);
			if (_sharedProperties[197] != null) {
				_sharedProperties[197].setReadOnly(true);
			}
			_sharedProperties[198] = makeSingleSharedInstance(198);
			if (_sharedProperties[198] != null) {
				_sharedProperties[198].setReadOnly(true);
			}
			_sharedProperties[199] = makeSingleSharedInstance(199);
			if (_sharedProperties[199] != null) {
				_sharedProperties[199].setReadOnly(true);
			}
			_sharedProperties[200] = makeSingleSharedInstance(200);
			if (_sharedProperties[200] != null) {
				_sharedProperties[200].setReadOnly(true);
			}
			_sharedProperties[201] = makeSingleSharedInstance(201);
			if (_sharedProperties[201] != null) {
				_sharedProperties[201].setReadOnly(true);
			}
			_sharedProperties[202] = makeSingleSharedInstance(202);
			if (_sharedProperties[202] != null) {
				_sharedProperties[202].setReadOnly(true);
			}
			_sharedProperties[203] = makeSingleSharedInstance(203);
			if (_sharedProperties[203] != null) {
				_sharedProperties[203].setReadOnly(true);
			}
			_sharedProperties[204] = makeSingleSharedInstance(204);
			if (_sharedProperties[204] != null) {
				_sharedProperties[204].setReadOnly(true);
			}
			_sharedProperties[205] = makeSingleSharedInstance(205);
			if (_sharedProperties[205] != null) {
				_sharedProperties[205].setReadOnly(true);
			}
			_sharedProperties[206] = makeSingleSharedInstance(206);
			if (_sharedProperties[206] != null) {
				_sharedProperties[206].setReadOnly(true);
			}
			_sharedProperties[207] = makeSingleSharedInstance(207);
			if (_sharedProperties[207] != null) {
				_sharedProperties[207].setReadOnly(true);
			}
			_sharedProperties[208] = makeSingleSharedInstance(208);
			if (_sharedProperties[208] != null) {
				_sharedProperties[208].setReadOnly(true);
			}
			_sharedProperties[209] = makeSingleSharedInstance(209);
			if (_sharedProperties[209] != null) {
				_sharedProperties[209].setReadOnly(true);
			}
			_sharedProperties[210] = makeSingleSharedInstance(210);
			if (_sharedProperties[210] != null) {
				_sharedProperties[210].setReadOnly(true);
			}
			_sharedProperties[211] = makeSingleSharedInstance(211);
			if (_sharedProperties[211] != null) {
				_sharedProperties[211].setReadOnly(true);
			}
			_sharedProperties[212] = makeSingleSharedInstance(212);
			if (_sharedProperties[212] != null) {
				_sharedProperties[212].setReadOnly(true);
			}
			_sharedProperties[213] = makeSingleSharedInstance(213);
			if (_sharedProperties[213] != null) {
				_sharedProperties[213].setReadOnly(true);
			}
			_sharedProperties[214] = makeSingleSharedInstance(214);
			if (_sharedProperties[214] != null) {
				_sharedProperties[214].setReadOnly(true);
			}
			_sharedProperties[215] = makeSingleSharedInstance(215);
			if (_sharedProperties[215] != null) {
				_sharedProperties[215].setReadOnly(true);
			}
			_sharedProperties[216] = makeSingleSharedInstance(216);
			if (_sharedProperties[216] != null) {
				_sharedProperties[216].setReadOnly(true);
			}
			_sharedProperties[217] = makeSingleSharedInstance(217);
			if (_sharedProperties[217] != null) {
				_sharedProperties[217].setReadOnly(true);
			}
			_sharedProperties[218] = makeSingleSharedInstance(218);
			if (_sharedProperties[218] != null) {
				_sharedProperties[218].setReadOnly(true);
			}
			_sharedProperties[219] = makeSingleSharedInstance(219);
			if (_sharedProperties[219] != null) {
				_sharedProperties[219].setReadOnly(true);
			}
			_sharedProperties[220] = makeSingleSharedInstance(220);
			if (_sharedProperties[220] != null) {
				_sharedProperties[220].setReadOnly(true);
			}
			_sharedProperties[221] = makeSingleSharedInstance(221);
			if (_sharedProperties[221] != null) {
				_sharedProperties[221].setReadOnly(true);
			}
			_sharedProperties[222] = makeSingleSharedInstance(222);
			if (_sharedProperties[222] != null) {
				_sharedProperties[222].setReadOnly(true);
			}
			_sharedProperties[223] = makeSingleSharedInstance(223);
			if (_sharedProperties[223] != null) {
				_sharedProperties[223].setReadOnly(true);
			}
			_sharedProperties[224] = makeSingleSharedInstance(224);
			if (_sharedProperties[224] != null) {
				_sharedProperties[224].setReadOnly(true);
			}
			_sharedProperties[225] = makeSingleSharedInstance(225);
			if (_sharedProperties[225] != null) {
				_sharedProperties[225].setReadOnly(true);
			}
			_sharedProperties[226] = makeSingleSharedInstance(226);
			if (_sharedProperties[226] != null) {
				_sharedProperties[226].setReadOnly(true);
			}
			_sharedProperties[227] = makeSingleSharedInstance(227);
			if (_sharedProperties[227] != null) {
				_sharedProperties[227].setReadOnly(true);
			}
			_sharedProperties[228] = makeSingleSharedInstance(228);
			if (_sharedProperties[228] != null) {
				_sharedProperties[228].setReadOnly(true);
			}
			_sharedProperties[229] = makeSingleSharedInstance(229);
			if (_sharedProperties[229] != null) {
				_sharedProperties[229].setReadOnly(true);
			}
			_sharedProperties[230] = makeSingleSharedInstance(230);
			if (_sharedProperties[230] != null) {
				_sharedProperties[230].setReadOnly(true);
			}
			_sharedProperties[231] = makeSingleSharedInstance(231);
			if (_sharedProperties[231] != null) {
				_sharedProperties[231].setReadOnly(true);
			}
			_sharedProperties[232] = makeSingleSharedInstance(232);
			if (_sharedProperties[232] != null) {
				_sharedProperties[232].setReadOnly(true);
			}
			_sharedProperties[233] = makeSingleSharedInstance(233);
			if (_sharedProperties[233] != null) {
				_sharedProperties[233].setReadOnly(true);
			}
			// Requests jump from 233 to 256, so _sharedProperties[234] through [255] are never
			// written.
			_sharedProperties[256] = makeSingleSharedInstance(256);
			if (_sharedProperties[256] != null) {
				_sharedProperties[256].setReadOnly(true);
			}
			_sharedProperties[257] = makeSingleSharedInstance(257);
			if (_sharedProperties[257] != null) {
				_sharedProperties[257].setReadOnly(true);
			}
			_sharedProperties[258] = makeSingleSharedInstance(258);
			if (_sharedProperties[258] != null) {
				_sharedProperties[258].setReadOnly(true);
			}
			_sharedProperties[259] = makeSingleSharedInstance(259);
			if (_sharedProperties[259] != null) {
				_sharedProperties[259].setReadOnly(true);
			}
			_sharedProperties[260] = makeSingleSharedInstance(260);
			if (_sharedProperties[260] != null) {
				_sharedProperties[260].setReadOnly(true);
			}
			_sharedProperties[261] = makeSingleSharedInstance(261);
			if (_sharedProperties[261] != null) {
				_sharedProperties[261].setReadOnly(true);
			}
			_sharedProperties[262] = makeSingleSharedInstance(262);
			if (_sharedProperties[262] != null) {
				_sharedProperties[262].setReadOnly(true);
			}
			_sharedProperties[263] = makeSingleSharedInstance(263);
			if (_sharedProperties[263] != null) {
				_sharedProperties[263].setReadOnly(true);
			}
			// 264 is skipped even though it is registered and has a constructor entry, so this
			// method leaves slot 264 untouched.
			_sharedProperties[265] = makeSingleSharedInstance(265);
			if (_sharedProperties[265] != null) {
				_sharedProperties[265].setReadOnly(true);
			}
			_sharedProperties[266] = makeSingleSharedInstance(266);
			if (_sharedProperties[266] != null) {
				_sharedProperties[266].setReadOnly(true);
			}
			_sharedProperties[267] = makeSingleSharedInstance(267);
			if (_sharedProperties[267] != null) {
				_sharedProperties[267].setReadOnly(true);
			}
			_sharedProperties[268] = makeSingleSharedInstance(268);
			if (_sharedProperties[268] != null) {
				_sharedProperties[268].setReadOnly(true);
			}
			_sharedProperties[269] = makeSingleSharedInstance(269);
			if (_sharedProperties[269] != null) {
				_sharedProperties[269].setReadOnly(true);
			}
			_sharedProperties[270] = makeSingleSharedInstance(270);
			if (_sharedProperties[270] != null) {
				_sharedProperties[270].setReadOnly(true);
			}
			_sharedProperties[271] = makeSingleSharedInstance(271);
			if (_sharedProperties[271] != null) {
				_sharedProperties[271].setReadOnly(true);
			}
			_sharedProperties[272] = makeSingleSharedInstance(272);
			if (_sharedProperties[272] != null) {
				_sharedProperties[272].setReadOnly(true);
			}
			_sharedProperties[273] = makeSingleSharedInstance(273);
			if (_sharedProperties[273] != null) {
				_sharedProperties[273].setReadOnly(true);
			}
			_sharedProperties[274] = makeSingleSharedInstance(274);
			if (_sharedProperties[274] != null) {
				_sharedProperties[274].setReadOnly(true);
			}
			_sharedProperties[275] = makeSingleSharedInstance(275);
			if (_sharedProperties[275] != null) {
				_sharedProperties[275].setReadOnly(true);
			}
			_sharedProperties[276] = makeSingleSharedInstance(276);
			if (_sharedProperties[276] != null) {
				_sharedProperties[276].setReadOnly(true);
			}
			_sharedProperties[277] = makeSingleSharedInstance(277);
			if (_sharedProperties[277] != null) {
				_sharedProperties[277].setReadOnly(true);
			}
			_sharedProperties[278] = makeSingleSharedInstance(278);
			if (_sharedProperties[278] != null) {
				_sharedProperties[278].setReadOnly(true);
			}
			_sharedProperties[279] = makeSingleSharedInstance(279);
			if (_sharedProperties[279] != null) {
				_sharedProperties[279].setReadOnly(true);
			}
			_sharedProperties[280] = makeSingleSharedInstance(280);
			if (_sharedProperties[280] != null) {
				_sharedProperties[280].setReadOnly(true);
			}
			_sharedProperties[281] = makeSingleSharedInstance(281);
			if (_sharedProperties[281] != null) {
				_sharedProperties[281].setReadOnly(true);
			}
			// Requests resume at 293. Ids 282-292 are not requested, matching their empty
			// _constructors slots.
			_sharedProperties[293] = makeSingleSharedInstance(293);
			if (_sharedProperties[293] != null) {
				_sharedProperties[293].setReadOnly(true);
			}
			_sharedProperties[294] = makeSingleSharedInstance(294);
			if (_sharedProperties[294] != null) {
				_sharedProperties[294].setReadOnly(true);
			}
			_sharedProperties[295] = makeSingleSharedInstance(295);
			if (_sharedProperties[295] != null) {
				_sharedProperties[295].setReadOnly(true);
			}
			_sharedProperties[296] = makeSingleSharedInstance(296);
			if (_sharedProperties[296] != null) {
				_sharedProperties[296].setReadOnly(true);
			}
			_sharedProperties[297] = makeSingleSharedInstance(297);
			if (_sharedProperties[297] != null) {
				_sharedProperties[297].setReadOnly(true);
			}
			_sharedProperties[298] = makeSingleSharedInstance(298);
			if (_sharedProperties[298] != null) {
				_sharedProperties[298].setReadOnly(true);
			}
			_sharedProperties[299] = makeSingleSharedInstance(299);
			if (_sharedProperties[299] != null) {
				_sharedProperties[299].setReadOnly(true);
			}
			_sharedProperties[300] = makeSingleSharedInstance(300);
			if (_sharedProperties[300] != null) {
				_sharedProperties[300].setReadOnly(true);
			}
			_sharedProperties[301] = makeSingleSharedInstance(301);
			if (_sharedProperties[301] != null) {
				_sharedProperties[301].setReadOnly(true);
			}
			_sharedProperties[302] = makeSingleSharedInstance(302);
			if (_sharedProperties[302] != null) {
				_sharedProperties[302].setReadOnly(true);
			}
			_sharedProperties[303] = makeSingleSharedInstance(303);
			if (_sharedProperties[303] != null) {
				_sharedProperties[303].setReadOnly(true);
			}
			_sharedProperties[304] = makeSingleSharedInstance(304);
			if (_sharedProperties[304] != null) {
				_sharedProperties[304].setReadOnly(true);
			}
			_sharedProperties[305] = makeSingleSharedInstance(305);
			if (_sharedProperties[305] != null) {
				_sharedProperties[305].setReadOnly(true);
			}
			_sharedProperties[306] = makeSingleSharedInstance(306);
			if (_sharedProperties[306] != null) {
				_sharedProperties[306].setReadOnly(true);
			}
			// 307 is skipped, as in registration and the constructor lookups.
			_sharedProperties[308] = makeSingleSharedInstance(308);
			if (_sharedProperties[308] != null) {
				_sharedProperties[308].setReadOnly(true);
			}
			_sharedProperties[309] = makeSingleSharedInstance(309);
			if (_sharedProperties[309] != null) {
				_sharedProperties[309].setReadOnly(true);
			}
			_sharedProperties[310] = makeSingleSharedInstance(310);
			if (_sharedProperties[310] != null) {
				_sharedProperties[310].setReadOnly(true);
			}
			_sharedProperties[311] = makeSingleSharedInstance(311);
			if (_sharedProperties[311] != null) {
				_sharedProperties[311].setReadOnly(true);
			}
			// 312 is skipped in the same way.
			_sharedProperties[313] = makeSingleSharedInstance(313);
			if (_sharedProperties[313] != null) {
				_sharedProperties[313].setReadOnly(true);
			}
			_sharedProperties[314] = makeSingleSharedInstance(314);
			if (_sharedProperties[314] != null) {
				_sharedProperties[314].setReadOnly(true);
			}
			_sharedProperties[315] = makeSingleSharedInstance(315);
			if (_sharedProperties[315] != null) {
				_sharedProperties[315].setReadOnly(true);
			}
			_sharedProperties[316] = makeSingleSharedInstance(316);
			if (_sharedProperties[316] != null) {
				_sharedProperties[316].setReadOnly(true);
			}
			_sharedProperties[317] = makeSingleSharedInstance(317);
			if (_sharedProperties[317] != null) {
				_sharedProperties[317].setReadOnly(true);
			}
			_sharedProperties[318] = makeSingleSharedInstance(318);
			if (_sharedProperties[318] != null) {
				_sharedProperties[318].setReadOnly(true);
			}
			_sharedProperties[319] = makeSingleSharedInstance(319);
			if (_sharedProperties[319] != null) {
				_sharedProperties[319].setReadOnly(true);
			}
			_sharedProperties[320] = makeSingleSharedInstance(320);
			if (_sharedProperties[320] != null) {
				_sharedProperties[320].setReadOnly(true);
			}
			_sharedProperties[321] = makeSingleSharedInstance(321);
			if (_sharedProperties[321] != null) {
				_sharedProperties[321].setReadOnly(true);
			}
			_sharedProperties[322] = makeSingleSharedInstance(322);
			if (_sharedProperties[322] != null) {
				_sharedProperties[322].setReadOnly(true);
			}
			_sharedProperties[323] = makeSingleSharedInstance(323);
			if (_sharedProperties[323] != null) {
				_sharedProperties[323].setReadOnly(true);
			}
			_sharedProperties[324] = makeSingleSharedInstance(324);
			if (_sharedProperties[324] != null) {
				_sharedProperties[324].setReadOnly(true);
			}
			_sharedProperties[325] = makeSingleSharedInstance(325);
			if (_sharedProperties[325] != null) {
				_sharedProperties[325].setReadOnly(true);
			}
			_sharedProperties[326] = makeSingleSharedInstance(326);
			if (_sharedProperties[326] != null) {
				_sharedProperties[326].setReadOnly(true);
			}
			_sharedProperties[327] = makeSingleSharedInstance(327);
			if (_sharedProperties[327] != null) {
				_sharedProperties[327].setReadOnly(true);
			}
			_sharedProperties[328] = makeSingleSharedInstance(328);
			if (_sharedProperties[328] != null) {
				_sharedProperties[328].setReadOnly(true);
			}
			_sharedProperties[329] = makeSingleSharedInstance(329);
			if (_sharedProperties[329] != null) {
				_sharedProperties[329].setReadOnly(true);
			}
			_sharedProperties[330] = makeSingleSharedInstance(330);
			if (_sharedProperties[330] != null) {
				_sharedProperties[330].setReadOnly(true);
			}
			_sharedProperties[331] = makeSingleSharedInstance(331);
			if (_sharedProperties[331] != null) {
				_sharedProperties[331].setReadOnly(true);
			}
			_sharedProperties[332] = makeSingleSharedInstance(332);
			if (_sharedProperties[332] != null) {
				_sharedProperties[332].setReadOnly(true);
			}
			_sharedProperties[333] = makeSingleSharedInstance(333);
			if (_sharedProperties[333] != null) {
				_sharedProperties[333].setReadOnly(true);
			}
			_sharedProperties[334] = makeSingleSharedInstance(334);
			if (_sharedProperties[334] != null) {
				_sharedProperties[334].setReadOnly(true);
			}
			_sharedProperties[335] = makeSingleSharedInstance(335);
			if (_sharedProperties[335] != null) {
				_sharedProperties[335].setReadOnly(true);
			}
			_sharedProperties[336] = makeSingleSharedInstance(336);
			if (_sharedProperties[336] != null) {
				_sharedProperties[336].setReadOnly(true);
			}
			_sharedProperties[337] = makeSingleSharedInstance(337);
			if (_sharedProperties[337] != null) {
				_sharedProperties[337].setReadOnly(true);
			}
			_sharedProperties[338] = makeSingleSharedInstance(338);
			if (_sharedProperties[338] != null) {
				_sharedProperties[338].setReadOnly(true);
			}
			_sharedProperties[339] = makeSingleSharedInstance(339);
			if (_sharedProperties[339] != null) {
				_sharedProperties[339].setReadOnly(true);
			}
			_sharedProperties[340] = makeSingleSharedInstance(340);
			if (_sharedProperties[340] != null) {
				_sharedProperties[340].setReadOnly(true);
			}
			_sharedProperties[341] = makeSingleSharedInstance(341);
			if (_sharedProperties[341] != null) {
				_sharedProperties[341].setReadOnly(true);
			}
			// 342 is skipped, and requests resume at 343.
			_sharedProperties[343] = makeSingleSharedInstance(343);
			if (_sharedProperties[343] != null) {
				_sharedProperties[343].setReadOnly(true);
			}
			_sharedProperties[344] = makeSingleSharedInstance(344);
			if (_sharedProperties[344] != null) {
				_sharedProperties[344].setReadOnly(true);
			}
			_sharedProperties[345] = makeSingleSharedInstance(345);
			if (_sharedProperties[345] != null) {
				_sharedProperties[345].setReadOnly(true);
			}
			_sharedProperties[346] = makeSingleSharedInstance(346);
			if (_sharedProperties[346] != null) {
				_sharedProperties[346].setReadOnly(true);
			}
			_sharedProperties[347] = makeSingleSharedInstance(347);
			if (_sharedProperties[347] != null) {
				_sharedProperties[347].setReadOnly(true);
			}
			_sharedProperties[348] = makeSingleSharedInstance(348);
			if (_sharedProperties[348] != null) {
				_sharedProperties[348].setReadOnly(true);
			}
			_sharedProperties[349] = makeSingleSharedInstance(349);
			if (_sharedProperties[349] != null) {
				_sharedProperties[349].setReadOnly(true);
			}
			// The last request is for 350. After it, every visited slot holds the override's
			// result for that id, and each non-null result has had setReadOnly(true) called on it.
			_sharedProperties[350] = makeSingleSharedInstance(350);
			if (_sharedProperties[350] != null) {
				_sharedProperties[350].setReadOnly(true);
			}
		}
	}
}
