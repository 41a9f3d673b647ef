/*
 * Writes a ToUnicode CMap stream that maps each subset glyph index to its Unicode value.
 * createContent emits the CMap header with a two-byte codespace from 0000 to FFFF. It then writes
 * the mappings in new-index order as bfchar blocks of at most 100 entries, followed by the closing
 * operators.
 */
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;
using ibex4.formattingobjects;

namespace ibex4.destinations.pdf.fonts
{
	internal class ToUnicodeCMap : PDFDictionaryWithStream
	{
		public ToUnicodeCMap() : base(new FPDFObjectNum(0))
		{
		}

		/// <summary>
		/// Each line is terminated with Bytes.CR.
		/// </summary>
		public void addLine(string str)
		{
			append(str);
			append(Bytes.CR);
		}

		public void addLine(System.Text.StringBuilder str)
		{
			append(str.ToString());
			append(Bytes.CR);
		}

		// refer to Tech note #TN5411 "ToUnicode Mapping File Tutorial"
		public void createContent(FRenderingContext rc, Mappings mappings, CMapName name)
		{
			initContent();
			addLine("/CIDInit /ProcSet findresource begin");
			addLine("12 dict begin");
			addLine("begincmap");
			addLine("/CIDSystemInfo");
			System.Text.StringBuilder str	= new System.Text.StringBuilder();
			str.Append("<< /Registry (").Append(CMapName._registry).Append(") /Ordering (")
				.Append( name.getOrdering(rc) ).Append(") /Supplement ").Append(name._supplement).Append(" >> def");
			addLine(str);
			str.Length = 0;
			str.Append("/CMapName /").Append( name.getFullName() ).Append(" def");
			addLine(str);
			addLine("/CMapType 2 def");
			addLine("1 begincodespacerange");
			addLine("<0000> <FFFF>");
			addLine("endcodespacerange");
			
			// get group of 100
			System.Collections.IEnumerator i = mappings.getNewIndexIterator();
			ExtendedList<object> groupOf100	= new ExtendedList<object>();
			while ( i.MoveNext() )
			{
				int newIndex = IntHelper.intFromObject( i.Current );
				Mapping m	=  mappings.getMappingFromNewIndex(newIndex);
				groupOf100.push_back(m);
				if (groupOf100.Count >= MAX_MAPPINGS_IN_ONE_GROUP) 
				{
					outputBfGroup(groupOf100);
					groupOf100.clear();
				}
			}
			
			if (groupOf100.Count  > 0) 
			{
				outputBfGroup(groupOf100);
			}
			addLine("endcmap");
			addLine("CMapName currentdict /CMap defineresource pop");
			addLine("end");
			addLine("end");
		}
		
		/// <summary>
		/// A null or empty group writes nothing. Otherwise it writes the count header, then one
		/// line per entry pairing the new glyph index (source code) with the Unicode value, then
		/// endbfchar.
		/// </summary>
		protected void outputBfGroup(ExtendedList<object> group)
		{
			if ( (group == null) || (group.Count == 0) ) 
			{
				return ;
			}
			int groupSize = group.Count;
			System.Text.StringBuilder str = new System.Text.StringBuilder();
			str.Append(groupSize).Append(" beginbfchar");
			addLine(str);
			for (int i = 0; i < groupSize; i++) 
			{
				Mapping m = (Mapping) group[i];
                str.Length = 0;
				str.Append("<").Append( CharUtils.expandcharCode(m.newGlyphIndex) ).Append("> <")
					.Append( CharUtils.expandcharCode(m.unicode) ).Append(">");
				addLine(str);
			}
			addLine("endbfchar");
		}

		private const int MAX_MAPPINGS_IN_ONE_GROUP	= 100;
	}
}
