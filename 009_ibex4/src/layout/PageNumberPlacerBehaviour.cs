/*
 * Placer behaviour that inherits all of its rules from PCDATAPlacerBehaviour unchanged.
 */
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.logical;
using ibex4.properties;
using ibex4.properties.generated;
using ibex4.renderer;

namespace ibex4.layout
{
	internal class PageNumberPlacerBehaviour : PCDATAPlacerBehaviour
	{
        
    }
}
