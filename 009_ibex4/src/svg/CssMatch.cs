/*
 * Holds a CSS rule set with its selector text; CssMatchComparer orders these by selector
 * specificity, highest first.
 */
namespace ibex4.svg {
	internal class CssMatch{
		public ibex4.svg.css.CssRuleSet set;
		/// <summary>
		/// An empty or null selector scores specificity 0.
		/// </summary>
		public string selector;
	} ;
}
