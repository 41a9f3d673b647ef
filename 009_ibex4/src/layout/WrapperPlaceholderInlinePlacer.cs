/*
 * Placer that lays out wrapper placeholder inlines using its behaviour.
 */
using ibex4.formattingobjects;

namespace ibex4.layout
{ 
	internal class WrapperPlaceholderInlinePlacer : AbstractInlinePlacer
	{
		public WrapperPlaceholderInlinePlacer() : base(Behaviours.wrapper_placeholder_inline) { }
	}
}
