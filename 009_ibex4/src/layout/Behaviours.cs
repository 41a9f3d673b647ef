/*
 * Holds one shared instance of each inline placer behaviour, so placers can be built against a
 * common object instead of making their own. For example, ExternalGraphicPlacer passes
 * externalgraphic to its base constructor.
 */
namespace ibex4.layout {
	internal sealed class Behaviours {
		/// <summary>
		/// These fields are static and not readonly. Assigning one replaces the behaviour for every
		/// placer constructed afterwards, and any state an instance keeps is shared by all placers
		/// that use it.
		/// </summary>
		public static PlacerBehaviour wrapper_placeholder_inline = new WrapperPlaceholderInlineBehaviour();
		public static PlacerBehaviour pcdata = new PCDATAPlacerBehaviour();
		public static PlacerBehaviour focharacter = new FOCharacterPlacerBehaviour();
		public static PlacerBehaviour wordbreak = new PCDATAWordBreakPlacerBehaviour();
		public static PlacerBehaviour inline_start_marker_footnote_anchor = new FootnoteAnchorPlacerBehaviour();
		public static PlacerBehaviour inline = new InlinePlacerBehaviour();
		public static PlacerBehaviour inline_container = new InlineContainerPlacerBehaviour();
		public static PlacerBehaviour externalgraphic = new ExternalGraphicPlacerBehaviour();
		public static PlacerBehaviour pagenumber = new PageNumberPlacerBehaviour();
		public static PlacerBehaviour leader = new LeaderPlacerBehaviour();
		public static PlacerBehaviour pagenumbercitation = new PageNumberCitationPlacerBehaviour();
		public static PlacerBehaviour scalingvaluecitation = new ScalingValueCitationPlacerBehaviour();
		public static PlacerBehaviour pagenumbercitationlast = new PageNumberCitationLastPlacerBehaviour();
		public static PlacerBehaviour linebreak = new PCDATALineBreakPlacerBehaviour();
		public static PlacerBehaviour floatanchor = new InlineFloatAnchorPlacerBehaviour();
		public static PlacerBehaviour bidi_override = new BidiOverridePlacerBehaviour();
		public static PlacerBehaviour custompagenumbercitation = new CustomPageNumberCitationPlacerBehaviour();
		public static PlacerBehaviour custompagenumberoperationcitation = new CustomPageNumberCitationOperationPlacerBehaviour();
		public static PlacerBehaviour bidi_control_code = new BidiControlCodePlacerBehaviour();
	}
}
