using System.Text;
using ibex4.bidi;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.xml;
namespace ibex4.creation {
	/**
	 *	Where necessary, splits up PCDATA formatting objects into strings of single base code-points.
	 *	Looks at the text destination at the top of the stack.
	 * 
	 *	Processes some control-chars: tabs, CRs, LFs, and deals with both whitespace-collapse
	 *	properties, and also whitespace-treatment and linefeed-treatment.
	 *
	 *	Delegates to the text destination, since that object has to tell us about
	 *	whitespace-collapse, whitespace-treatment and linefeed-treatment.  This also gives the 
	 *	opportunity for the ignoring of the text if it is not allowed, for instance in an object
	 *	which should be empty, or one which cannot contain character data.
	 * 
	 *	When Korean line wrapping is enabled, zero-width-spaces are inserted after each
	 *	Korean or CJK character, so that a line break is allowed after each glyph.
	 *   
	 */
	internal class CharacterProcessor {

		/// <summary>
		/// 0x20000 is just past the end of plane 1.
		/// </summary>
		public static int MAX_CHAR_VALUE = 	0x20000;

		/**
		 *    A high surrogate (int!) is a value in the range D800 - DBFF
		 * 
		 *  This might not be very well named, since we have to pass it an integer.
		 */
		public static bool getIsHighSurrogate(int ch)
		{
			if(ch < Unicode.SURROGATE_HIGH_RANGE_START)
				return false;
			if(ch > Unicode.SURROGATE_HIGH_RANGE_END)
				return false;
			return true;
		}

		/**
		 *    A low surrogate is a value in the range DC00 - DFFF
		 * 
		 *
		 *  This might not be very well named, since we have to pass it an integer.
		 */
		public static bool getIsLowSurrogate(int ch)
		{
			if(ch < Unicode.SURROGATE_LOW_RANGE_START)
				return false;
			if(ch > Unicode.SURROGATE_LOW_RANGE_END)
				return false;
			return true;
		}

		/// <summary>
		/// Combines a surrogate pair into a code point. For example, D83D and DE00 give (0x3D *
		/// 0x400) + 0x200 + 0x10000 = 0x1F600. The inputs are not range-checked.
		/// </summary>
		public static int getSurrogateValue(char high_surrogate, char low_surrogate)
		{
			return (((high_surrogate - Unicode.SURROGATE_HIGH_RANGE_START) * 0x400) + (low_surrogate - Unicode.SURROGATE_LOW_RANGE_START) + 0x10000);
		}

		/// <summary>
		/// Despite the name, this also matches CJK ideographs, radicals, strokes and symbols. It
		/// tests single UTF-16 units only, so supplementary ideographs never match.
		/// </summary>
		private static bool get_is_korean(char code_point)
		{
			if(code_point >= 0xAC00 && code_point <= 0xD7AF)	// hangul-syllables
				return true;
			if(code_point >= 0x4E00 && code_point <= 0x9FFF)	// CJK unified ideographs
				return true;
			if(code_point >= 0x3400 && code_point <= 0x4DBF)	// CJK ext A
				return true;
			if(code_point >= 0xF900 && code_point <= 0xFAFF)	// CJK compatibility ideographs
				return true;
			if(code_point >= 0x2E80 && code_point <= 0x2EFF)	// CJK radicals
				return true;
			if(code_point >= 0x3000 && code_point <= 0x303F)	// CJK symbols and punctuation
				return true;
			if(code_point >= 0x31C0 && code_point <= 0x31EF)	// CJK strokes
				return true;
			if(code_point >= 0x2FF0 && code_point <= 0x2FFF)	// ideographic description characters
				return true;
			return false;
		}

		private static bool getNeedsBidiOrShaping(FRenderingContext rc, string text)
		{
			/**
			 *   Simply look to see if there are any codepoints which indicate that we should be using
			 *   the BidiConverter.
			 * 
			 *   This would be any starting bidi markup code, or any character which definitely is
			 *   bidi.  Surrogate pairs are skipped.
			 * 
			 */

			BidiTypeResolver resolver = rc.getBidiTypeResolver();

			for(int i = 0; i < text.Length; ++i)
			{
				int code_point = text[i];

				// Both halves of a surrogate pair are skipped, so astral characters never trigger
				// bidi or shaping here.
				if(getIsHighSurrogate(code_point))
					continue;

				if(i > 0)
				{
					if(getIsHighSurrogate(text[i - 1]))
						continue;
				}

				if(resolver.getRequiresBidiOrShaping(code_point))
					return true;
			}

			return false;

		}

		/**
		 *   Called by most block level formatting object,
		 *  ie. block-level elements.  
		 */
		public static int characters(FRenderingContext rc, XMLContext context, string str)
		{

			int num_atoms_created = 0;

			if(StringHelper.empty(str))
				return num_atoms_created;		// none created

			StringBuilder buff = new StringBuilder();

			ExtendedList<object> v = new ExtendedList<object>();		// used to contain the base characters

			context.getFOStack();
			ITextDestination text_destination = context.peekTextDestination();


			// peekTextDestination might be null, if so we need to use getTextDestinationAbove


			if(text_destination == null)
			{
				text_destination = context.getTextDestinationAbove(null);
			}

			if(text_destination == null)
				return num_atoms_created;					// we can't put these characters anywhere!

         FormattingObject fo = (FormattingObject) text_destination;

			if(!fo.getAllowsText())
				return num_atoms_created;


			if(fo is AnObjectWhichShouldBeEmpty)
				return num_atoms_created;

			if(!fo.getCanContainCharacterData())
				return num_atoms_created;

			if(!(fo is ITextDestination))
				return num_atoms_created;

         ITextDestination td = (ITextDestination) fo;

         char[] string_chars = str.ToCharArray();
         char[] filtered_chars = new char[string_chars.Length];


         // remove any control codes - ie. chars which are removed from an FO Document,
         //
         int num_chars = ControlCodeUtils.removeControlCodes(
            string_chars, string_chars.Length,
            filtered_chars);

         if(num_chars == 0)
            return num_atoms_created;

         // apply whitespace-treatment
         num_chars = ControlCodeUtils.applyWhitespaceTreatment(filtered_chars, num_chars, string_chars, td.getWhitespaceTreatment());

         if(num_chars == 0)
            return num_atoms_created;

         // apply linefeed-treatment
         num_chars = ControlCodeUtils.applyLinefeedTreatment(
            string_chars, num_chars,
            filtered_chars, td.getLinefeedTreatment());

         if(num_chars == 0)
            return num_atoms_created;

         bool collapse = td.getWhitespaceCollapse() == EWhitespaceCollapse.collapse;

         // collapse if collapse is enabled - WhitespaceCollapse
         num_chars = ControlCodeUtils.applyWhitespaceCollapse(filtered_chars, num_chars, string_chars, collapse);

         if(num_chars == 0)
            return num_atoms_created;

         ControlCodeUtils.splitIntoStrings(rc, buff, string_chars, num_chars, v);

         FormattingObject current = (FormattingObject)context.peek();

	     BidiTypeResolver resolver = rc.getBidiTypeResolver();

			// v now has each string of either single chars or clusters.
			foreach (string inner_str in v)
			{

            if(!rc.Settings.DisableBIDI)
            {
               // The flag is set once for the whole context and never cleared here, so later
               // strings are not scanned again once it is true.
               if(!rc.getBidiProcessingOrShapingRequired())
               {
                  if(getNeedsBidiOrShaping(rc, inner_str))
                  {
                     rc.setBidiProcessingOrShapingRequired(true);
                  }
               }
            }

				bool append_to_parent = false;

				// see spec 5.2.1 XML-ATTRIBUTES WhitespaceCollapse
				// a space may be collapsed if the last child of the text destination is
				// already a word break.
				if(collapse)
				{
					BlockOrInlineLevelNode last_child = (BlockOrInlineLevelNode) td.getLastChild();

					// A space directly after a word break is dropped when collapse is on, but not
					// after a bidi control code, because that also counts as a word break.
					if(last_child != null && last_child is PCDATA_WordBreak && !(last_child is PCDATA_BidiControlCode))
						append_to_parent = true;
				}

				FInlineLevelNode new_pcdata_node = null;

				bool bWhitespaceCollapse = false;

				// A lone CR is excluded and gets no node of its own, because it falls through to
				// become ordinary text.
				if(inner_str.Length == 1 && inner_str[0] != '\r')
				{
					if(inner_str[0] ==	'\n')
					{
						new_pcdata_node = new PCDATA_LineBreak(rc);
					}
					else if(inner_str[0] == Unicode.UNICODE_LINE_BREAK)					// line-separator
					{
						new_pcdata_node = new PCDATA_LineBreak(rc);
					}
					else if(inner_str[0] == Unicode.UNICODE_PARAGRAPH_SEPARATOR)					// paragraph-separator
					{	
						new_pcdata_node = new PCDATA_LineBreak(rc);
					}
					else if(inner_str[0] ==	' ')
					{
						//
						// we may collapse this space
						//
						if(append_to_parent)
						{
							bWhitespaceCollapse = true;
						}
						else
						{
							var newws = new PCDATA_WordBreak(rc);
                     newws.appendCharacter(' ', EBidiType.WS);
							new_pcdata_node = newws;
						}
					}
					else if(inner_str[0] == Unicode.ZERO_WIDTH_SPACE)					// ZERO WIDTH SPACE - insert a PCDATA_ZeroWidthSpace to ensure breaking
						// works when a string contains both ZWSPs and
						// glyphs in different  scripts.)
					{
						var newwidthspace = new PCDATA_ZeroWidthSpace(rc);
                  newwidthspace.appendCharacter(Unicode.ZERO_WIDTH_SPACE, resolver.getType(Unicode.ZERO_WIDTH_SPACE));
						new_pcdata_node = newwidthspace;

					}
					else if(inner_str[0] == Unicode.ZERO_WIDTH_NON_BREAKING_SPACE)					// WORD JOINER
					{
						var newwordjoiner = new PCDATA_WordJoiner(rc);
                  newwordjoiner.appendCharacter(Unicode.ZERO_WIDTH_NON_BREAKING_SPACE, resolver.getType(Unicode.ZERO_WIDTH_NON_BREAKING_SPACE));
						new_pcdata_node = newwordjoiner;

					}
					else if(inner_str[0] >= Unicode.BIDI_CONTROL_CODE_MIN && inner_str[0] <= Unicode.BIDI_CONTROL_CODE_MAX)
					{
						var newbidi = new PCDATA_BidiControlCode(rc);
                  newbidi.appendCharacter(inner_str[0], resolver.getType(inner_str[0]));
						new_pcdata_node = newbidi;

					}
					else if(inner_str[0] == Unicode.RLM || inner_str[0] == Unicode.LRM)
					{
						var newbidi = new PCDATA_BidiControlCode(rc);
                  newbidi.appendCharacter(inner_str[0], resolver.getType(inner_str[0]));
						new_pcdata_node = newbidi;

					}
				}

				if(new_pcdata_node == null)
				{

					if(inner_str.Length > 0 && bWhitespaceCollapse == false)
					{

						//
						// we must break this down into SINGLE glyphs here for
						// Korean languages: allow a line break after each glyph.
						//

                  string rem_str = inner_str;

                  if(rc.Settings.EnableKoreanLineWrapping)
                  {
                     // Leading Korean/CJK units each become a one-character node followed by a
                     // zero width space, so a line may break after each one. The first
                     // non-matching unit ends the loop, and the rest stays as one node.
                     while(rem_str.Length > 0 && get_is_korean(rem_str[0]))
                     {
                        var temp_pcdata_node = new FPCDATA(rc);
                        // this only works for single Korean chars
                        var ss = rem_str.Substring(0, 1);
                        temp_pcdata_node.append(ss, resolver);
                        rem_str = rem_str.Substring(1);

                        temp_pcdata_node.SetProperties_ZOrder_Parent(null, context, true);
                        td.push_back(temp_pcdata_node);
                        ++num_atoms_created;

                        var zws = new PCDATA_ZeroWidthSpace(rc);
                        zws.appendCharacter(Unicode.ZERO_WIDTH_SPACE, resolver.getType(Unicode.ZERO_WIDTH_SPACE));
                        zws.SetProperties_ZOrder_Parent(null, context, true);
                        td.push_back(zws);
                     }
                  }

                  if(rem_str.Length > 0)
                  {
                     var newpcdata = new FPCDATA(rc);
                     newpcdata.append(rem_str, resolver);
                     new_pcdata_node = newpcdata;
                     ++num_atoms_created;
                  }
					}
				}



				// only add non-zero length pcdata
				if(new_pcdata_node != null)
				{
					// Nodes added inside the Korean loop were already given their properties and
					// pushed, so only the final node is handled here.
					new_pcdata_node.SetProperties_ZOrder_Parent(null, context, true);
					td.push_back(new_pcdata_node);
				}

			}

			return num_atoms_created;
		}


	}

}
