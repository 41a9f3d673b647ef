using ibex4.renderer;
using ibex4.collections;
using ibex4.utils;
using ibex4.formattingobjects;

namespace ibex4.interfaces
{
	internal interface IAnObjectWithBorders
	{
		/// <summary>
		/// Get the lines that make the borders and padding
		/// </summary>
		/// <param name="rc">The rendering context</param>
		/// <param name="stack">The area stack</param>
		/// <returns>An FSegmentList</returns>
		FSegmentListWrapper GetBordersOnly(FRenderingContext rc, AreaStack stack);



		/// <summary>
		/// Get the lines, with fill colour, that make the fo's padding area.
		///
		/// The clip for the padding area is NOT currently set in the Graphics State.
		/// 
		/// </summary>
		/// <param name="rc">The rendering context</param>
		/// <param name="tstack">The transformation stack</param>
		/// <param name="segments">
		/// The segments correct at the albeit similar time to the end of the
		/// last call to getBorders_only
		///
		/// This method MUST be called immediately after getBorders_only so
		/// that the current transformation stack corresponds the transformation
		/// stack at the time getBorders_only was called.
		///
		/// Segments are used for cacluation of background geometry and for
		/// background images
		/// </param>
		/// <param name="background_image_list">
		/// A list, possibly empty
		/// The idea is that you should pass this list to the background-image
		/// instances whose idea of the copy_of_area must correspond to the 
		/// region supplied in the segments.
		/// </param>
		void getBackgroundOnly(FRenderingContext rc,
							   TransformationStack tstack,
							   FSegmentListWrapper segments,
							   ExtendedList<object> background_image_list);


		/// <summary>
		/// Identifier of the object owning these borders.
		/// </summary>
		string id();
		/// <summary>
		/// Border widths for the before, start and after edges.
		/// </summary>
		int getBorderBeforeWidth();
		int getBorderStartWidth();
		int getBorderAfterWidth();
	}
}
