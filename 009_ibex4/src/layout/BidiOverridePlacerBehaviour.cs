using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.utils;

namespace ibex4.layout
{	
	/// <summary>
	/// whitespace always inserted after preceding word etc.
	/// </summary>
	internal class BidiOverridePlacerBehaviour : PlacerBehaviour
	{

		/// <summary>
		/// Whitespace before a bidi override is never collapsed.
		/// </summary>
		public override bool getIsSuppressedByWhiteSpaceCollapse(FFOLine currentLine, FInlineLevelNode word)
		{
			return false;
		}
	}
}
