/*
 * Loads the image named by an SVG image element's xlink:href and caches it on the node. The first
 * call runs ImageLoader for page 1, then gives every loaded image a name derived from the URL and
 * registers each one with the document. Later calls return the cached first image.
 */
using ibex4.formattingobjects;
using ibex4.imageloaders;
using ibex4.logical;
using ibex4.renderer;

using System.Text;

namespace ibex4.svg.nodes
{
	internal class ImageNode : FSvgNode
	{
		private bool _image_has_been_read;
		private LogicalImage? _logical_image;
		public LogicalImage? getLogicalImage(FRenderingContext rc, ObjectWithAttributes? containing_fo)
		{
			// A missing href returns before the read flag is set, so that case is checked and
			// warned about again on each call.
			if (_image_has_been_read)
			{
				return _logical_image;
			}
			string? url = getString("xlink:href");

			if (url == null || url.Length == 0)
			{
				ibex4.logging.Logger.getLogger().warning("svg image element has no xlink:href");
				return null;
			}

			ImageLoader loader = new ImageLoader(100.0f, -1, null);
			int page_number = 1;
			ExtendedList<LogicalImage>? images = loader.load(rc, containing_fo, url, page_number);

			if (images != null && images.Count > 0)
			{
				// The first image is renamed and cached. For "a.png" its name becomes
				// "a.png-page-1-svg-only", and any further images get
				// "a.png-page-1-svg-only-smask".
				LogicalImage orig_limg = images.getAt(0);
				_logical_image = orig_limg;

				StringBuilder stringBuilder = new StringBuilder(url);

				stringBuilder.Append("-page-").Append(page_number);
				stringBuilder.Append("-svg-only");

				orig_limg.setLogicalName(stringBuilder.ToString());
				orig_limg.setFileName(stringBuilder.ToString());

				bool first = true;
				foreach (LogicalImage limg in images)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						limg.setLogicalName(stringBuilder.ToString() + "-smask");
						limg.setFileName(stringBuilder + "-smask");
					}
					rc.getDocument().addLogicalImage(limg, -1);
				}
			}

			_image_has_been_read = true;
			return _logical_image;
		}

		public override string? getTypeName()
		{
			return "image";
		}
	}
}
