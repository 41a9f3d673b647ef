using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
///Start element, body and end body and end element are delegated to 'node'. 
/// </summary>
internal class BlockTag : AbstractBlockTag
{

    /// <summary>
    /// The FOBlock gets all its behaviour from AbstractBlockTag.
    /// </summary>
    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs)
    {
		return new FOBlock(rc);
    }
}
