/*
 * Vector images become a form XObject carrying the alt text, the fonts used, the content stream
 * and resource usage, without the raster steps.
 */
using ibex4.renderer;
using ibex4.imageloaders;

namespace ibex4.destinations.pdf
{
  class ImageXObjectCreatorVector : ImageXObjectCreator
  {
		public XObject create(FRenderingContext rc, VectorImage image)
		{
			VectorImageFormXObject xo = new VectorImageFormXObject(rc);

			addPDFUAAltString(rc, xo, image);

			xo.setUsedFonts(image.getUsedFonts());

			xo.append(image.getVectorData());

			xo.setResourceUsage(image.getResources());


			return xo;

		}
	}
}
