using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.xml.tags
{
    /// <summary>
    /// Base for the page-number* XSL-FO formatting objects: allows the
    /// subclass to retrieve the page sequence's folio-prefix and
    /// folio-suffix, formatting the folio around the element itself.
    /// </summary>
    abstract class TagWithFolioPrefixSupport : Tag
    {
        /// <summary>
        /// Reads the folio-prefix content stored at the given offset of the intermediate format
        /// into the current context, so that it is formatted as if it stood inline.
        /// </summary>
        protected void readXMLFromFolioPrefix( FRenderingContext rc, long offset, XMLContext context )
        {
            FolioPrefixHelper.readXMLFromFolioPrefix( rc, offset, context );
        }

        /// <summary>
        /// Same as the prefix reader but for the folio-suffix; callers append the page number node
        /// between the two reads.
        /// </summary>
        protected void readXMLFromFolioSuffix( FRenderingContext rc, long offset, XMLContext context )
        {
            FolioPrefixHelper.readXMLFromFolioSuffix( rc, offset, context );
        }
    }
}
