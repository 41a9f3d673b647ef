/*
 * Base for string properties that hold a URI. The constructor presets the type to uri.
 */
using ibex4.renderer;
using ibex4.constants;
namespace ibex4.properties.bases
{
    abstract class UriNoneInherit : StringProperty
    {
        public UriNoneInherit(FRenderingContext rc) : base(rc)
        {
            _type = EPropertyType.uri;
        }
    }
}
