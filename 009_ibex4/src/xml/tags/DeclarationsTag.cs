using ibex4.collections;
using ibex4.logging;
using ibex4.intermediateformat;
using ibex4.renderer;
using ibex4.xml;

namespace ibex4.xml.tags;


/// <summary>
/// there is just no representation in the fo document for declarations
/// </summary>
internal class DeclarationsTag : Tag
{
	/// <summary>
	/// Nothing is built or pushed, so end() has nothing to pop.
	/// </summary>
	public override void start(FRenderingContext rc, XMLContext context, ExtendedMap<string, string> attrs, IFIterator Itr = null)
    {
    }

    public override void end(FRenderingContext rc, XMLContext context)
    {
    }

}
