/*
 * Registers the size shorthand name on the UnimplementedShortHandProperty base and adds no
 * expansion of its own.
 */
using System;

namespace ibex4.properties.shorthand
{
  internal class SizeProperty : UnimplementedShortHandProperty
  {
    public override string getName() {return getPropertyName();}
    public new static String getPropertyName() {return "size";}
  }
}
