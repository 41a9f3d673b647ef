/*
 * Start-marker behaviour in which whitespace collapse never suppresses the marker, because every
 * branch returns false: a null line, a mode other than collapse and a retained marker alike.
 * Whitespace never prevents a new line.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.properties.generated;
using ibex4.constants;

namespace ibex4.layout
{
	internal abstract class InlineMarkerAtStartBehaviour : InlineMarkerPlacerBehaviour
	{
		public override bool getIsSuppressedByWhiteSpaceCollapse(FFOLine currentLine, FInlineLevelNode word)
		{
			if (currentLine == null)
			{
				return false;
			}

			EWhitespaceCollapse whitespaceCollapse = ((FOBlock)currentLine.getParent()).getWhitespaceCollapse();
			if (EWhitespaceCollapse.collapse != whitespaceCollapse)
			{
				return false;
			}

			// if there are keeps or marks make the space visible
			if (getStartOrEndMarkerIsRetained(word))
			{
				return false;
			}

			return false;
		}

		public override bool getWhitespaceTreatmentPreventsCreationOfNewLine(FOBlock block, FInlineLevelNode word)
		{
			return false;
		}
	}
}
