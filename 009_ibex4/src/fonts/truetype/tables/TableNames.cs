/*
 * Holds the four-character tags of TrueType font tables as string constants, so every table lookup
 * shares one spelling. The cvt tag keeps its trailing space so that it stays four characters long.
 */
namespace ibex4.fonts.truetype.tables {
	struct TableNames {
		public const string OS2 = "OS/2";
		public const string PCLT = "PCLT";
		public const string KERN = "kern";
		public const string FPGM = "fpgm";
		public const string HEAD = "head";
		public const string HHEA = "hhea";
		public const string LOCA = "loca";
		public const string MAXP = "maxp";
		public const string CVT_ = "cvt ";
		public const string PREP = "prep";
		public const string GLYF = "glyf";
		public const string HMTX = "hmtx";
		public const string CMAP = "cmap";
		public const string POST = "post";
        public const string NAME = "name";
		public const string GSUB = "GSUB";
		public const string GPOS = "GPOS";
	}
}
