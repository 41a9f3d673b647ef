/*
 * Names the standard PDF structure types used to tag content. Each constant's value equals its
 * name, so it can be written straight into output.
 */
namespace ibex4.renderer
{
	static class StructureElements {
		public const string Annot = "Annot";
		public const string Art = "Art";
		public const string BlockQuote = "BlockQuote";
		public const string BibEntry = "BibEntry";
		public const string Caption = "Caption";
		public const string Code = "Code";
		public const string Div = "Div";
		public const string Document = "Document";
		public const string Figure = "Figure";
		public const string Formula = "Formula";
		public const string Form = "Form";
		/// <summary>
		/// H is a heading without a level, while H1 to H6 carry levels one to six.
		/// </summary>
		public const string H = "H";
		public const string H1 = "H1";
		public const string H2 = "H2";
		public const string H3 = "H3";
		public const string H4 = "H4";
		public const string H5 = "H5";
		public const string H6 = "H6";
		public const string Index = "Index";
		/// <summary>
		/// L is a list, LI an item, Lbl its label and LBody its body.
		/// </summary>
		public const string L = "L";
		public const string Lbl = "Lbl";
		public const string LBody = "LBody";
		public const string LI = "LI";
		public const string Link = "Link";
		public const string Note = "Note";
		public const string Part = "Part";
		public const string Private = "Private";
		public const string P = "P";
		public const string Quote = "Quote";
		/// <summary>
		/// RB, RT and RP are the parts of Ruby, and WT and WP the parts of Warichu.
		/// </summary>
		public const string RB = "RB";
		public const string Reference = "Reference";
		public const string RP = "RP";
		public const string RT = "RT";
		public const string Ruby = "Ruby";
		public const string Sect = "Sect";
		public const string Span = "Span";
		/// <summary>
		/// Table holds THead, TBody and TFoot groups of TR rows, made of TH and TD cells.
		/// </summary>
		public const string Table = "Table";
		public const string TBody = "TBody";
		public const string TD = "TD";
		public const string TFoot = "TFoot";
		public const string TH = "TH";
		public const string THead = "THead";
		public const string TOC = "TOC";
		public const string TOCI = "TOCI";
		public const string TR = "TR";
		public const string Warichu = "Warichu";
		public const string WP = "WP";
		public const string WT = "WT";
	}
}
