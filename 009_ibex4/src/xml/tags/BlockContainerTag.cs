using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;
using ibex4.xml.tags;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
///Start element, body and end body and end element are delegated to 'node'. 
/// </summary>
internal class BlockContainerTag : AbstractBlockTag
{

    /// <summary>
    /// Only the node type differs from BlockTag.
    /// </summary>
    protected override BlockLevelNode makeBlock(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs)
    {
		return new FOBlockContainer(rc);
    }
}
