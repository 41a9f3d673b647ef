/*
 * Tests whether a text fits a box described by FitTestParams. It builds throwaway inline and block
 * objects, styles them from the criteria and measures them with the layout code. DoesTextFit
 * splits the text at newlines. Without word wrap, each line is measured as one unbroken word. With
 * word wrap, the words, spaces and line breaks are placed in an FOBlock that is laid out into
 * lines. Both paths fill per-line width overflow and height in FitTestDiagnostics, and a final
 * pass adds up the heights against the box height.
 */
using ibex4.constants;
using ibex4.fontdatabase;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.logical.blocks;
using ibex4.renderer;

namespace ibex4.logical;

internal class FODocumentImpl_PDF : FODocument_Implementation, IFODocument
{
	public FODocumentImpl_PDF(FontFinder finder) : base(new ibex4.fonts.FFontFactory(finder), finder)
	{
	}

	/// <summary>
	/// Font family and size are always set. Weight and style are set only when their flags are
	/// true. Letter spacing and line height are set only when non-empty, so empty values leave the
	/// block's own settings in place.
	/// </summary>
	void CopyAttributesFromCriteria(FitTestParams criteria, FOBlock block)
	{
		block.setProperty(Ids.FONT_FAMILY, criteria.fontFamily);
		if (criteria.bold)
		{
			block.setProperty(Ids.FONT_WEIGHT, "bold");
		}

		if (criteria.italic)
		{
			block.setProperty(Ids.FONT_STYLE, "italic");
		}

		if (criteria.letterSpacing != null && criteria.letterSpacing != "")
		{
			var rc = block.getRC();
			var ls = new ibex4.properties.generated.LetterSpacingProperty(rc);
			ls.setSpecified(rc, criteria.letterSpacing);
			// The letter spacing is set both on the property and on its optimum component.
			ls.get(Ids.OPTIMUM).setSpecified(rc, criteria.letterSpacing);
			block.setProperty(Ids.LETTER_SPACING, ls);
		}

		if (criteria.lineHeight != null && criteria.lineHeight != "")
		{
			block.setProperty(Ids.LINE_HEIGHT, criteria.lineHeight);
		}

		block.setProperty(Ids.FONT_SIZE, criteria.fontSize);
	}

	/// <summary>
	/// Unlike the block overload, this one sets letter spacing even when it is empty and copies no
	/// line height. It then recomputes the text's font size from the newly set properties.
	/// </summary>
	void CopyAttributesFromCriteria(FitTestParams criteria, ibex4.formattingobjects.inline.FPCDATA pcdata)
	{
		pcdata.setProperty(Ids.FONT_FAMILY, criteria.fontFamily);
		if (criteria.bold)
		{
			pcdata.setProperty(Ids.FONT_WEIGHT, "bold");
		}

		if (criteria.italic)
		{
			pcdata.setProperty(Ids.FONT_STYLE, "italic");
		}

		pcdata.setProperty(Ids.FONT_SIZE, criteria.fontSize);
		var rc = pcdata.getRC();
		var ls = new ibex4.properties.generated.LetterSpacingProperty(rc);
		ls.setSpecified(rc, criteria.letterSpacing);
		ls.get(Ids.OPTIMUM).setSpecified(rc, criteria.letterSpacing);
		pcdata.setProperty(Ids.LETTER_SPACING, ls);
		if (pcdata != null)
		{
			ibex4.layout.AbstractInlinePlacer.updateFontSize(m_rc, pcdata);
		}
	}

	/// <summary>
	/// Returns null for null or empty text, so callers can skip empty words.
	/// </summary>
	ibex4.formattingobjects.inline.FPCDATA MakeWord(FitTestParams criteria, string text)
	{
		if (text == null || text.Length == 0)
		{
			return null;
		}

		var brc = new bidi.BidiTypeResolver();
		{
			var word = new ibex4.formattingobjects.inline.FPCDATA(m_rc);
			word.append(text,brc);
			CopyAttributesFromCriteria(criteria, word);
			return word;
		}
	}

	/// <summary>
	/// Builds the breakable space that lets the wrapped layout end a line between words.
	/// </summary>
	ibex4.formattingobjects.inline.PCDATA_WordBreak MakeWordBreak(FitTestParams criteria, string text)
	{
		if (text == null || text.Length == 0)
		{
			return null;
		}
		var brc = new bidi.BidiTypeResolver();
		{
			var word = new ibex4.formattingobjects.inline.PCDATA_WordBreak(m_rc);
			word.append(text, brc);
			CopyAttributesFromCriteria(criteria, word);
			return word;
		}
	}
	/// <summary>
	/// Returns false at the first line that is too wide or the first line that runs past the
	/// height. Null or empty text always fits. A width or height that resolves to zero or less
	/// throws.
	/// </summary>
	public bool DoesTextFit(FitTestParams criteria, string text, FitTestDiagnostics diagnostics = null)
	{
		if (criteria == null)
		{
			throw new System.ArgumentNullException("FitTestParams must be specified");
		}
		if (text == null)
		{
			return true;
		}
		if (text.Length == 0)
		{
			return true;
		}
		{
			// This object only serves to resolve the width and height criteria into getMps values.
			var dummy_block = new ObjectWithAttributes(m_rc);
			dummy_block.setProperty(Ids.INLINE_PROGRESSION_DIMENSION, criteria.width);
			dummy_block.setProperty(Ids.BLOCK_PROGRESSION_DIMENSION, criteria.height);
			if (diagnostics == null)
			{
				diagnostics = new FitTestDiagnostics();
			}
			diagnostics.widthMps = dummy_block.get(Ids.INLINE_PROGRESSION_DIMENSION).getMps(dummy_block);
			diagnostics.heightMps = dummy_block.get(Ids.BLOCK_PROGRESSION_DIMENSION).getMps(dummy_block);
			if (diagnostics.widthMps <= 0)
			{
				throw new System.Exception("width is <= zero");
			}
			if (diagnostics.heightMps <= 0)
			{
				throw new System.Exception("height is <= zero");
			}
			// "a\nb" gives two lines; a trailing newline adds an empty last line.
			var lines = text.Split('\n');
			if (!criteria.wordWrap)
			{
				var brc = new bidi.BidiTypeResolver();

				diagnostics.numberOfLinesWhichFitVertically = 0;
				diagnostics.firstLineWhichIsTooWide = -1;
				var count = 0;
				diagnostics.lineCount = lines.Length;
				diagnostics.lineWidthOverflow = new int[lines.Length];
				diagnostics.lineHeight = new int[lines.Length];
				foreach (var it in lines)
				{
					// MakeWord yields null for an empty line, so an empty line is measured as a single
					// space; it still takes a line's height.
					var word = MakeWord(criteria, it.Length == 0 ? " " : it);
					CopyAttributesFromCriteria(criteria, word);
					ibex4.layout.AbstractInlinePlacer.updateFontSize(m_rc, word);
					word.calculateWidth(m_rc, null);
					// A negative overflow is slack: a word 90000 wide in a 100000 box stores
					// -10000.
					diagnostics.lineWidthOverflow[count] = word.allocation_ipd - diagnostics.widthMps;
					if (word.allocation_ipd > diagnostics.widthMps)
					{
						// The line number is 1-based, so an overflowing first line reports 1.
						diagnostics.firstLineWhichIsTooWide = count + 1;
						return false;
					}
					diagnostics.lineHeight[count] = word.get(Ids.LINE_HEIGHT).get(Ids.OPTIMUM).getMps(word);
					count++;
				}
			}
			else
			{
				// Setting the block's widths to the box width makes the layout break lines at the
				// box edge.
				var block = new FOBlock(m_rc);
				block.allocation_ipd = diagnostics.widthMps;
				block.content_ipd = diagnostics.widthMps;
				CopyAttributesFromCriteria(criteria, block);
				// Each space ends the current word and adds a word break. "ab cd" gives "ab", a
				// break and then "cd". Two spaces in a row add two breaks with no empty word
				// between them.
				var current_word = "";
				var line_number = 0;
				foreach (var it in lines)
				{
					// Each newline ends the word before it and forces a new line, as in the unwrapped
					// mode.
					if (line_number++ > 0)
					{
						var word = MakeWord(criteria, current_word);
						if (word != null)
						{
							block.push_back(word);
						}
						current_word = "";
						block.push_back(new ibex4.formattingobjects.inline.PCDATA_LineBreak(m_rc));
					}
					for (var i = 0; i < it.Length; i++)
					{
						var ch = it[i];
						if (ch == ' ')
						{
							var word = MakeWord(criteria, current_word);
							if (word != null)
							{
								block.push_back(word);
							}
							current_word = "";
							var this_char = "";
							this_char += ch;
							var word_break = MakeWordBreak(criteria, this_char);
							if (word_break != null)
							{
								block.push_back(word_break);
							}
						}
						else
						{
							current_word += ch;
						}
					}
				}
				{
					// The last word has no space after it, so it is added here.
					var word = MakeWord(criteria, current_word);
					if (word != null)
					{
						block.push_back(word);
					}
					{
						var area_stack = new ibex4.collections.AreaStack();
						area_stack.push(block);
						{
							var available_ipd = int.MaxValue;
							{
								var space_before_is_conditional = false;
								{
									var space_before_when_displaying = new ibex4.layout.Spacing(false);
									{
										var canUsedSpaceBecomeNegative = 0;
										block.positionChildElementsImpl(m_rc, area_stack, available_ipd, space_before_is_conditional, space_before_when_displaying,canUsedSpaceBecomeNegative);
										// Elements that are not FFOLine keep height 0 and overflow
										// 0 in the arrays.
										diagnostics.lineCount = block.GetFormattedElementCount();
										diagnostics.lineWidthOverflow = new int[diagnostics.lineCount];
										diagnostics.lineHeight = new int[diagnostics.lineCount];
										for (var i = 0; i < diagnostics.lineCount; i++)
										{
											var child = block.getFormattedElementAt(i);
											if (child is ibex4.formattingobjects.FFOLine)
											{
												var line = child as ibex4.formattingobjects.FFOLine;
												diagnostics.lineHeight[i] = line.allocation_block_progression_dimension;
												diagnostics.lineWidthOverflow[i] = line.allocation_ipd - diagnostics.widthMps;
												// A line can still be too wide after wrapping, for
												// example when it holds one word longer than the
												// box.
												if (line.allocation_ipd > diagnostics.widthMps)
												{
													diagnostics.firstLineWhichIsTooWide = i + 1;
													return false;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			var height = 0;
			for (var i = 0; i < diagnostics.lineHeight.Length; i++)
			{
				height += diagnostics.lineHeight[i];
				if (height > diagnostics.heightMps)
				{
					diagnostics.numberOfLinesWhichFitVertically = i;
					return false;
				}
				diagnostics.numberOfLinesWhichFitVertically = i + 1;
			}
			return true;
		}
	}
}
