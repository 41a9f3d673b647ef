namespace ibex4.interfaces
{

	// its used when width calculation is required
	// as half page elements (such as tables & images)
	// can only be accomodated if we know their width
	// this class works out 2 variants of this width
	internal class MinContent
	{
		// width if a word cannot break at all
		public int minWidth = 0;
		// width if a word is broken everywhere
		public int contentWidth = 0;
	}
}
