/*
 * A logical image of PNG type that always reports using a transparency group.
 */
namespace ibex4.imageloaders;

using ibex4.renderer;
using ibex4.logging;
using ibex4.io;
using ibex4.logical;
using ibex4.constants;
using ibex4.exceptions;
using ibex4.utils.helpers;
class LogicalImagePNG : LogicalImage {
	public LogicalImagePNG() : base(ImageType.Png) {
	}
	
	public override bool getUseTransparencyGroup() {
		return true;
	}
}
