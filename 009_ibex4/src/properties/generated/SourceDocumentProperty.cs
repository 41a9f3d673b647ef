/*
 * Represents the source-document property with a fixed name and id; initialise sets "none", and
 * getDefault returns the same "none" so that both paths give one starting value.
 */
using System;
using ibex4.constants;
using ibex4.renderer;

namespace ibex4.properties.generated
{
  /// Class generated automatically. Do not modify.
  internal class SourceDocumentProperty : Property
  {
	public static new String getPropertyName(){return "source-document";}
	public override int getId(){return Ids.SOURCE_DOCUMENT;}

	public override void initialise(FRenderingContext rc)
	{
		setSpecified(rc, "none");
	}

	public static String getDefault(FRenderingContext rc)
	{
		return "none";
	}
	public override string getName() {return getPropertyName();}
	public SourceDocumentProperty(FRenderingContext rc) : base(rc) {}
  }
}
