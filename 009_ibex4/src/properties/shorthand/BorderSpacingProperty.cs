/*
 * Splits the border-spacing shorthand into the inline- and block-progression-direction components
 * of one border-spacing property on the container. The container's own property is used when it
 * has one; otherwise the factory makes one. One value fills both components, and two values go
 * inline first, then block.
 */
using ibex4.renderer;
using ibex4.logical;
using ibex4.logging;
using ibex4.regularex;
using ibex4.utils.helpers;
using System;
using ibex4.constants;
namespace ibex4.properties.shorthand
{
  internal class BorderSpacingProperty : ShortHandPropertyExpander
  {
	public override void createRealProperties(FRenderingContext rc, ObjectWithAttributes container, string value) 
	{
		// A null or empty value returns before any property is created or attached.
		if (value == null || value.Length == 0)
		{
			return;
		}
		else if ("inherit".Equals(value))
		{
	       	Logger.getLogger().info("border-spacing using 'inherit' is not supported");
			return;
		}
		String[] parts = RegexWrapper.Split(value," ");
		
		Property bs = null;
		// The container's own border-spacing is reused so that its existing components stay in
		// place; otherwise a new one is made and attached before its components are filled.
		if (container.GetHasPropertyNotInherited(Ids.BORDER_SPACING))
		{
			bs = container.get(Ids.BORDER_SPACING);
		}
		else
		{
			bs = rc.getFactory().makeNew(Ids.BORDER_SPACING);
			container.addProperty(Ids.BORDER_SPACING,bs);
		}

		Property bsh = bs.get(Ids.INLINE_PROGRESSION_DIRECTION);
		Property bsv = bs.get(Ids.BLOCK_PROGRESSION_DIRECTION);
		
		// Example: "2pt" sets both components to 2pt, while "2pt 4pt" gives inline 2pt and block
		// 4pt.
		if (parts.Length == 1)
		{
			bsh.setSpecified(rc,value);
			bsv.setSpecified(rc,value);
		}
		else if (parts.Length == 2)
		{
			bsh.setSpecified(rc,parts[0]);
			bsv.setSpecified(rc,parts[1]);
		}
		else
		{
	       	// Three or more parts are only logged, but a border-spacing property created above
	       	// stays attached to the container.
	       	Logger.getLogger().info("border-spacing using '"+value+"' is not supported, should be one or two values");
		}
	}

	public override string getName() {return getPropertyName();	}
    public new static String getPropertyName() {return "border-spacing";}
  }
}
