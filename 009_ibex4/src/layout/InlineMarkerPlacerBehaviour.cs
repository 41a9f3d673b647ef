/*
 * Base marker behaviour: whitespace prevents a new line unless the marker makes marks or has its
 * own id. Markers may carry space start and end, and a helper reports retention by id, marks or
 * keeps.
 */
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.formatters;

namespace ibex4.layout
{
	internal abstract class InlineMarkerPlacerBehaviour : PlacerBehaviour
	{
		public override bool getWhitespaceTreatmentPreventsCreationOfNewLine(FOBlock block, FInlineLevelNode word)
		{
			InlineMarker marker = (InlineMarker)word;
			return !(marker.getMakesMarks() ||
					marker.GetHasPropertyNotInherited(Ids.ID));
		}

		public override bool getElementCanHaveSpaceStartAndEnd()
		{
			return true;
		}

		protected bool getStartOrEndMarkerIsRetained(FInlineLevelNode word)
		{
			if (word.GetHasPropertyNotInherited(Ids.ID))
			{
				return true;
			}

			if (word.getMakesMarks())
			{
				return true;
			}

			if (word.getHasAnyKeepAttributes())
			{
				return true;
			}

			return false;
		}
	}
}
